/*
 * Runs the pre-battle setup screen. Each entry of PlayerBattle is one army slot whose dropdowns,
 * text fields and draggable map marker are rebuilt, scaled and saved here. StartBattle turns the
 * active slots into TheBattleMaker.Army entries and loads the chosen map scene asynchronously.
 * Start builds the map and category lists before LoadLast restores saved choices, because restored
 * indices are checked against those lists. Update resizes markers every frame and refreshes each
 * slot's Modded flag, which StartBattle reads. The object survives the scene load, and
 * OnLevelWasLoaded hands the army list to a copy of BattleLibrary before destroying the menu.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BattleMenu : MonoBehaviour
{
    /// <summary>
    /// One army slot's controls. Category option 0 means no army, and options from 1 map to
    /// BattleLibrary.CategoryLibrary[option - 1], with an optional trailing Custom option.
    /// </summary>
    [Serializable]
    public class UnitUI
    {
        public Dropdown category;
        public Dropdown unit;
        public Dropdown team;
        public Dropdown Orders;

        public InputField amount;
        public Image Army;
        public Image ArmyArrow;
        /// <summary>
        /// Category index seen when the unit list was last rebuilt. UpdateUnitSubs rebuilds only
        /// when the dropdown differs from it, and UpdateMenuLibrary sets it to -1 to force a
        /// rebuild.
        /// </summary>
        public int LastCat;
        public Color UnitColor;
        /// <summary>
        /// Rank ratio text, parsed as a float. 1.5 is the reset value, and UpdateScale divides one
        /// marker axis by it and multiplies the other.
        /// </summary>
        public InputField rank;
        /// <summary>
        /// Team and marker position recorded by UpdateMenuLibrary and restored when the slot is set
        /// back to None.
        /// </summary>
        public int StartingTeam;
        public Vector3 StartingPos;
        /// <summary>
        /// Set when the selected category's text is Custom; unit.value then indexes
        /// UnitCustomize.CustomUnits.
        /// </summary>
        public bool Custom;
        /// <summary>
        /// Team recorded at the end of LoadLast and restored by ClearAll.
        /// </summary>
        public int DefaultTeam;
        /// <summary>
        /// Recomputed every frame by UpdateScale from whether the category text is Modded Units;
        /// StartBattle reads it.
        /// </summary>
        public bool Modded;
    }

    /// <summary>
    /// A rigged character registered under a category name. StartBattle finds it by matching both
    /// Category and Name against the slot's dropdown texts.
    /// </summary>
    [Serializable]
    public class ModdedUnit
    {
        public string Category;
        public string Name;
        public CharacterSetup RiggedCharacter;
    }

    [Serializable]
    public class UnitData
    {
        public int unit;
        public int team;
        public int amount;
        public int CloneCount;
    }

    /// <summary>
    /// Map used for marker scaling and world placement; only ChangeMap assigns it.
    /// </summary>
    public MapData MapDat;

    public Image MapImage;
    /// <summary>
    /// Selectable maps. GenerateMaps lists them in this order, so MapSel.value indexes this array
    /// directly.
    /// </summary>
    public MapData[] MapsDat;

    public string SelectedMap = "DesertCity";

    /// <summary>
    /// Template whose category and unit libraries fill the dropdowns. OnLevelWasLoaded instantiates
    /// a copy of its GameObject and keeps that copy in BattleMaker.
    /// </summary>
    public TheBattleMaker BattleLibrary;
    public TheBattleMaker BattleMaker;

    public Dropdown MapSel;
    public Dropdown Weather;
    public Dropdown TimeD;

    public UnitUI[] PlayerBattle;
    /// <summary>
    /// Armies built by StartBattle and handed to the instantiated battle maker after the scene
    /// loads.
    /// </summary>
    public List<TheBattleMaker.Army> bl;
    /// <summary>
    /// Set once a scene load starts, so OnLevelWasLoaded knows to set up the battle.
    /// </summary>
    private bool FindBattle;
    private bool Loaded;
    public GameObject[] LoadMenus;
    private AsyncOperation asyn;
    public Text LoadTxt;
    public GameObject MusicPlayer;
    /// <summary>
    /// Seconds left to show the NotEnough message; Update counts it down and toggles the text.
    /// </summary>
    private float nttimer;
    public Text NotEnough;

    /// <summary>
    /// Modded characters offered in the menus; Start resets it to an empty list.
    /// </summary>
    public static List<ModdedUnit> ModdedUnits;

    /// <summary>
    /// Order matters here. ChangeMap sets MapDat, which UpdateScale needs from the first Update.
    /// UpdateMenuLibrary builds the category options before LoadLast checks saved indices against
    /// their count. DontDestroyOnLoad keeps the menu alive into the battle scene so
    /// OnLevelWasLoaded can run.
    /// </summary>
    private void Start()
    {
        ModdedUnits = new List<ModdedUnit>();
        Resources.UnloadUnusedAssets();
        GC.Collect();
        Time.timeScale = 1;

        ChangeMap();
        GenerateMaps();
        DontDestroyOnLoad(gameObject);
        UpdateMenuLibrary();
        LoadLast();
    }

    private void Update()
    {
        if (nttimer > 0)
        {
            nttimer -= Time.deltaTime;
            if (!NotEnough.gameObject.activeInHierarchy)
            {
                NotEnough.gameObject.SetActive(true);
            }
        }
        else
        {
            if (NotEnough.gameObject.activeInHierarchy)
            {
                NotEnough.gameObject.SetActive(false);
            }
        }


        DontDestroyOnLoad(gameObject);

        UpdateScale();

        if (LoadTxt && asyn != null)
        {
            // Shows progress plus ten percent, so a progress of 0.5 reads Loading.. 60%.
            LoadTxt.text = "Loading.. " + (int) (asyn.progress*100f + 10f) + "%";
        }
    }

    /// <summary>
    /// Checks that the slots hold at least two teams, converts each active slot (category above 0
    /// and amount above 0) into an army, and starts loading the selected map scene. Amount and rank
    /// texts go through int.Parse and float.Parse, which throw on text that isn't a number.
    /// </summary>
    public void StartBattle()
    {
        Loaded = true;
        bl = new List<TheBattleMaker.Army>();
        // Weather option 0 means random: it stores -1 and turns on random generation. Option n
        // stores n - 1 as a fixed weather.
        WeatherGenerator.StaticWeather = Weather.value - 1;
        DayNightCycle.SetTime = true;
        DayNightCycle.TimeSet = TimeD.value;

        if (Weather.value > 0)
        {
            WeatherGenerator.GenerateRandom = false;
        }
        else
        {
            WeatherGenerator.GenerateRandom = true;
        }

        var Battlecheck = false;
        var lasteam = -1;
        var teamCheck = 0;

        // Counts changes of team between consecutive active slots rather than distinct teams, so
        // teams 0,1,0 give 3 and teams 0,0 give 1. A result of 1 or 0 blocks the battle.
        for (int i = 0; i < PlayerBattle.Length; i++)
        {
            if (PlayerBattle[i].category.value > 0)
            {
                if (int.Parse(PlayerBattle[i].amount.text) > 0)
                {
                    if (PlayerBattle[i].team.value != lasteam)
                    {
                        teamCheck++;
                        lasteam = PlayerBattle[i].team.value;
                    }
                }
            }
        }
        if (teamCheck > 1)
        {
            Battlecheck = true;
        }
        else
        {
            // Update shows this message for 3.4 seconds.
            nttimer = 3.4f;
            NotEnough.text = "Battle Requires At Least 2 Competing Teams.";
        }

        if (Battlecheck)
        {
            for (int i = 0; i < PlayerBattle.Length; i++)
            {
                if (PlayerBattle[i].category.value > 0)
                {
                    if (int.Parse(PlayerBattle[i].amount.text) > 0)
                    {
                        var item = new TheBattleMaker.Army();

                        for (int Lm = 0; Lm < LoadMenus.Length; Lm++)
                        {
                            LoadMenus[Lm].SetActive(true);
                        }

                        // Modded slots that aren't custom keep this placeholder id of 4; the real
                        // character is attached through item.Modded below.
                        var unitId = 4;

                        if (PlayerBattle[i].Custom)
                        {
                            Debug.Log("unit is custom");
                            unitId = UnitCustomize.CustomUnits[PlayerBattle[i].unit.value].LibraryId;
                        }

                        if (!PlayerBattle[i].Modded)
                        {
                            if (PlayerBattle[i].Custom)
                            {
                                unitId = UnitCustomize.CustomUnits[PlayerBattle[i].unit.value].LibraryId;
                            }
                            else
                            {
                                unitId =
                                    BattleLibrary.CategoryLibrary[PlayerBattle[i].category.value - 1].Units[
                                        PlayerBattle[i].unit.value];
                            }
                        }

                        var teamColor = -1;

                        var sameUnitSlots = 0;

                        // Gives repeated units distinct colour indices. sameUnitSlots counts every
                        // active slot with the same unit id, this one included, and teamColor
                        // counts those before it. With the same unit in slots 0, 2 and 3, slot 0
                        // gets 0, slot 2 gets 1 and slot 3 gets 2. A unit used in only one slot
                        // keeps -1.
                        for (int L = 0; L < PlayerBattle.Length; L++)
                        {
                            if (PlayerBattle[L].category.value > 0)
                            {
                                if (int.Parse(PlayerBattle[L].amount.text) > 0)
                                {
                                    // Resolves the other slot's id with the same rules as unitId,
                                    // so modded slots also compare using the placeholder 4.
                                    var otherUnitId = 4;

                                    if (PlayerBattle[L].Custom)
                                    {
                                        otherUnitId = UnitCustomize.CustomUnits[PlayerBattle[L].unit.value].LibraryId;
                                    }
                                    else if (!PlayerBattle[L].Modded)
                                    {
                                        otherUnitId =
                                            BattleLibrary.CategoryLibrary[PlayerBattle[L].category.value - 1].Units[
                                                PlayerBattle[L].unit.value];
                                    }

                                    if (unitId == otherUnitId)
                                    {
                                        sameUnitSlots++;

                                        if (L < i)
                                        {
                                            if (teamColor == -1)
                                            {
                                                teamColor = 0;
                                            }
                                            teamColor++;
                                        }
                                    }
                                }
                            }
                        }
                        if (sameUnitSlots > 1)
                        {
                            if (teamColor == -1)
                            {
                                teamColor = 0;
                            }
                        }

                        item.TeamColor = teamColor;

                        Debug.Log("Unit chosen: " + unitId);


                        item.Team = PlayerBattle[i].team.value;

                        item.Unit = unitId;
                        item.Amount = int.Parse(PlayerBattle[i].amount.text);

                        item.FrontRat = float.Parse(PlayerBattle[i].rank.text);


                        // Uses the label shown in the unit dropdown as the army name.
                        item.ArmyName = PlayerBattle[i].unit.options[PlayerBattle[i].unit.value].text;

                        if (PlayerBattle[i].Custom)
                        {
                            item.Custom = true;
                            item.CustomUnit = UnitCustomize.CustomUnits[PlayerBattle[i].unit.value];
                        }

                        // Orders option 1 means hold position; other options leave the default.
                        if (PlayerBattle[i].Orders.value == 1)
                        {
                            item.HoldPosition = true;
                        }

                        if (PlayerBattle[i].Modded)
                        {
                            var modid = -1;

                            // Matches on both category and unit text. If several entries match,
                            // the last one wins; with no match, item.Modded stays unset.
                            for (int m = 0; m < ModdedUnits.Count; m++)
                            {
                                if (ModdedUnits[m].Category ==
                                    PlayerBattle[i].category.options[PlayerBattle[i].category.value].text &&
                                    ModdedUnits[m].Name ==
                                    PlayerBattle[i].unit.options[PlayerBattle[i].unit.value].text)
                                {
                                    modid = m;
                                }
                            }

                            if (modid != -1)
                            {
                                item.Modded = ModdedUnits[modid].RiggedCharacter;
                            }
                        }

                        DragArmy marker = (DragArmy) PlayerBattle[i].Army.GetComponent("DragArmy");

                        // Scales the marker coordinates by MapWidth around the map centre on x and
                        // z. MapCord (0.25, -0.1) on a 1000-wide map centred at the origin gives
                        // (250, 0, -100).
                        var add = MapDat.CenterPos;

                        add.x += marker.MapCord.x*MapDat.MapWidth;
                        add.z += marker.MapCord.y*MapDat.MapWidth;


                        item.Position = add;
                        item.Rotation = new Vector3(0, 0, 0);
                        item.Rotation.y = marker.Facing;

                        bl.Add(item);
                    }
                }
            }

            if (bl.Count <= 0)
            {
                Debug.Log("No Units");
            }
            else
            {
                Debug.Log("Starting battle.. ");
                FindBattle = true;

                Application.backgroundLoadingPriority = ThreadPriority.High;
                // The scene comes from MapSel.value, while placement used MapDat, which follows
                // the dropdown only after ChangeMap has run.
                asyn = SceneManager.LoadSceneAsync(MapsDat[MapSel.value].SceneName);
            }
        }
    }

    /// <summary>
    /// Runs in the newly loaded scene because the menu object was kept alive; without FindBattle it
    /// does nothing.
    /// </summary>
    private void OnLevelWasLoaded(int lv)
    {
        Debug.Log("Weather is " + WeatherGenerator.StaticWeather);
        if (FindBattle)
        {
            FPSActivation.FpsModeActive = false;

            // Starts the shared renderer list empty for this scene.
            CharacterRenderer.AllCharacters = new List<CharacterRenderer.CharacterClass>();

            Debug.Log("Level Loaded, finding battle");
            var bObj =
                Instantiate(BattleLibrary.gameObject, new Vector3(0, 0, 0), transform.rotation);

            var MapCenter = MapDat.CenterPos;
            MapCenter.y += 20;




            BattleMaker = (TheBattleMaker) bObj.GetComponent("TheBattleMaker");

            Debug.Log(BattleMaker.transform.name + " instantiated");

            // The copy is activated before Armies and UnitLibrary are assigned, so its Awake and
            // OnEnable run without them. Both are set before its Start runs.
            bObj.SetActive(true);

            BattleMaker.Armies = bl;

            BattleMaker.UnitLibrary = BattleLibrary.UnitLibrary;


            var musicSource =
                Instantiate(MusicPlayer, new Vector3(0, 0, 0), transform.rotation);


            // Destroys the menu once the battle is handed over, so it doesn't carry on into later
            // scenes.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Rebuilds the unit list of each slot whose category changed since LastCat. Choosing None
    /// resets the slot to its starting position and team, rank 1.5 and amount 0, and hides its
    /// marker. Other categories show the marker, set a default amount and list the category's unit
    /// names, followed by any modded units registered under the same category text.
    /// </summary>
    public void UpdateUnitSubs()
    {
        for (int i = 0; i < PlayerBattle.Length; i++)
        {
            if (PlayerBattle[i].LastCat != PlayerBattle[i].category.value)
            {
                PlayerBattle[i].Custom = false;
                PlayerBattle[i].LastCat = PlayerBattle[i].category.value;
                PlayerBattle[i].unit.value = 0;
                PlayerBattle[i].unit.options.Clear();

                PlayerBattle[i].unit.options = new List<Dropdown.OptionData>();
                var noneOption = new Dropdown.OptionData();

                if (PlayerBattle[i].category.value == 0)
                {
                    noneOption.text = "None";
                    PlayerBattle[i].Army.rectTransform.localPosition = PlayerBattle[i].StartingPos;
                    PlayerBattle[i].team.value = PlayerBattle[i].StartingTeam;
                    PlayerBattle[i].rank.text = "" + 1.5f;
                    PlayerBattle[i].unit.options.Add(noneOption);
                    PlayerBattle[i].Army.gameObject.SetActive(false);
                    PlayerBattle[i].amount.text = "" + 0;
                }
                else
                {
                    PlayerBattle[i].Army.gameObject.SetActive(true);
                }
                PlayerBattle[i].unit.value = 1;
                PlayerBattle[i].Custom = false;

                if (PlayerBattle[i].category.value > PlayerBattle[i].category.options.Count - 1)
                {
                    PlayerBattle[i].category.value = PlayerBattle[i].category.options.Count;
                }

                if (PlayerBattle[i].category.options[PlayerBattle[i].category.value].text == "Custom")
                {
                    PlayerBattle[i].Custom = true;
                }


                var allowed = false;

                // Groups as (library category in range) or Custom, so a Custom option placed after
                // the library categories is still accepted.
                if ((PlayerBattle[i].category.value > 0) &&
                    (PlayerBattle[i].category.value - 1 < BattleLibrary.CategoryLibrary.Count) ||
                    PlayerBattle[i].Custom)
                {
                    if (PlayerBattle[i].Custom)
                    {
                        // Custom units start at 250; library categories use their StartingAmount.
                        PlayerBattle[i].amount.text = "" + 250;
                    }
                    else
                    {
                        PlayerBattle[i].amount.text =
                            "" + BattleLibrary.CategoryLibrary[PlayerBattle[i].category.value - 1].StartingAmount;
                    }


                    var count = 0;
                    if (PlayerBattle[i].Custom)
                    {
                        count = UnitCustomize.CustomUnits.Count;
                    }
                    else
                    {
                        count = BattleLibrary.CategoryLibrary[PlayerBattle[i].category.value - 1].Units.Count;
                    }

                    for (int o = 0; o < count; o++)
                    {
                        var unitOption = new Dropdown.OptionData();

                        var UnitName = string.Empty;

                        if (PlayerBattle[i].Custom)
                        {
                            UnitName = UnitCustomize.CustomUnits[o].Name;
                        }
                        else
                        {
                            // The category stores library indices, so names are read from
                            // UnitLibrary at those indices.
                            UnitName =
                                BattleLibrary.UnitLibrary[
                                    BattleLibrary.CategoryLibrary[PlayerBattle[i].category.value - 1].Units[o]].UnitName;
                        }

                        PlayerBattle[i].unit.captionText.text = UnitName;

                        unitOption.text = UnitName;
                        PlayerBattle[i].unit.options.Add(unitOption);
                        PlayerBattle[i].unit.value = o;
                    }

                    for (int m = 0; m < ModdedUnits.Count; m++)
                    {
                        if (PlayerBattle[i].category.options[PlayerBattle[i].category.value].text == ModdedUnits[m].Category)
                        {
                            Debug.Log("Modded unit added to " + ModdedUnits[m].Category);


                            var unitOption = new Dropdown.OptionData();

                            unitOption.text = ModdedUnits[m].Name;

                            // When m is 0, meaning the first entry of ModdedUnits, the option
                            // overwrites option 0 instead of being appended; later matches are
                            // appended.
                            if (m == 0)
                            {
                                PlayerBattle[i].unit.options[0] = unitOption;
                                PlayerBattle[i].unit.RefreshShownValue();
                                PlayerBattle[i].category.RefreshShownValue();
                            }
                            else
                            {
                                PlayerBattle[i].unit.options.Add(unitOption);
                            }
                        }
                    }
                }

                // Leaves the first unit selected, whatever value the loops above left.
                PlayerBattle[i].unit.value = 0;
            }
        }
    }

    /// <summary>
    /// Sizes each active slot's marker from its army's formation on the current map. The amount
    /// becomes a square side of (int)max(1, sqrt(amount)) + 1 soldiers, so 100 gives 11 and 0 gives
    /// 2. That side, times the prefab's Spacing and SpacingRanks, scaled by 1/(2 * MapWidth) and
    /// padded by two of those units, gives the marker's x and y.
    /// </summary>
    public void UpdateScale()
    {
        for (int i = 0; i < PlayerBattle.Length; i++)
        {
            if (PlayerBattle[i].category.value > 0)
            {
                DragArmy marker = (DragArmy) PlayerBattle[i].Army.GetComponent("DragArmy");

                var size = 1f/MapDat.MapWidth/2;
                var amount = int.Parse(PlayerBattle[i].amount.text);

                amount = (int) Mathf.Max(1, Mathf.Sqrt(amount)) + 1;

                var category = PlayerBattle[i].category.value;
                var unit = PlayerBattle[i].unit.value;


                var checkMod = false;
                PlayerBattle[i].Modded = false;

                // This is the only place that sets Modded, so StartBattle sees the flag as of the
                // last frame. For this category the prefab lookup uses the first unit.
                if (PlayerBattle[i].category.options[PlayerBattle[i].category.value].text == "Modded Units")
                {
                    PlayerBattle[i].Modded = true;
                    PlayerBattle[i].category.RefreshShownValue();
                    unit = 0;
                    checkMod = true;
                }

                if (category < 0)
                {
                    category = 0;
                }

                if (unit < 0)
                {
                    unit = 0;
                }

                var prefabAI = new CompanyAI();

                if (PlayerBattle[i].Custom)
                {
                    prefabAI =
                        (CompanyAI)
                            BattleLibrary.UnitLibrary[UnitCustomize.CustomUnits[unit].LibraryId].ArmyPrefab.GetComponent
                                ("CompanyAI");
                }
                else
                {
                    prefabAI =
                        (CompanyAI)
                            BattleLibrary.UnitLibrary[
                                BattleLibrary.CategoryLibrary[category - 1].Units[unit]].ArmyPrefab.GetComponent(
                                    "CompanyAI");
                }

                // With MapWidth 500 (size 0.001), a side of 11 and Spacing 2, width is 22 and x is
                // 0.022 + 0.002 = 0.024.
                float width = amount*prefabAI.Spacing;
                float height = amount*prefabAI.SpacingRanks;

                var x = (size*width) + size*2;
                var y = (size*height) + size*2;

                var Ranks = float.Parse(PlayerBattle[i].rank.text);

                // The ranks value trades depth for width: a higher rank value widens x and shrinks
                // y. marker.scale is the minimum marker size.
                PlayerBattle[i].Army.transform.localScale = new Vector3(Mathf.Max(marker.scale, y)/Ranks,
                    Mathf.Max(marker.scale, x)*Ranks, 1);
            }
        }
    }

    /// <summary>
    /// Restores the settings SaveLast wrote. Per-slot keys end with the slot number counted from 1,
    /// as cat1 or rank1. AddCustomSection and RefreshCustomUnits run first so a saved Custom
    /// category index exists. A saved category outside the option list is ignored, and a slot's
    /// other values are restored only when its category isn't None.
    /// </summary>
    public void LoadLast()
    {
        Debug.Log(PlayerPrefs.HasKey("cat0"));

        Weather.value = PlayerPrefs.GetInt("Weather", 0);
        TimeD.value = PlayerPrefs.GetInt("Time", 6);
        AddCustomSection();
        RefreshCustomUnits();
        for (int i = 0; i < PlayerBattle.Length; i++)
        {
            var ii = "" + (i + 1);
            var cat = "cat" + ii;
            var unit = "unit" + ii;
            var team = "team" + ii;
            var order = "order" + ii;
            var amount = "amount" + ii;
            var x = "x" + ii;
            var y = "y" + ii;
            var z = "zrot" + ii;
            var rank = "rank" + ii;
            var map = "map" + ii;

            if (PlayerPrefs.GetInt(cat, 0) < PlayerBattle[i].category.options.Count)
            {
                PlayerBattle[i].category.value = PlayerPrefs.GetInt(cat, 0);
            }

            if (PlayerBattle[i].category.value != 0)
            {
                // Matching LastCat to the restored category keeps UpdateUnitSubs from rebuilding
                // the slot and overwriting the restored unit and amount.
                PlayerBattle[i].LastCat = PlayerPrefs.GetInt(cat, 0);
                PlayerBattle[i].unit.value = PlayerPrefs.GetInt(unit, 0);
                PlayerBattle[i].team.value = PlayerPrefs.GetInt(team, PlayerBattle[i].team.value);
                PlayerBattle[i].Orders.value = PlayerPrefs.GetInt(order, 0);
                PlayerBattle[i].amount.text = "" + PlayerPrefs.GetInt(amount, 0);
                PlayerBattle[i].rank.text = "" + PlayerPrefs.GetFloat(rank, 1.5f);
                // Every slot stores the same map value, so the last slot that isn't None decides
                // the map.
                MapSel.value = PlayerPrefs.GetInt(map, 0);

                // Missing position and rotation keys fall back to the marker's current values;
                // only x, y and the z rotation are stored.
                var pos = new Vector3(PlayerPrefs.GetFloat(x, PlayerBattle[i].Army.rectTransform.localPosition.x),
                    PlayerPrefs.GetFloat(y, PlayerBattle[i].Army.rectTransform.localPosition.y),
                    PlayerBattle[i].Army.rectTransform.localPosition.z);
                PlayerBattle[i].Army.rectTransform.localPosition = pos;
                var rota = new Vector3(PlayerBattle[i].Army.rectTransform.localEulerAngles.x,
                    PlayerBattle[i].Army.rectTransform.localEulerAngles.y,
                    PlayerPrefs.GetFloat(z, PlayerBattle[i].Army.rectTransform.localEulerAngles.z));

                PlayerBattle[i].Army.rectTransform.localEulerAngles = rota;
            }
        }
        Debug.Log("Settings loaded" + PlayerBattle[0].category.value);

        // Records each slot's team for ClearAll and syncs LastCat with whatever category ended up
        // selected.
        for (int i = 0; i < PlayerBattle.Length; i++)
        {
            PlayerBattle[i].DefaultTeam = PlayerBattle[i].team.value;
            PlayerBattle[i].LastCat = PlayerBattle[i].category.value;
        }
    }

    /// <summary>
    /// Writes the same keys LoadLast reads, for every slot, including slots set to None. The amount
    /// and rank texts must parse as numbers.
    /// </summary>
    public void SaveLast()
    {
        PlayerPrefs.SetInt("Weather", Weather.value);
        PlayerPrefs.SetInt("Time", TimeD.value);

        for (int i = 0; i < PlayerBattle.Length; i++)
        {
            var ii = "" + (i + 1);
            var cat = "cat" + ii;
            var unit = "unit" + ii;
            var team = "team" + ii;
            var order = "order" + ii;
            var amount = "amount" + ii;
            var x = "x" + ii;
            var y = "y" + ii;
            var z = "zrot" + ii;
            var rank = "rank" + ii;
            var map = "map" + ii;

            PlayerPrefs.SetInt(cat, PlayerBattle[i].category.value);
            PlayerPrefs.SetInt(unit, PlayerBattle[i].unit.value);
            PlayerPrefs.SetInt(team, PlayerBattle[i].team.value);
            PlayerPrefs.SetInt(order, PlayerBattle[i].Orders.value);
            PlayerPrefs.SetInt(amount, int.Parse(PlayerBattle[i].amount.text));
            PlayerPrefs.SetFloat(x, PlayerBattle[i].Army.rectTransform.localPosition.x);
            PlayerPrefs.SetFloat(y, PlayerBattle[i].Army.rectTransform.localPosition.y);
            PlayerPrefs.SetFloat(z, PlayerBattle[i].Army.rectTransform.localEulerAngles.z);
            PlayerPrefs.SetFloat(rank, float.Parse(PlayerBattle[i].rank.text));
            PlayerPrefs.SetInt(map, MapSel.value);
        }
        Debug.Log("Settings saved " + PlayerBattle[0].category.value);
    }

    /// <summary>
    /// Rebuilds every slot's category list as None followed by the library category names, so
    /// option k stands for CategoryLibrary[k - 1], an index StartBattle, UpdateUnitSubs and
    /// UpdateScale rely on. Modded Units is left out when ModdedUnits is empty, which is always so
    /// when Start calls this right after clearing the list. For each listed category it also
    /// records the slot's starting team and position, sets LastCat to -1 so the next UpdateUnitSubs
    /// rebuilds the units, and paints the slot's controls and marker with UnitColor made fully
    /// opaque.
    /// </summary>
    public void UpdateMenuLibrary()
    {
        for (int i = 0; i < PlayerBattle.Length; i++)
        {
            var OldPick = PlayerBattle[i].unit.value;
            PlayerBattle[i].category.options.Clear();
            PlayerBattle[i].category.options.Add(new Dropdown.OptionData());
            PlayerBattle[i].category.options[0].text = "None";


            for (int o = 0; o < BattleLibrary.CategoryLibrary.Count; o++)
            {
                var skip = false;

                if (BattleLibrary.CategoryLibrary[o].CategoryName == "Modded Units" && ModdedUnits.Count <= 0)
                {
                    skip = true;
                }

                if (!skip)
                {
                    PlayerBattle[i].StartingTeam = PlayerBattle[i].team.value;
                    PlayerBattle[i].StartingPos = PlayerBattle[i].Army.rectTransform.localPosition;

                    PlayerBattle[i].LastCat = -1;

                    PlayerBattle[i].UnitColor.a = 1f;

                    PlayerBattle[i].team.image.color = PlayerBattle[i].UnitColor;

                    PlayerBattle[i].unit.image.color = PlayerBattle[i].UnitColor;

                    PlayerBattle[i].category.image.color = PlayerBattle[i].UnitColor;

                    PlayerBattle[i].Army.color = PlayerBattle[i].UnitColor;
                    PlayerBattle[i].ArmyArrow.color = PlayerBattle[i].UnitColor;

                    if (PlayerBattle[i].category.options.Count - 1 < BattleLibrary.UnitLibrary.Count)
                    {
                        PlayerBattle[i].category.options.Add(new Dropdown.OptionData());
                    }

                    PlayerBattle[i].category.options[o + 1].text = BattleLibrary.CategoryLibrary[o].CategoryName;
                }
            }
        }
    }

    /// <summary>
    /// Keeps a single Custom category at the end of each slot's list while
    /// UnitCustomize.CustomUnits has entries. With no entries, a trailing Custom option is removed,
    /// and a slot that had it selected falls back to None with unit 0.
    /// </summary>
    public void AddCustomSection()
    {
        if (UnitCustomize.CustomUnits.Count > 0)
        {
            for (int i = 0; i < PlayerBattle.Length; i++)
            {
                var check = false;
                for (int u = 0; u < PlayerBattle[i].category.options.Count; u++)
                {
                    if (PlayerBattle[i].category.options[u].text == "Custom")
                    {
                        check = true;
                    }
                }


                if (!check)
                {
                    PlayerBattle[i].category.options.Add(new Dropdown.OptionData());
                    PlayerBattle[i].category.options[PlayerBattle[i].category.options.Count - 1].text = "Custom";
                }
            }
        }
        else
        {
            Debug.Log("no custom detected");
            for (int i = 0; i < PlayerBattle.Length; i++)
            {
                if (PlayerBattle[i].category.options[PlayerBattle[i].category.options.Count - 1].text == "Custom")
                {
                    if (PlayerBattle[i].category.value == (PlayerBattle[i].category.options.Count - 1))
                    {
                        PlayerBattle[i].unit.value = 0;
                        PlayerBattle[i].category.value = 0;
                        PlayerBattle[i].Custom = false;
                    }

                    PlayerBattle[i].category.options.RemoveAt(PlayerBattle[i].category.options.Count - 1);
                }
            }
        }
    }

    /// <summary>
    /// For slots showing the Custom category, relists the unit options so option o names
    /// CustomUnits[o], the index StartBattle and UpdateScale read through unit.value.
    /// </summary>
    public void RefreshCustomUnits()
    {
        if (UnitCustomize.CustomUnits.Count > 0)
        {
            for (int i = 0; i < PlayerBattle.Length; i++)
            {
                if (PlayerBattle[i].category.options[PlayerBattle[i].category.value].text == "Custom")
                {
                    var OldPick = PlayerBattle[i].unit.value;
                    PlayerBattle[i].unit.options.Clear();

                    for (int o = 0; o < UnitCustomize.CustomUnits.Count; o++)
                    {
                        PlayerBattle[i].unit.options.Add(new Dropdown.OptionData());


                        PlayerBattle[i].unit.options[o].text = UnitCustomize.CustomUnits[o].Name;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets every slot to None with its default team, first order and rank 1.5. Amount and marker
    /// position are left to UpdateUnitSubs, which resets them if it runs and sees the category
    /// change to None.
    /// </summary>
    public void ClearAll()
    {
        for (int i = 0; i < PlayerBattle.Length; i++)
        {
            PlayerBattle[i].category.value = 0;
            PlayerBattle[i].unit.value = 0;
            PlayerBattle[i].team.value = PlayerBattle[i].DefaultTeam;
            PlayerBattle[i].Orders.value = 0;
            PlayerBattle[i].rank.text = "" + 1.5f;
        }
    }

    /// <summary>
    /// UpdateScale and StartBattle both take map width and centre from MapDat, so this must run
    /// after MapSel changes to keep placement in step with the loaded scene.
    /// </summary>
    public void ChangeMap()
    {
        MapDat = MapsDat[MapSel.value];

        MapImage.sprite = MapsDat[MapSel.value].MapSprite;
    }

    /// <summary>
    /// Lists maps in MapsDat order, so option i is MapsDat[i].
    /// </summary>
    private void GenerateMaps()
    {
        MapSel.options = new List<Dropdown.OptionData>();
        for (int i = 0; i < MapsDat.Length; i++)
        {
            MapSel.options.Add(new Dropdown.OptionData());
            MapSel.options[MapSel.options.Count - 1].text = MapsDat[i].MapName;
        }

        MapSel.RefreshShownValue();
    }
}
