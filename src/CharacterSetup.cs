/*
 * Holds the editable setup of one character unit: naming strings, animator references, the
 * renderers to use with their distance-LOD options, combat stats, animation choice and voice
 * settings, mostly as nested serializable classes shown in the inspector. With ExecuteInEditMode
 * its lifecycle callbacks also run in the editor. Start registers the instance in the static
 * AllImportedDudes list when that list exists and records the melee and ranged flags. OnDestroy
 * clears the static imported flag, and OnDrawGizmos outlines the character's size.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CharacterSetup : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance; within this class it is only cleared, and
    /// destroying any one instance clears it for all of them.
    /// </summary>
    public static bool imported;

    /// <summary>
    /// Snapshots of UnitStats.Melee and UnitStats.Ranged taken in Start.
    /// </summary>
    bool lastMelee;
    bool lastRanged;

    public string UnitCategory = "Medieval";
    public string UnitName = "New Soldier";
    public string ModName = "Modded Character";

    public Animator CharacterAnimator;
    public Animation CharacterAnimationLegacy;

    public CharacterMeshes Meshes;

    [System.Serializable]
    public class CharacterMeshes
    {
        public SkinnedMesh[] SkinnedMeshes;
        public SolidMesh[] SolidMeshes;

        [HideInInspector]
        public Material SharedMat;
        [HideInInspector]
        public List<Material> UniqueMaterials;
    }
    [System.Serializable]
    public class SkinnedMesh
    {
        public SkinnedMeshRenderer Skinned;
        [HideInInspector]
        public int MaterialRef;
        public DistanceLodSkinned DistanceLod;
    }
    [System.Serializable]
    public class SolidMesh
    {
        public Renderer Solid;
        [HideInInspector]
        public int MaterialRef;
        public DistanceLod DistanceLod;
    }
    /// <summary>
    /// Melee and Ranged are separate flags, so a unit can have both, either or neither set.
    /// </summary>
    [System.Serializable]
    public class Stats
    {
        public int Health = 150;
        public int Damage = 35;
        public float AttackRange = 1.4f;
        public float AttackSpeedTime = 0.75f;
        public float AttackBreakTime = 0.5f;

        public bool Melee = true;
        public bool Ranged = false;
        public bool FourLegs = false;

        public float MaxMoveSpeed = 3.6f;

        public RangedStuff RangedSettings;
        public float MeleeBlockChance = 0f;
        public float HitForce;

        public Ability Abilities;
    }
    [System.Serializable]
    public class Ability
    {
        public bool SplashDamage;
        public bool Infect;
        public bool ChuckMode;

    }
    [System.Serializable]
    public class DistanceLod
    {
        public Renderer LowResMeshRecommended;
        public bool UseDistanceLodColor;
        public Color AverageColor;
        public float Metallic;
        public bool RenderToDistantLod = true;
    }
    /// <summary>
    /// Mirrors DistanceLod field for field except that the low-resolution mesh is a
    /// SkinnedMeshRenderer, matching SkinnedMesh entries; both default RenderToDistantLod to true.
    /// </summary>
    [System.Serializable]
    public class DistanceLodSkinned
    {
        public SkinnedMeshRenderer LowResMeshRecommended;
        public bool UseDistanceLodColor;
        public Color AverageColor;
        public float Metallic;
        public bool RenderToDistantLod = true;
    }

    public Stats UnitStats;

    public Animations AnimationSettings;
    [System.Serializable]
    public class Animations
    {
        public DefAnim AnimationSet;
        public bool UseCustomAnimations;
        public CustomAnimations CustomAnimationSettings;
    }
    public enum DefAnim
    {
        SwordFighterHumanoid,
        ArcherHumanoid,
        AssaultRifleHumanoid,
        DualWieldingHumanoid,
        UnarmedHumanoid
    }
    [System.Serializable]
    public class CustomAnimations
    {
        public AnimationClip Idle;
        public AnimationClip Walk;
        public AnimationClip Run;
        public AnimationClip Death;
        public AnimationClip Attack1;
        public AnimationClip Attack2Optional;
        public AnimationClip Attack3Optional;
        public AnimationClip Attack4Optional;
        public AnimationClip BlockOptional;
    }

    [System.Serializable]
    public class RangedStuff
    {
        public Projectile RangedProjectile;
        public float AccuracyPercent = 80;
    }
    public enum Projectile
    {
        Arrow,
        Rock,
        Bullet,
        Laser,
        LaserArtillery
    }

    [System.Serializable]
    public class SoundSettings
    {
        public Voices Voices;

        public bool EnableCustomVoices;
        public AudioClip[] CustomInBattleVoices;
        public AudioClip[] CustomDeathVoices;
    }
    public enum Voices
    {
        None,
        Englishman,
        RomanSoldier,
        Spartan,
        Santa,
        Ww2American,
        Ww2German,
        Chicken,
        Penguin,
        TRex,
        Zombie,
        EvilSpirit,


    }

   [HideInInspector]
    public string errorlog = string.Empty;
    [HideInInspector]
    public int lastlengthsk;
    [HideInInspector]
    public int lastlengthsl;
    /// <summary>
    /// Start appends to this list only when it is non-null; this class never creates it, so
    /// instances started while it is null stay unregistered.
    /// </summary>
    public static List<CharacterSetup> AllImportedDudes;
    void OnDestroy()
    {
        imported = false;
    }
    [HideInInspector]
    public GameObject CharacterPrefab;
    bool MissingMeshes;
    void Start()
    {

        if (AllImportedDudes != null)
        AllImportedDudes.Add(this);

        // Start dereferences UnitStats, so it must be assigned before Start runs.
        lastMelee = UnitStats.Melee;
        lastRanged = UnitStats.Ranged;
    }



    void Update()
    {
           
        
    }
    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        // The box uses CharacterWidth for both x and z, and its centre is lifted by half the
        // height so its base sits on the transform position: with the defaults it spans 0.4 by 1.7
        // by 0.4 units, from the pivot up to 1.7 above it.
        Vector3 SZ = new Vector3(CharacterWidth, CharacterHeight, CharacterWidth);
        Vector3 pos = transform.position;
        pos.y += CharacterHeight / 2;
        Gizmos.DrawWireCube(pos, SZ);

    }




    [HideInInspector]
    public bool Error;

    public float CharacterHeight = 1.7f;
    public float CharacterWidth = 0.4f;


    bool swordFighterHumanoid;
    bool archerHumanoid;
    bool assaultRifleHumanoid;
    bool dualWieldingHumanoid;
    bool unarmedHumanoid;
    bool custom;






    public SoundSettings soundSettings;





    /// <summary>
    /// ContextMenu adds an Export All entry to this component's inspector menu that calls this
    /// method.
    /// </summary>
    [ContextMenu("Export All")]
    public void ExportCharacter()
    {

    }





}
