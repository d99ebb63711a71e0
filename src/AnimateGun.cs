/*
 * Drives a first-person weapon view each frame. It picks the held weapon from an owned list by
 * number keys, the scroll wheel or queued static requests, and shows only that weapon's model. It
 * plays Legacy Animation clips for firing, reloading, swapping, walking, sprinting and idling. The
 * right mouse button toggles aiming, which eases the camera field of view toward 60 divided by the
 * weapon's zoom factor, scales mouse sensitivity and moves the weapon to its aim position. Update
 * reads the public Firing, Reload and grounded flags, clearing some of them itself. FixedUpdate
 * measures rotation deltas that Sway turns into weapon tilt, and footstep sounds are timed from
 * the walk and sprint speeds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityStandardAssets.Characters.FirstPerson;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Expects an Animation component on the same GameObject that holds every clip below, since each
/// clip is looked up by name through it.
/// </summary>
public class AnimateGun : MonoBehaviour {

    //VR Stuff
    public bool VRMode;

    //Cheats
    public bool CheatAllGuns; //Test

    //Original Stuff
    public Transform Parent;
    /// <summary>
    /// Its Camera's field of view is overwritten with curzoom on every Update.
    /// </summary>
    public Transform Cam;
    public AnimationClip Idle;
    public AnimationClip Walk;
    public AnimationClip Sprint;
    public AnimationClip Sprint2;
    public AnimationClip Swap;
    public AnimationClip Fire;
    public AnimationClip SwingMelee;

    private float swaptimer;

    public bool Aiming;

    //Weapons
    public int CurrentWeap;
    /// <summary>
    /// Slot index into ActiveWeapons, while CurrentWeap is the weapon id used to index Weapons,
    /// AimPos, FireRate and ZoomAmount; with ActiveWeapons [0,3,5] and CurrentWheel 1, CurrentWeap
    /// is 3.
    /// </summary>
    public int CurrentWheel;
    /// <summary>
    /// Owned weapon ids in slot order; Update reads element 0 whenever the current weapon is not
    /// owned, so the list needs at least one entry.
    /// </summary>
    public List<int> ActiveWeapons;
    public Transform[] Weapons;

    /// <summary>
    /// AimPos, FireRate and ZoomAmount are indexed by weapon id, so each must be at least as long
    /// as Weapons.
    /// </summary>
    public Vector3[] AimPos;

    public float[] FireRate;

    /// <summary>
    /// Zoom factor per weapon; the aimed field of view is 60 divided by it, and a value of 3 or
    /// more also turns on the weapon's SniperMode once fully zoomed.
    /// </summary>
    public float[] ZoomAmount;


    /// <summary>
    /// Resting local positions captured in Start, which each weapon eases back to when not aiming.
    /// </summary>
    private Vector3[] OrPos;
    public Vector3[] OrRot;

    //Sway
    private float xoff;
    private float yoff;
    private float zoff;
    private Vector3 lastcamrot;
    /// <summary>
    /// Id of the weapon whose swap was last started; Start sets it to -1 so the first Update treats
    /// the current weapon as a fresh switch.
    /// </summary>
    private int lastgun;

    public bool Switching;
    private bool playswitch;

    /// <summary>
    /// Seconds the Swap clip is stretched to; reload and switch timings are fractions of this
    /// value.
    /// </summary>
    public float SwapSpeed = 0.7f;
    /// <summary>
    /// Seconds per walk cycle and per walking footstep; RSpeed is the sprint cycle, with sprint
    /// footsteps every half RSpeed.
    /// </summary>
    public float WSpeed = 0.9f;
    public float RSpeed = 0.7f;
    /// <summary>
    /// The Fire clip is scaled so it finishes in this many seconds, whatever its length.
    /// </summary>
    public float KickSpeed = 0.07f;
    float foottimer;
    public AudioClip[] FootSteps;
    public Transform FootAudio;

    bool Walking;
    bool Running;
    bool played;

    //Falling
    public bool grounded;

    //Firing
    public bool Firing;
    public bool Reload;
    bool startreload;
    /// <summary>
    /// reloadtime counts up while reloading; reloadtime2 counts time since a reload ended and is
    /// held at zero during one.
    /// </summary>
    float reloadtime;
    float reloadtime2;

    /// <summary>
    /// Time since the current shot began; zero means the next Firing frame starts the shot
    /// animation.
    /// </summary>
    float firetimer;

    //Zoom
    bool zoomin;
    bool zoomout;
    /// <summary>
    /// Current field of view in degrees, 60 when unzoomed.
    /// </summary>
    float curzoom;
    public bool HandGun;
    public bool Melee;

    int count;

    public bool IsSprinting;

    //Cheat Related

    private static bool AddWeapon;
    private static int WeaponToAdd;

    private static bool AddAmmo;
    private static int AmmoType;
    private static int AmmoAmount;

    private bool lastgripped;

    void Start () {
        lastgun = -1;

		// Only the current weapon's model is active at start, matching what SwitchGunModels does
		// later.
		for(int i=0;i<Weapons.Length;i++)
        {
            if(i != CurrentWeap)
            {
                Weapons[i].gameObject.SetActive(false);
            }
            else
            {
                Weapons[i].gameObject.SetActive(true);
            }
        }

        curzoom = 60f;
        // Rest poses are captured here, before any aiming lerp can move the weapons.
        OrPos = new Vector3[Weapons.Length];
        OrRot = new Vector3[Weapons.Length];
        for (int i = 0; i < Weapons.Length; i++)
        {
            OrPos[i] = Weapons[i].localPosition;
            OrRot[i] = Weapons[i].localEulerAngles;
        }

    }
    void Update()
    {
        //Cheats
        if (Input.GetKey(KeyCode.G) && Input.GetKey(KeyCode.U) && Input.GetKey(KeyCode.N))
        {
            AllGuns();
        }

        if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.M) && Input.GetKey(KeyCode.O))
        {
            AllAmmo();
        }

        // A duplicate id only clears the request, leaving the current selection unchanged.
        if(AddWeapon == true)
        {
            bool AlreadyHaveWeapon = false;
            for (int i= 0;i< ActiveWeapons.Count;i++)
            {
                if(ActiveWeapons[i] == WeaponToAdd)
                {
                    AlreadyHaveWeapon = true;
                    FPSWeapon CurrentFps = (FPSWeapon)Weapons[WeaponToAdd].GetComponent("FPSWeapon");
                }
            }
            if (AlreadyHaveWeapon == false)
            {
                ActiveWeapons.Add(WeaponToAdd);
                // A newly added weapon becomes the held one, and its wheel slot the current one;
                // this works because the id was just appended to the end.
                CurrentWeap = ActiveWeapons[ActiveWeapons.Count - 1];
                CurrentWheel = ActiveWeapons.Count - 1;
            }
            AddWeapon = false;
        }

        if(AddAmmo == true)
        {
            // AmmoType is a Weapons index whose object must carry an FPSWeapon component.
            FPSWeapon CurrentFps = (FPSWeapon)Weapons[AmmoType].GetComponent("FPSWeapon");

            CurrentFps.CurrentTotalAmmo += AmmoAmount; //Add Ammo

            AddAmmo = false;
        }

        count++;

        // Cleared every frame and set only in the sprint branch below; Sway reads it later in the
        // same Update.
        IsSprinting = false;

        if(Input.GetKeyDown(KeyCode.Mouse1))
        {
            Aiming = !Aiming;
            if(Aiming == true)
            {
                zoomin = true;
            }
            else
            {
                zoomin = false;
            }
        }
       
        //Fall back to the first weapon if the current one is not owned
        bool AlreadyHave = false;
        for(int i=0;i< ActiveWeapons.Count;i++)
        {
            if(CurrentWeap == ActiveWeapons[i])
            {
                AlreadyHave = true;
            }
        }
        if (AlreadyHave == false)
        {
            CurrentWeap = ActiveWeapons[0];
            CurrentWheel = 0;
        }

        //Weapon Change
        if (Input.GetKeyUp(KeyCode.Alpha1) && ActiveWeapons.Count  > 0)
        {
            CurrentWheel = 0;
            CurrentWeap = ActiveWeapons[0];
        }
         if (Input.GetKeyUp(KeyCode.Alpha2) && ActiveWeapons.Count > 1)
        {
            CurrentWheel = 1;
            CurrentWeap = ActiveWeapons[1];
        }
         if (Input.GetKeyUp(KeyCode.Alpha3) && ActiveWeapons.Count > 2)
        {
            CurrentWheel = 2;
            CurrentWeap = ActiveWeapons[2];
        }
         if (Input.GetKeyUp(KeyCode.Alpha4) && ActiveWeapons.Count > 3)
        {
            CurrentWheel = 3;
            CurrentWeap = ActiveWeapons[3];
        }
         if (Input.GetKeyUp(KeyCode.Alpha5) && ActiveWeapons.Count > 4)
        {
            CurrentWheel = 4;
            CurrentWeap = ActiveWeapons[4];
        }
         if (Input.GetKeyUp(KeyCode.Alpha6) && ActiveWeapons.Count > 5)
        {
            CurrentWheel = 5;
            CurrentWeap = ActiveWeapons[5];
        }
         if (Input.GetKeyUp(KeyCode.Alpha7) && ActiveWeapons.Count > 6)
        {
            CurrentWheel = 6;
            CurrentWeap = ActiveWeapons[6];
        }
         if (Input.GetKeyUp(KeyCode.Alpha8) && ActiveWeapons.Count > 7)
        {
            CurrentWheel = 7;
            CurrentWeap = ActiveWeapons[7];
        }
         if (Input.GetKeyUp(KeyCode.Alpha9) && ActiveWeapons.Count > 8)
        {
            CurrentWheel = 8;
            CurrentWeap = ActiveWeapons[8];
        }
        // Scrolling up from the last slot wraps to 0, and scrolling down from slot 0 wraps to the
        // last; with three owned at slot 2, scrolling up gives slot 0.
        if (Input.GetAxis("Mouse ScrollWheel") > 0f)
        {
            if (CurrentWheel < ActiveWeapons.Count - 1)
            {
                CurrentWheel++;
                CurrentWeap = ActiveWeapons[CurrentWheel];
            }
            else
            {
                CurrentWheel = 0;
                CurrentWeap = ActiveWeapons[CurrentWheel];
            }
        }

        if (Input.GetAxis("Mouse ScrollWheel") < 0f)
        {
            if (CurrentWheel == 0)
            {
                CurrentWheel = ActiveWeapons.Count - 1;
                CurrentWeap = ActiveWeapons[CurrentWheel];
            }
            else
            {
                CurrentWheel--;
                CurrentWeap = ActiveWeapons[CurrentWheel];
            }

        }
        //ZoomIn
        if (zoomin == true)
        {
            // Sensitivity is divided by the zoom factor, so a saved value of 2 with ZoomAmount 4
            // gives 0.5.
            MouseLook.XSensitivity = PlayerPrefs.GetFloat("mouse", 2f) / (ZoomAmount[CurrentWeap]);
            MouseLook.YSensitivity = PlayerPrefs.GetFloat("mouse", 2f) / (ZoomAmount[CurrentWeap]);
            // Narrows at ZoomAmount*60 degrees per second until within 0.1 of the target, then
            // snaps to it; ZoomAmount 2 targets 30 degrees.
            if (curzoom > 60 / ZoomAmount[CurrentWeap]+(0.1f))
            {
                curzoom -= (ZoomAmount[CurrentWeap]) * Time.deltaTime * 60f;
            }
            else
            {
                // SniperMode is only set once the zoom has reached its target.
                if(ZoomAmount[CurrentWeap] >= 3)
                {
                    FPSWeapon CurrentGun = (FPSWeapon)Weapons[CurrentWeap].GetComponent("FPSWeapon");
                    CurrentGun.SniperMode = true;
                }
                curzoom = 60f / ZoomAmount[CurrentWeap];
            }
        }
        else
        {
            MouseLook.XSensitivity = PlayerPrefs.GetFloat("mouse", 2f);
            MouseLook.YSensitivity = PlayerPrefs.GetFloat("mouse", 2f);
            // SniperMode is cleared on every frame of widening, which runs at ZoomAmount*60
            // degrees per second until it snaps to 60.
            if (curzoom < 60)
            {
                FPSWeapon CurrentGun = (FPSWeapon)Weapons[CurrentWeap].GetComponent("FPSWeapon");
                CurrentGun.SniperMode = false;

                curzoom += (ZoomAmount[CurrentWeap]) * Time.deltaTime * 60f;
            }
            else
            {
                curzoom = 60f;
            }
        }
        Cam.GetComponent<Camera>().fieldOfView = curzoom;

        // Cancels firing during the first half SwapSpeed after a reload ends (0.35 s with
        // SwapSpeed 0.7), and at startup too, because reloadtime2 starts at zero.
        if(reloadtime2 < SwapSpeed*0.5f)
        {
            Firing = false;
        }
       
        //Firing
        if (Firing == true && Reload == false)
        {
            // The shot animation starts only on the first frame of each fire cycle.
            if (firetimer == 0)
            {
                //Check Gun Here
                if (Melee == false)
                {
                    GetComponent<Animation>()[Fire.name].time = 0;
                    // Setting speed to length/KickSpeed makes the clip last KickSpeed seconds; a
                    // 0.35 s clip with KickSpeed 0.07 plays at speed 5.
                    GetComponent<Animation>()[Fire.name].speed = GetComponent<Animation>()[Fire.name].length/(KickSpeed);
                    GetComponent<Animation>().Play(Fire.name);
                }
                else  //Melee Gun Stuff
                {
                    GetComponent<Animation>()[SwingMelee.name].time = 0;
                    // The swing is stretched over the weapon's fire interval, and the 1.01 factor
                    // makes it finish just before that interval ends.
                    GetComponent<Animation>()[SwingMelee.name].speed = GetComponent<Animation>()[SwingMelee.name].length / (FireRate[CurrentWeap])*(1.01f);
                    GetComponent<Animation>().CrossFade(SwingMelee.name,0.1f);
                }

            }
            firetimer = firetimer + Time.deltaTime;
            // When the interval elapses, Firing is cleared, so another shot needs Firing set
            // again.
            if (firetimer >= FireRate[CurrentWeap])
            {
                firetimer = 0;
                Firing = false;
            }
        }

        //Reload
        if (Reload == true)
        {
            // A reload forces aiming off, so the view widens back over the following frames.
            reloadtime2 = 0f;
            Firing = false;
            Aiming = false;
            zoomin = false;

            reloadtime = reloadtime + Time.deltaTime;
            // startreload is a one-shot that starts the Swap crossfade once, and it is re-armed on
            // every frame without a reload.
            if (startreload == true)
            {
                GetComponent<Animation>()[Swap.name].speed = GetComponent<Animation>()[Swap.name].length / (SwapSpeed);
                GetComponent<Animation>().CrossFade(Swap.name, 0.2f);
                startreload = false;
            }
            // For non-melee weapons, after 45% of SwapSpeed the clip is stopped and Animation
            // disabled, holding the lowered pose until the reload ends.
            if (reloadtime > SwapSpeed*(0.45f) && Melee == false)
            {
                GetComponent<Animation>().Stop(Swap.name);
                GetComponent<Animation>().enabled = false;
            }

            
        }
        else
        {
            startreload = true;
            // After such a hold, Animation is re-enabled and Swap resumes from time SwapSpeed*0.5
            // to raise the weapon again.
            if (GetComponent<Animation>().enabled == false)
            {
                GetComponent<Animation>().enabled = true;
                GetComponent<Animation>()[Swap.name].time = SwapSpeed * (0.5f);
                GetComponent<Animation>()[Swap.name].speed = GetComponent<Animation>()[Swap.name].length / (SwapSpeed);
                GetComponent<Animation>().Play(Swap.name);
                reloadtime = 0;
            }
            reloadtime2 += Time.deltaTime;
        }

        // If the weapon was switched change animation and model
        if (lastgun != CurrentWeap)
        {
            // playswitch marks that the model swap is still pending for this switch.
            Switching = true;
            playswitch = true;
            lastgun = CurrentWeap;
            GetComponent<Animation>()[Swap.name].speed = GetComponent<Animation>()[Swap.name].length / (SwapSpeed);
            GetComponent<Animation>().CrossFade(Swap.name, 0.2f);
        }

        // Models change at 40% of SwapSpeed (0.28 s with SwapSpeed 0.7), and Switching ends once
        // that is done and the Swap clip time reaches SwapSpeed*0.5.
        if (Switching == true)
        {
            swaptimer = swaptimer + Time.deltaTime;
            if (playswitch == false && (GetComponent<Animation>()[Swap.name].time >= SwapSpeed * (0.5f)))
            {
                Switching = false;
                swaptimer = 0;
            }
            if (swaptimer >= ((SwapSpeed*(0.4f))) && playswitch == true)
            {

                SwitchGunModels();
                playswitch = false;
            }
        }

        if(Aiming == true)
        {
            // The bool conversion uses Unity's object check, so a destroyed weapon is skipped.
            if ((bool)Weapons[CurrentWeap])
            {
                // A factor of Time.deltaTime*12 moves the weapon a share of the remaining distance
                // each frame, which gives an easing-out motion.
                Weapons[CurrentWeap].localPosition = Vector3.Lerp(Weapons[CurrentWeap].localPosition, AimPos[CurrentWeap], Time.deltaTime * 12f);
            }
        }
        else
        {
            if ((bool)Weapons[CurrentWeap])
            {
                Weapons[CurrentWeap].localPosition = Vector3.Lerp(Weapons[CurrentWeap].localPosition, OrPos[CurrentWeap], Time.deltaTime * 12f);
            }
        }
        
        //Animations
        if (Switching== false && !(GetComponent<Animation>().IsPlaying(Fire.name)) && Reload == false && !(GetComponent<Animation>().IsPlaying(SwingMelee.name)))
        {
            // While airborne or aiming, idle plays, but moving on the ground still sets Walking so
            // footsteps continue.
            if(Aiming == true || grounded == false)
            {
                 Running = false;
                Walking = false;
                if (inputrun() == true && grounded == true) {


                   
                        Walking = true;
                    
                }
                if (Aiming == false)
                {
                    // Idle speed is length/2, so one idle cycle takes 2 seconds.
                    GetComponent<Animation>()[Idle.name].speed = GetComponent<Animation>()[Idle.name].length / 2f;
                    GetComponent<Animation>().CrossFade(Idle.name, 0.3f);
                }

                else
                {
                    // While aiming, idle is restarted and set to 0.2 s on every frame, which holds
                    // a fixed pose.
                    GetComponent<Animation>().Play(Idle.name);
                    GetComponent<Animation>()[Idle.name].time = 0.2f;
                }
            }
            else if (inputrun() == true)
            {
                bool isRunning = false;
                if (Input.GetKey(CustomControl.Sprint))
                {
                   
                        isRunning = true;
                    
                }
                if (isRunning == true)
                {
                    IsSprinting = true;
                    // Entering a sprint from walking or standing sets the first sprint footstep
                    // half RSpeed away; a sprint already in progress keeps its timer.
                    if (Walking == true)
                    {
                        foottimer = (RSpeed) * (0.5f);
                    }
                    if (Walking == false && Running == false)
                    {
                        foottimer = (RSpeed) * (0.5f);
                    }
                    Running = true;
                    Walking = false;
                    // Handguns and melee weapons use the Sprint2 clip.
                    if (HandGun == true || Melee == true)
                    {
                        GetComponent<Animation>()[Sprint2.name].speed = GetComponent<Animation>()[Sprint2.name].length / (RSpeed);
                        GetComponent<Animation>().CrossFade(Sprint2.name, 0.6f);
                    }
                    else
                    {
                        GetComponent<Animation>()[Sprint.name].speed = GetComponent<Animation>()[Sprint.name].length / (RSpeed);
                        GetComponent<Animation>().CrossFade(Sprint.name, 0.6f);
                    }
                }
                else
                {
                    // Entering a walk from a sprint or from standing resets the step timer to a
                    // full WSpeed.
                    if (Running == true)
                    {
                        foottimer = (WSpeed);
                    }
                    if (Walking == false && Running == false)
                    {
                        foottimer = (WSpeed);
                    }
                    Running = false;
                    Walking = true;
                    GetComponent<Animation>()[Walk.name].speed = GetComponent<Animation>()[Walk.name].length / (WSpeed);
                    GetComponent<Animation>().CrossFade(Walk.name, 0.3f);
                }
            }
            else
            {
                Running = false;
                Walking = false;
                if (Aiming == false)
                {
                    GetComponent<Animation>()[Idle.name].speed = GetComponent<Animation>()[Idle.name].length / 2f;
                    GetComponent<Animation>().CrossFade(Idle.name, 0.3f);
                }

                else
                {
                    GetComponent<Animation>().Play(Idle.name);
                    GetComponent<Animation>()[Idle.name].time = 0.2f;
                }
            }
        }

        if (VRMode == false)
        {
            Sway();
        }
        PlayFootSteps();
        // In VR mode, sway is skipped and Animation is disabled at the end of every frame, so no
        // clip moves the weapon.
        if (VRMode == true)
        {
            GetComponent<Animation>().enabled = false;
        }
       
    }

    /// <summary>
    /// When not sprinting, eases the weapon's local rotation toward the offsets at a rate of
    /// Time.deltaTime*4; while sprinting, it snaps the rotation to zero.
    /// </summary>
    void Sway()
    {

        Vector3 totalOffset = new Vector3(xoff, yoff, zoff);

        if(IsSprinting == false)
        {
            Weapons[CurrentWeap].localRotation = Quaternion.Lerp(Weapons[CurrentWeap].localRotation, Quaternion.Euler(totalOffset), Time.deltaTime * 4f);
        }
        else
        {
            Weapons[CurrentWeap].localEulerAngles = new Vector3(0, 0, 0);
        }
        
    }
    void FixedUpdate()
    {
        xoff = (lastcamrot.x - Weapons[CurrentWeap].eulerAngles.x); //hor
        yoff = (lastcamrot.y - Weapons[CurrentWeap].eulerAngles.y); //ver
        zoff = lastcamrot.z - Weapons[CurrentWeap].eulerAngles.z;
        lastcamrot = transform.eulerAngles;
    }

    /// <summary>
    /// Activates only Weapons[CurrentWeap] and hides every other model.
    /// </summary>
    void SwitchGunModels()
    {
        
            //Switch Active Models
            for(int i=0;i<Weapons.Length;i++)
            {
                if(i != CurrentWeap)
                {
                    Weapons[i].gameObject.SetActive(false);
                }
                else
                {
                    Weapons[i].gameObject.SetActive(true);
                }
            }

    }

    /// <summary>
    /// The timer counts down every frame, even when not moving; a step plays when it reaches zero,
    /// then it resets to WSpeed when walking or half RSpeed when running.
    /// </summary>
    void PlayFootSteps()
    {

        foottimer = foottimer - Time.deltaTime;


        if (FootSteps.Length > 0 && grounded == true)
        {
            Animation weapanim = GetComponent<Animation>();

            if (Walking == true || Running == true)
            {

                if (Walking == true && foottimer <= 0)
                {
                    foottimer = WSpeed;
                    playnow();

                }
                if (Running == true && foottimer <= 0)
                {
                    foottimer = RSpeed * 0.5f;
                    playnow();
                }

            }

        }


    }

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so any clip can be picked and the
    /// index stays in range; FootAudio needs an AudioSource.
    /// </summary>
    void playnow()
    {
        FootAudio.GetComponent<AudioSource>().clip = FootSteps[UnityEngine.Random.Range(0, FootSteps.Length)];
        FootAudio.GetComponent<AudioSource>().Play();
        
    }

    
    //Some Functions
	bool inputrun()
    {
        bool run = false;

        if (Input.GetKey(CustomControl.MoveForward) || Input.GetKey(CustomControl.MoveBackWard) || Input.GetKey(CustomControl.MoveLeft) || Input.GetKey(CustomControl.MoveRight))
        {
            run = true;
        }

        return run;
    }

    void OnDisable()
    {
    }

	//Cheats

	public static void AddWeaponNow(int WeaponID)
	{
        // The request is stored in static fields and applied by the next Update that runs.
        AddWeapon = true;
        WeaponToAdd = WeaponID;

    }

    public static void AddAmmoNow(int ammoType, int ammoAmount)
    {
        // The amount is added to the FPSWeapon CurrentTotalAmmo of Weapons[ammoType] on the next
        // Update.
        AddAmmo = true;
        AmmoType = ammoType;
        AmmoAmount = ammoAmount;
    }


    /// <summary>
    /// Refills every weapon to MaxAmmo, appends any unowned ids in Weapons order and selects the
    /// last slot; it runs on every frame that G, U and N are held.
    /// </summary>
    void AllGuns()
    {
        for(int i=0;i<Weapons.Length;i++)
        {
            FPSWeapon CurrentFps = (FPSWeapon)Weapons[i].GetComponent("FPSWeapon");
            CurrentFps.CurrentTotalAmmo = CurrentFps.MaxAmmo;

            if (ActiveWeapons.Contains(i) == false)
            {
                ActiveWeapons.Add(i);
            }

            CurrentWeap = ActiveWeapons[ActiveWeapons.Count - 1];
            CurrentWheel = ActiveWeapons.Count - 1;
        }
    }

    void AllAmmo()
    {
        AmmoAmount = AmmoAmount+999;
    }
}
