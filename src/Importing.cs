/*
 * Loads character mods packaged as asset bundles and turns each imported character into a
 * rendered, selectable unit. Start reads the saved mod folder and the saved list of unsubscribed
 * folder names from PlayerPrefs. On the first run of the app it finds bundle files and starts one
 * WWW request for each. Update polls those requests, loads the first scene of each finished bundle
 * additively, and deletes lights and cameras on the following frame. Once nothing is pending, it
 * builds a CharacterRenderer for each entry in CharacterSetup.AllImportedDudes and refreshes the
 * BattleMenu. Static flags let other scripts change the unsubscribed list, and Update saves those
 * changes. Two mesh helpers wrap a plugin that simplifies a mesh to a target quality.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;
using System.IO;

/// <summary>
/// The component lives in a scene, but the imported characters, the loaded bundles and the
/// unsubscribed list are static. A later instance therefore skips detection and loading and only
/// rebuilds menus from what an earlier instance imported.
/// </summary>
public class Importing : MonoBehaviour {

	private void OnDestroy()
	{
	}

    [System.Serializable]
    public class MatShare
    {
        public Material mat;
        public List<Mesh> meshes;
    }

    public WWW Loaded;
    public string AssetName;
    public bool LoadAssets;
    public AssetBundle bundle;
    /// <summary>
    /// Full paths of the detected .unity3d files. DetectMods appends to this list without clearing
    /// it, and LoadMods requests every entry, so entries set in the inspector are loaded as well.
    /// </summary>
    public List<string> AllMods;
    /// <summary>
    /// Requests still in flight, one per bundle path. Update removes each request once it reports
    /// isDone.
    /// </summary>
    public List<WWW> LoadingMods;
    /// <summary>
    /// Bundles that have finished downloading but whose scene has not been loaded yet. Update
    /// empties this list as it loads each scene.
    /// </summary>
    public List<AssetBundle> AssetBundles;
    /// <summary>
    /// Every bundle whose scene has been loaded, with no duplicates. It is static, so it survives
    /// scene changes and later instances.
    /// </summary>
    public static List<AssetBundle> LoadedAssetBundles;
    /// <summary>
    /// Raised after a bundle scene is loaded. It is checked in Update before the bundle loop, so
    /// RemoveGarbage runs one frame after the additive load rather than in the same frame.
    /// </summary>
    bool ClearStuff = false;
    /// <summary>
    /// Becomes true once any bundle path is queued. LoadMods then hides the main UI behind the
    /// loading UI.
    /// </summary>
    public bool ModsDetected = false;
    public List<string> LoadedCharacters;
    public TheBattleMaker Library;

    public UnitCustomize Customs;
    /// <summary>
    /// Each imported character is moved to this position and rotation on the first setup pass,
    /// before it is hidden.
    /// </summary>
    public Transform ViewLocation;

    bool InitializeCharacters;
    /// <summary>
    /// A one-shot signal. Update handles it once, clears it, and then builds the characters and
    /// menus. Start raises it directly when an earlier instance has already loaded the mods.
    /// </summary>
    public bool DoneLoading = false;

    /// <summary>
    /// Set after the first SetCharacters call. Later calls skip positioning and renderer setup and
    /// only register menu entries again.
    /// </summary>
    public static bool AddedRender = false;

    /// <summary>
    /// One entry of the animation library. CharacterCopy supplies the clips, and the Animator
    /// controller when one exists. The integer fields hold fixed default slot numbers, with Idleid
    /// left at 0.
    /// </summary>
    [System.Serializable]
    public class HumanAnim
    {
        public CharacterRenderer CharacterCopy;
        public int Idleid;
        public int Walkid = 1;
        public int Runid = 2;
        public int[] Attacksid = new int[] { 3, 4, 5 };
        public int Deathid = 6;

        public int Block = 12;
        public int Fallid = 13;
    }

    /// <summary>
    /// Indexed by a character's AnimationSettings.AnimationSet cast to int. Element k therefore
    /// serves the enum value k, and the array must be at least as long as the largest value used.
    /// </summary>
    public HumanAnim[] AnimationLibrary;
    public static HumanAnim[] AnimationLibraryStat;

    /// <summary>
    /// Holds the AnimationSet index of the character most recently set up, as cast in
    /// SetupCharacterRenderer.
    /// </summary>
    public int animtest;

    /// <summary>
    /// While true, Update never handles DoneLoading, so the characters and menus are not built.
    /// </summary>
    bool stop = false;

    static bool Loadedd = false;

    public BattleMenu bm;


    /// <summary>
    /// Opaque-tagged materials of imported characters get GIShader. Every other material gets
    /// GIShaderTrans.
    /// </summary>
    public Shader GIShader;
    public Shader GIShaderTrans;

    /// <summary>
    /// Shown while bundles load. Update hides it again and shows MainUi once loading is done.
    /// </summary>
    public GameObject LoadModsUi;
    public GameObject MainUi;

    /// <summary>
    /// Copied into the static soundRef in Start, so code without a reference to this component can
    /// reach it.
    /// </summary>
    public CompanyAI[] SoundRef;
    public static CompanyAI[] soundRef;

    // Use this for initialization
    void Start()
    {
		// Collects the file names of bundles whose request finished without producing an asset
		// bundle.
		ErrorMods = new List<string> ();
        UnSubbedFolders = new List<string>();
        // The saved folder comes from the "modlocation" key. An unset key yields string.Empty,
        // which selects the fallback below.
        modloc = PlayerPrefs.GetString("modlocation", string.Empty);
        Debug.Log("Loaded location is " + modloc);
        if (modloc == string.Empty)
        {
            // Falls back to the fixed Steam workshop content folder.
            modloc = "C:/Program Files (x86)/Steam/steamapps/workshop/content/616560";
            if (!Directory.Exists(modloc))
            {
                // If the fallback folder is also missing, the browse popup opens and the component
                // is disabled, so Update stops running. The rest of Start still runs, and
                // DetectMods then logs that no workshop folder was found.
                pop.StartBrowse();
                enabled = false;
            }
        }
        // Set to true whichever branch above was taken.
        SetLocation = true;
        LoadedAssets = new List<string>();


        // The saved value is a comma-separated list written by SaveSubbed. For example, "12,34,"
        // splits into "12", "34" and an empty tail, and the check below drops the tail.
        string unsub = PlayerPrefs.GetString("subbed",string.Empty);

        if(unsub.Length>0)
        {
            // ","[0] is the comma character, which String.Split takes as its separator.
            string[] split = unsub.Split(","[0]);
            for (int i = 0; i < split.Length; i++)
            {
                if (split[i] != string.Empty && split[i] != " ")
                {
                    UnSubbedFolders.Add(split[i]);
                }
            }
        }

        soundRef = SoundRef;
        AnimationLibraryStat = AnimationLibrary;
        DoneLoading = false;
        LoadingMods = new List<WWW>();
        // A null list means no instance has loaded mods yet in this run of the app. Only then are
        // folders scanned and requests started.
        if (CharacterSetup.AllImportedDudes == null)
        {
            CharacterSetup.AllImportedDudes = new List<CharacterSetup>();
            AssetBundles = new List<AssetBundle>();
            LoadedAssetBundles = new List<AssetBundle>();
            DetectMods();
            LoadMods();
            InitializeCharacters = true;
            // DetectMods and LoadMods only queue asynchronous requests and never touch this list,
            // so replacing it here leaves an empty list as before.
            CharacterSetup.AllImportedDudes = new List<CharacterSetup>();
            Loadedd = true;
        }
        else
        {
            // An earlier instance already imported the characters. Raising DoneLoading makes the
            // next Update rebuild the menus from them without reloading any bundle.
            AssetBundles = new List<AssetBundle>();
            InitializeCharacters = true;
            DoneLoading = true;
        }
    }
    public List<string> LoadedAssetNames;
    public static List<string> LoadedAssets;

    bool samename = false;
    string modname = "";
    public Image ErrorWindow;
    public Text ErrorLog;

    public static bool IsResponding = false;

	public static bool SetLocation = false;
    public string modloc;
    public SteamWorkshopBrowseExamplePopup pop;
    public List<string> ErrorMods;
    // Update is called once per frame
    void Update()
    {
        // Cleared at the start and end of every frame.
        IsResponding = false;
        // Another script sets fileid and then Subbed to re-enable a folder. The id is removed from
        // the unsubscribed list and saved. Both flags are cleared so each request is handled once.
        if(Subbed)
        {
            Subbed = false;
            UnSubbed = false;
            UnSubbedFolders.Remove(fileid);
            SaveSubbed();
        }

        // Adds fileid to the unsubscribed list without creating a duplicate, then saves. The
        // folder is skipped the next time DetectMods runs.
        if(UnSubbed)
        {
            if (!UnSubbedFolders.Contains(fileid))
            {
                UnSubbedFolders.Add(fileid);
            }
            Subbed = false;
            UnSubbed = false;
            SaveSubbed();
        }

        // Runs once per DoneLoading signal. The characters are built first, AddedRender is marked,
        // the UIs are swapped, and then the BattleMenu is refreshed in the order shown. When
        // samename is set, the error window names the mod stored in modname.
        if (DoneLoading && !stop)
        {
            DoneLoading = false;
            SetCharacters();
            AddedRender = true;
            LoadModsUi.SetActive(false);
            MainUi.SetActive(true);
            bm.UpdateMenuLibrary();
            bm.AddCustomSection();
            bm.UpdateUnitSubs();
            bm.LoadLast();
            if (samename)
            {
                samename = false ;
                ErrorWindow.gameObject.SetActive(true);
                ErrorLog.text = "Error importing mod: "+modname+".  Conflicting name with another mod!";
            }
        }

        // Polls each request. A finished request with a bundle moves that bundle to the
        // AssetBundles queue. One without a bundle is logged and recorded in ErrorMods.
        for (int i = 0; i < LoadingMods.Count; i++)
        {
            if (LoadingMods[i].isDone)
            {
                if (LoadingMods[i].assetBundle != null)
                {
                    AssetBundles.Add(LoadingMods[i].assetBundle);
                }
                else
                {
                    // The failed bundle is named by the last path-separated part of its URL.
                    string[] split = LoadingMods[i].url.Split(Path.DirectorySeparatorChar);
                    Debug.LogError("Mod could not be loaded: " + split[split.Length - 1]);
                    ErrorMods.Add(split[split.Length - 1]);
                }
                LoadingMods.RemoveAt(i);
                // When the last request fails and no bundle waits, loading is done as well.
                if (AssetBundles.Count <= 0 && LoadingMods.Count <= 0)
                {
                    DoneLoading = true;
                }
            }
        }

        if (ClearStuff)
        {
            RemoveGarbage();
            ClearStuff = false;
        }
        // Each mod bundle must contain at least one scene, because the first scene path returned
        // is loaded additively. The bundle then leaves the queue.
        if (AssetBundles.Count > 0)
        {
            for (int i = 0; i < AssetBundles.Count; i++)
            {
                string[] levelPath = AssetBundles[i].GetAllScenePaths();
                Application.LoadLevelAdditive(levelPath[0]);
                // Records the bundle once, even if it is queued again.
                if (!LoadedAssetBundles.Contains(AssetBundles[i]))
                {
                    LoadedAssetBundles.Add(AssetBundles[i]);
                }
                AssetBundles.RemoveAt(i);
                // When this load empties both the queue and the pending requests, DoneLoading is
                // raised. The DoneLoading check sits above this loop in Update, so it is handled
                // on the next frame.
                if (AssetBundles.Count <= 0 && LoadingMods.Count <= 0)
                {
                    {
                        DoneLoading = true;
                        Debug.Log("All Mods loaded to memory");
                    }
                }
                // Makes the next frame destroy the lights and cameras that the newly loaded scene
                // brings in.
                ClearStuff = true;
            }
        }
        IsResponding = false;
    }
    /// <summary>
    /// Loops over every imported character. On the first pass only, it poses the character at
    /// ViewLocation, hides it, and gives it a CharacterRenderer if it has none. On every pass, it
    /// files the character under "Modded Units" and appends a ModdedUnit with its name and setup to
    /// the static BattleMenu.ModdedUnits.
    /// </summary>
    void SetCharacters()
    {
        for (int i = 0; i < CharacterSetup.AllImportedDudes.Count; i++)
        {
            if (!AddedRender)
            {
                CharacterSetup.AllImportedDudes[i].transform.position = ViewLocation.position;
                CharacterSetup.AllImportedDudes[i].transform.rotation = ViewLocation.rotation;
                CharacterSetup.AllImportedDudes[i].gameObject.SetActive(false);

                UnitCustomize.CharacterView newlook = new UnitCustomize.CharacterView();


                // The component check keeps a second renderer off a character that already has
                // one.
                if (!CharacterSetup.AllImportedDudes[i].gameObject.GetComponent<CharacterRenderer>())
                {
                    SetupCharacterRenderer(i);
                }
            }

            BattleMenu.ModdedUnit newMod = new BattleMenu.ModdedUnit();
            CharacterSetup.AllImportedDudes[i].UnitCategory = "Modded Units";
            newMod.Category = "Modded Units";
            newMod.Name = CharacterSetup.AllImportedDudes[i].UnitName;
            newMod.RiggedCharacter = CharacterSetup.AllImportedDudes[i];
            BattleMenu.ModdedUnits.Add(newMod);
        }
    }

    /// <summary>
    /// Builds the CharacterRenderer for character i. The Mecanim Animator is used when present,
    /// otherwise the legacy Animation. The method then fills the clip table, either from the
    /// library or from custom clips, and swaps the material shaders. LOD 0 groups every mesh by
    /// material. The last LOD slot holds the meshes flagged for distant rendering, optionally
    /// recolored to a flat average colour.
    /// </summary>
    void SetupCharacterRenderer(int i)
    {

        GameObject CharacterToAnimate = new GameObject();

        if (CharacterSetup.AllImportedDudes[i].CharacterAnimator)
        {
            CharacterToAnimate = CharacterSetup.AllImportedDudes[i].CharacterAnimator.gameObject;

            // AlwaysAnimate keeps the animator evaluating even when no camera sees the character.
            CharacterSetup.AllImportedDudes[i].CharacterAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        }
        else
        {
            CharacterToAnimate = CharacterSetup.AllImportedDudes[i].CharacterAnimationLegacy.gameObject;
            CharacterSetup.AllImportedDudes[i].CharacterAnimationLegacy.cullingType = AnimationCullingType.AlwaysAnimate;
        }

        // The AnimationSet enum is cast to int and used as the index into AnimationLibrary below.
        animtest = (int)CharacterSetup.AllImportedDudes[i].AnimationSettings.AnimationSet;
        CharacterRenderer Render = new CharacterRenderer();

        // The renderer goes onto the same object that holds the animator, in both branches.
        if (CharacterSetup.AllImportedDudes[i].CharacterAnimator)
        {
            Render = CharacterSetup.AllImportedDudes[i].CharacterAnimator.gameObject.AddComponent<CharacterRenderer>();
        }
        else
        {
            Render = CharacterSetup.AllImportedDudes[i].CharacterAnimationLegacy.gameObject.AddComponent<CharacterRenderer>();
        }

        if (!CharacterSetup.AllImportedDudes[i].AnimationSettings.UseCustomAnimations)
        {
            // Without custom animations, the character reuses the clip set of the library
            // character picked by AnimationSet, and its controller when it has an Animator.
            if (CharacterSetup.AllImportedDudes[i].CharacterAnimator)
            {
                CharacterSetup.AllImportedDudes[i].CharacterAnimator.runtimeAnimatorController = AnimationLibrary[animtest].CharacterCopy.gameObject.GetComponent<Animator>().runtimeAnimatorController;
            }
            Render.CopyAnims = AnimationLibrary[animtest].CharacterCopy;
        }

        Render.KeepMeshesActive = false;


        Render.TheDude = new CharacterRenderer.Character();
        Render.TheDude.CharacterName = CharacterSetup.AllImportedDudes[i].UnitName;

        if (CharacterSetup.AllImportedDudes[i].CharacterAnimator)
        {
            Render.TheDude.CharacterAnimatorMec = CharacterSetup.AllImportedDudes[i].CharacterAnimator;
        }
        else
        {
            Render.TheDude.CharacterAnimator = CharacterSetup.AllImportedDudes[i].CharacterAnimationLegacy;
        }

        // Two LOD slots are used. Index 0 is full detail, grouped by material. The last index is
        // the single-group distant LOD.
        Render.TheDude.CharacterMeshLOD = new CharacterRenderer.SkinnedRenderers[2];
        // A one-slot placeholder, replaced by the full table when custom animations are used.
        Render.TheDude.Animations = new CharacterRenderer.SolidAnimation[1];
        Render.MyRandMats = new CharacterRenderer.RandomMaterials[0];

        if (CharacterSetup.AllImportedDudes[i].AnimationSettings.UseCustomAnimations)
        {
            // The base of 8 counts Idle, Walk, Run, Death and four crossfades. attackNum starts at
            // 1 for Attack1. For example, with Attack2 and Block enabled, newLen = 8 + 1 + 2 = 11,
            // and slots 0 to 10 run Idle, Walk, Run, Attack, Attack2, Block, Death, then the four
            // crossfades.
            int newLen = 8;
            int attackNum = 1;
            if (CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Attack2Optional)
            {
                attackNum++;
            }
            if (CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Attack3Optional)
            {
                attackNum++;
            }
            if (CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Attack4Optional)
            {
                attackNum++;
            }
            if (CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.BlockOptional)
            {
                newLen++;
            }
            newLen += attackNum;
            Render.TheDude.Animations = new CharacterRenderer.SolidAnimation[newLen];

            Render.TheDude.Animations[0] = new CharacterRenderer.SolidAnimation();
            Render.TheDude.Animations[0].FrameRate = 60;
            Render.TheDude.Animations[0].TheAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Idle;
            Render.TheDude.Animations[0].AnimationName = "Idle";
            Render.TheDude.Animations[0].AnimationsToCross = new Vector2[1];
            // Each cross entry pairs a clip index with a crossfade slot counted from the end of
            // the array. Length-4 is Idletowalk, Length-3 Walktoidle, Length-2 Walktorun and
            // Length-1 Runtowalk, so the entries stay valid however many optional clips are
            // present.
            Render.TheDude.Animations[0].AnimationsToCross[0] = new Vector2(1, Render.TheDude.Animations.Length - 3);

            Render.TheDude.Animations[1] = new CharacterRenderer.SolidAnimation();
            Render.TheDude.Animations[1].FrameRate = 60;
            Render.TheDude.Animations[1].TheAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Walk;
            Render.TheDude.Animations[1].AnimationName = "Walk";
            Render.TheDude.Animations[1].AnimationsToCross = new Vector2[2];
            Render.TheDude.Animations[1].AnimationsToCross[0] = new Vector2(0, Render.TheDude.Animations.Length - 4);
            Render.TheDude.Animations[1].AnimationsToCross[1] = new Vector2(2, Render.TheDude.Animations.Length - 1);

            Render.TheDude.Animations[2] = new CharacterRenderer.SolidAnimation();
            Render.TheDude.Animations[2].FrameRate = 60;
            Render.TheDude.Animations[2].TheAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Run;
            Render.TheDude.Animations[2].AnimationName = "Run";
            Render.TheDude.Animations[2].AnimationsToCross = new Vector2[1];
            Render.TheDude.Animations[2].AnimationsToCross[0] = new Vector2(1, Render.TheDude.Animations.Length - 2);

            // startnum tracks the next free slot after Attack1. The optional attacks, Block, Death
            // and the crossfades are written from here, so each enabled optional clip pushes the
            // ones after it one slot further.
            int startnum = 4;

            Render.TheDude.Animations[3] = new CharacterRenderer.SolidAnimation();
            // Attack, Block and Death clips play at 40 frames per second. Idle, Walk, Run and the
            // crossfades play at 60.
            Render.TheDude.Animations[3].FrameRate = 40;
            Render.TheDude.Animations[3].TheAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Attack1;
            Render.TheDude.Animations[3].AnimationName = "Attack";
            if (CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Attack2Optional)
            {
                Render.TheDude.Animations[4] = new CharacterRenderer.SolidAnimation();
                Render.TheDude.Animations[4].FrameRate = 40;
                // The optional fields hold the clips themselves. The if above only tests that the
                // clip is assigned, and the same value is stored as the animation.
                Render.TheDude.Animations[4].TheAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Attack2Optional;
                Render.TheDude.Animations[4].AnimationName = "Attack2";
                startnum++;
            }
            if (CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Attack3Optional)
            {
                Render.TheDude.Animations[startnum] = new CharacterRenderer.SolidAnimation();
                Render.TheDude.Animations[startnum].FrameRate = 40;
                Render.TheDude.Animations[startnum].TheAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Attack3Optional;
                Render.TheDude.Animations[startnum].AnimationName = "Attack3";
                startnum++;
            }
            if (CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Attack4Optional)
            {
                Render.TheDude.Animations[startnum] = new CharacterRenderer.SolidAnimation();
                Render.TheDude.Animations[startnum].FrameRate = 40;
                Render.TheDude.Animations[startnum].TheAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Attack4Optional;
                Render.TheDude.Animations[startnum].AnimationName = "Attack4";
                startnum++;
            }
            if (CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.BlockOptional)
            {
                Render.TheDude.Animations[startnum] = new CharacterRenderer.SolidAnimation();
                Render.TheDude.Animations[startnum].FrameRate = 40;
                Render.TheDude.Animations[startnum].TheAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.BlockOptional;
                Render.TheDude.Animations[startnum].AnimationName = "Block";
                startnum++;
            }

            // Death lands on the first slot after the optional clips. That is slot 6 in the
            // Attack2-and-Block example, or slot 4 when no optional clip is set.
            Render.TheDude.Animations[startnum] = new CharacterRenderer.SolidAnimation();
            Render.TheDude.Animations[startnum].FrameRate = 40;
            Render.TheDude.Animations[startnum].TheAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Death;
            Render.TheDude.Animations[startnum].AnimationName = "Death";

            startnum++;
            // Each crossfade blends FromAnimation into TheAnimation over 0.2 seconds.
            Render.TheDude.Animations[startnum] = new CharacterRenderer.SolidAnimation();
            Render.TheDude.Animations[startnum].FrameRate = 60;
            Render.TheDude.Animations[startnum].IsCrossFade = true;
            Render.TheDude.Animations[startnum].CrossFadeTime = 0.2f;
            Render.TheDude.Animations[startnum].FromAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Idle;
            Render.TheDude.Animations[startnum].TheAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Walk;
            Render.TheDude.Animations[startnum].AnimationName = "Idletowalk";
            startnum++;
            Render.TheDude.Animations[startnum] = new CharacterRenderer.SolidAnimation();
            Render.TheDude.Animations[startnum].FrameRate = 60;
            Render.TheDude.Animations[startnum].IsCrossFade = true;
            Render.TheDude.Animations[startnum].CrossFadeTime = 0.2f;
            Render.TheDude.Animations[startnum].FromAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Walk;
            Render.TheDude.Animations[startnum].TheAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Idle;
            Render.TheDude.Animations[startnum].AnimationName = "Walktoidle";
            startnum++;
            Render.TheDude.Animations[startnum] = new CharacterRenderer.SolidAnimation();
            Render.TheDude.Animations[startnum].FrameRate = 60;
            Render.TheDude.Animations[startnum].IsCrossFade = true;
            Render.TheDude.Animations[startnum].CrossFadeTime = 0.2f;
            Render.TheDude.Animations[startnum].FromAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Walk;
            Render.TheDude.Animations[startnum].TheAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Run;
            Render.TheDude.Animations[startnum].AnimationName = "Walktorun";
            startnum++;
            Render.TheDude.Animations[startnum] = new CharacterRenderer.SolidAnimation();
            Render.TheDude.Animations[startnum].FrameRate = 60;
            Render.TheDude.Animations[startnum].IsCrossFade = true;
            Render.TheDude.Animations[startnum].CrossFadeTime = 0.2f;
            Render.TheDude.Animations[startnum].FromAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Run;
            Render.TheDude.Animations[startnum].TheAnimation = CharacterSetup.AllImportedDudes[i].AnimationSettings.CustomAnimationSettings.Walk;
            Render.TheDude.Animations[startnum].AnimationName = "Runtowalk";
            // After this last increment, startnum equals Animations.Length. In the 11-slot example
            // it ends at 11, which confirms that every slot was filled.
            startnum++;
        }

        // The shaders are changed on the materials themselves, according to their RenderType tag.
        // "Opaque" gets GIShader, and any other value gets GIShaderTrans.
        for (int j = 0; j < CharacterSetup.AllImportedDudes[i].Meshes.UniqueMaterials.Count; j++)
        {
            if (CharacterSetup.AllImportedDudes[i].Meshes.UniqueMaterials[j].GetTag("RenderType", true, string.Empty) == "Opaque")
            {
                CharacterSetup.AllImportedDudes[i].Meshes.UniqueMaterials[j].shader = GIShader;

            }
            else
            {
                CharacterSetup.AllImportedDudes[i].Meshes.UniqueMaterials[j].shader = GIShaderTrans;
            }

        }

        // Keeps the character alive across scene loads, so the static list still points at live
        // objects when a later instance reuses it.
        DontDestroyOnLoad(CharacterSetup.AllImportedDudes[i].gameObject);

        int uniqueMats = CharacterSetup.AllImportedDudes[i].Meshes.UniqueMaterials.Count;

        // LOD 0 gets one group per unique material, each starting with empty skin and solid
        // arrays.
        Render.TheDude.CharacterMeshLOD[0] = new CharacterRenderer.SkinnedRenderers();
        Render.TheDude.CharacterMeshLOD[0].CharacterMeshs = new CharacterRenderer.SkinnedMeshes[uniqueMats];
        for (int j = 0; j < Render.TheDude.CharacterMeshLOD[0].CharacterMeshs.Length; j++)
        {
            Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[j] = new CharacterRenderer.SkinnedMeshes();
            Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[j].CombineSkins = new SkinnedMeshRenderer[0];
            Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[j].CombineSolids = new Renderer[0];
            Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[j].RenderAllMaterials = true;
        }

        // Each skinned mesh is reset to local position zero and unit scale, then appended to the
        // group named by its MaterialRef. MaterialRef must be a valid index into UniqueMaterials.
        // Appending copies the group into an array one longer, so [A, B] plus C becomes [A, B, C].
        for (int j = 0; j < CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes.Length; j++)
        {
            CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[j].Skinned.gameObject.transform.localPosition = Vector3.zero;
            CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[j].Skinned.gameObject.transform.localScale = new Vector3(1, 1, 1);
            int materialref = CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[j].MaterialRef;
            SkinnedMeshRenderer[] combineInstanceArrays = new SkinnedMeshRenderer[Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[materialref].CombineSkins.Length + 1];
            combineInstanceArrays[Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[materialref].CombineSkins.Length] = CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[j].Skinned;
            for (int k = 0; k < Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[materialref].CombineSkins.Length; k++)
            {
                combineInstanceArrays[k] = Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[materialref].CombineSkins[k];
            }
            Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[materialref].CombineSkins = combineInstanceArrays;
        }

        // Solid meshes are appended the same way. Any group that receives a solid is marked
        // SolidsDominateMaterial.
        for (int j = 0; j < CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes.Length; j++)
        {
            int materialref = CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[j].MaterialRef;
            Renderer[] combineInstanceArrays = new Renderer[Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[materialref].CombineSolids.Length + 1];
            combineInstanceArrays[Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[materialref].CombineSolids.Length] = CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[j].Solid;
            for (int k = 0; k < Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[materialref].CombineSolids.Length; k++)
            {
                combineInstanceArrays[k] = Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[materialref].CombineSolids[k];
            }
            Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[materialref].SolidsDominateMaterial = true;
            Render.TheDude.CharacterMeshLOD[0].CharacterMeshs[materialref].CombineSolids = combineInstanceArrays;
        }



        // With the two-slot array this is 1, the last slot, which holds the distant LOD.
        int uniqueLODs = Render.TheDude.CharacterMeshLOD.Length - 1;


        int totalSkinnedMeshes = CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes.Length;

        // Collects the indices of the skinned meshes flagged for the distant LOD. The solid loop
        // below does the same for solids.
        List<int> ActiveSkinpositions = new List<int>();
        for (int j = 0; j < CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes.Length; j++)
        {
            if (CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[j].DistanceLod.RenderToDistantLod)
            {
                ActiveSkinpositions.Add(j);
            }
        }

        int totalSolidMeshes = CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes.Length;

        List<int> ActiveSolidpositions = new List<int>();
        for (int j = 0; j < CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes.Length; j++)
        {
            if (CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[j].DistanceLod.RenderToDistantLod)
            {
                ActiveSolidpositions.Add(j);
            }
        }

        // The distant LOD is one group holding every flagged mesh, whatever its material.
        Render.TheDude.CharacterMeshLOD[uniqueLODs] = new CharacterRenderer.SkinnedRenderers();
        Render.TheDude.CharacterMeshLOD[uniqueLODs].CharacterMeshs = new CharacterRenderer.SkinnedMeshes[1];
        Render.TheDude.CharacterMeshLOD[uniqueLODs].CharacterMeshs[0] = new CharacterRenderer.SkinnedMeshes();
        Render.TheDude.CharacterMeshLOD[uniqueLODs].CharacterMeshs[0].CombineSkins = new SkinnedMeshRenderer[ActiveSkinpositions.Count];
        Render.TheDude.CharacterMeshLOD[uniqueLODs].CharacterMeshs[0].CombineSolids = new Renderer[ActiveSolidpositions.Count];
        Render.TheDude.CharacterMeshLOD[uniqueLODs].CharacterMeshs[0].RenderAllMaterials = true;
        for (int j = 0; j < ActiveSkinpositions.Count; j++)
        {
            int meshIndex = ActiveSkinpositions[j];
            GameObject MeshToAdd = CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].Skinned.gameObject;
            // A supplied low-resolution mesh replaces the full one in the distant LOD. It first
            // takes the full mesh's local scale.
            if (CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].DistanceLod.LowResMeshRecommended)
            {
                CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].DistanceLod.LowResMeshRecommended.transform.localScale = CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].Skinned.transform.localScale;
                MeshToAdd = CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].DistanceLod.LowResMeshRecommended.gameObject;
            }

            // With no low-resolution mesh, the full mesh's object is cloned under the same parent
            // and scale. The recolor below then changes only the distant copy and leaves LOD 0
            // unchanged.
            if (CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].DistanceLod.UseDistanceLodColor)
            {
                if (!CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].DistanceLod.LowResMeshRecommended)
                {
                    Transform Parents = MeshToAdd.transform.parent;
                    Vector3 scales = MeshToAdd.transform.localScale;
                    MeshToAdd = Instantiate(MeshToAdd, MeshToAdd.transform.position, MeshToAdd.transform.rotation);
                    MeshToAdd.transform.parent = Parents;
                    MeshToAdd.transform.localScale = scales;
                }

                // The shared mesh is duplicated so the bundle's mesh asset is not modified. Every
                // vertex of the copy is painted with one colour, and that copy is assigned back.
                Mesh m = Instantiate(MeshToAdd.GetComponent<SkinnedMeshRenderer>().sharedMesh);

                Color[] col = new Color[m.vertices.Length];
                // RGB is capped at 0.9 and alpha carries Metallic, and the capped values are
                // written back into DistanceLod.AverageColor. For example, (1.0, 0.5, 0.95) with
                // Metallic 0.3 becomes (0.9, 0.5, 0.9, 0.3).
                CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].DistanceLod.AverageColor.r = Mathf.Min(0.9f, CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].DistanceLod.AverageColor.r);
                CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].DistanceLod.AverageColor.g = Mathf.Min(0.9f, CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].DistanceLod.AverageColor.g);
                CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].DistanceLod.AverageColor.b = Mathf.Min(0.9f, CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].DistanceLod.AverageColor.b);
                CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].DistanceLod.AverageColor.a = CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].DistanceLod.Metallic;
                for (int k = 0; k < m.vertices.Length; k++)
                {
                    col[k] = CharacterSetup.AllImportedDudes[i].Meshes.SkinnedMeshes[meshIndex].DistanceLod.AverageColor;
                }
                m.colors = col;
                m.RecalculateTangents();
                MeshToAdd.GetComponent<SkinnedMeshRenderer>().sharedMesh = m;
            }
            Render.TheDude.CharacterMeshLOD[uniqueLODs].CharacterMeshs[0].CombineSkins[j] = MeshToAdd.GetComponent<SkinnedMeshRenderer>();
        }

        for (int j = 0; j < ActiveSolidpositions.Count; j++)
        {
            int meshIndex = ActiveSolidpositions[j];
            GameObject MeshToAdd = CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].Solid.gameObject;
            if (CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].DistanceLod.LowResMeshRecommended)
            {
                MeshToAdd = CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].DistanceLod.LowResMeshRecommended.gameObject;
            }

            if (CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].DistanceLod.UseDistanceLodColor)
            {
                // The mesh copy is taken from the original object's filter before any clone is
                // made. When a clone is made below, the copy is assigned to the clone, so the
                // original keeps its own mesh.
                Mesh m = Instantiate(MeshToAdd.GetComponent<MeshFilter>().mesh);

                if (!CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].DistanceLod.LowResMeshRecommended)
                {
                    Transform Parent = MeshToAdd.transform.parent;
                    Vector3 scales = MeshToAdd.transform.localScale;
                    MeshToAdd = Instantiate(CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].Solid.gameObject, CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].Solid.transform.position, CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].Solid.transform.rotation);
                    MeshToAdd.transform.parent = Parent;
                    MeshToAdd.transform.localScale = scales;
                }
                Debug.Log("Color applied");

                Color[] col = new Color[m.vertices.Length];
                // The same cap and alpha rule as for skinned meshes is applied to the solid's
                // stored AverageColor.
                CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].DistanceLod.AverageColor.r = Mathf.Min(0.9f, CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].DistanceLod.AverageColor.r);
                CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].DistanceLod.AverageColor.g = Mathf.Min(0.9f, CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].DistanceLod.AverageColor.g);
                CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].DistanceLod.AverageColor.b = Mathf.Min(0.9f, CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].DistanceLod.AverageColor.b);
                CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].DistanceLod.AverageColor.a = CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].DistanceLod.Metallic;
                for (int k = 0; k < col.Length; k++)
                {
                    col[k] = CharacterSetup.AllImportedDudes[i].Meshes.SolidMeshes[meshIndex].DistanceLod.AverageColor;
                }
                m.colors = col;
                m.RecalculateTangents();
                MeshToAdd.GetComponent<MeshFilter>().mesh = m;

			
            }
            // The distant group's entry j points at whichever object the steps above settled on:
            // the original, the low-resolution substitute, or the recolored clone.
            Render.TheDude.CharacterMeshLOD[uniqueLODs].CharacterMeshs[0].CombineSolids[j] = MeshToAdd.GetComponent<Renderer>();
        }

        // The switch distance grows with size: 15 * (0.5 + 0.5 * (height + width) / 1.8). When
        // height + width is 1.8 it gives 15. A size of 2.7 gives 15 * 1.25 = 18.75, and a size of
        // 0 gives the minimum of 7.5.
        Render.TheDude.CharacterMeshLOD[uniqueLODs].LODDistance = 15 * (0.5f + (0.5f * ((CharacterSetup.AllImportedDudes[i].CharacterHeight + CharacterSetup.AllImportedDudes[i].CharacterWidth) / 1.8f)));
    }

    SkinnedMeshRenderer[] adskin(SkinnedMeshRenderer[] skn, SkinnedMeshRenderer skn2)
    {
        return skn;
    }

    /// <summary>
    /// Runs one frame after each additive mod-scene load. It destroys every light except one and
    /// every camera except two, chosen only by GameObject name, so renaming those objects would get
    /// them destroyed too. FindObjectsOfType returns only active objects, so inactive lights and
    /// cameras are left alone.
    /// </summary>
    void RemoveGarbage()
    {
        Light[] lights = FindObjectsOfType(typeof(Light)) as Light[];
        foreach (Light light in lights)
        {
            if (light.gameObject.name != "THESUN1r5")
            {
                Destroy(light.gameObject);
            }
        }
        Camera[] cameras = FindObjectsOfType(typeof(Camera)) as Camera[];

        foreach (Camera camera in cameras)
        {
            if (camera.gameObject.name != "MENUCAM1n3" && camera.gameObject.name != "GICAM")
            {
                Destroy(camera.gameObject);
            }
        }
    }

    /// <summary>
    /// Subbed and UnSubbed are request flags for Update, acting on the folder id in fileid.
    /// </summary>
    public static bool Subbed = false;
    public static bool UnSubbed = false;
    public static string fileid;

    /// <summary>
    /// Workshop folder names, each the last segment of a folder path, that DetectMods skips. The
    /// list is persisted as comma-separated text under "subbed".
    /// </summary>
    public static List<string> UnSubbedFolders;



    /// <summary>
    /// Builds the list of folders to scan. The built-in "Character Mods" folder under streaming
    /// assets is always first, at index 0, followed by each workshop subfolder that is not
    /// unsubscribed. Every file in those folders whose last dot-separated part is "unity3d" is
    /// queued in AllMods. The part before that extension goes into LoadedAssetNames.
    /// </summary>
    void DetectMods()
    {
        List<DirectoryInfo> ModFolders = new List<DirectoryInfo>();
        ModFolders.Add(new DirectoryInfo(Application.streamingAssetsPath + "/Character Mods"));
        string ModFolder = modloc;
        if (Directory.Exists(ModFolder))
        {
            string[] allfiles = Directory.GetDirectories(ModFolder);
            Debug.Log("Found Steam mods");
            for (int j = 0; j < allfiles.Length; j++)
            {
                bool skipping = false;
                // The last segment after splitting on the platform directory separator is the
                // folder's own name, which is what UnSubbedFolders stores.
                string[] split = allfiles[j].Split(Path.DirectorySeparatorChar);
                for (int i = 0; i < UnSubbedFolders.Count; i++)
                {
                    if (UnSubbedFolders[i] == split[split.Length-1])
                    {
                        // A skipped folder's name is still added to LoadedAssets.
                        LoadedAssets.Add(split[split.Length - 1]);
                        skipping = true;
                    }
                }
                if (!skipping)
                {
                    ModFolders.Add(new DirectoryInfo(allfiles[j]));
                }
            }
        }
        else
        {
            Debug.Log("failed to find steam mods");
        }

        for(int i=0; i<ModFolders.Count; i++)
        {
            // GetFiles with no arguments lists only this folder's own files, so bundles in nested
            // subfolders are not found.
            FileInfo[] allFiles = ModFolders[i].GetFiles();
            for (int j = 0; j < allFiles.Length; j++)
            {
                // Only the last two dot-separated parts matter. "Knight.unity3d" yields the name
                // "Knight", while "a.b.unity3d" yields "b". A name without a dot is skipped.
                string[] splitt = allFiles[j].Name.Split("."[0]);
                if (splitt.Length < 2)
                {
                    continue;
                }
                bool nope = false;
                // Two bundle names are excluded, and only in the built-in folder at index 0.
                if (i == 0)
                {
                    if (splitt[splitt.Length - 2] == "babe23" || splitt[splitt.Length - 2] == "Undead Cop")
                    {
                        nope = true;
                    }
                }
                if (splitt[splitt.Length - 1] == "unity3d" && !nope)
                {
                    AllMods.Add(allFiles[j].Directory.ToString() + "/" + allFiles[j].Name);
                    ModsDetected = true;
                    LoadedAssetNames.Add(splitt[splitt.Length - 2]);
                }
            }
        }
    }
    /// <summary>
    /// Starts one asynchronous request per path in AllMods. The version number is random in the
    /// range 0 to 99999, for example 0.42 gives 42000. Because of that, a cached copy from an
    /// earlier request is usually not matched and the file is read again. When any path was queued,
    /// the loading UI replaces the main UI until Update finishes.
    /// </summary>
    void LoadMods()
    {
        for (int i = 0; i < AllMods.Count; i++)
        {
            LoadingMods.Add(
                WWW.LoadFromCacheOrDownload("file:///" + AllMods[i], (int)(UnityEngine.Random.value * 100000))
                );
            ModsDetected = true;
        }
        if (ModsDetected)
        {
            LoadModsUi.SetActive(true);
            MainUi.SetActive(false);
        }
    }

    /// <summary>
    /// Simplifies a mesh in place to the given quality through the plugin. If the plugin fails to
    /// start, the mesh is left unchanged and the method returns. Otherwise the vertices, triangles,
    /// normals, UVs and per-submesh triangles are passed in and the result is written back on
    /// success. The plugin is shut down at the end of each call, so each call handles a single
    /// mesh.
    /// </summary>
    void ReduceMesh(Mesh meshFilter, float quality, bool ApplyColor, Color col)
    {
        if (meshFilter != null)
        {
            Debug.Log("Reducing mesh..");

            if (!CruncherPluginManagerr.Startup(string.Empty))
            {
                return;
            }

            // Pass the mesh over to the plugin
            CruncherIO cruncherIO = new CruncherIO();
            cruncherIO.vertices = meshFilter.vertices;
            cruncherIO.triangles = meshFilter.triangles;
            cruncherIO.normals = meshFilter.normals;
            cruncherIO.uv0s = meshFilter.uv;
            cruncherIO.subMeshTriangles = new int[meshFilter.subMeshCount][];
            for (int i = 0; i < cruncherIO.subMeshTriangles.Length; i++)
            {
                cruncherIO.subMeshTriangles[i] = meshFilter.GetTriangles(i);
            }

            // Configure the pipeline input
            CruncherMeshConfiguration meshConfig = new CruncherMeshConfiguration();
            meshConfig.joinVertices = true;
            meshConfig.joinNormals = true;
            meshConfig.recalculateNormals = true;
            meshConfig.removeTJunctions = true;
            meshConfig.joinUvs = true;
            int pipelineInputId = CruncherPluginManagerr.AddMesh(cruncherIO, meshConfig);

            // Adjust the data...
            CruncherAdjustment adjustment = new CruncherAdjustment();
            adjustment.type = CruncherAdjustment.Type.TargetQuality;
            adjustment.quality = quality;
            bool success = CruncherPluginManagerr.AdjustMeshes(adjustment);

            if (success)
            {
                // ...and retrieve the resulting mesh data from the plugin
                cruncherIO = CruncherPluginManagerr.RetrieveMesh(pipelineInputId, true, false);
                // The geometry arrays are replaced wholesale from the plugin output. The colour
                // array below is sized to the new vertex count.
                meshFilter.triangles = cruncherIO.triangles;
                meshFilter.vertices = cruncherIO.vertices;
                meshFilter.normals = cruncherIO.normals;
                meshFilter.uv = cruncherIO.uv0s;

                if (ApplyColor)
                {
                    Debug.Log("Color applied");

                    Color[] colors = new Color[cruncherIO.vertices.Length];
                    // col is a copy of a struct, so zeroing its alpha here does not affect the
                    // caller. For example, (0.2, 0.4, 0.6, 1) is painted as (0.2, 0.4, 0.6, 0).
                    col.a = 0;
                    for (int i = 0; i < cruncherIO.vertices.Length; i++)
                    {
                        colors[i] = col;
                    }
                    meshFilter.colors = colors;
                }

                // Tangents and bounds are rebuilt for the new geometry. Normals are then
                // recomputed from it, replacing the ones the plugin returned.
                meshFilter.RecalculateTangents();
                meshFilter.RecalculateBounds();
                meshFilter.RecalculateNormals();

                Debug.Log(base.gameObject.name + " with quality " + quality + " yields a mesh with " + cruncherIO.vertices.Length + " vertices.");
            }

            // Shutdown the plugin interface, freeing up memory and allowing us to restart the plugin afterwards
            CruncherPluginManagerr.Shutdown();
        }
    }
    /// <summary>
    /// Follows the same pipeline as ReduceMesh, but the bone weights travel to the plugin and back,
    /// so the reduced mesh can still be skinned.
    /// </summary>
    void ReduceSkinnedMesh(Mesh meshFilter, float quality, bool ApplyColor, Color col)
    {
        if (meshFilter != null)
        {
            if (!CruncherPluginManagerr.Startup(string.Empty))
            {
                return;
            }

            // Pass the mesh over to the plugin
            CruncherIO cruncherIO = new CruncherIO();
            cruncherIO.vertices = meshFilter.vertices;
            cruncherIO.triangles = meshFilter.triangles;
            cruncherIO.normals = meshFilter.normals;
            cruncherIO.boneWeights = meshFilter.boneWeights;
            cruncherIO.uv0s = meshFilter.uv;
            cruncherIO.subMeshTriangles = new int[meshFilter.subMeshCount][];
            for (int i = 0; i < cruncherIO.subMeshTriangles.Length; i++)
            {
                cruncherIO.subMeshTriangles[i] = meshFilter.GetTriangles(i);
            }

            // Configure the pipeline input
            CruncherMeshConfiguration meshConfig = new CruncherMeshConfiguration();
            meshConfig.joinVertices = true;
            meshConfig.joinNormals = true;
            meshConfig.recalculateNormals = true;
            meshConfig.removeTJunctions = true;
            meshConfig.joinUvs = true;
            int pipelineInputId = CruncherPluginManagerr.AddMesh(cruncherIO, meshConfig);

            // Adjust the data...
            CruncherAdjustment adjustment = new CruncherAdjustment();
            adjustment.type = CruncherAdjustment.Type.TargetQuality;
            adjustment.quality = quality;
            bool success = CruncherPluginManagerr.AdjustMeshes(adjustment);

            if (success)
            {
                // ...and retrieve the resulting mesh data from the plugin
                cruncherIO = CruncherPluginManagerr.RetrieveMesh(pipelineInputId, true, false);
                meshFilter.triangles = cruncherIO.triangles;
                meshFilter.vertices = cruncherIO.vertices;
                meshFilter.normals = cruncherIO.normals;
                meshFilter.boneWeights = cruncherIO.boneWeights;
                meshFilter.uv = cruncherIO.uv0s;

                meshFilter.RecalculateTangents();
                meshFilter.RecalculateBounds();
                meshFilter.RecalculateNormals();

                Debug.Log(base.gameObject.name + " with quality " + quality + " yields a mesh with " + cruncherIO.vertices.Length + " vertices.");
            }

            // Shutdown the plugin interface, freeing up memory and allowing us to restart the plugin afterwards
            CruncherPluginManagerr.Shutdown();
        }
    }

    /// <summary>
    /// Writes each id followed by a comma, so ["12", "34"] becomes "12,34,". Start splits this text
    /// and drops the empty tail. An empty list saves a zero-length value, which Start skips.
    /// </summary>
    public static void SaveSubbed()
    {
        string text = string.Empty;
        for (int i = 0; i < UnSubbedFolders.Count; i++)
        {
            text += UnSubbedFolders[i];
            text += ",";
        }
        PlayerPrefs.SetString("subbed", text);
    }

    /// <summary>
    /// Adds the id without a duplicate and saves immediately, unlike the UnSubbed flag, which waits
    /// for the next Update.
    /// </summary>
    public static void SaveUnSubbed(string sub)
    {
        if (!UnSubbedFolders.Contains(sub))
        {
            UnSubbedFolders.Add(sub);
        }
        string text = string.Empty;
        for (int i = 0; i < UnSubbedFolders.Count; i++)
        {
            text += UnSubbedFolders[i];
            text += ",";
        }
        PlayerPrefs.SetString("subbed", text);
    }
    /// <summary>
    /// Removes the id if it is present, then saves the rest. An id not in the list leaves the saved
    /// text as it was.
    /// </summary>
    public static void SaveNewSubbed(string sub)
    {
        UnSubbedFolders.Remove(sub);
        string text = string.Empty;
        for (int i = 0; i < UnSubbedFolders.Count; i++)
        {
            text += UnSubbedFolders[i];
            text += ",";
        }
        PlayerPrefs.SetString("subbed", text);
    }

    /// <summary>
    /// Marks every subfolder of the fixed workshop path as unsubscribed and saves the list. It does
    /// not use modloc. Splitting on a backslash isolates the folder name only when the returned
    /// paths use backslashes. The change takes effect only the next time DetectMods runs, which
    /// happens in a Start where no characters are loaded yet.
    /// </summary>
    public void SetAllInactive()
    {
        List<DirectoryInfo> ModFolders = new List<DirectoryInfo>();
        ModFolders.Add(new DirectoryInfo(Application.streamingAssetsPath + "/Character Mods"));
        string ModFolder = "C:/Program Files (x86)/Steam/steamapps/workshop/content/616560";
        if (Directory.Exists(ModFolder))
        {
            string[] allfiles = Directory.GetDirectories(ModFolder);
            for (int j = 0; j < allfiles.Length; j++)
            {
                string[] split = allfiles[j].Split("\\"[0]);
                if (!UnSubbedFolders.Contains(split[split.Length-1]))
                {
                    UnSubbedFolders.Add(split[split.Length - 1]);
                }
            }
        }
        SaveSubbed();
    }
}
