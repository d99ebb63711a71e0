/*
 * Bakes every animation of one character rig into a series of static meshes per LOD at startup,
 * then draws many instances of that character each frame with Graphics.DrawMesh instead of
 * animating them. During the first Updates, Update poses the legacy Animation or Animator one
 * frame at a time, and LateUpdate bakes that pose through AddMeshFrame. This steps through
 * TheDude.Animations until this renderer's entry in the static AllCharacters list is marked
 * complete. After that, RenderAll walks the entry's CharacterTransform instances, advancing each
 * one's frame time and choosing its LOD and crossfade, and RenderMesh draws the baked frame with a
 * plain, random or highlight material. All renderers share AllCharacters and find their own entry
 * by the index myid taken in Start, so Awake must create the list before any Start appends to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterRenderer : MonoBehaviour
{
	/// <summary>
	/// When set, Awake copies this renderer's clip references, names, frame rates and crossfade
	/// settings into TheDude.Animations; baked meshes are not copied.
	/// </summary>
	public CharacterRenderer CopyAnims;
	/// <summary>
	/// Height added to Root's starting position, which LateUpdate pins Root to every frame.
	/// </summary>
	public float GroundBoost;
	public Transform Root;
	/// <summary>
	/// When true, changing animation never starts a crossfade.
	/// </summary>
	public bool NoCrossFades;
	/// <summary>
	/// When set, RenderMesh draws nothing and Update also calls RenderCombined after RenderAll.
	/// </summary>
	public bool CombineMeshes;
	/// <summary>
	/// When set, RenderAll skips advancing time, choosing LOD and starting crossfades, and draws
	/// each instance at its stored PlayTime and Lod.
	/// </summary>
	public bool DisableAnimation;
	/// <summary>
	/// With false, LOD choice and crowd sound totals are never refreshed, so each instance keeps
	/// its Lod.
	/// </summary>
	public bool TestDistance = true;
	public bool RenderAllCharacters = true;
	public int Layer;
	public int SpriteLod = -1;
	public int TotalCharactersRendering;
	public int FrameRate = 90;
	public float PlaySpeed = 1f;
	public bool CastShadows;
	/// <summary>
	/// Instances whose LOD index is above this never cast shadows; Start raises it to 99 at shadow
	/// quality 5.
	/// </summary>
	public int MaxShadowLOD;
	public Transform Cam;
	public Camera RenderToCam;
	/// <summary>
	/// When true, every draw goes only to RenderToCam and the highlight materials are never used.
	/// </summary>
	public bool OnlyRenderToCam;
	bool BakeComplete;

	[System.Serializable]
	public class RandomMaterials
	{
		public Material[] Materials;
		/// <summary>
		/// Filled in Awake with four copies per material, tinted red, green, yellow and white on
		/// the "select" color in that order, so material j's copies sit at j*4 to j*4+3.
		/// </summary>
		public Material[] Highlights;
	}

	[System.Serializable]
	public class BoneTrack
	{
		public Transform Bone;
		public List<Vector3> FramePositions;
	}

	public class FinalInstanced
	{
		public Mesh TheMesh;
		public Material mat;
		public Matrix4x4[] models;
		public int mcount;

	}

	/// <summary>
	/// One rig: the legacy Animation or Animator components posed during baking, its LOD mesh sets
	/// and its animation list; the second component of each pair plays the TheAnimation2 clips.
	/// </summary>
	[System.Serializable]
	public class Character
	{
		public string CharacterName;
		public Animation CharacterAnimator;
		public Animation CharacterAnimator2;
		public Animator CharacterAnimatorMec;
		public Animator CharacterAnimatorMec2;
		public SkinnedRenderers[] CharacterMeshLOD;
		public SolidAnimation[] Animations;
		public int RandomMaterialAmount;
	}
	/// <summary>
	/// One LOD level; Start scales LODDistance by GraphicsSettings.CharacterLOD, and RenderAll
	/// compares it with each instance's PlayerDistance.
	/// </summary>
	[System.Serializable]
	public class SkinnedRenderers
	{
		public SkinnedMeshes[] CharacterMeshs;
		public float LODDistance;
	}

	/// <summary>
	/// One drawable entry of a LOD. Its geometry comes from MMesh if set, else from CombineSkins
	/// and CombineSolids merged, else from baking CMesh; Start fills AllMaterials from the same
	/// source.
	/// </summary>
	[System.Serializable]
	public class SkinnedMeshes
	{
		public SkinnedMeshRenderer CMesh;
		public Renderer MMesh;
		public SkinnedMeshRenderer[] CombineSkins;
		public Vector3[] Offset;
		public bool SolidsDominateMaterial;
		public Renderer[] CombineSolids;
		public bool RenderAllMaterials;
		public bool SharedMat;
		public bool MergeSubs;
		public int[]  RenderMaterials;
		public Material[] AllMaterials;
		public Material[] Highlights;
		public bool UseRandomMaterial;
		public int MaterialCategory;

		public int RandomMat;
	}

	/// <summary>
	/// One clip to bake. Each AnimationsToCross pair holds a previous animation index in x and, in
	/// y, the index of the baked animation to play while fading from it.
	/// </summary>
	[System.Serializable]
	public class SolidAnimation
	{
		public string AnimationName;
		public AnimationClip FromAnimation;
		public AnimationClip FromAnimation2;
		public Vector2[] AnimationsToCross;
		public AnimationClip TheAnimation;
		public AnimationClip TheAnimation2;
		/// <summary>
		/// Baked frames, indexed as LOD[lod].Meshes[frame].Mesh[entry].
		/// </summary>
		public List<MeshFrames> LOD;
		public int FrameRate = 90;
		/// <summary>
		/// Set when this clip finishes baking; RenderMesh skips any frame at or above it.
		/// </summary>
		public int TotalFrames;
		public bool SaveLastFrame;
		/// <summary>
		/// IsCrossFade bakes only the fade portion; CrossPlayThrough bakes the whole clip, fading
		/// in at the start and out at the end.
		/// </summary>
		public bool IsCrossFade;
		public bool CrossPlayThrough;
		public float CrossFadeTime;
	}

	[System.Serializable]
	public class MeshFrames
	{
		public List<SubMeshes> Meshes;
	}

	/// <summary>
	/// Baked geometry for one frame of one LOD, one mesh per CharacterMeshs entry in the same
	/// order.
	/// </summary>
	[System.Serializable]
	public class SubMeshes
	{
		public List<Mesh> Mesh;
		public int MeshId;
	}
	public Character TheDude;
	public Transform SquadDir;
	public Material mat;
	public Vector2[] Frames;
	public bool Draw;
	public bool PlayRandom;
	public bool PlayAll;
	public List<Mesh> WalkCycle;
	public float currentwalk;
	bool gett;
	/// <summary>
	/// frames is the frame count of the clip being baked, f the frame being posed and an that
	/// clip's index.
	/// </summary>
	public int frames;
	public int f;
	public int an;
	/// <summary>
	/// Counts Updates; baking waits until it passes 4.
	/// </summary>
	int initalize;
	public bool renderall;
	public bool TestRender;
	public bool TestPlay;
	public int LodTest;
	public int AnimationTest;
	public float AnimationTestPlaySpeed = 1f;
	public float CurrentFrameTest;
	int myid;
	/// <summary>
	/// Set once the shared list exists, so later Awakes keep it; OnDestroy resets it when the last
	/// renderer goes.
	/// </summary>
	public static bool MadeList;
	public bool KeepMeshesActive;

	/// <summary>
	/// Per-instance state. RenderAll reads Animation, Speed, Loop, PlayOnce, Position and the
	/// highlight flags, and writes back PlayTime, Lod, LastAnimation and the crossfade fields.
	/// </summary>
	[System.Serializable]
	public class CharacterTransform
	{
		public Vector3 Position;
		public Vector3 FuturePosition;
		public Quaternion Rotation;
		public Matrix4x4[] mymat;
		public float CWidth;
		public float CWeight;
		public int GridPoint;
		public int LastGridPoint;

		public bool RenderCharacter;
		public bool IsFps;
		public int Lod;
		public int Animation;
		public int LastAnimation;
		public int LastCross;
		public int NextAnimation;
		public bool CrossFading;
		public int CrossFadeFrom;
		public int CrossFadeId;
		public bool AnimationLooped;
		public bool PlayingCross;
		public float OffSet;
		public bool StartOffset;
		public float Speed;
		public bool PlayOnce;
		public bool Loop;
		public bool Reset;
		public bool ApplyOffset;
		public float PlayTime;
		public float MaxPlay;
		public SpriteManager.Soldier Sold;
		public int LodTest;
		public float PlayerDistance;
		public List<Material> Materials;
		public int SelectedMaterial;
		public float CurrentGrav;
		public bool DeathOnLand;
		public bool Grounded;
		public RendererDisable[] RendererToDisable;
		public bool EnableDisabled;
		public Vector3 GroundNorm;
		public bool Groundmaxed;
		public bool IsPlayer;
		public bool AttackingPlayer;
	}

	/// <summary>
	/// For one LOD, the CharacterMeshs entry index that an instance hides while EnableDisabled is
	/// false.
	/// </summary>
	[System.Serializable]
	public class RendererDisable
	{
		public int Lod;
		public int Renderer;
	}
	/// <summary>
	/// One renderer's entry in AllCharacters; IsComplete turns true after the last clip is baked
	/// and gates all drawing.
	/// </summary>
	[System.Serializable]
	public class CharacterClass
	{
		public string CharacterName;
		public bool IsComplete;
		public List<CharacterTransform> CharacterRenders;
		public RandomMaterials[] RandMats;
	}

	/// <summary>
	/// One entry per renderer, found by that renderer's myid.
	/// </summary>
	public static List<CharacterClass> AllCharacters;
	// The renderers awake in the scene; the last one destroyed clears the shared list.
	public static int AwakeRenderers;
	static bool threaddone;
	float deltatime;
	Quaternion myrot;
	Vector3 myposs;
	public RandomMaterials[] MyRandMats;

	public GameObject Extras;

	void Awake()
	{
		// Counted here and decremented in OnDestroy, so the last renderer to go clears the shared
		// list.
		AwakeRenderers++;
		if (Extras)
		{
			Instantiate(Extras, transform.position, transform.rotation);
		}
		// With KeepMeshesActive, Update never hides the combine sources.
		if (KeepMeshesActive)
		{
			meshesdisabled = true;
		}

		scll = new Vector3(1, 1, 1);
		// Each tint is half the base color (white 0.4), with alpha set back to 1, because scaling
		// a Color also scales its alpha.
		rd = Color.red * .5f;
		rd.a = 1;
		grn = Color.green * .5f;
		grn.a = 1;
		wht = Color.white * .4f;
		wht.a = 1;
		yell = Color.yellow * .5f;
		yell.a = 1;

		for (int i = 0; i < MyRandMats.Length; i++)
		{
			MyRandMats[i].Highlights = new Material[MyRandMats[i].Materials.Length * 4];

			for (int j = 0; j < MyRandMats[i].Materials.Length; j++)
			{

				// Material j of a set owns slots j*4 to j*4+3; for j = 2 that is 8 red, 9 green,
				// 10 yellow and 11 white. RenderMesh indexes with SelectedMaterial*4 plus the same
				// offsets.
				int si = j * 4;
				MyRandMats[i].Highlights[si + 0] = new Material(MyRandMats[i].Materials[j]);
				MyRandMats[i].Highlights[si + 0].SetColor("select", rd);

				MyRandMats[i].Highlights[si + 1] = new Material(MyRandMats[i].Materials[j]);
				MyRandMats[i].Highlights[si + 1].SetColor("select", grn);

				MyRandMats[i].Highlights[si + 2] = new Material(MyRandMats[i].Materials[j]);
				MyRandMats[i].Highlights[si + 2].SetColor("select", yell);

				MyRandMats[i].Highlights[si + 3] = new Material(MyRandMats[i].Materials[j]);
				MyRandMats[i].Highlights[si + 3].SetColor("select", wht);

			}
		}

		props = new MaterialPropertyBlock();

		if (!RenderToCam)
		{
			RenderToCam = Camera.main;
		}

		if (CopyAnims)
		{
			// When this rig has fewer entries, the array is first replaced with blank ones so
			// every index copied below exists. If this rig has more, its extra entries stay as
			// they were.
			if (TheDude.Animations.Length < CopyAnims.TheDude.Animations.Length)
			{
				SolidAnimation[] TheAnims = new SolidAnimation[CopyAnims.TheDude.Animations.Length];
				for (int i = 0; i < CopyAnims.TheDude.Animations.Length; i++)
				{
					TheAnims[i] = new SolidAnimation();
				}

				TheDude.Animations = TheAnims;
			}

			for (int i = 0; i < CopyAnims.TheDude.Animations.Length; i++)
			{
				TheDude.Animations[i].AnimationsToCross = CopyAnims.TheDude.Animations[i].AnimationsToCross;
				TheDude.Animations[i].FromAnimation = CopyAnims.TheDude.Animations[i].FromAnimation;
				TheDude.Animations[i].FromAnimation2 = CopyAnims.TheDude.Animations[i].FromAnimation2;
				TheDude.Animations[i].TheAnimation = CopyAnims.TheDude.Animations[i].TheAnimation;
				TheDude.Animations[i].TheAnimation2 = CopyAnims.TheDude.Animations[i].TheAnimation2;
				TheDude.Animations[i].FrameRate = CopyAnims.TheDude.Animations[i].FrameRate;
				TheDude.Animations[i].AnimationName = CopyAnims.TheDude.Animations[i].AnimationName;
				TheDude.Animations[i].IsCrossFade = CopyAnims.TheDude.Animations[i].IsCrossFade;
				TheDude.Animations[i].CrossPlayThrough = CopyAnims.TheDude.Animations[i].CrossPlayThrough;
				TheDude.Animations[i].CrossFadeTime = CopyAnims.TheDude.Animations[i].CrossFadeTime;
			}
		}

		// Awake of every scene renderer runs before any Start, so the list exists by the time
		// Start appends to it.
		if (!MadeList)
		{
			AllCharacters = new List<CharacterClass>();
			MadeList = true;
		}
	}

	Vector3 scll = new Vector3(1, 1, 1);
	void Start()
	{
		if (GraphicsSettings.ShadowQual == 5)
		{
			MaxShadowLOD = 99;
			CastShadows = true;
		}
		if (Root)
		{
			rpos = Root.position;
		}
		nm = new Mesh();
		frm = new Mesh();

		int ti, tn;

		for (ti = 0; ti < TheDude.Animations.Length; ti++)
		{
			// Frame rates are scaled once by the quality setting, e.g. 90 × 0.5 gives 45. That
			// value is both the baked frame count per clip and the playback rate.
			tn = (int)((float)TheDude.Animations[ti].FrameRate * GraphicsSettings.animationResolution);

			TheDude.Animations[ti].FrameRate = tn;
		}

		threaddone = true;
		if (!Cam) {
			Cam = Camera.main.transform;
		}

		myrot = transform.rotation;
		myposs = transform.position;
		// Poses the first clip at time 0. The legacy Animation gets speed 0.001 so it barely moves
		// on its own before Update takes over.
		if (TheDude.CharacterAnimatorMec)
		{
			TheDude.CharacterAnimatorMec.Play(TheDude.Animations[0].TheAnimation.name, 0, 0);
		}
		if (TheDude.CharacterAnimatorMec2)
		{
			TheDude.CharacterAnimatorMec2.Play(TheDude.Animations[0].TheAnimation2.name, 0, 0);
		}

		if (TheDude.CharacterAnimator)
		{
			TheDude.CharacterAnimator[TheDude.Animations[0].TheAnimation.name].speed = .001f;
			TheDude.CharacterAnimator[TheDude.Animations[0].TheAnimation.name].time = 0;
			TheDude.CharacterAnimator.Play();
			if (TheDude.CharacterAnimator2)
			{
				TheDude.CharacterAnimator2[TheDude.Animations[0].TheAnimation2.name].time = 0;
				TheDude.CharacterAnimator2[TheDude.Animations[0].TheAnimation2.name].speed = .001f;
				TheDude.CharacterAnimator2.Play();

			}
		}

		CharacterClass v = new CharacterClass();
		v.CharacterName = TheDude.CharacterName;
		v.CharacterRenders = new List<CharacterTransform>();
		// myid is this renderer's index in the shared list; Update, RenderAll and RenderMesh all
		// use it.
		myid = AllCharacters.Count;

		v.RandMats = MyRandMats;

		AllCharacters.Add(v);

		for (int i = 0; i < TheDude.CharacterMeshLOD.Length; i++)
		{
			TheDude.CharacterMeshLOD[i].LODDistance *= GraphicsSettings.CharacterLOD;
			for (int j = 0; j < TheDude.CharacterMeshLOD[i].CharacterMeshs.Length; j++)
			{
				// AllMaterials follows the geometry source. For combined entries it takes the
				// first solid's materials when skins exist and SolidsDominateMaterial is set, the
				// first skin's otherwise, and the first solid's when there are no skins.
				if (TheDude.CharacterMeshLOD[i].CharacterMeshs[j].MMesh)
				{
					TheDude.CharacterMeshLOD[i].CharacterMeshs[j].AllMaterials = TheDude.CharacterMeshLOD[i].CharacterMeshs[j].MMesh.sharedMaterials;
				}
				else if (TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSkins.Length > 0 || TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSolids.Length > 0)
				{
					if (TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSkins.Length > 0)
					{
						if (TheDude.CharacterMeshLOD[i].CharacterMeshs[j].SolidsDominateMaterial)
						{
							TheDude.CharacterMeshLOD[i].CharacterMeshs[j].AllMaterials = TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSolids[0].sharedMaterials;
						}
						else
						{
							TheDude.CharacterMeshLOD[i].CharacterMeshs[j].AllMaterials = TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSkins[0].sharedMaterials;
						}
					}
					else
					{
						TheDude.CharacterMeshLOD[i].CharacterMeshs[j].AllMaterials = TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSolids[0].sharedMaterials;
					}
				}
				else
				{
					TheDude.CharacterMeshLOD[i].CharacterMeshs[j].AllMaterials = TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CMesh.sharedMaterials;
				}


				// RenderAllMaterials lists every slot in order, e.g. three materials give 0, 1, 2.
				if (TheDude.CharacterMeshLOD[i].CharacterMeshs[j].RenderAllMaterials)
				{
					TheDude.CharacterMeshLOD[i].CharacterMeshs[j].RenderMaterials = new int[TheDude.CharacterMeshLOD[i].CharacterMeshs[j].AllMaterials.Length];
					for (int k = 0; k < TheDude.CharacterMeshLOD[i].CharacterMeshs[j].AllMaterials.Length; k++)
					{
						TheDude.CharacterMeshLOD[i].CharacterMeshs[j].RenderMaterials[k] = k;
					}
				}
			}
		}
		// renderall turns baking on, and InitalizeAnimation(0) sets frames and an empty frame list
		// for the first clip.
		gett = true;
		renderall = true;
		InitalizeAnimation(0);

	}

	int dcnt;
	void Update()
	{
		// On the third Update the combine source objects are deactivated so only baked meshes
		// show; baking begins at the fifth Update.
		if (!meshesdisabled)
		{
			dcnt++;
			if (dcnt > 2)
			{
				meshesdisabled = true;
				for (int i = 0; i < TheDude.CharacterMeshLOD.Length; i++)
				{
					for (int j = 0; j < TheDude.CharacterMeshLOD[i].CharacterMeshs.Length; j++)
					{
						for (int k = 0; k < TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSkins.Length; k++)
						{
							TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSkins[k].gameObject.SetActive(false);
						}
						for (int k = 0; k < TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSolids.Length; k++)
						{
							TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSolids[k].gameObject.SetActive(false);
						}
					}
				}
				Debug.Log("Meshes disabled");
			}
		}

		camy = Cam.transform.eulerAngles.y;
		deltatime = Time.deltaTime;

		initalize++;

		TotalCharactersRendering = AllCharacters[myid].CharacterRenders.Count;
		if (renderall && initalize > 4)
		{
			int tf = frames;
			float fadef = 0;
			if (TheDude.Animations[an].IsCrossFade || TheDude.Animations[an].CrossPlayThrough)
			{
				// For frames 60 and CrossFadeTime 0.25, fadeframes is 15. An IsCrossFade clip
				// stops baking after frame 15, and fadef at f = 5 is 5/15 = 0.33. With
				// CrossPlayThrough the weight ramps back down from f = 43, where f + 2 reaches
				// frames - fadeframes.
				int fadeframes = (int)((float)frames * TheDude.Animations[an].CrossFadeTime);
				if (TheDude.Animations[an].IsCrossFade)
				{
					tf = fadeframes;
				}
				fadef = Mathf.Min(1f, (float)f / (float)fadeframes);
				if (f + 2 >= frames - fadeframes && TheDude.Animations[an].CrossPlayThrough)
				{
					fadef = Mathf.Min(1f, (float)(frames - (f + 2)) / (float)fadeframes);
				}

				if (TheDude.CharacterAnimator)
				{
					// The legacy blend weights the target clip by fadef and the source clip by the
					// rest, with no fade time.
					TheDude.CharacterAnimator.Blend(TheDude.Animations[an].TheAnimation.name, fadef, 0);
					TheDude.CharacterAnimator.Blend(TheDude.Animations[an].FromAnimation.name, 1 - fadef, 0);
				}
			}

			if (f < frames + 1)
			{
				float fr = (float)f;

				// Sampling time is stretched by 1 + 3/FrameRate. At FrameRate 60 that is 1.05, so
				// frame 20 samples 21/60 of the clip length and frame 60 samples 1.05 lengths.
				float dnm = 1f + (3 / (float)TheDude.Animations[an].FrameRate);
				fr *= dnm;

				float tt = (fr / (float)frames) * TheDude.Animations[an].TheAnimation.length;
				if (TheDude.CharacterAnimator)
				{
					TheDude.CharacterAnimator[TheDude.Animations[an].TheAnimation.name].time = tt;
				}
				if (TheDude.CharacterAnimatorMec)
				{

					// Animator speed is held at 0.01 so the state barely moves from the normalized
					// time passed to Play.
					TheDude.CharacterAnimatorMec.speed = .01f;

					// In a fade, layer 1 carries the target clip at weight fadef over the source
					// clip on layer 0, which InitalizeAnimation put there.
					if (TheDude.Animations[an].IsCrossFade || TheDude.Animations[an].CrossPlayThrough)
					{
						TheDude.CharacterAnimatorMec.SetLayerWeight(1, fadef);
						TheDude.CharacterAnimatorMec.SetLayerWeight(0, 1f - fadef);
						TheDude.CharacterAnimatorMec.Play(TheDude.Animations[an].TheAnimation.name, 1, tt / TheDude.Animations[an].TheAnimation.length);
						TheDude.CharacterAnimatorMec.speed = .01f;

					}
					else
					{
						TheDude.CharacterAnimatorMec.Play(TheDude.Animations[an].TheAnimation.name, 0, tt / TheDude.Animations[an].TheAnimation.length);
						TheDude.CharacterAnimatorMec.speed = .01f;

					}
				}
				if (TheDude.CharacterAnimatorMec2)
				{
					tt = (fr / (float)frames) * TheDude.Animations[an].TheAnimation2.length;

					TheDude.CharacterAnimatorMec2.speed = .01f;

					if (TheDude.Animations[an].IsCrossFade || TheDude.Animations[an].CrossPlayThrough)
					{
						TheDude.CharacterAnimatorMec2.SetLayerWeight(1, fadef);
						TheDude.CharacterAnimatorMec2.SetLayerWeight(0, 1f - fadef);
						TheDude.CharacterAnimatorMec2.Play(TheDude.Animations[an].TheAnimation2.name, 1, tt / TheDude.Animations[an].TheAnimation2.length);
						TheDude.CharacterAnimatorMec2.speed = .01f;

					}
					else
					{
						TheDude.CharacterAnimatorMec2.Play(TheDude.Animations[an].TheAnimation2.name, 0, tt / TheDude.Animations[an].TheAnimation2.length);
						TheDude.CharacterAnimatorMec2.speed = .01f;

					}
				}
				if (TheDude.CharacterAnimator2)
				{
					tt = (fr / (float)frames) * TheDude.Animations[an].TheAnimation2.length;
					TheDude.CharacterAnimator2[TheDude.Animations[an].TheAnimation2.name].time = tt;
				}

				// am tells LateUpdate to bake this pose after Unity has evaluated the animation
				// for the frame.
				am = true;
			}
			f++;
			// After frame tf is posed, f passes tf and the clip closes: TotalFrames records tf,
			// then either the next clip starts at f = 1 or, on the last clip, baking stops and the
			// entry is marked complete.
			if (f > tf)
			{
				TheDude.Animations[an].TotalFrames = tf;
				if (an >= TheDude.Animations.Length - 1)
				{
					renderall = false;
					AllCharacters[myid].IsComplete = true;
				}
				else
				{

					// This advance happens before LateUpdate, so the bake flagged this frame goes
					// into the new clip's freshly reset list as its frame 0.
					an++;
					f = 1;
					if (TheDude.CharacterAnimatorMec)
					{

						// Layer weights go back to the base layer so the next clip starts
						// unblended.
						TheDude.CharacterAnimatorMec.SetLayerWeight(1, 0);
						TheDude.CharacterAnimatorMec.SetLayerWeight(0, 1);


					}
					if (TheDude.CharacterAnimatorMec2)
					{

						TheDude.CharacterAnimatorMec2.SetLayerWeight(1, 0);
						TheDude.CharacterAnimatorMec2.SetLayerWeight(0, 1);


					}
					InitalizeAnimation(an);
					if (TheDude.CharacterAnimator)
					{

						TheDude.CharacterAnimator[TheDude.Animations[an].TheAnimation.name].time = 0;
					}
					if (TheDude.CharacterAnimator2)
					{
						TheDude.CharacterAnimator2[TheDude.Animations[an].TheAnimation2.name].time = 0;
					}
				}
			}
		}

		// Test rendering draws one instance beside this object using instance 0's state, so at
		// least one instance must be registered.
		if (TestRender)
		{

			float ppltime = 0;
			if (TestPlay)
			{
				ppltime = GetMaxAnimationFrame(AnimationTest, AnimationTestPlaySpeed, CurrentFrameTest, true);
				CurrentFrameTest = GetAnimationFrame(AnimationTest, AnimationTestPlaySpeed, CurrentFrameTest, true, ppltime);
			}
			Vector3 pos = transform.position;
			pos += transform.right;
			RenderMesh(LodTest, AnimationTest, (int)CurrentFrameTest, pos, transform.rotation, CastShadows, myid, 0);
		}
		// Drawing waits for the menu flag and for this renderer's bake to finish.
		if (RenderAllCharacters && InGameMenu.Ready && AllCharacters[myid].IsComplete)
		{
			if (threaddone)
			{
				threaddone = false;
			}

			RenderAll();
			if (CombineMeshes)
			{
				RenderCombined();
			}
		}
	}

	public Vector3 campos;
	void RenderAll()
	{
		CharacterClass b = AllCharacters[myid];

		int ln = TheDude.CharacterMeshLOD.Length;
		int count = b.CharacterRenders.Count;
		float TimePlayed = 99999f;
		float Maximum = 0;
		float weight = 1;
		float speed = 0f;

		for (int C = 0; C < count; C++)
		{
			// TimePlayed holds the time from before this frame's advance.
			TimePlayed = 99999f;
			if (b.CharacterRenders[C].RenderCharacter)
			{
				if (!DisableAnimation)
				{
					TimePlayed = b.CharacterRenders[C].PlayTime;

					// An out-of-range animation index falls back to clip 0.
					if (b.CharacterRenders[C].Animation > TheDude.Animations.Length - 1)
					{
						b.CharacterRenders[C].Animation = 0;
					}
					// On a change of animation, a crossfade starts only if the new clip lists the
					// previous one in AnimationsToCross. For example, pair (2, 7) means arriving
					// from clip 2 plays baked clip 7 from frame 0 first.
					if (b.CharacterRenders[C].LastAnimation != b.CharacterRenders[C].Animation)
					{
						if (TheDude.Animations[b.CharacterRenders[C].Animation].AnimationsToCross.Length > 0)
						{
							for (int i = 0; i < TheDude.Animations[b.CharacterRenders[C].Animation].AnimationsToCross.Length; i++)
							{
								if ((int)TheDude.Animations[b.CharacterRenders[C].Animation].AnimationsToCross[i].x == b.CharacterRenders[C].LastAnimation && !NoCrossFades)
								{
									b.CharacterRenders[C].LastCross = b.CharacterRenders[C].LastAnimation;
									b.CharacterRenders[C].CrossFading = true;
									b.CharacterRenders[C].CrossFadeId = (int)TheDude.Animations[b.CharacterRenders[C].Animation].AnimationsToCross[i].y;
									b.CharacterRenders[C].PlayTime = 0;
								}
							}
						}

						b.CharacterRenders[C].LastAnimation = b.CharacterRenders[C].Animation;
					}

					// Maximum is the last drawable frame index, e.g. 44 when TotalFrames is 45.
					Maximum = TheDude.Animations[b.CharacterRenders[C].Animation].TotalFrames - 1;

					b.CharacterRenders[C].MaxPlay = Maximum;

					// lodcount cycles 0 to 4, so an instance refreshes its LOD and crowd sound
					// totals only on calls where lodcount equals its LodTest, once every five
					// calls.
					if (lodcount == b.CharacterRenders[C].LodTest && TestDistance)
					{
						weight = 1;
						if (b.CharacterRenders[C].Sold.HP > 0)
						{
							CrowdSounds.AverageTotal++;
							// Living instances within 220 units add a volume that falls linearly
							// with distance, e.g. 55 units gives 0.75.
							if (b.CharacterRenders[C].PlayerDistance < 220)
							{
								float volume = 1 - (Mathf.Min(1, b.CharacterRenders[C].PlayerDistance / 220f));
								CrowdSounds.AverageVolume += volume;
								CrowdSounds.UnitsInRange++;
								CrowdSounds.AveragePosition = CrowdSounds.AveragePosition + (b.CharacterRenders[C].Position * weight);
							}
						}
						// Lod becomes the last index whose LODDistance is below PlayerDistance;
						// with distances 0, 30, 80 and a distance of 50 that is LOD 1. If none is
						// below, Lod keeps its old value.
						for (int i = 0; i < ln; i++)
						{
							if (b.CharacterRenders[C].PlayerDistance > TheDude.CharacterMeshLOD[i].LODDistance)
							{
								b.CharacterRenders[C].Lod = i;
							}
						}
					}

					if (b.CharacterRenders[C].Loop)
					{
						// ApplyOffset starts a looping instance part way in; with Maximum 44 and
						// OffSet 0.5, PlayTime becomes 21.5.
						if (b.CharacterRenders[C].ApplyOffset)
						{
							b.CharacterRenders[C].ApplyOffset = false;
							float tim2 = (Maximum - 1f);
							tim2 *= b.CharacterRenders[C].OffSet;
							b.CharacterRenders[C].PlayTime = tim2;
						}
						speed = b.CharacterRenders[C].Speed;
						b.CharacterRenders[C].PlayTime = GetAnimationFrame(b.CharacterRenders[C].Animation,
							speed, b.CharacterRenders[C].PlayTime, true, Maximum);
					}
					// PlayOnce advances without wrapping. Once the next time would pass Maximum -
					// 1, the flag clears and PlayTime stays on its last value, holding that frame.
					if (b.CharacterRenders[C].PlayOnce)
					{
						if (b.CharacterRenders[C].Reset)
						{
							b.CharacterRenders[C].Reset = false;
							b.CharacterRenders[C].PlayTime = 0;
						}
						float ti = GetAnimationFrame(b.CharacterRenders[C].Animation,
							b.CharacterRenders[C].Speed, b.CharacterRenders[C].PlayTime, false, Maximum);
						float mm = Maximum - 1f;
						if (ti > mm)
						{
							ti = mm + 1f;
							b.CharacterRenders[C].PlayOnce = false;
						}
						else
						{
							b.CharacterRenders[C].PlayTime = ti;
						}
					}
				}
				bool shadows = CastShadows;
				if (b.CharacterRenders[C].Lod > MaxShadowLOD)
				{
					shadows = false;
				}
				int showanim = b.CharacterRenders[C].Animation;

				if (TimePlayed > b.CharacterRenders[C].PlayTime)
				{
					b.CharacterRenders[C].AnimationLooped = true;
				}

				// During a crossfade the fade clip is drawn at the same PlayTime until that time
				// reaches the fade clip's TotalFrames; then the instance's own clip shows.
				if (b.CharacterRenders[C].CrossFading)
				{
					if (b.CharacterRenders[C].PlayTime < TheDude.Animations[b.CharacterRenders[C].CrossFadeId].TotalFrames)
					{
						showanim = b.CharacterRenders[C].CrossFadeId;
					}
					else
					{
						b.CharacterRenders[C].CrossFading = false;
					}
				}



				// PlayTime is truncated to a whole baked frame index.
				RenderMesh(b.CharacterRenders[C].Lod, showanim, (int)b.CharacterRenders[C].PlayTime,
					b.CharacterRenders[C].Position, b.CharacterRenders[C].Rotation, shadows, myid, C);
				b.CharacterRenders[C].AnimationLooped = false;
			}

		}

		if (lodcount < 4)
		{
			lodcount++;
		}
		else
		{
			lodcount = 0;
		}
	}

	void RenderCombined()
	{
		nm.CombineMeshes(Combined, true);
	}

	int lodcount;
	CombineInstance[] Combined;

	/// <summary>
	/// Draws one instance. Each CharacterMeshs entry of the LOD is drawn once per material slot,
	/// with slot k using submesh k of that frame's baked mesh.
	/// </summary>
	void RenderMesh(int lod, int Animate, int Frame, Vector3 Position, Quaternion Rotation, bool Shadows, int CharId, int I)
	{

		// During the fall animation the instance is raised by half its master's CharacterHeight,
		// but only when FallAnimId is nonzero.
		if (AllCharacters[CharId].CharacterRenders[I].Sold.MyMaster.FallAnimId != 0 && Animate == AllCharacters[CharId].CharacterRenders[I].Sold.MyMaster.FallAnimId)
		{
			Position.y += AllCharacters[CharId].CharacterRenders[I].Sold.MyMaster.CharacterHeight * .5f;
		}

		for (int i = 0; i < TheDude.CharacterMeshLOD[lod].CharacterMeshs.Length; i++)
		{
			for (int k = 0; k < TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].RenderMaterials.Length; k++)
			{
				int mi = TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].RenderMaterials[k];
				// The slot index k replaces the RenderMaterials value, so material k pairs with
				// submesh k.
				mi = k;
				mat = TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].AllMaterials[mi];
				// Random-material entries use the instance's SelectedMaterial from the set chosen
				// by MaterialCategory.
				if (TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].UseRandomMaterial)
				{		
					mat = MyRandMats[TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].MaterialCategory].Materials[AllCharacters[CharId].CharacterRenders[I].SelectedMaterial];
				}
				bool disablrender = false;
				// An instance hides entry i at this LOD when its RendererToDisable has an element
				// for this LOD naming i, unless EnableDisabled is set.
				if (!AllCharacters[CharId].CharacterRenders[I].EnableDisabled)
				{
					if (AllCharacters[CharId].CharacterRenders[I].RendererToDisable.Length > 0)
					{
						if (AllCharacters[CharId].CharacterRenders[I].RendererToDisable.Length > lod)
						{
							if (AllCharacters[CharId].CharacterRenders[I].RendererToDisable[lod].Renderer == i)
							{
								disablrender = true;
							}

						}
					}
				}
				// Frames at or beyond TotalFrames, hidden entries and CombineMeshes mode draw
				// nothing.
				if (Frame < TheDude.Animations[Animate].TotalFrames && !disablrender && !CombineMeshes)
				{
					{
						if (OnlyRenderToCam)
						{
							// Instancing is switched on only for materials not marked SharedMat.
							if (!mat.enableInstancing)
							{
								if (!TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].SharedMat)
								{
									mat.enableInstancing = true;
								}
							}
							// First-person instances are never drawn on any path.
							if (!AllCharacters[CharId].CharacterRenders[I].IsFps)
							{
								Graphics.DrawMesh(TheDude.Animations[Animate].LOD[lod].Meshes[Frame].Mesh[i], Position, Rotation, mat,
								Layer, RenderToCam, k, null, Shadows, false);
							}
						}else if (!AllCharacters[CharId].CharacterRenders[I].IsPlayer && 
							!AllCharacters[CharId].CharacterRenders[I].AttackingPlayer && AllCharacters[CharId].CharacterRenders[I].Sold.Leader == null && 
							!AllCharacters[CharId].CharacterRenders[I].Sold.PlayerSelected && AllCharacters[CharId].CharacterRenders[I].Sold.HP > 0)
						{
							// Plain units (not player, not attacking, leaderless, unselected and
							// alive) draw with their normal material to every camera.
							if (!mat.enableInstancing)
							{
								if (!TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].SharedMat)
								{
									mat.enableInstancing = true;
								}
							}
							if (!AllCharacters[CharId].CharacterRenders[I].IsFps)
							{
								Graphics.DrawMesh(TheDude.Animations[Animate].LOD[lod].Meshes[Frame].Mesh[i], Position, Rotation, mat,
								Layer, null, k, null, Shadows, false, false);
							}
						}
						else
						{

							// The entry's four highlight copies are made the first time they are
							// needed, in red, green, yellow, white order, from the material
							// current at that moment.
							if (TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].Highlights.Length == 0)
							{
								TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].Highlights = new Material[4];
								for (int slot = 0; slot < TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].Highlights.Length; slot++)
								{
									TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].Highlights[slot] = new Material(mat);
									if (slot == 0)
									{
										TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].Highlights[slot].SetColor("select", rd);
									}
									if (slot == 1)
									{
										TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].Highlights[slot].SetColor("select", grn);
									}
									if (slot == 2)
									{
										TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].Highlights[slot].SetColor("select", yell);
									}
									if (slot == 3)
									{
										TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].Highlights[slot].SetColor("select", wht);
									}

								}
							}
							// These checks run in order and later ones win: attacking gives red,
							// led by PlayerControl.Dude green, selected yellow, player white. With
							// random materials the copy is at SelectedMaterial*4 plus that offset,
							// e.g. 10 for SelectedMaterial 2 and selected. A unit with none of
							// these, such as a dead one, keeps its normal material.
							if (AllCharacters[CharId].CharacterRenders[I].AttackingPlayer)
							{
								if (!TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].UseRandomMaterial)
								{
									mat = TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].Highlights[0];
								}
								else
								{
									mat = MyRandMats[TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].MaterialCategory].Highlights[AllCharacters[CharId].CharacterRenders[I].SelectedMaterial * 4];
								}
							}
							if (AllCharacters[CharId].CharacterRenders[I].Sold.Leader != null)
							{
								if (AllCharacters[CharId].CharacterRenders[I].Sold.Leader == PlayerControl.Dude)
								{
									if (!TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].UseRandomMaterial)
									{
										mat = TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].Highlights[1];
									}
									else
									{
										mat = MyRandMats[TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].MaterialCategory].Highlights[AllCharacters[CharId].CharacterRenders[I].SelectedMaterial * 4 + 1];
									}
								}
							}
							if (AllCharacters[CharId].CharacterRenders[I].Sold.PlayerSelected)
							{
								if (!TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].UseRandomMaterial)
								{
									mat = TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].Highlights[2];
								}
								else
								{
									mat = MyRandMats[TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].MaterialCategory].Highlights[AllCharacters[CharId].CharacterRenders[I].SelectedMaterial * 4 + 2];
								}
							}
							if (AllCharacters[CharId].CharacterRenders[I].IsPlayer)
							{
								if (!TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].UseRandomMaterial)
								{
									mat = TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].Highlights[3];
								}
								else
								{
									mat = MyRandMats[TheDude.CharacterMeshLOD[lod].CharacterMeshs[i].MaterialCategory].Highlights[AllCharacters[CharId].CharacterRenders[I].SelectedMaterial * 4 + 3];
								}
							}

							// On this path instancing is enabled whether or not SharedMat is set.
							if (!mat.enableInstancing)
							{
								mat.enableInstancing = true;
							}
							if (!AllCharacters[CharId].CharacterRenders[I].IsFps)
							{
								Graphics.DrawMesh(TheDude.Animations[Animate].LOD[lod].Meshes[Frame].Mesh[i], Position, Rotation, mat,
								Layer, null, k, null, Shadows, false, false);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the clip's baked frame count; the speed argument is not read.
	/// </summary>
	float GetLastFrame(int Anim, float Speed)
	{
		return TheDude.Animations[Anim].TotalFrames;
	}

	/// <summary>
	/// Returns the clip's baked frame count; the speed, time and loop arguments are not read.
	/// </summary>
	float GetMaxAnimationFrame(int Anim, float Speed, float CurrentTime, bool loop)
	{
		return TheDude.Animations[Anim].TotalFrames;
	}

	/// <summary>
	/// Advances a frame time by FrameRate * deltatime * Speed. At FrameRate 45, delta 0.02 and
	/// speed 1 that is 0.9 per call: from 44.5 with max 45 it reaches 45.4, which wraps to 1 when
	/// looping or clamps to 45 otherwise. A time already at max wraps to 1 or stays put without
	/// advancing.
	/// </summary>
	float GetAnimationFrame(int Anim, float Speed, float CurrentTime, bool loop, float max)
	{
		if (CurrentTime < max)
		{
			CurrentTime += TheDude.Animations[Anim].FrameRate * deltatime * Speed;
		}
		else
		{
			if (loop)
			{
				CurrentTime = 1;
			}
			else
			{
				CurrentTime = max;
			}
		}

		if (CurrentTime > max)
		{

			if (loop)
			{
				CurrentTime = 1;
			}
		}

		if (CurrentTime > max && !loop)
		{
			CurrentTime = max;
		}
		return CurrentTime;
	}

	/// <summary>
	/// Prepares one clip for baking. It sets frames, puts the animators on the source or target
	/// clip at time 0 with speed 0 (legacy) or near 0 (Animator), and replaces the clip's LOD list
	/// with one empty frame list per LOD.
	/// </summary>
	void InitalizeAnimation(int animation)
	{
		// frames equals the scaled FrameRate, so a clip bakes that many frames whatever its
		// length.
		frames = (int)(float)TheDude.Animations[animation].FrameRate;


		if (TheDude.CharacterAnimator)
		{
			if (TheDude.Animations[animation].IsCrossFade || TheDude.Animations[animation].CrossPlayThrough)
			{
				if (TheDude.CharacterAnimator)
				{

					// For fades, the legacy component starts from FromAnimation, and Update blends
					// the target in.
					TheDude.CharacterAnimator.clip = TheDude.Animations[animation].FromAnimation;
					TheDude.CharacterAnimator.Play();
					TheDude.CharacterAnimator[TheDude.Animations[animation].TheAnimation.name].time = 0;
					TheDude.CharacterAnimator[TheDude.Animations[animation].TheAnimation.name].speed = 0;
				}
				if (TheDude.CharacterAnimator2)
				{
					TheDude.CharacterAnimator2.clip = TheDude.Animations[animation].FromAnimation2;
					TheDude.CharacterAnimator2.Play();
					TheDude.CharacterAnimator2[TheDude.Animations[animation].TheAnimation2.name].time = 0;
					TheDude.CharacterAnimator2[TheDude.Animations[animation].TheAnimation2.name].speed = 0;
				}
			}
			else
			{
				TheDude.CharacterAnimator.clip = TheDude.Animations[animation].TheAnimation;
			}

			if (TheDude.CharacterAnimator)
			{
				// IsCrossFade clips skip this Play, so the source clip set above keeps playing.
				if (!TheDude.Animations[animation].IsCrossFade)
				{
					TheDude.CharacterAnimator.Play();
				}

				TheDude.CharacterAnimator[TheDude.Animations[animation].TheAnimation.name].time = 0;
				TheDude.CharacterAnimator[TheDude.Animations[animation].TheAnimation.name].speed = 0;
				if (TheDude.CharacterAnimator2)
				{
					TheDude.CharacterAnimator2.clip = TheDude.Animations[animation].TheAnimation2;
					TheDude.CharacterAnimator2.Play();
					TheDude.CharacterAnimator2[TheDude.Animations[animation].TheAnimation2.name].time = 0;
					TheDude.CharacterAnimator2[TheDude.Animations[animation].TheAnimation2.name].speed = 0;
				}
			}
		}


		if (TheDude.Animations[animation].IsCrossFade || TheDude.Animations[animation].CrossPlayThrough)
		{
			if (TheDude.CharacterAnimatorMec)
			{
				// Both Animator layers start on the source clip; Update then plays the target on
				// layer 1.
				TheDude.CharacterAnimatorMec.Play(TheDude.Animations[animation].FromAnimation.name, 0, .001f);
				TheDude.CharacterAnimatorMec.Play(TheDude.Animations[animation].FromAnimation.name, 1, .001f);
				TheDude.CharacterAnimatorMec.speed = .01f;
			}
			if (TheDude.CharacterAnimatorMec2)
			{
				TheDude.CharacterAnimatorMec2.Play(TheDude.Animations[animation].FromAnimation2.name, 0, .001f);
				TheDude.CharacterAnimatorMec2.Play(TheDude.Animations[animation].FromAnimation2.name, 1, .001f);
				TheDude.CharacterAnimatorMec2.speed = .01f;
			}
		}
		else
		{
			// Without a fade only the second Animator is set here; Update's Play calls position
			// the first.
			if (TheDude.CharacterAnimatorMec2)
			{
				TheDude.CharacterAnimatorMec2.Play(TheDude.Animations[animation].TheAnimation2.name, 0, .001f);
				TheDude.CharacterAnimatorMec2.speed = .01f;
			}
		}


		// Baking this clip again starts from an empty frame list; earlier meshes are not destroyed
		// here.
		TheDude.Animations[animation].LOD = new List<MeshFrames>();
		for (int i = 0; i < TheDude.CharacterMeshLOD.Length; i++)
		{
			frms = new MeshFrames();
			frms.Meshes = new List<SubMeshes>();
			TheDude.Animations[animation].LOD.Add(frms);
			TheDude.Animations[animation].LOD[i].Meshes = new List<SubMeshes>();
		}
	}

	MeshFrames frms;
	SubMeshes sm;
	CombineInstance newcom;

	/// <summary>
	/// Captures the current pose once per LOD and appends it to the clip's frame list as its next
	/// frame.
	/// </summary>
	void AddMeshFrame(int animation)
	{
		for (int i = 0; i < TheDude.CharacterMeshLOD.Length; i++)
		{
			sm = new SubMeshes();
			sm.Mesh = new List<Mesh>();
			for (int j = 0; j < TheDude.CharacterMeshLOD[i].CharacterMeshs.Length; j++)
			{
				if (TheDude.CharacterMeshLOD[i].CharacterMeshs[j].MMesh)
				{
					// Static entries add the MeshFilter's mesh rather than a baked copy.
					frm = TheDude.CharacterMeshLOD[i].CharacterMeshs[j].MMesh.GetComponent<MeshFilter>().mesh;
				}
				else if (TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSkins.Length > 0 || TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSolids.Length > 0)
				{
					List<CombineInstance> combine = new List<CombineInstance>();

					// Each skinned part is baked into a new mesh placed by its local position,
					// rotation and scale.
					for (int k = 0; k < TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSkins.Length; k++)
					{
						newcom = new CombineInstance();
						nm = new Mesh();
						TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSkins[k].BakeMesh(nm);
						// MergeSubs puts every triangle of the baked part into submesh 0.
						if (TheDude.CharacterMeshLOD[i].CharacterMeshs[j].MergeSubs)
						{
							newcom.subMeshIndex = 0;
							nm.SetTriangles(nm.triangles, 0);
						}
						newcom.mesh = nm;
						Vector3 newpos = TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSkins[k].transform.localPosition;
						Quaternion newrot = TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSkins[k].transform.localRotation;
						Matrix4x4 m = Matrix4x4.TRS(newpos, newrot, TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSkins[k].transform.localScale);
						newcom.transform = m;
						combine.Add(newcom);
					}
					for (int k = 0; k < TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSolids.Length; k++)
					{
						CombineInstance comm = new CombineInstance();
						nm = new Mesh();
						nm = TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSolids[k].GetComponent<MeshFilter>().sharedMesh;
						comm.mesh = nm;
						// Each solid is briefly parented under this object so its localPosition
						// and localRotation are relative to it. The position is then scaled by
						// this object's lossyScale, the solid's own lossyScale serves as scale,
						// and the old parent is restored.
						Transform originalParent = TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSolids[k].transform.parent;
						TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSolids[k].transform.parent = transform;
						Vector3 newpos = TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSolids[k].transform.localPosition;
						Vector3 newscale = TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSolids[k].transform.lossyScale;
						Quaternion newrot = TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSolids[k].transform.localRotation;
						newpos.x *= transform.lossyScale.x;
						newpos.y *= transform.lossyScale.y;
						newpos.z *= transform.lossyScale.z;
						Matrix4x4 m = Matrix4x4.TRS(newpos, newrot, newscale);
						comm.transform = m;
						combine.Add(comm);
						TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CombineSolids[k].transform.parent = originalParent;
					}
					CombineInstance[] ptr = combine.ToArray();
					frm = new Mesh();
					// Merging with mergeSubMeshes true yields one mesh with a single submesh.
					frm.CombineMeshes(ptr, true);
					ptr = new CombineInstance[0];
				}
				else
				{
					// Each frame of a skinned entry is baked into a mesh of its own.
					frm = new Mesh();
					TheDude.CharacterMeshLOD[i].CharacterMeshs[j].CMesh.BakeMesh(frm);
				}

				sm.Mesh.Add(frm);
			}
			// MeshesGenerated counts baked frame sets, one per LOD per call.
			MeshesGenerated++;
			TheDude.Animations[animation].LOD[i].Meshes.Add(sm);
		}

	}

	/// <summary>
	/// Runs after Unity evaluates the pose set in Update, so the bake captures it; then it pins
	/// Root.
	/// </summary>
	void LateUpdate()
	{
		if (am)
		{
			am = false;
			AddMeshFrame(an);
		}

		if (Root)
		{
			// Root is held at its starting position raised by GroundBoost.
			Vector3 rt = rpos;
			rt.y += GroundBoost;
			Root.position = rt;
		}
	}

	public int MeshesGenerated;
	public int FramesCompressed;

	public Mesh frm;
	Mesh nm;
	bool am;
	Vector3 rpos;
	MaterialPropertyBlock props;
	Color rd;
	Color grn;
	Color wht;
	Color yell;

	/// <summary>
	/// Set once the combine sources are hidden, or from Awake when KeepMeshesActive is set.
	/// </summary>
	bool meshesdisabled;

	float camy;

	/// <summary>
	/// The last renderer destroyed clears the shared list and flag so the next scene rebuilds it;
	/// each destroys every baked mesh of its own.
	/// </summary>
	void OnDestroy()
	{
		if (--AwakeRenderers == 0)
		{
			AllCharacters = null;
			MadeList = false;
		}
		for (int i = 0; i < TheDude.Animations.Length; i++)
		{
			if (TheDude.Animations[i].LOD != null)
			{
				for (int j = 0; j < TheDude.Animations[i].LOD.Count; j++)
				{
					if (TheDude.Animations[i].LOD[j].Meshes != null)
					{
						for (int k = 0; k < TheDude.Animations[i].LOD[j].Meshes.Count; k++)
						{
							for (int l = 0; l < TheDude.Animations[i].LOD[j].Meshes[k].Mesh.Count; l++)
							{
								TheDude.Animations[i].LOD[j].Meshes[k].Mesh[l].Clear();
								DestroyImmediate(TheDude.Animations[i].LOD[j].Meshes[k].Mesh[l]);
							}
						}
					}

				}
			}
		}
		TheDude.Animations = null;
		TheDude = null;
	}
}
