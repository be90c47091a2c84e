/*
 * Turns touches on a grind button and a trick button, plus device tilt, into calls on the bicycle,
 * and keeps the buttons' arrows and direction sprites in step with input, unlocks and hints. Start
 * registers two pointer delegates. A press sets a held flag, and later events while held measure
 * the drag from the press origin against slideMin to choose a direction. That direction starts the
 * matching unlocked grind or trick, or the code falls back to a random one. LateUpdate redraws
 * each frame, either announcing held input in simulation mode or flashing hints and recoloring
 * sprites when unlock counts change, and FixedUpdate feeds accelerometer steering to the bicycle.
 */
using UnityEngine;

public class PlayerInputBase1 : MonoBehaviour
{
    /// <summary>
    /// Receives every grind, trick and tilt call; when it is missing, Restart disables this
    /// component so LateUpdate and FixedUpdate stop running.
    /// </summary>
    public Bicycle bicycle;
    public UIPanel controlPanel;
    public UIButton grindButton;
    public SpriteBase grindPressedSprite;
    public SpriteBase grindUnlockedUpSprite;
    public SpriteBase grindUnlockedDownSprite;
    public SpriteBase grindUnlockedLeftSprite;
    public SpriteBase grindUnlockedRightSprite;

    public UIButton trickButton;
    public SpriteBase trickPressedSprite;
    public SpriteBase trickUnlockedUpSprite;
    public SpriteBase trickUnlockedUpLeftSprite;
    public SpriteBase trickUnlockedUpRightSprite;
    public SpriteBase trickUnlockedDownSprite;
    public SpriteBase trickUnlockedDownLeftSprite;
    public SpriteBase trickUnlockedDownRightSprite;
    public SpriteBase trickUnlockedLeftSprite;
    public SpriteBase trickUnlockedRightSprite;
    /// <summary>
    /// Cached in Awake; LateUpdate and FixedUpdate return at once while this object is inactive.
    /// </summary>
    protected GameObject controlPanelGO;
    protected GameObject grindPressedSpriteGO;
    protected GameObject trickPressedSpriteGO;
    protected Transform grindButtonTransform;
    protected Transform trickButtonTransform;
    protected Transform grindPressedSpriteTransform;
    protected Transform trickPressedSpriteTransform;
    /// <summary>
    /// Half-transparent white: dims every direction sprite in simulation mode and marks locked
    /// directions in normal play.
    /// </summary>
    protected Color whiteSimulationColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
    protected Vector3 pressedSpriteAngles = new Vector3(0.0f, 0.0f, 0.0f);
    protected bool inSimulationMode;
    /// <summary>
    /// Minimum drag in world units; Start converts it to screen pixels in slideMin, which both
    /// delegates compare each drag axis against.
    /// </summary>
    private float slideMinWP = 1.0f;
    private float slideMin;
    public bool accelerometerTilt = true;
    public bool simulationIsFlipped;
    public bool grindIsPressed;
    /// <summary>
    /// Direction picked by the latest held-grind event; NONE when the drag was too short, its grind
    /// is locked, or the button is up.
    /// </summary>
    public PLAYER_CONTROLS_SLIDE_DIRECTION grindIsPressedDir;
    public bool trickIsPressed;
    public PLAYER_CONTROLS_SLIDE_DIRECTION trickIsPressedDir;
    /// <summary>
    /// Time.time at the last trick PRESS; a held, undirected press triggers a random trick only
    /// once more than 0.2 s have passed since this.
    /// </summary>
    protected float trickPressTime;
    /// <summary>
    /// Compared in LateUpdate with GetNumUnlockedGrinds; sprites and button are refreshed only when
    /// they differ, and a value above zero enables the button.
    /// </summary>
    protected int grindUnlockedN; // -1 means has never been set
    protected int trickUnlockedN; // -1 means has never been set
    private Color hintingColor = new Color(22.0f, 0.0f, 0.0f, 1.0f);

    /// <summary>
    /// A hint lasts 5 s and toggles at most every 0.15 s, so about 33 toggles at most.
    /// </summary>
    private float hintingTime = 5.0f;
    private float hintingFlashInterval = 0.15f;
    /// <summary>
    /// Assigned in the same branches that set hintingGrindButtonPress to true, so it is set
    /// whenever LateUpdate's hint branch uses it.
    /// </summary>
    private SpriteBase hintingGrindUnlockedSprite;
    private float hintingGrindTimer;
    private float hintingGrindFlashTimer;
    private bool hintingGrindButtonPress = false;
    private PLAYER_CONTROLS_SLIDE_DIRECTION hintingGrindButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;

    private SpriteBase hintingTrickUnlockedSprite;
    private float hintingTrickTimer;
    private float hintingTrickFlashTimer;
    private bool hintingTrickButtonPress = false;
    private PLAYER_CONTROLS_SLIDE_DIRECTION hintingTrickButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;

    public Color simulationTextColorTrick;
    public Color simulationTextColorGrind;
    /// <summary>
    /// Remembers that grind was held on an earlier simulation frame, so LateUpdate announces the
    /// release once when the flag drops.
    /// </summary>
    private bool simulationWasGrinding = false;
    private bool simulationWasTricking = false;

