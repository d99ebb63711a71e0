/*
 * Drives a Unity Animator from game events. Awake caches a hash for each known parameter and
 * leaves 0 when the controller lacks it; every handler then skips a parameter whose hash is 0.
 * While the component is enabled, the trigger handlers are subscribed to EventManager's static
 * events. ChangeSpeed and ChangeDirection only store a target, and Update eases the animator's
 * speed and direction floats toward half of those targets each frame.
 */
using UnityEngine;

public class AnimatorControl : MonoBehaviour
{
    #region Variables
    private Animator animator;
    //MouseEvent
    private int jump;
    private int dodgeRight;
    private int dodgeLeft;
    //CenterConsoleEvent
    private int speed;
    private int direction;
    //KeyboadEvent
    private int shot;
    private int turnLeft;
    private int turnRight;
    //RelifeEvent
    private int death_1;
    private int death_2;
    /// <summary>
    /// Scales the Lerp factor in ChangeSpeed(). At 0 the speed stays where it is unless it is
    /// already within 0.001 of its target.
    /// </summary>
    [Range(0, 10)] public int speedAcceleration = 1;
    [Range(0, 10)] public int angularAcceleration = 1;
    /// <summary>
    /// The cur fields hold the values last written to the animator. The dis fields hold the raw
    /// targets, which are halved before use.
    /// </summary>
    private float curSpeed;
    private float disSpeed;
    private float curDirection;
    private float disDirection;
    #endregion
    #region Inilizition
    private void Awake()
    {
        animator = GetComponent<Animator>();

        jump = (ContainsParam(animator, "jump")) ? Animator.StringToHash("jump") : 0;
        dodgeRight = (ContainsParam(animator, "dodgeRight")) ? Animator.StringToHash("dodgeRight") : 0;
        dodgeLeft = (ContainsParam(animator, "dodgeLeft")) ? Animator.StringToHash("dodgeLeft") : 0;

        speed = (ContainsParam(animator, "speed")) ? Animator.StringToHash("speed") : 0;
        direction = (ContainsParam(animator, "direction")) ? Animator.StringToHash("direction") : 0;

        shot = (ContainsParam(animator, "shot")) ? Animator.StringToHash("shot") : 0;
        turnLeft = (ContainsParam(animator, "turnLeft")) ? Animator.StringToHash("turnLeft") : 0;
        turnRight = (ContainsParam(animator, "turnRight")) ? Animator.StringToHash("turnRight") : 0;

        death_1 = (ContainsParam(animator, "death_1")) ? Animator.StringToHash("death_1") : 0;
        death_2 = (ContainsParam(animator, "death_2")) ? Animator.StringToHash("death_2") : 0;
    }
    /// <summary>
    /// Scans every controller parameter and matches the name exactly, so case differences count as
    /// missing.
    /// </summary>
    private bool ContainsParam(Animator _Anim, string _ParamName)
    {
        foreach (AnimatorControllerParameter param in _Anim.parameters)
        {
            if (param.name == _ParamName) return true;
        }
        return false;
    }
    #endregion
    #region Event
    public void Jump()
    {
        if (jump != 0) animator.SetTrigger(jump);
    }
    public void DodgeRight()
    {
        if (dodgeRight != 0) animator.SetTrigger(dodgeRight);
    }
    public void DodgeLeft()
    {
        if (dodgeLeft != 0) animator.SetTrigger(dodgeLeft);
    }
    public void ChangeSpeed(float Speed)
    {
        // Only stores the target; the animator sees nothing until the next Update.
        if (speed != 0) disSpeed = Speed;
    }
    public void ChangeDirection(float Direction)
    {
        if (direction != 0) disDirection = Direction;
    }
    public void GunShot()
    {
        if (shot != 0) animator.SetTrigger(shot);
    }
    public void TurnLeft()
    {
        if (turnLeft != 0) animator.SetTrigger(turnLeft);
    }
    public void TurnRight()
    {
        if (turnRight != 0) animator.SetTrigger(turnRight);
    }
    public void Death_1()
    {
        if (death_1 != 0) animator.SetTrigger(death_1);
    }
    public void Death_2()
    {
        if (death_2 != 0) animator.SetTrigger(death_2);
    }
    private void OnEnable()
    {
        // Register for the events
        EventManager.Jump += Jump;
        EventManager.DodgeRight += DodgeRight;
        EventManager.DodgeLeft += DodgeLeft;

        EventManager.GunShot += GunShot;
        EventManager.TurnLeft += TurnLeft;
        EventManager.TurnRight += TurnRight;

        EventManager.Death_1 += Death_1;
        EventManager.Death_2 += Death_2;
    }
    /// <summary>
    /// Removes the same handlers added in OnEnable so the static events stop calling this component
    /// once it is disabled.
    /// </summary>
    private void OnDisable()
    {
        // Unregister
        EventManager.Jump -= Jump;
        EventManager.DodgeRight -= DodgeRight;
        EventManager.DodgeLeft -= DodgeLeft;

        EventManager.GunShot -= GunShot;
        EventManager.TurnLeft -= TurnLeft;
        EventManager.TurnRight -= TurnRight;

        EventManager.Death_1 -= Death_1;
        EventManager.Death_2 -= Death_2;
    }
    #endregion
    #region CenterConsole
    private bool IsMove()
    {
        // For example, disSpeed 1 gives a target of 0.5. A curSpeed of 0.4995 differs by 0.0005,
        // so the speed is treated as arrived.
        return Mathf.Abs(disSpeed / 2 - curSpeed) > 0.001f;
    }
    private bool IsRotate()
    {
        return Mathf.Abs(curDirection - disDirection / 2) > 0.001f;
    }
    private void ChangeSpeed()
    {
        // With speedAcceleration 1, a deltaTime of 0.02, cur 0 and target 0.5, one step gives
        // 0.01. Near the target the value snaps exactly, so curSpeed can return to 0 and stop the
        // updates in Update.
        curSpeed = (IsMove()) ? Mathf.Lerp(curSpeed, disSpeed / 2, speedAcceleration * Time.deltaTime) : disSpeed/2;
        animator.SetFloat(speed, curSpeed);
    }
    private void ChangeAngle()
    {
        curDirection = (IsRotate()) ? Mathf.Lerp(curDirection,disDirection/2,angularAcceleration*Time.deltaTime) : disDirection / 2;
        animator.SetFloat(direction, curDirection);
    }
    private void Update()
    {
        // Direction is updated only while moving, so a turn requested at standstill waits until
        // speed becomes nonzero. Speed keeps updating until both the current value and the target
        // are 0.
        if (curSpeed != 0) ChangeAngle();
        if (curSpeed != 0 || disSpeed != 0) ChangeSpeed();
    }
    #endregion
}
