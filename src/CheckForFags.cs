/*
 * Holds serialized name tables and a substring matcher. Awake calls GetStuff, whose body is empty.
 */
using UnityEngine;

public class CheckForFags : MonoBehaviour {
	
	[System.Serializable]
	public class fls2{
		public string f2;
		public string[] fnames2;
		public bool FolderNameNotRequired;
	}
	
	[System.Serializable]
	public class fls{
		public string f;
		public fls2[] fnames;
	}
	
	public fls[] fnames;
	public string[] Flags;
	public string loc;
	public static bool fag;
	public string tf;
	public string tf2;
	
	void Awake(){
		GetStuff();
	}
	void GetStuff(){
	}
		
	/// <summary>
	/// Walks name1, advancing through name2 on each equal character and dropping back to 0 on a
	/// mismatch. It returns true once progress reaches name2.Length-1; for example, "xabcx" against
	/// "abc" reaches 3.
	/// </summary>
	bool Match(string name1,string name2){
			var good=false;
			var chk=0;
			for (int i=0;i<name1.Length;i++){
				if (chk<name2.Length){
					if (name1[i]==name2[chk]){
						chk++;
					}
					else chk=0;
				}
			}
			if (chk>=name2.Length-1){
				good=true;
			}
		
			return good;
		}
}