    /// <summary>
    /// Caches game objects and transforms once. Restart, reached from Start, already writes to the
    /// cached button transforms, so these must be set first, which Unity's Awake-before-Start order
    /// provides.
    /// </summary>
    public virtual void Awake()
    {
        inSimulationMode = false;
        controlPanelGO = controlPanel.gameObject;
        grindPressedSpriteGO = grindPressedSprite.gameObject;
        trickPressedSpriteGO = trickPressedSprite.gameObject;
        grindButtonTransform = grindButton.transform;
        trickButtonTransform = trickButton.transform;
        grindPressedSpriteTransform = grindPressedSprite.transform;
        trickPressedSpriteTransform = trickPressedSprite.transform;
    }

    public virtual void Start()
    {
        // Projects the trick button's position, and a point slideMinWP to its right, into screen
        // space with the camera property; the x gap is the pixel threshold. For example, if one
        // world unit spans 40 pixels there, slideMin is 40 and a drag must exceed 40 pixels on
        // some axis to count as a direction. The grind delegate reuses this same value.
        slideMin = camera.WorldToScreenPoint(trickButton.transform.position + new Vector3(slideMinWP, 0.0f, 0.0f)).x - camera.WorldToScreenPoint(trickButton.transform.position).x;

        // Both delegates compare drags against slideMin, so it is computed before they are
        // registered.
        grindButton.SetInputDelegate(this.GrindButtonDelegate);
        trickButton.SetInputDelegate(this.TrickButtonDelegate);
        Restart();
    }

    /// <summary>
    /// Returns to idle: clears hints and held flags, zeroes both button rotations, leaves
    /// simulation mode and asks the bicycle to reset its inputs. Without a bicycle the component
    /// disables itself, which stops LateUpdate and FixedUpdate.
    /// </summary>
    public virtual void Restart()
    {
        hintingTrickButtonPress = false;
        hintingTrickButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
        hintingGrindButtonPress = false;
        hintingGrindButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
        grindIsPressed = false;
        grindIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
        trickIsPressed = false;
        trickIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
        grindButtonTransform.localEulerAngles = Vector3.zero;
        trickButtonTransform.localEulerAngles = Vector3.zero;
        simulationWasGrinding = false;
        simulationWasTricking = false;

        // Passing false also sets both unlock counts to -1, so the next LateUpdate recomputes
        // button colors and states.
        SetSimulationMode(false);
        // Unity's object truth test, false for a null or destroyed bicycle.
        if (bicycle)
        {
            bicycle.ResetPlayerInputs();
        }
        else
        {
            this.enabled = false;
        }
    }

    public bool IsSimulationMode()
    {
        return inSimulationMode;
    }

    /// <summary>
    /// Switches between simulation mode, where the delegates ignore touches and LateUpdate
    /// announces input, and normal play. Both buttons end in NORMAL state either way.
    /// </summary>
    public virtual void SetSimulationMode(bool v)
    {
        // Only a real change of mode clears the grinding and tricking memory at the end, so
        // setting the same mode again keeps a pending release announcement.
        bool changed = v != inSimulationMode;
        inSimulationMode = v;
        simulationIsFlipped = false;
        if (IsSimulationMode())
        {
            // Every direction sprite is dimmed regardless of unlocks; leaving simulation mode
            // restores unlock-based colors through the -1 counts below.
            grindUnlockedDownSprite.SetColor(whiteSimulationColor);
            grindUnlockedLeftSprite.SetColor(whiteSimulationColor);
            grindUnlockedRightSprite.SetColor(whiteSimulationColor);
            grindUnlockedUpSprite.SetColor(whiteSimulationColor);
            trickUnlockedUpSprite.SetColor(whiteSimulationColor);
            trickUnlockedUpLeftSprite.SetColor(whiteSimulationColor);
            trickUnlockedUpRightSprite.SetColor(whiteSimulationColor);
            trickUnlockedDownSprite.SetColor(whiteSimulationColor);
            trickUnlockedDownLeftSprite.SetColor(whiteSimulationColor);
            trickUnlockedDownRightSprite.SetColor(whiteSimulationColor);
            trickUnlockedLeftSprite.SetColor(whiteSimulationColor);
            trickUnlockedRightSprite.SetColor(whiteSimulationColor);
        }
        else
        {
            // -1 never equals an unlock count, which forces LateUpdate's refresh. With the counts
            // at -1, the Show calls below paint each button black and DISABLED, and the two
            // SetControlState calls after this block put the state back to NORMAL until LateUpdate
            // next reads the real counts.
            grindUnlockedN = -1;
            trickUnlockedN = -1;
            grindButton.SetColor(Color.white);
            trickButton.SetColor(Color.white);
            ShowGrindPressedSprite();
            ShowTrickPressedSprite();
        }
        grindButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        trickButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);

