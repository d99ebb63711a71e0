/*
 * Backs one settings-screen entry: a key binding, a mouse slider or a volume slider, depending on
 * which references are set. Bindings live in static fields that LoadControls fills from
 * PlayerPrefs with defaults, and ControlId 0 to 13 picks which one an instance shows and rebinds.
 * SetControl arms capture, and the next key press in Update is written to PlayerPrefs and the
 * label. The static fields take the new key only when LoadControls runs again. Volume and mouse
 * values are restored in Start and saved by the Set methods.
 */
using UnityEngine;

public class CustomControl : MonoBehaviour {
	public float MouseSense;
	public float MouseSmooth;
	public UnityEngine.UI.Slider Mslider;
	public UnityEngine.UI.Slider Mslider2;
	public UnityEngine.UI.Text AmountText;
	public UnityEngine.UI.Text AmountText2;
	public int ControlId;
	public string Control;
	public bool Setting;
	public UnityEngine.UI.Text KeyLabel;
	public KeyCode code;
	
	public static KeyCode MoveForward;
	public static KeyCode MoveBackWard;
	public static KeyCode MoveRight;
	public static KeyCode MoveLeft;
	public static KeyCode MoveUp;
	public static KeyCode MoveDown;
	public static KeyCode Possess;
	public static KeyCode Attack;
	public static KeyCode Block;
	public static KeyCode ToggleTime;
	public static KeyCode StartBattle;
	public static KeyCode Sprint;
	public static KeyCode AutoCin;
	public static KeyCode GodP;
	public static bool loaded;
	
	public UnityEngine.UI.Slider VolumeFx;
	public UnityEngine.UI.Slider VolumeMusic;
	public UnityEngine.UI.Text VAmount;
	public UnityEngine.UI.Text VAmount2;
	public AudioSource Music;
	
	public AudioLimit limiter;

	// Use this for initialization
	void Start () {
		// loaded is reset to false right after, so every instance's Start reloads all bindings
		// from PlayerPrefs.
		if (!loaded){
			LoadControls();
			loaded=false;
		}
		
		if (VolumeFx!=null){
			// The slider's current value is the fallback when nothing is saved; SetFxVolume then
			// saves it back and passes it to the limiter.
			VolumeFx.value=PlayerPrefs.GetFloat("vol",VolumeFx.value);
			SetFxVolume();
		}
		
		if (VolumeMusic!=null){
			VolumeMusic.value=PlayerPrefs.GetFloat("vol2",VolumeMusic.value);
			SetMusVolume();
		}
		
		
		// Each id from 0 to 13 shows its own binding; any other id leaves the label as it was.
		if (KeyLabel){
			if (ControlId==0){
				KeyLabel.text=MoveForward.ToString();
			}
			if (ControlId==1){
				KeyLabel.text=MoveBackWard.ToString();
			}
			if (ControlId==2){
				KeyLabel.text=MoveRight.ToString();
			}
			if (ControlId==3){
				KeyLabel.text=MoveLeft.ToString();
			}
			if (ControlId==4){
				KeyLabel.text=MoveUp.ToString();
			}
			if (ControlId==5){
				KeyLabel.text=MoveDown.ToString();
			}
			if (ControlId==6){
				KeyLabel.text=Possess.ToString();
			}
			if (ControlId==7){
				KeyLabel.text=Attack.ToString();
			}
			if (ControlId==8){
				KeyLabel.text=Block.ToString();
			}
			if (ControlId==9){
				KeyLabel.text=ToggleTime.ToString();
			}
			if (ControlId==10){
				KeyLabel.text=StartBattle.ToString();
			}
			if (ControlId==11){
				KeyLabel.text=Sprint.ToString();
			}
			if (ControlId==12){
				KeyLabel.text=AutoCin.ToString();
			}
			if (ControlId==13){
				KeyLabel.text=GodP.ToString();
			}
		}
		
		if (Mslider){
			MouseSense=PlayerPrefs.GetFloat("ms",1);
			Mslider.value=MouseSense;
		}
		if (Mslider2){
			// When nothing is saved, sensitivity defaults to 1 and smoothing to 2.5.
			MouseSmooth=PlayerPrefs.GetFloat("mss",2.5f);
			Mslider2.value=MouseSmooth;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Input.anyKeyDown){
			if (Setting){
				Setting=false;
				// Every key held this frame is tested in KeyCode order, so if several are held the
				// last match wins. Mouse buttons are KeyCodes too, so a click can become the
				// binding.
				foreach (KeyCode kcode in System.Enum.GetValues(typeof(KeyCode))){
					if (ControlId==0 && Input.GetKey(kcode)){
						PlayerPrefs.SetInt("movef",(int)kcode);
						KeyLabel.text=kcode.ToString();
					}
					if (ControlId==1 && Input.GetKey(kcode)){
						PlayerPrefs.SetInt("moveb",(int)kcode);
						KeyLabel.text=kcode.ToString();
					}
					if (ControlId==2 && Input.GetKey(kcode)){
						PlayerPrefs.SetInt("mover",(int)kcode);
						KeyLabel.text=kcode.ToString();
					}
					if (ControlId==3 && Input.GetKey(kcode)){
						PlayerPrefs.SetInt("movel",(int)kcode);
						KeyLabel.text=kcode.ToString();
					}
					if (ControlId==4 && Input.GetKey(kcode)){
						PlayerPrefs.SetInt("moveu",(int)kcode);
						KeyLabel.text=kcode.ToString();
					}
					if (ControlId==5 && Input.GetKey(kcode)){
						PlayerPrefs.SetInt("moved",(int)kcode);
						KeyLabel.text=kcode.ToString();
					}
					if (ControlId==6 && Input.GetKey(kcode)){
						PlayerPrefs.SetInt("poss",(int)kcode);
						KeyLabel.text=kcode.ToString();
					}
					if (ControlId==7 && Input.GetKey(kcode)){
						PlayerPrefs.SetInt("att",(int)kcode);
						KeyLabel.text=kcode.ToString();
					}
					if (ControlId==8 && Input.GetKey(kcode)){
						PlayerPrefs.SetInt("blk",(int)kcode);
						KeyLabel.text=kcode.ToString();
					}
					if (ControlId==9 && Input.GetKey(kcode)){
						PlayerPrefs.SetInt("togt",(int)kcode);
						KeyLabel.text=kcode.ToString();
					}
					if (ControlId==10 && Input.GetKey(kcode)){
						PlayerPrefs.SetInt("start",(int)kcode);
						KeyLabel.text=kcode.ToString();
					}
					if (ControlId==11 && Input.GetKey(kcode)){
						PlayerPrefs.SetInt("sprint",(int)kcode);
						KeyLabel.text=kcode.ToString();
					}
					if (ControlId==12 && Input.GetKey(kcode)){
						PlayerPrefs.SetInt("autocin",(int)kcode);
						KeyLabel.text=kcode.ToString();
					}
					if (ControlId==13 && Input.GetKey(kcode)){
						PlayerPrefs.SetInt("godp",(int)kcode);
						KeyLabel.text=kcode.ToString();
					}
				}
			}
		}
	}
	
