/*
 * Runs the in-battle overlay. It shows a loading message until every renderer in
 * CharacterRenderer.AllCharacters reports complete, then shows a prompt to press the start key,
 * which sets BattleStarted. Escape toggles the pause menu, cursor lock and related components. A
 * set CompanyAI.ChuckError overrides everything each frame: it closes the menu, shows an error
 * panel and freezes time. The static flags are read by other scripts, and OnDestroy clears them so
 * a reloaded scene starts fresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameMenu : MonoBehaviour {

    public GameObject Menu;
    public GameObject Slider;
    public GameObject ChuckErr;


    public GameObject LoadingUnits;
    public GameObject PressK;

    public MousetimeC ms;

    public MousetimeC ms2;

    public GameObject HelpMessage;

    public static bool Ready;

    public static bool BattleStarted;

    public static bool Cinimatic;

    public GameObject Cross;

    public Text CiniText;

    /// <summary>
    /// Counts Update calls. The readiness check waits until more than 10 have passed.
    /// </summary>
    int vtimer;

    bool isac;

    bool last;

    public static bool inmenu;

    // Use this for initialization
    void Start()
    {

        Ready = false;
        BattleStarted = false;

        Text t = (Text)PressK.GetComponent("Text");

        Text loadingText = (Text)LoadingUnits.GetComponent("Text");

        // Shrinks the loading text to 65 percent, so size 40 becomes 26 after the int cast.
        loadingText.fontSize = (int)((float)loadingText.fontSize * 0.65f);

        if(Languages.SelectedLanguage == (int)LanguageSelect.English)
        {
            loadingText.text = "Loading Units, Please Wait..";
        }
        if (Languages.SelectedLanguage == (int)LanguageSelect.Chinese)
        {
            loadingText.text = "下载人物..";
        }


        ms.enabled = false;

        last = !Cinimatic;

    }

    void Update()
    {

        inmenu = Menu.activeInHierarchy;

        if (Cinimatic)
        {
            if (Languages.SelectedLanguage == (int)LanguageSelect.English)
            {
                CiniText.text = "Cinematic Mode On";
            }
            if (Languages.SelectedLanguage == (int)LanguageSelect.Chinese)
            {
                CiniText.text = "电影模式开启";
            }
        }
        else
        {
            if (Languages.SelectedLanguage == (int)LanguageSelect.English)
            {
                CiniText.text = "Cinematic Mode Off";
            }
            if (Languages.SelectedLanguage == (int)LanguageSelect.Chinese)
            {
                CiniText.text = "关闭剧场模式";
            }
        }

        last = Cinimatic;

        vtimer++;

        // Skipped entirely once the battle has started.
        if (vtimer > 10 && !BattleStarted)
        {
            if (CharacterRenderer.AllCharacters != null)
            {

                int ready = 0;

                for (int i = 0; i < CharacterRenderer.AllCharacters.Count; i++)
                {

                    if (CharacterRenderer.AllCharacters[i].IsComplete)
                    {
                        ready++;
                    }

                }

                // An empty but non-null list passes this test immediately, because 0 >= 0.
                if (ready >= CharacterRenderer.AllCharacters.Count)
                {

                    // The prompt's active state guards this block, so the text and flags are set
                    // only once.
                    if (!PressK.activeInHierarchy)
                    {
                        PressK.SetActive(true);

                        PressK.GetComponent<Text>().text = "Press " + CustomControl.StartBattle + " To Start Battle";

                        if (Languages.SelectedLanguage == (int)LanguageSelect.Chinese)
                        {
                            PressK.GetComponent<Text>().text = "按 " + CustomControl.StartBattle + " 发起战役";

                        }

                        LoadingUnits.SetActive(false);

                        Ready = true;

                    }

                }

                // The start key is only read while the prompt is visible, so pressing it during
                // loading does nothing.
                if (PressK.activeInHierarchy && Input.GetKeyUp(CustomControl.StartBattle))
                {
                    BattleStarted = true;

                    PressK.SetActive(false);
                }

            }
        }

        if(!CompanyAI.ChuckError)
        {

            if (Input.GetKeyUp(KeyCode.Escape) && !HelpMessage.activeInHierarchy)
            {

                // Escape is ignored while the help message is showing.
                Menu.gameObject.SetActive(!Menu.gameObject.activeInHierarchy);

                // The cursor locks whenever the menu has just closed and unlocks when it opens.
                Screen.lockCursor = !Menu.gameObject.activeInHierarchy;

                ms2.enabled = !Menu.gameObject.activeInHierarchy;

                if (ms.transform.parent != ms2.transform)
                {
                    // Leaves the enabled flag unchanged when it is already off, auto cinematic is
                    // active and the menu just closed. Closing the menu therefore doesn't turn it
                    // back on during auto mode.
                    if (!(ms.enabled == false && AutoCinematic.AutoActive == true && Menu.activeInHierarchy == false))
                    {
                        ms.enabled = !Menu.gameObject.activeInHierarchy;
                    }

                }


                // The slider flips on its own active state, not the menu's, so the two can drift
                // apart if one is changed elsewhere.
                Slider.SetActive(!Slider.gameObject.activeInHierarchy);

            }


        }
        else
        {
            // This runs every frame while the error flag is set, so Escape cannot reopen the menu.
            Menu.gameObject.SetActive(false);
            Screen.lockCursor = false;
            ms.enabled = false;
            Slider.SetActive(false);

            ChuckErr.SetActive(true);
            Time.timeScale = 0;
        }
        

        // The crosshair is hidden during auto cinematic and forced on when neither cinematic mode
        // is active. In manual cinematic mode it is left as Cini set it.
        if(AutoCinematic.AutoActive)
        {
            if(Cross.activeInHierarchy)
            {
                Cross.SetActive(false);
            }
        }
        else if (!Cinimatic)
        {
            if(!Cross.activeInHierarchy)
            {
                Cross.SetActive(true);
            }
        }

        

    }

    /// <summary>
    /// Toggles cinematic mode. Turning it off also turns off auto cinematic, and the crosshair is
    /// hidden exactly while cinematic mode is on.
    /// </summary>
    public void Cini()
    {
        Cinimatic = !Cinimatic;

        if(!Cinimatic)
        {
            AutoCinematic.AutoActive = false;
        }
 
        Cross.SetActive(!Cinimatic);

        isac = !Cinimatic;
    }

    /// <summary>
    /// Static fields outlive the scene, so they are reset here.
    /// </summary>
    void OnDestroy()
    {
        Ready = false;
        BattleStarted = false;
        Cinimatic = false;
    }

}
