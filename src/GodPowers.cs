/*
 * Keeps a shared list of god powers and maps number keys to the selected power index. A component
 * with IsLibrary set publishes its array into static fields during Awake, along with a list of
 * unlocked indices, which it optionally fills with every index. Components without IsLibrary poll
 * keys 1 to 8 in Update and set SelectedGodPower to indices 0 to 7. Key 1 is always accepted. Key
 * n+1 works only once at least n powers are unlocked. Until the library has run Awake, Unlocked is
 * null and only key 1 responds.
 */
using System.Collections.Generic;
using UnityEngine;

public class GodPowers : MonoBehaviour {

    [System.Serializable]
    public class GPower
    {
        public string Name;
    }

    public bool IsLibrary;

    //from 0 - 7

    public static int SelectedGodPower;

    public GPower[] AllGodPowers;

    /// <summary>
    /// Static, so every instance sees the library's array regardless of which object it sits on.
    /// </summary>
    public static GPower[] All;

    /// <summary>
    /// Shared unlocked list. It is created empty and only filled at startup when UnlockAll is set.
    /// </summary>
    public static List<int> Unlocked;

    public List<int> ViewUnlocked;

    public bool UnlockAll;

    // Use this for initialization
    void Awake () {

        if(IsLibrary)
        {
            All = AllGodPowers;
            Unlocked = new List<int>();

            if(UnlockAll)
                for (int i = 0; i < AllGodPowers.Length; i++)
                {
                    Unlocked.Add(i);
                }
            
        }
        
	}
	
	// Update is called once per frame
	void Update () {

        // Points at the same shared list, not a copy, so the inspector shows live contents.
        ViewUnlocked = Unlocked;

        if (!IsLibrary)
        {
            if(Input.GetKeyUp(KeyCode.Alpha1) || Input.GetKeyUp(KeyCode.Keypad1))
            {
                SelectedGodPower = 0;
            }

            if (Unlocked != null)
            {
                // The thresholds are cumulative. With 3 powers unlocked, keys 1 to 4 work and keys
                // 5 to 8 are ignored.
                if (Unlocked.Count >= 1)
                {

                    if (Input.GetKeyUp(KeyCode.Alpha2) || Input.GetKeyUp(KeyCode.Keypad2))
                    {
                        SelectedGodPower = 1;
                    }

                }
                if (Unlocked.Count >= 2)
                {

                    if (Input.GetKeyUp(KeyCode.Alpha3) || Input.GetKeyUp(KeyCode.Keypad3))
                    {
                        SelectedGodPower = 2;
                    }

                }
                if (Unlocked.Count >= 3)
                {

                    if (Input.GetKeyUp(KeyCode.Alpha4) || Input.GetKeyUp(KeyCode.Keypad4))
                    {
                        SelectedGodPower = 3;
                    }

                }
                if (Unlocked.Count >= 4)
                {

                    if (Input.GetKeyUp(KeyCode.Alpha5) || Input.GetKeyUp(KeyCode.Keypad5))
                    {
                        SelectedGodPower = 4;
                    }

                }
                if (Unlocked.Count >= 5)
                {

                    if (Input.GetKeyUp(KeyCode.Alpha6) || Input.GetKeyUp(KeyCode.Keypad6))
                    {
                        SelectedGodPower = 5;
                    }

                }
                if (Unlocked.Count >= 6)
                {

                    if (Input.GetKeyUp(KeyCode.Alpha7) || Input.GetKeyUp(KeyCode.Keypad7))
                    {
                        SelectedGodPower = 6;
                    }

                }
                if (Unlocked.Count >= 7)
                {

                    if (Input.GetKeyUp(KeyCode.Alpha8) || Input.GetKeyUp(KeyCode.Keypad8))
                    {
                        SelectedGodPower = 7;
                    }

                }
            }
        }

	}
}