        if (changed)
        {
            simulationWasGrinding = false;
            simulationWasTricking = false;
        }
    }

    /// <summary>
    /// Per-frame visuals: a simulation branch that returns early, then the normal-play hint
    /// flashing and unlock refresh.
    /// </summary>
    public virtual void LateUpdate()
    {
        if (!controlPanelGO.active)
        {
            return;
        }

        // The delegates return at once in this mode, so they do not change the held flags read
        // here. Each frame with grind held repeats the announcement for its current direction.
        if (inSimulationMode)
        {
            ShowGrindPressedSprite();
            ShowTrickPressedSprite();
            if (grindIsPressed)
            {
                AnnounceSimulationGrindButtonInput(grindIsPressedDir, simulationTextColorGrind);
                simulationWasGrinding = true;
            }
            else if (simulationWasGrinding)
            {
                // Runs on the first frame after a held grind ends, so Release Grind is announced
                // only once.
                simulationWasGrinding = false;
                Announcer.instance.AnnounceSimulationButtonInput("Release Grind", simulationTextColorGrind);
            }
            if (trickIsPressed)
            {
                AnnounceSimulationTrickButtonInput(trickIsPressedDir, simulationTextColorTrick);
                simulationWasTricking = true;
            }
            else if (simulationWasTricking)
            {
                // A trick release only clears the flag; no release text is announced.
                simulationWasTricking = false;
            }
            return;
        }

        // else
        if (hintingGrindButtonPress)
        {
            // The hint timer tracks the hint's total age and the flash timer the time since the
            // last toggle. Each toggle flips the arrow's visibility and moves the hinted direction
            // sprite and the button together between white and hintingColor, so they blink in step
            // for 5 s.
            hintingGrindTimer += Time.deltaTime;
            if (hintingGrindTimer < hintingTime)
            {
                hintingGrindFlashTimer += Time.deltaTime;
                if (hintingGrindFlashTimer >= hintingFlashInterval)
                {
                    // Resetting to 0 instead of subtracting drops any overshoot, so each blink
                    // lasts at least one interval and often slightly more.
                    hintingGrindFlashTimer = 0.0f;
                    if (grindPressedSpriteGO.active)
                    {
                        grindPressedSpriteGO.active = false;
                        hintingGrindUnlockedSprite.SetColor(Color.white);
                        grindButton.SetColor(Color.white);
                    }
                    else
                    {
                        grindPressedSpriteGO.active = true;
                        hintingGrindUnlockedSprite.SetColor(hintingColor);
                        grindButton.SetColor(hintingColor);
                    }
                }
            }
            else
            {
                // Once hintingTime has passed, the hint ends: colors go back to white and the
                // arrow is redrawn from the real held direction, because GetGrindPressedDirection
                // stops preferring the hint once this flag is false.
                hintingGrindButtonPress = false;
                hintingGrindUnlockedSprite.SetColor(Color.white);
                grindButton.SetColor(Color.white);
                ShowGrindPressedSprite();
            }
        }
        if (hintingTrickButtonPress)
        {
            // Same flash cycle as the grind hint with separate timers, so both hints can blink at
            // once.
            hintingTrickTimer += Time.deltaTime;
            if (hintingTrickTimer < hintingTime)
            {
                hintingTrickFlashTimer += Time.deltaTime;
                if (hintingTrickFlashTimer >= hintingFlashInterval)
                {
                    hintingTrickFlashTimer = 0.0f;
                    if (trickPressedSpriteGO.active)
                    {
                        trickPressedSpriteGO.active = false;
                        hintingTrickUnlockedSprite.SetColor(Color.white);
                        trickButton.SetColor(Color.white);
                    }
                    else
                    {
                        trickPressedSpriteGO.active = true;
                        hintingTrickUnlockedSprite.SetColor(hintingColor);
                        trickButton.SetColor(hintingColor);
                    }
                }
            }
            else
            {
                hintingTrickButtonPress = false;
                hintingTrickUnlockedSprite.SetColor(Color.white);
                trickButton.SetColor(Color.white);
                ShowTrickPressedSprite();
            }
        }
        // Refreshes only while the trick is not held and the live unlock count differs from the
        // cache; the first pass after a reset always runs because the cache is -1. Each direction
        // sprite is white when its trick is unlocked and half-transparent otherwise, using the
        // same direction-to-trick pairs as TrickButtonDelegate and HintTrickButtonPress.
        if (!trickIsPressed && (trickUnlockedN != GlobalGameOptions.GetNumUnlockedTricks()))
        {
            trickUnlockedN = GlobalGameOptions.GetNumUnlockedTricks();
            trickUnlockedUpSprite.SetColor(GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.NOHANDER) ? Color.white : whiteSimulationColor);
            trickUnlockedUpLeftSprite.SetColor(GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.SUPERMANSEATGRAB) ? Color.white : whiteSimulationColor);
            trickUnlockedUpRightSprite.SetColor(GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.THREESIXTY) ? Color.white : whiteSimulationColor);
            trickUnlockedDownSprite.SetColor(GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.TABLETOP) ? Color.white : whiteSimulationColor);
            trickUnlockedDownLeftSprite.SetColor(GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.DECADE) ? Color.white : whiteSimulationColor);
            trickUnlockedDownRightSprite.SetColor(GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.TAILWHIP) ? Color.white : whiteSimulationColor);
            trickUnlockedRightSprite.SetColor(GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.BARSPIN) ? Color.white : whiteSimulationColor);
            trickUnlockedLeftSprite.SetColor(GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.CANCAN) ? Color.white : whiteSimulationColor);

            // At least one unlocked trick enables the button; zero paints it black and DISABLED.
            if (trickUnlockedN > 0)
            {
                trickButton.SetColor(Color.white);
                trickButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
            else
            {
                trickButton.SetColor(Color.black);
                trickButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
        }
        // Same refresh for grinds: down is FIFTYFIFTYGRIND, right SMITHGRIND, left FEEBLEGRIND and
        // up RAILRIDE, matching GrindButtonDelegate's swipe mapping.
        if (!grindIsPressed && (grindUnlockedN != GlobalGameOptions.GetNumUnlockedGrinds()))
        {
            grindUnlockedN = GlobalGameOptions.GetNumUnlockedGrinds();
            grindUnlockedDownSprite.SetColor(GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.FIFTYFIFTYGRIND) ? Color.white : whiteSimulationColor);
            grindUnlockedRightSprite.SetColor(GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.SMITHGRIND) ? Color.white : whiteSimulationColor);
            grindUnlockedLeftSprite.SetColor(GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.FEEBLEGRIND) ? Color.white : whiteSimulationColor);
            grindUnlockedUpSprite.SetColor(GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.RAILRIDE) ? Color.white : whiteSimulationColor);

            if (grindUnlockedN > 0)
            {
                grindButton.SetColor(Color.white);
                grindButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
            else
            {
                grindButton.SetColor(Color.black);
                grindButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
        }
    }

    /// <summary>
    /// Maps a grind direction to its on-screen label. The grind button has only the four straight
    /// directions, so diagonal values fall to default and announce nothing.
    /// </summary>
    protected virtual void AnnounceSimulationGrindButtonInput(PLAYER_CONTROLS_SLIDE_DIRECTION dir, Color col)
    {
        switch (dir)
        {
            case PLAYER_CONTROLS_SLIDE_DIRECTION.NONE: Announcer.instance.AnnounceSimulationButtonInput("Press Grind", col); break;
            case PLAYER_CONTROLS_SLIDE_DIRECTION.UP: Announcer.instance.AnnounceSimulationButtonInput("Drag Grind Up", col); break;
            case PLAYER_CONTROLS_SLIDE_DIRECTION.RIGHT: Announcer.instance.AnnounceSimulationButtonInput("Drag Grind Right", col); break;
            case PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN: Announcer.instance.AnnounceSimulationButtonInput("Drag Grind Down", col); break;
            case PLAYER_CONTROLS_SLIDE_DIRECTION.LEFT: Announcer.instance.AnnounceSimulationButtonInput("Drag Grind Left", col); break;
            default: break;
        }
    }
    /// <summary>
    /// Trick version, covering all eight directions plus NONE.
    /// </summary>
    protected virtual void AnnounceSimulationTrickButtonInput(PLAYER_CONTROLS_SLIDE_DIRECTION dir, Color col)
    {
        switch (dir)
        {
            case PLAYER_CONTROLS_SLIDE_DIRECTION.NONE: Announcer.instance.AnnounceSimulationButtonInput("Press Trick", col); break;
            case PLAYER_CONTROLS_SLIDE_DIRECTION.UP: Announcer.instance.AnnounceSimulationButtonInput("Drag Trick Up", col); break;
            case PLAYER_CONTROLS_SLIDE_DIRECTION.UP_RIGHT: Announcer.instance.AnnounceSimulationButtonInput("Drag Trick Up-Right", col); break;
            case PLAYER_CONTROLS_SLIDE_DIRECTION.RIGHT: Announcer.instance.AnnounceSimulationButtonInput("Drag Trick Right", col); break;
            case PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN_RIGHT: Announcer.instance.AnnounceSimulationButtonInput("Drag Trick Down-Right", col); break;
            case PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN: Announcer.instance.AnnounceSimulationButtonInput("Drag Trick Down", col); break;
            case PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN_LEFT: Announcer.instance.AnnounceSimulationButtonInput("Drag Trick Down-Left", col); break;
            case PLAYER_CONTROLS_SLIDE_DIRECTION.LEFT: Announcer.instance.AnnounceSimulationButtonInput("Drag Trick Left", col); break;
            case PLAYER_CONTROLS_SLIDE_DIRECTION.UP_LEFT: Announcer.instance.AnnounceSimulationButtonInput("Drag Trick Up-Left", col); break;
            default: break;
        }
    }

    protected void SetAccelerometerTilt(bool v)
    {
        accelerometerTilt = v;
    }
    /// <summary>
    /// Steering comes from the accelerometer axis chosen in options, clamped to ±0.5 g and divided
    /// by 0.5 to give -1..1. For example, x = 0.25 gives 0.5, x = 0.8 clamps to 0.5 and gives 1,
    /// and INVERSE_X with 0.25 gives -0.5.
    /// </summary>
    public virtual void FixedUpdate()
    {
        if (!controlPanelGO.active)
        {
            return;
        }

        if (accelerometerTilt)
        {
            float steer = 0.0f;
            switch (GlobalGameOptions.GetAccelerometerAxis())
            {
                case ACCELEROMETER_AXIS.X: steer = (Mathf.Clamp(Input.acceleration.x, -0.5f, 0.5f) / 0.5f); break;
                case ACCELEROMETER_AXIS.INVERSE_X: steer = -(Mathf.Clamp(Input.acceleration.x, -0.5f, 0.5f) / 0.5f); break;
                case ACCELEROMETER_AXIS.Y: steer = (Mathf.Clamp(Input.acceleration.y, -0.5f, 0.5f) / 0.5f); break;
                case ACCELEROMETER_AXIS.INVERSE_Y: steer = -(Mathf.Clamp(Input.acceleration.y, -0.5f, 0.5f) / 0.5f); break;
                case ACCELEROMETER_AXIS.Z: steer = (Mathf.Clamp(Input.acceleration.z, -0.5f, 0.5f) / 0.5f); break;
                case ACCELEROMETER_AXIS.INVERSE_Z: steer = -(Mathf.Clamp(Input.acceleration.z, -0.5f, 0.5f) / 0.5f); break;
            }
            // Sent every physics step while tilt is on, including 0 when the axis setting matches
            // no case.
            bicycle.SetTilt(steer);
        }
    }

    #region GrindButtonInBase

    /// <summary>
    /// Starts a 5 s flashing hint on the grind direction that performs the given trick. The timer
    /// is reset for any trick, but the flag, direction and sprite are set only for the four grinds:
    /// for another trick, a running hint restarts its timer and an idle one stays idle. The flash
    /// timer keeps its leftover value.
    /// </summary>
    public void HintGrindButtonPress(BIKE_TRICK trick)
    {
        hintingGrindTimer = 0.0f;
        if (trick == BIKE_TRICK.RAILRIDE)
        {
            hintingGrindButtonPress = true;
            hintingGrindButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.UP;
            hintingGrindUnlockedSprite = grindUnlockedUpSprite;
        }
        else if (trick == BIKE_TRICK.SMITHGRIND)
        {
            hintingGrindButtonPress = true;
            hintingGrindButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.RIGHT;
            hintingGrindUnlockedSprite = grindUnlockedRightSprite;
        }
        else if (trick == BIKE_TRICK.FIFTYFIFTYGRIND)
        {
            hintingGrindButtonPress = true;
            hintingGrindButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN;
            hintingGrindUnlockedSprite = grindUnlockedDownSprite;
        }
        else if (trick == BIKE_TRICK.FEEBLEGRIND)
        {
            hintingGrindButtonPress = true;
            hintingGrindButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.LEFT;
            hintingGrindUnlockedSprite = grindUnlockedLeftSprite;
        }
        // Redraws at once so the arrow points the hinted way before the first flash.
        ShowGrindPressedSprite();
    }

    /// <summary>
    /// PRESS only marks the button held. The grind is chosen on later NO_CHANGE and DRAG events
    /// while held, from the offset between origPos and devicePos. Any button-off event, a TAP
    /// included, ends the press.
    /// </summary>
    private void GrindButtonDelegate(ref POINTER_INFO ptr)
    {
        if (inSimulationMode)
        {
            return;
        }
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            grindIsPressed = true;
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE || ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
        {
            if (grindIsPressed)
            {
                float xDiff = ptr.devicePos.x - ptr.origPos.x;
                float yDiff = ptr.devicePos.y - ptr.origPos.y;
                float xDiffAbs = Mathf.Abs(xDiff);
                float yDiffAbs = Mathf.Abs(yDiff);
                grindIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
                // Below slideMin on both axes the drag counts as no direction. Past it, the larger
                // axis wins and ties go to vertical. Example with slideMin 40: offset (30, -50)
                // has |y| 50 > 40 and |y| > |x|, so it is a down swipe and starts FIFTYFIFTYGRIND
                // if unlocked.
                if (xDiffAbs > slideMin || yDiffAbs > slideMin)
                {
                    if (xDiffAbs > yDiffAbs)
                    {
                        if (xDiff > 0.0f) // right swipe
                        {
                            if (GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.SMITHGRIND))
                            {
                                grindIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.RIGHT;
                                bicycle.StartGrind(BIKE_TRICK.SMITHGRIND, true);
                            }
                        }
                        else // left swipe
                        {
                            if (GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.FEEBLEGRIND))
                            {
                                grindIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.LEFT;
                                bicycle.StartGrind(BIKE_TRICK.FEEBLEGRIND, true);
                            }
                        }
                    }
                    else
                    {
                        if (yDiff > 0.0f) // up swipe
                        {
                            if (GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.RAILRIDE))
                            {
                                grindIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.UP;
                                bicycle.StartGrind(BIKE_TRICK.RAILRIDE, true);
                            }
                        }
                        else // down swipe
                        {
                            if (GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.FIFTYFIFTYGRIND))
                            {
                                grindIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN;
                                bicycle.StartGrind(BIKE_TRICK.FIFTYFIFTYGRIND, true);
                            }
                        }
                    }
                }
                // A short drag or a locked direction falls back to StartRandomGrind, called again
                // on each such held event.
                if (grindIsPressedDir == PLAYER_CONTROLS_SLIDE_DIRECTION.NONE)
                {
                    bicycle.StartRandomGrind();
                }
                // Passes true for held, plus whether a specific direction was picked.
                bicycle.SetInputGrind(true, !(grindIsPressedDir == PLAYER_CONTROLS_SLIDE_DIRECTION.NONE));
                ShowGrindPressedSprite();
            }
        }
        else if (IsButtonOffEvent(ptr.evt))
        {
            // Clears the held state first. If the bicycle is grinding, it then jumps and the grind
            // is stopped, in that order.
            grindIsPressed = false;
            grindIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
            bicycle.SetInputGrind(false, false);
            ShowGrindPressedSprite();
            if (bicycle.InGrindMode())
            {
                bicycle.DoJump();
                bicycle.StopGrind(false);
            }
        }
    }

    /// <summary>
    /// Overridable accessor; ShowGrindPressedSprite reads it for the normal-play button state.
    /// </summary>
    protected virtual bool GetGrindIsPressed()
    {
        return grindIsPressed;
    }

    protected virtual bool GetTrickIsPressed()
    {
        return trickIsPressed;
    }

    /// <summary>
    /// Returns the direction the arrow should show, with a running hint winning over the real one.
    /// As a side effect, a stale stored direction is cleared while the button is up.
    /// </summary>
    protected virtual PLAYER_CONTROLS_SLIDE_DIRECTION GetGrindPressedDirection()
    {
        if (!grindIsPressed)
        {
            grindIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
        }
        PLAYER_CONTROLS_SLIDE_DIRECTION dir;
        if (hintingGrindButtonPress)
        {
            dir = hintingGrindButtonPressDir;
        }
        else
        {
            dir = grindIsPressedDir;
        }
        return dir;
    }

    /// <summary>
    /// Redraws the grind arrow and button from current state. The arrow takes hintingColor during a
    /// hint, the button follows simulation mode or the unlock count, and the arrow is hidden when
    /// there is no direction.
    /// </summary>
    protected void ShowGrindPressedSprite()
    {
        PLAYER_CONTROLS_SLIDE_DIRECTION dir = GetGrindPressedDirection();
        
        if (hintingGrindButtonPress)
        {
            grindPressedSprite.SetColor(hintingColor);
        }
        else
        {
            grindPressedSprite.SetColor(Color.white);
        }
        
        // In simulation the button is dimmed unless held and never disabled; in play it is enabled
        // only with at least one unlocked grind.
        if (IsSimulationMode())
        {
            grindButton.SetColor(grindIsPressed ? Color.white : whiteSimulationColor);
            grindButton.SetControlState(grindIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
        }
        else if (grindUnlockedN > 0)
        {
            grindButton.SetColor(Color.white);
            grindButton.SetControlState(GetGrindIsPressed() ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
        }
        else
        {
            grindButton.SetColor(Color.black);
            grindButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
        

        // Arrow angle about z: UP is 0 and the angle grows from up toward left, so LEFT 90, DOWN
        // 180, RIGHT 270. pressedSpriteAngles is shared by both Show methods; only z is written,
        // so x and y stay 0.
        if (dir == PLAYER_CONTROLS_SLIDE_DIRECTION.UP)
        {
            grindPressedSpriteGO.active = true;
            pressedSpriteAngles.z = 0.0f;
            grindPressedSpriteTransform.localEulerAngles = pressedSpriteAngles;
        }
        else if (dir == PLAYER_CONTROLS_SLIDE_DIRECTION.RIGHT)
        {
            grindPressedSpriteGO.active = true;
            pressedSpriteAngles.z = 270.0f;
            grindPressedSpriteTransform.localEulerAngles = pressedSpriteAngles;
        }
        else if (dir == PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN)
        {
            grindPressedSpriteGO.active = true;
            pressedSpriteAngles.z = 180.0f;
            grindPressedSpriteTransform.localEulerAngles = pressedSpriteAngles;
        }
        else if (dir == PLAYER_CONTROLS_SLIDE_DIRECTION.LEFT)
        {
            grindPressedSpriteGO.active = true;
            pressedSpriteAngles.z = 90.0f;
            grindPressedSpriteTransform.localEulerAngles = pressedSpriteAngles;
        }
        else
        {
            // NONE and any diagonal value hide the arrow.
            grindPressedSpriteGO.active = false;
        }
    }
    #endregion

    #region TrickButtonInBase
    /// <summary>
    /// Trick counterpart of HintGrindButtonPress, with the same direction pairs used when swiping.
    /// Any other trick only restarts the timer of a running hint.
    /// </summary>
    public void HintTrickButtonPress(BIKE_TRICK trick)
    {
        hintingTrickTimer = 0.0f;
        if (trick == BIKE_TRICK.NOHANDER)
        {
            hintingTrickButtonPress = true;
            hintingTrickButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.UP;
            hintingTrickUnlockedSprite = trickUnlockedUpSprite;
        }
        else if (trick == BIKE_TRICK.SUPERMANSEATGRAB)
        {
            hintingTrickButtonPress = true;
            hintingTrickButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.UP_LEFT;
            hintingTrickUnlockedSprite = trickUnlockedUpLeftSprite;
        }
        else if (trick == BIKE_TRICK.THREESIXTY)
        {
            hintingTrickButtonPress = true;
            hintingTrickButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.UP_RIGHT;
            hintingTrickUnlockedSprite = trickUnlockedUpRightSprite;
        }
        else if (trick == BIKE_TRICK.BARSPIN)
        {
            hintingTrickButtonPress = true;
            hintingTrickButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.RIGHT;
            hintingTrickUnlockedSprite = trickUnlockedRightSprite;
        }
        else if (trick == BIKE_TRICK.TABLETOP)
        {
            hintingTrickButtonPress = true;
            hintingTrickButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN;
            hintingTrickUnlockedSprite = trickUnlockedDownSprite;
        }
        else if (trick == BIKE_TRICK.DECADE)
        {
            hintingTrickButtonPress = true;
            hintingTrickButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN_LEFT;
            hintingTrickUnlockedSprite = trickUnlockedDownLeftSprite;
        }
        else if (trick == BIKE_TRICK.TAILWHIP)
        {
            hintingTrickButtonPress = true;
            hintingTrickButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN_RIGHT;
            hintingTrickUnlockedSprite = trickUnlockedDownRightSprite;
        }
        else if (trick == BIKE_TRICK.CANCAN)
        {
            hintingTrickButtonPress = true;
            hintingTrickButtonPressDir = PLAYER_CONTROLS_SLIDE_DIRECTION.LEFT;
            hintingTrickUnlockedSprite = trickUnlockedLeftSprite;
        }
        ShowTrickPressedSprite();
    }

    /// <summary>
    /// PRESS marks the button held and records the time. NO_CHANGE, DRAG and TAP events while held
    /// choose a trick from the drag offset. TAP is also a button-off event, and the release check
    /// below is a separate if, so one TAP runs the trick choice and then the release in the same
    /// call.
    /// </summary>
    private void TrickButtonDelegate(ref POINTER_INFO ptr)
    {
        if (inSimulationMode)
        {
            return;
        }
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            trickIsPressed = true;
            trickPressTime = Time.time;
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE || ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            if (trickIsPressed)
            {
                float xDiff = ptr.devicePos.x - ptr.origPos.x;
                float yDiff = ptr.devicePos.y - ptr.origPos.y;
                float xDiffAbs = Mathf.Abs(xDiff);
                float yDiffAbs = Mathf.Abs(yDiff);
                trickIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
                if (xDiffAbs > slideMin || yDiffAbs > slideMin)
                {
                    // The ratio splits drags into three bands: below 0.4 is near vertical (within
                    // about 22 degrees), 0.4 up to 2.5 is diagonal, and 2.5 or more is near
                    // horizontal. When yDiffAbs is 0, float division gives infinity, which lands
                    // in the horizontal band. Example: offset (50, 60) with slideMin 40 gives a
                    // ratio of about 0.83, which is diagonal, and both signs positive select
                    // UP_RIGHT, THREESIXTY.
                    float ratio = xDiffAbs / yDiffAbs;
                    if (ratio < 0.4f) // up down swipe
                    {
                        if (yDiff > 0.0f) // up swipe
                        {
                            if (GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.NOHANDER))
                            {
                                trickIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.UP;
                                bicycle.DoTrick(BIKE_TRICK.NOHANDER, true);
                            }
                        }
                        else // down swipe
                        {
                            if (GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.TABLETOP))
                            {
                                trickIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN;
                                bicycle.DoTrick(BIKE_TRICK.TABLETOP, true);
                            }
                        }
                    }
                    else if (ratio < 2.5f)
                    {
                        // In the diagonal band the signs pick the quadrant.
                        if (yDiff > 0.0f)
                        {
                            if (xDiff > 0.0f)
                            {
                                if (GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.THREESIXTY))
                                {
                                    trickIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.UP_RIGHT;
                                    bicycle.DoTrick(BIKE_TRICK.THREESIXTY, true);
                                }
                            }
                            else
                            {
                                if (GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.SUPERMANSEATGRAB))
                                {
                                    trickIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.UP_LEFT;
                                    bicycle.DoTrick(BIKE_TRICK.SUPERMANSEATGRAB, true);
                                }
                            }
                        }
                        else
                        {
                            if (xDiff > 0.0f)
                            {
                                if (GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.TAILWHIP))
                                {
                                    trickIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN_RIGHT;
                                    bicycle.DoTrick(BIKE_TRICK.TAILWHIP, true);
                                }
                            }
                            else
                            {
                                if (GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.DECADE))
                                {
                                    trickIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN_LEFT;
                                    bicycle.DoTrick(BIKE_TRICK.DECADE, true);
                                }
                            }
                        }
                    }
                    else // left right swipe
                    {
                        if (xDiff > 0.0f) // right swipe
                        {
                            if (GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.BARSPIN))
                            {
                                trickIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.RIGHT;
                                bicycle.DoTrick(BIKE_TRICK.BARSPIN, true);
                            }
                        }
                        else // left swipe
                        {
                            if (GlobalGameOptions.IsTrickUnlocked(BIKE_TRICK.CANCAN))
                            {
                                trickIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.LEFT;
                                bicycle.DoTrick(BIKE_TRICK.CANCAN, true);
                            }
                        }
                    }
                }
                // With no direction, a random trick fires only on a TAP or once the press has
                // lasted more than 0.2 s, so a brief unmoved hold does nothing. Example: a
                // NO_CHANGE event 0.1 s after PRESS skips it, one at 0.3 s calls DoRandomTrick,
                // and so does each later undirected event.
                if (trickIsPressedDir == PLAYER_CONTROLS_SLIDE_DIRECTION.NONE)
                {
                    if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || (Time.time - trickPressTime) > 0.2f)
                    {
                        bicycle.DoRandomTrick();
                    }
                }
                bicycle.SetInputTrick(true, !(trickIsPressedDir == PLAYER_CONTROLS_SLIDE_DIRECTION.NONE));
                ShowTrickPressedSprite();
            }
        }
        // Clears the held state and always calls FinishTrick, whereas the grind release checks
        // InGrindMode first.
        if (IsButtonOffEvent(ptr.evt))
        {
            trickIsPressed = false;
            trickIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
            bicycle.SetInputTrick(false, false);
            ShowTrickPressedSprite();
            bicycle.FinishTrick();
        }
    }

    /// <summary>
    /// Same rule as GetGrindPressedDirection: the hint direction comes first, and a stale direction
    /// is cleared while not held.
    /// </summary>
    protected virtual PLAYER_CONTROLS_SLIDE_DIRECTION GetTrickPressedDirection()
    {
        if (!trickIsPressed)
        {
            trickIsPressedDir = PLAYER_CONTROLS_SLIDE_DIRECTION.NONE;
        }
        PLAYER_CONTROLS_SLIDE_DIRECTION dir;
        if (hintingTrickButtonPress)
        {
            dir = hintingTrickButtonPressDir;
        }
        else
        {
            dir = trickIsPressedDir;
        }
        return dir;
    }

    /// <summary>
    /// Trick version of ShowGrindPressedSprite. Diagonals sit halfway between their neighbours:
    /// UP_LEFT is 45, between UP 0 and LEFT 90, and DOWN_RIGHT is 225, between DOWN 180 and RIGHT
    /// 270.
    /// </summary>
    protected void ShowTrickPressedSprite()
    {
        PLAYER_CONTROLS_SLIDE_DIRECTION dir = GetTrickPressedDirection();
        
        if (hintingTrickButtonPress)
        {
            trickPressedSprite.SetColor(hintingColor);
        }
        else
        {
            trickPressedSprite.SetColor(Color.white);
        }
        
        if (IsSimulationMode())
        {
            trickButton.SetColor(trickIsPressed ? Color.white : whiteSimulationColor);
            trickButton.SetControlState(trickIsPressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
        }
        else if (trickUnlockedN > 0)
        {
            trickButton.SetColor(Color.white);
            trickButton.SetControlState(GetTrickIsPressed() ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
        }
        else
        {
            trickButton.SetColor(Color.black);
            trickButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
        

        if (dir == PLAYER_CONTROLS_SLIDE_DIRECTION.UP)
        {
            trickPressedSpriteGO.active = true;
            pressedSpriteAngles.z = 0.0f;
            trickPressedSpriteTransform.localEulerAngles = pressedSpriteAngles;
        }
        else if (dir == PLAYER_CONTROLS_SLIDE_DIRECTION.UP_LEFT)
        {
            trickPressedSpriteGO.active = true;
            pressedSpriteAngles.z = 45.0f;
            trickPressedSpriteTransform.localEulerAngles = pressedSpriteAngles;
        }
        else if (dir == PLAYER_CONTROLS_SLIDE_DIRECTION.UP_RIGHT)
        {
            trickPressedSpriteGO.active = true;
            pressedSpriteAngles.z = 315.0f;
            trickPressedSpriteTransform.localEulerAngles = pressedSpriteAngles;
        }
        else if (dir == PLAYER_CONTROLS_SLIDE_DIRECTION.RIGHT)
        {
            trickPressedSpriteGO.active = true;
            pressedSpriteAngles.z = 270.0f;
            trickPressedSpriteTransform.localEulerAngles = pressedSpriteAngles;
        }
        else if (dir == PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN)
        {
            trickPressedSpriteGO.active = true;
            pressedSpriteAngles.z = 180.0f;
            trickPressedSpriteTransform.localEulerAngles = pressedSpriteAngles;
        }
        else if (dir == PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN_LEFT)
        {
            trickPressedSpriteGO.active = true;
            pressedSpriteAngles.z = 135.0f;
            trickPressedSpriteTransform.localEulerAngles = pressedSpriteAngles;
        }
        else if (dir == PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN_RIGHT)
        {
            trickPressedSpriteGO.active = true;
            pressedSpriteAngles.z = 225.0f;
            trickPressedSpriteTransform.localEulerAngles = pressedSpriteAngles;
        }
        else if (dir == PLAYER_CONTROLS_SLIDE_DIRECTION.LEFT)
        {
            trickPressedSpriteGO.active = true;
            pressedSpriteAngles.z = 90.0f;
            trickPressedSpriteTransform.localEulerAngles = pressedSpriteAngles;
        }
        else
        {
            trickPressedSpriteGO.active = false;
        }
    }
    #endregion
    /// <summary>
    /// Any of these four events ends a press in both delegates. Because TAP is included, a tap can
    /// both choose and end a trick in one TrickButtonDelegate call, while for grind a tap only ends
    /// the press.
    /// </summary>
    protected bool IsButtonOffEvent(POINTER_INFO.INPUT_EVENT evt)
    {
        return ((evt == POINTER_INFO.INPUT_EVENT.RELEASE) || (evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
            || (evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF) || (evt == POINTER_INFO.INPUT_EVENT.TAP));
    }
}
