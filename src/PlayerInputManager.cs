/*
 * Turns screen touches into attack and jump events by splitting the screen at its horizontal
 * midpoint: touches on the left half mean jump and touches on the right half mean attack. Update
 * polls the first two touches and raises the Down and Up events on their Began and Ended phases,
 * but only while inputState is FULL. Start subscribes this class's own handlers, which swap the
 * on-screen button images and send one-off first-press telemetry guarded by PlayerPrefs keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInputManager : MonoBehaviour
{
    [SerializeField]
    private EditorControlMethod editorControls;

    public TouchInputArea attackInput;
    public TouchInputArea jumpInput;

    public InputZone inputZone;

    private bool firstAttackChecked = false;
    private bool firstJumpChecked = false;

    /// <summary>
    /// The values are ordered so that movementEnabled can use &gt;=, and MOVEMENT_ONLY must stay
    /// between NONE and FULL.
    /// </summary>
    public enum InputState
    {
        NONE = 0,
        MOVEMENT_ONLY = 1,
        FULL = 2,
    }

    private InputState inputState = InputState.NONE;

    public event InputHandler OnAttackDown;
    public event InputHandler OnAttackUp;
    public event InputHandler OnJumpDown;
    public event InputHandler OnJumpUp;

    public bool movementEnabled
    {
        get
        {
            return inputState >= InputState.MOVEMENT_ONLY;
        }
    }

    public bool inputEnabled
    {
        get
        {
            return inputState == InputState.FULL;
        }
    }

    /// <summary>
    /// Dropping to MOVEMENT_ONLY stops the attack and jump events and makes JumpHeld and AttackHeld
    /// false, while movementEnabled stays true.
    /// </summary>
    [EasyButtons.Button(EasyButtons.ButtonMode.AlwaysEnabled)]
    public void PauseInput()
    {
        inputState = InputState.MOVEMENT_ONLY;
    }

    private void Start()
    {
        // Subscribing here makes the button images follow every raised event, whether it came from
        // touches or from the keyboard path.
        OnAttackDown += OnTouchAttackDown;
        OnAttackUp += OnTouchAttackUp;

        OnJumpDown += OnTouchJumpDown;
        OnJumpUp += OnTouchJumpUp;
    }

    void OnTouchAttackDown()
    {
        inputZone.SetAttackButtonImage(InputZone.State.DOWN);
        // The instance flag skips the PlayerPrefs lookup after the first press, and the saved key
        // limits the telemetry event to once across sessions.
        if(!firstAttackChecked)
        {
            if(!PlayerPrefs.HasKey("TELEMETRY_FIRST_ATTACK"))
            {
                Telemetry.Telemetry.SendTelemetry("first_attack_button", "1");
                PlayerPrefs.SetInt("TELEMETRY_FIRST_ATTACK", 1);
            }
            firstAttackChecked = true;
        }
    }

    void OnTouchJumpDown()
    {
        inputZone.SetJumpButtonImage(InputZone.State.DOWN);
        // The jump handler uses the same two-level guard as attack, with its own flag and key.
        if(!firstJumpChecked)
        {
            if(!PlayerPrefs.HasKey("TELEMETRY_FIRST_JUMP"))
            {
                Telemetry.Telemetry.SendTelemetry("first_jump_button", "1");
                PlayerPrefs.SetInt("TELEMETRY_FIRST_JUMP", 1);
            }
            firstJumpChecked = true;
        }
    }

    void OnTouchAttackUp()
    {
        inputZone.SetAttackButtonImage(InputZone.State.NORMAL);
    }

    void OnTouchJumpUp()
    {
        inputZone.SetJumpButtonImage(InputZone.State.NORMAL);
    }

    /// <summary>
    /// This returns true if any current touch is on the left half, and unlike the events it scans
    /// every touch rather than just the first two.
    /// </summary>
    public bool JumpHeld
    {
        get
        {
            if (!inputEnabled)
                return false;

            foreach (Touch touch in Input.touches)
            {
                // Screen.width / 2 is integer division. For example, with a width of 1081 the
                // split is at 540, so a touch at x 540 counts as attack, not jump.
                if (touch.position.x < Screen.width / 2)
                    return true;
            }

            return false;
        }
    }

    public bool AttackHeld
    {
        get
        {
            if (!inputEnabled)
                return false;

            foreach (Touch touch in Input.touches)
            {
                if (touch.position.x >= Screen.width / 2)
                    return true;
            }

            return false;
        }
    }

    public void SetInputState(InputState state)
    {
        inputState = state;
    }

    private void Update()
    {
        CheckMobileInput();
    }

    //Used for debug
    void CheckKeyboardInput()
    {
        // This raises the same events from the named input buttons "attack" and "jump", behind the
        // same FULL-state check.
        if (!inputEnabled)
            return;

        if (Input.GetButtonDown("attack"))
        {
            if (OnAttackDown != null)
                OnAttackDown();
        }

        if (Input.GetButtonUp("attack"))
        {
            if (OnAttackUp != null)
                OnAttackUp();
        }

        if (Input.GetButtonDown("jump"))
        {
            if (OnJumpDown != null)
                OnJumpDown();
        }

        if (Input.GetButtonUp("jump"))
        {
            if (OnJumpUp != null)
                OnJumpUp();
        }
    }

    void CheckMobileInput()
    {
        if (!inputEnabled)
            return;

        // This return is needed because touches[0] is indexed unconditionally below.
        if (Input.touchCount == 0)
            return;

        // Only touches[1] is examined beyond the first touch, so a third finger raises nothing.
        if(Input.touchCount >= 2)
        {
            // The second touch is handled before the first, so if both begin in the same frame,
            // its event fires first.
            if(Input.touches[1].position.x < Screen.width / 2)
            {
                if (Input.touches[1].phase == TouchPhase.Began)
                {
                    if (OnJumpDown != null)
                        OnJumpDown();
                }

                if (Input.touches[1].phase == TouchPhase.Ended)
                {
                    if (OnJumpUp != null)
                        OnJumpUp();
                }
            }
            else
            {
                if (Input.touches[1].phase == TouchPhase.Began)
                {
                    if (OnAttackDown != null)
                        OnAttackDown();
                }

                if (Input.touches[1].phase == TouchPhase.Ended)
                {
                    if (OnAttackUp != null)
                        OnAttackUp();
                }
            }
        }

        // A touch whose Began and Ended fall in one frame cannot match both phases, so at most one
        // of its Down or Up events fires per frame.
        if (Input.touches[0].position.x < Screen.width / 2)
        {
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                if (OnJumpDown != null)
                    OnJumpDown();
            }

            if (Input.touches[0].phase == TouchPhase.Ended)
            {
                if (OnJumpUp != null)
                    OnJumpUp();
            }
        }
        else
        {
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                if (OnAttackDown != null)
                    OnAttackDown();
            }

            if (Input.touches[0].phase == TouchPhase.Ended)
            {
                if (OnAttackUp != null)
                    OnAttackUp();
            }
        }
    }

    /// <summary>
    /// This only shows or hides the button objects; events still come from the screen halves
    /// whatever is visible.
    /// </summary>
    public void ToggleButtonVis(bool attack, bool jump)
    {
        attackInput.gameObject.SetActive(attack);
        jumpInput.gameObject.SetActive(jump);
    }

    private enum EditorControlMethod
    {
        PC,
        MOBILE,
    }

}