	public void SetControl(){
		// This only arms capture; the key is read on the next frame in which any key goes down.
		Setting=true;
	}
	
	/// <summary>
	/// Each binding falls back to its listed default when nothing is saved, using the same
	/// PlayerPrefs keys that Update writes.
	/// </summary>
	public static void LoadControls(){
		MoveForward=(KeyCode)PlayerPrefs.GetInt("movef",(int)KeyCode.W);
		MoveBackWard=(KeyCode)PlayerPrefs.GetInt("moveb",(int)KeyCode.S);
		MoveRight=(KeyCode)PlayerPrefs.GetInt("mover",(int)KeyCode.D);
		MoveLeft=(KeyCode)PlayerPrefs.GetInt("movel",(int)KeyCode.A);
		MoveUp=(KeyCode)PlayerPrefs.GetInt("moveu",(int)KeyCode.Q);
		MoveDown=(KeyCode)PlayerPrefs.GetInt("moved",(int)KeyCode.E);
		Possess=(KeyCode)PlayerPrefs.GetInt("poss",(int)KeyCode.Mouse1);
		Attack=(KeyCode)PlayerPrefs.GetInt("att",(int)KeyCode.Mouse0);
		Block=(KeyCode)PlayerPrefs.GetInt("blk",(int)KeyCode.E);
		ToggleTime=(KeyCode)PlayerPrefs.GetInt("togt",(int)KeyCode.P);
		StartBattle=(KeyCode)PlayerPrefs.GetInt("start",(int)KeyCode.K);
		Sprint=(KeyCode)PlayerPrefs.GetInt("sprint",(int)KeyCode.LeftShift);
		AutoCin=(KeyCode)PlayerPrefs.GetInt("autocin",(int)KeyCode.C);
		GodP=(KeyCode)PlayerPrefs.GetInt("godp",(int)KeyCode.N);
	}
	
	public void SetMouse(){
		MouseSense=Mslider.value;
		// The shown value is cut to two decimals, not rounded: 0.756 becomes 75, then 0.75. The
		// saved value keeps full precision.
		float v=(int)(Mslider.value*100);
		v/=100;
		AmountText.text=""+v;
		PlayerPrefs.SetFloat("ms",Mslider.value);
	}
	
	public void SetMouseSmooth(){
		MouseSmooth=Mslider2.value;
		float v=(int)(Mslider2.value*100);
		v/=100;
		AmountText2.text=""+v;
		PlayerPrefs.SetFloat("mss",Mslider2.value);
	}
	
	public void SetFxVolume(){
		float v=(int)(VolumeFx.value*100);
		v/=100;
		VAmount.text=""+v;
		PlayerPrefs.SetFloat("vol",VolumeFx.value);
		// The limiter's goal is 80% of the slider, so a value of 0.5 gives 0.4.
		limiter.Goal=VolumeFx.value*0.8f;
	}
	
	public void SetMusVolume(){
		float v=(int)(VolumeMusic.value*100);
		v/=100;
		VAmount2.text=""+v;
		PlayerPrefs.SetFloat("vol2",VolumeMusic.value);
		Music.volume=VolumeMusic.value;
	}
}
