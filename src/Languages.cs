/*
 * Localizes the UI element it sits on. SelectedLanguage is loaded from the "language" PlayerPrefs
 * key in Awake (default 0), and ForceLanguage can override it. Update compares it with the last
 * language this instance applied and calls UpdateLanguage when they differ. UpdateLanguage
 * rewrites dropdown options from AllDropDowns, or sets the text from AllLanguages, or swaps a
 * fixed set of English strings for Chinese. Because the field is static, ChangeLanguage on one
 * instance makes every other instance refresh on its next Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class Languages : MonoBehaviour {

    [System.Serializable]
    public class mdropdown
    {
        public string[] DropList;
    }

    public string[] AllLanguages;

    public mdropdown[] AllDropDowns;

    public static int SelectedLanguage;

    int lastlanguage;

    Text mytext;

    Dropdown mydrop;

    public bool ForceLanguage;
    public int LanguageToforce;

    public Dropdown LanguageList;

    void Awake()
    {
        SelectedLanguage = PlayerPrefs.GetInt("language", 0);

        if(LanguageList != null)
        {
            // The dropdown shows the saved value before any forced override, so a forced language
            // is not reflected in the list.
            LanguageList.value = SelectedLanguage;
            LanguageList.RefreshShownValue();
            Debug.Log("value set");
        }

        if (ForceLanguage)
        {
            SelectedLanguage = LanguageToforce;
        }

        // Whether this instance drives a dropdown or a text is decided once, here.
        if (AllDropDowns.Length > 0)
        {
            mydrop = gameObject.GetComponent<Dropdown>();
        }
        else
        {
            mytext = gameObject.GetComponent<Text>();
        }
        
        // -1 never equals a language index, so the first Update always applies a language.
        lastlanguage = -1;

    }

	// Update is called once per frame
	void Update () {

        if(lastlanguage != SelectedLanguage)
        {
            UpdateLanguage();
        }

	}

    void UpdateLanguage()
    {
        lastlanguage = SelectedLanguage;

        if(AllDropDowns.Length > 0)
        {
            // Indexed by language. Each DropList needs at least as many entries as the dropdown
            // has options.
            string[] ls = AllDropDowns[SelectedLanguage].DropList;

            for (int i = 0; i < mydrop.options.Count; i++)
            {
                mydrop.options[i].text = ls[i];
            }

            mydrop.RefreshShownValue();

        }
        else if (AllLanguages.Length > 0)
        {
            mytext.text = AllLanguages[SelectedLanguage];
        }
        else if(mytext && SelectedLanguage == (int)LanguageSelect.Chinese)
        {

            if (mytext.text == "Exit To Menu")
            {
                mytext.text = "返回主页";
            }

            if (mytext.text == "Time Scale")
            {
                mytext.text = "时间尺度";
            }

            if (mytext.text == "(Press P To Toggle)")
            {
                mytext.text = "启用 （按 'P' 切换）";
            }

            if(mytext.text == "Enable")
            {
                mytext.text = "启用";
            }

            if (mytext.text == "(Press Esc To Return To Game)")
            {
                mytext.text = "按 'esc' 返回游戏";
            }

        }
    }

    public void ChangeLanguage()
    {
        SelectedLanguage = LanguageList.value;
        // Marks this instance as already up to date, so only the other instances refresh.
        lastlanguage = SelectedLanguage;
        PlayerPrefs.SetInt("language", SelectedLanguage);
    }

}
