using UnityEngine;
using System.IO;

public class GhostRun : MonoBehaviour
{
    public delegate void GhostRunCallback();
   
    /// <summary>
    /// Must match the first tab-separated field of a file's header. StartPlayingGhostRun deletes a
    /// file whose value differs, and HasExistingGhostRunForLevel reports such a file as absent. The
    /// header writes it with D6, so it always fills six digits.
    /// </summary>
    private static int version = 110906;
    /// <summary>
    /// Text columns that were empty when saved come back from Split as empty strings, so playback
    /// compares against this to decide whether a recorded string is worth announcing or showing.
    /// </summary>
    private static string emptyString = string.Empty;
    /// <summary>
    /// Separator of every header and entry column. Split on it yields the columns in the fixed
    /// order the format strings write them, so a tab inside a recorded text column would shift
    /// every later column on reading.
    /// </summary>
    private static char tabChar = '\t';
    // GhostRunEntry
    // id(int) time(float) posx(float) posy(float) posz(float) rotx(float) roty(float) rotz(float) velx(float) vely(float) velz(float) rpm(float) contactFx(float) contactFy(float) contactFz(float) contactRx(float) contactRy(float) contactRz(float) subRoty(float) anim(int) showWheels(int) rotWheelF(float) rotWheelR(float) numLives(int) scoreString(string) normalSpeed(int) powerUpPct(float) bulletTimePct(float) turboTimePct(float) comboString(string) trickString(string) comboScoreString(string) lastComboStringWon(string) lastTrickStringWon(string) lastComboScoreWon(string) lastComboStringLost(string) lastTrickStringLost(string) lastComboScoreLost(string) doTyreJumpF(int) doTyreJumpR(int) doTyreTouchF(int) doTyreTouchR(int) doTyreLandF(int) doTyreLandR(int) doTyreBurnF(int) doTyreBurnR(int) doTyreSkidF(int) doTyreSkidR(int) doRailGrindF(int) doRailGrindR(int)
    private static string strGREntryMain = "{0}\t{1:0.###}\t{2:0.###}\t{3:0.###}\t{4:0.###}\t{5:0.###}\t{6:0.###}\t{7:0.###}\t{8:0.###}\t{9:0.###}\t{10:0.###}\t{11:0.###}\t{12:0.###}\t{13:0.###}\t{14:0.###}\t{15:0.###}\t{16:0.###}\t{17:0.###}\t{18:0.###}\t{19}\t{20}\t{21:0.###}\t{22:0.###}\t{23}\t{24}\t{25}\t{26:0.###}\t{27:0.###}\t{28:0.###}\t{29}\t{30}\t{31}\t{32}\t{33}\t{34}\t{35}\t{36}\t{37}\t{38}\t{39}\t{40}\t{41}\t{42}\t{43}\t{44}\t{45}\t{46}\t{47}\t{48}\t{49}\t";
    // healthTransientMask(string) ticketTransientMask(string) starTransientMask(string)
    private static string strGREntryTransientMasks = "{0}\t{1}\t{2}\t";
    // playerControlsMode(int) standardPedalIsPressed(int) standardBrakeIsPressed(int) standardJumpIsPressed(int) standardGrindIsPressed(int) standardGrindIsPressedDir(int) standardTrickIsPressed(int) standardTrickIsPressedDir(int) standardFlipIsPressed(int) autoBalanceOn(int) tiltValue(float)
    private static string strGREntryStandardControls = "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10:0.###}\t";
    // playerControlsMode(int) simplifiedBrakeIsPressed(int) simplifiedJumpIsPressed(int) simplifiedGrindIsPressed(int) simplifiedGrindIsPressedDir(int) simplifiedTrickIsPressed(int) simplifiedTrickIsPressedDir(int) simplifiedFlipIsPressed(int) autoBalanceOn(int) tiltValue(float)
    private static string strGREntryEasyControls = "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9:0.###}\t";
    // GhostRunHeader
    // version(int) gameMode(int) mapId(int) gameLength(int) ghostRunLength(int) withTransientMasks(int) withPlayerControls(int) withSkins(int)
    private static string strGRHeader = "{0:D6}\t{1}\t{2}\t{3:D6}\t{4:D6}\t{5:D1}\t{6:D1}\t{7:D1}";

    /// <summary>
    /// Tint given to the ghost's sprites for a USER_UNFOCUSED playback, the ghost that runs beside
    /// a live run; the other playback types pick their own fixed colour in StartPlayingGhostRun.
    /// </summary>
    public Color ghostColor = Color.white;

    public GuiManager guiManager;

    public Camera2D myCamera;

    public SpecialFX specialFX;
    /// <summary>
    /// Player objects that SaveEntry samples every recorded entry; none of them is moved by
    /// playback.
    /// </summary>
    public Transform playerTransform;
    public Rigidbody playerRigidbody;
    public Bicycle playerBMX;
    public BikeAnim playerBikeAnim;
    public Transform playerSubGO;
    public BikeSprite playerSprite;
    public BikeTrick bikeTrick;
    public Transform playerWheelTransformF;
    public Transform playerWheelTransformR;
    public Renderer playerWheelRendererF;
    public Renderer playerWheelRendererR;

    /// <summary>
    /// Ghost objects driven by PlayEntryBlended: the root is switched on and off, ghostTransform is
    /// moved, ghostSubGO gets the facing flip, ghostSprite is animated and the wheels are rotated
    /// or hidden.
    /// </summary>
    public GameObject ghost;
    public Transform ghostTransform;
    /// <summary>
    /// Its velocity is written by playback-only blending and read back for the grind-effect speed
    /// test, so it holds the interpolated recorded velocity rather than a simulated one.
    /// </summary>
    public Camera2DHelper ghostVelocity;
    public Transform ghostSubGO;
    public Transform ghostRider;
    public BikeSprite ghostSprite;
    public Transform ghostWheelTransformF;
    public Transform ghostWheelTransformR;
    public Renderer ghostWheelRendererF;
    public Renderer ghostWheelRendererR;
    /// <summary>
    /// Every PackedSprite under ghostSubGO, gathered in Awake and recoloured to the playback colour
    /// each time a file header is accepted.
    /// </summary>
    public PackedSprite[] ghostSprites;

    /// <summary>
    /// Wreck shown in the ghost's place once a played entry has no lives left, and hidden again
    /// when a living entry is reached, a playback starts or the run restarts.
    /// </summary>
    public DeadPlayer deadPlayer;

    /// <summary>
    /// Input components for each controls mode; SaveEntry reads presses from the one matching the
    /// game's current mode, and playback writes recorded presses into the one matching the current
    /// options.
    /// </summary>
    public PlayerInputStandard playerInputStandard;
    public PlayerInputSimplified playerInputSimplified;
    public PlayerInputStandardSliding playerInputStandardSliding;
    public PlayerInputSimplifiedSliding playerInputSimplifiedSliding;
    public PlayerInputStick playerInputStandardStick;
    public PlayerInputStick playerInputSimplifiedStick;

    /// <summary>
    /// Invoked on the first frame a playback processes; callbackOnFinish runs when a playback-only
    /// run ends, or at each ping-pong turn.
    /// </summary>
    public GhostRunCallback callbackOnStart;
    public GhostRunCallback callbackOnFinish;

    private float playStartTime;
    private float playCurrentTime;
    /// <summary>
    /// Index inside playingGhostRunBatch of nextEntry; LoadNextGhostRunBatch resets it to 0 and the
    /// seek methods move it.
    /// </summary>
    private int nextEntryBatchIndex;
    private int playingBatchCount;
    /// <summary>
    /// Sliding window of at most maxEntriesBatchPlayback parsed entries; the file is never held in
    /// memory as a whole, only this window plus the time and offset index.
    /// </summary>
    private GhostRunEntry[] playingGhostRunBatch;
    /// <summary>
    /// The two entries bracketing playCurrentTime. They are the same entry right after a start, at
    /// the end of the file and while a backward seek picks its starting point.
    /// </summary>
    private GhostRunEntry currentEntry;
    private GhostRunEntry nextEntry;
    private StreamReader streamReader;
    private string playFileName = string.Empty;
    private bool doPlay;
    private bool playbackHasStarted;
    /// <summary>
    /// True for replays and reference runs, which take over the camera, HUD and announcements and
    /// accept seeks; false for the ghost beside a live run, where seek and speed calls return at
    /// once.
    /// </summary>
    private bool playbackOnly;
    private bool playbackSpeedForward;
    private bool playbackSpeedBackward;
    /// <summary>
    /// Set by starts and seeks, consumed after the next blend so the camera jumps to the ghost
    /// instead of gliding.
    /// </summary>
    private bool shouldSnapCamera;
    /// <summary>
    /// Game length and recorded run length read from the header; JumpForward stays below both and
    /// the progress bar divides by the second.
    /// </summary>
    private float playbackGameLength;
    private int playbackGhostRunLength;

    /// <summary>
    /// Seconds during which playCurrentTime is held at 0 before the clock starts; the trick and
    /// demo references set 1 second.
    /// </summary>
    private float playbackDelay;
    /// <summary>
    /// Feature switches reset by StartPlayingGhostRun, then adjusted per playback type and, for
    /// controls and masks, by the header flags.
    /// </summary>
    private bool playDoPlayerControls;
    private bool playDoTransientMasks;
    private bool playDoFX = true;
    private bool playDoHUD = true;
    private bool playDoAnnouncements = true;
    private bool playDoAnnounceWonCombo = true;
    private bool playDoAnnounceCurrentCombo = true;
    private bool playDoAnnounceCurrentTrick = true;
    private bool playDoAnnounceScore = true;
    private bool playDoAnnounceTime = true;
    private bool playDoCallbackOnTick;
    private bool playDoGRProgress;
    /// <summary>
    /// Makes playback advance by unscaled real time and keep running while the game is paused; set
    /// for the trick and demo references.
    /// </summary>
    private bool playDoUseRealTime;
    private bool playDoAdjustSpeed = true;
    private bool playDoHideGhostOnFinish = true;
    /// <summary>
    /// When set, closing playback turns the camera object off; the next playback-only frame turns
    /// it back on and restarts it.
    /// </summary>
    public bool disableCameraOnFinish;

    /// <summary>
    /// Lives in the entry played on the previous frame; a drop against it triggers crash effects.
    /// Reset to 0 when a playback starts, so the first entry cannot count as a loss.
    /// </summary>
    private int latestNumLives;
    /// <summary>
    /// Time of the entry played on the previous frame, used to tell whether the current entry has
    /// just been reached.
    /// </summary>
    private float latestPlayedEntryTime;

    /// <summary>
    /// When on, reaching the end of the file reverses playback instead of stopping it, and reaching
    /// 0 s while going backward turns it forward again.
    /// </summary>
    private bool playPingPong;
    /// <summary>
    /// Playback purposes: USER_FOCUSED is a watched replay with seek controls, USER_UNFOCUSED the
    /// tinted ghost beside a live run, and the three REFERENCE values select the flag sets for
    /// trick, challenge and demo runs.
    /// </summary>
    private enum GHOSTRUN_PLAYBACK_TYPE {
        USER_FOCUSED,
        USER_UNFOCUSED,
        TRICK_REFERENCE,
        CHALLENGE_REFERENCE,
        DEMO_REFERENCE
    }
    private GHOSTRUN_PLAYBACK_TYPE playbackType;
    /// <summary>
    /// Unscaled seconds since the previous Update, taken from realtimeSinceStartup so it keeps
    /// counting when the time scale changes or the game pauses.
    /// </summary>
    private float realDeltaTime;
    private float lastRealtimeSinceStartup;
    /// <summary>
    /// Colour applied to the ghost sprites when a header is accepted and handed to the wreck when
    /// the ghost dies.
    /// </summary>
    private Color playbackColor = Color.white;
    /// <summary>
    /// Shared buffer that other game code fills with one-shot strings and effect flags. SaveEntry
    /// copies it into each entry and then clears it, so an event lands only in the next recorded
    /// entry.
    /// </summary>
    public static GhostRunMomentaryDataHolder dataHolder;
    /// <summary>
    /// Cached vectors and quaternions for currentEntry and, below, nextEntry;
    /// UpdateCurrentAndNextVectors fills them whenever the bracketing entries change, so the
    /// per-frame blend reads no entry fields.
    /// </summary>
    private Vector3 curFramePos = new Vector3(0.0f, 0.0f, 0.0f);
    private Quaternion curFrameRotQ = new Quaternion();
    private Vector3 curFrameSubGO = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 curFrameRotE = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 curFrameVel = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 curFrameContactF = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 curFrameContactR = new Vector3(0.0f, 0.0f, 0.0f);
    private Quaternion curFrameWheelFRotQ = new Quaternion();
    private Quaternion curFrameWheelRRotQ = new Quaternion();
    private Vector3 curFrameWheelFRotE = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 curFrameWheelRRotE = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 nextFramePos = new Vector3(0.0f, 0.0f, 0.0f);
    private Quaternion nextFrameRotQ = new Quaternion();
    private Vector3 nextFrameRotE = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 nextFrameVel = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 nextFrameContactF = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 nextFrameContactR = new Vector3(0.0f, 0.0f, 0.0f);
    private Quaternion nextFrameWheelFRotQ = new Quaternion();
    private Quaternion nextFrameWheelRRotQ = new Quaternion();
    private Vector3 nextFrameWheelFRotE = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 nextFrameWheelRRotE = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// Minimum game-time spacing in seconds between recorded entries; at 0.1 s a 60 s run yields at
    /// most about 600 entries.
    /// </summary>
    public float updateFrequency = 0.1f;
    /// <summary>
    /// Cap on recorded entries and size of the playback index arrays, which Awake allocates once.
    /// At 0.1 s spacing, 1200 entries cover at least 120 s, after which SaveEntry ends the
    /// recording.
    /// </summary>
    public int maxEntriesTotal = 1200;
    /// <summary>
    /// Lines parsed per read. SeekEntriesBackward starts a reload this many minus 2 entries before
    /// its target, so a batch smaller than 2 would begin after the target.
    /// </summary>
    public int maxEntriesBatchPlayback = 10;
    /// <summary>
    /// Entries buffered before SaveGhostRunBatch writes them out.
    /// </summary>
    public int maxEntriesBatchSaving = 10;
    /// <summary>
    /// Seconds moved by JumpForward and JumpBackward.
    /// </summary>
    public float playbackSeekOffset = 5.0f;
    /// <summary>
    /// Byte offset of each entry's line, indexed by entry id and filled as lines are first read, so
    /// a seek can reposition the reader without rereading the file from the top.
    /// </summary>
    private long[] playbackArrayOfOffsets;
    /// <summary>
    /// Recorded time of each indexed entry, searched by the seek methods for the entry nearest a
    /// target time.
    /// </summary>
    private float[] playbackArrayOfTimes;
    /// <summary>
    /// Number of leading entries indexed so far; only ids 0 to this count minus one are valid in
    /// the two arrays.
    /// </summary>
    private int playbackArrayCount;
    /// <summary>
    /// Position of the next unread line, counted by hand because the StreamReader reads ahead and
    /// its BaseStream position lies beyond the line just returned.
    /// </summary>
    private long playbackFileOffset;

    private float saveStartTime;
    /// <summary>
    /// Recording clock summed from Time.deltaTime on each unpaused frame; entry times and the
    /// header's run length come from it.
    /// </summary>
    private float saveCurrentTime;
    /// <summary>
    /// Time.time of the previous recorded entry, compared with updateFrequency to space samples.
    /// </summary>
    private float lastSaveTime;
    private int savingBatchIndex;
    /// <summary>
    /// Entries recorded so far and the id of the next one, so ids run 0, 1, 2 and on without gaps,
    /// which the playback index relies on.
    /// </summary>
    private int savedTotal;
    private StreamWriter streamWriter;
    private GhostRunEntry[] savingGhostRunBatch;
    /// <summary>
    /// A recording goes to saveTempFileName and is copied to saveFinalFileName only when
    /// FinishSavingGhostRun is asked to keep it and the names differ.
    /// </summary>
    private string saveTempFileName = string.Empty;
    private string saveFinalFileName = string.Empty;
    private bool doSave;
    /// <summary>
    /// Chosen when recording starts; they decide whether the optional column groups are filled and
    /// written and are stored as header flags 6 and 5.
    /// </summary>
    private bool savePlayerControls;
    private bool saveTransientMasks;
    /// <summary>
    /// Pose and velocity last seen while the player had a life left; entries recorded after the
    /// last life is gone repeat these values.
    /// </summary>
    private float saveLastGoodPositionX;
    private float saveLastGoodPositionY;
    private float saveLastGoodPositionZ;
    private float saveLastGoodEulerAnglesX;
    private float saveLastGoodEulerAnglesY;
    private float saveLastGoodEulerAnglesZ;
    private float saveLastGoodVelocityX;
    private float saveLastGoodVelocityY;
    private float saveLastGoodVelocityZ;

    /// <summary>
    /// Scratch vector for the contact point being copied field by field into an entry.
    /// </summary>
    private Vector3 contactPoint;

    /// <summary>
    /// Every live or reference recording is written first to this file; a kept live run is then
    /// copied to its per-level name, while reference recordings stay here.
    /// </summary>
    private string latestFileName = "BMXGhostRun-Latest.txt";
    /// <summary>
    /// Folder holding all ghost run files; every path is built as this folder, a slash and a file
    /// name.
    /// </summary>
    private static string GetUserGhostrunFolder()
    {
        return Application.persistentDataPath;
    }
    /// <summary>
    /// File and resource names are built from the enum values with string.Format, so the same
    /// arguments always map to the same file; resource paths carry no extension, as Resources.Load
    /// expects.
    /// </summary>
    private static string FileNameTrickReference(GAME_DIFFICULTY gameDifficulty, string trickName)
    {
        return string.Format("BMXTrickRef-{0}-{1}.txt", gameDifficulty, trickName);
    }
    private static string ResourceNameTrickReference(GAME_DIFFICULTY gameDifficulty, string trickName)
    {
        return string.Format("TrickRef/BMXTrickRef-{0}-{1}", gameDifficulty, trickName);
    }
    /// <summary>
    /// New trick and challenge reference recordings go to the same latest-run file as ordinary
    /// recordings, so recording one replaces the previous latest run.
    /// </summary>
    private static string FileNameNewTrickReference()
    {
        return "BMXGhostRun-Latest.txt";
    }
    private static string FileNameChallengeReference(GAME_DIFFICULTY gameDifficulty, MAP_ID mapId, int challengeId)
    {
        return string.Format("BMXChallenge-{0}-{1}-{2}.txt", gameDifficulty, mapId, challengeId);
    }
    private static string ResourceNameChallengeReference(GAME_DIFFICULTY gameDifficulty, MAP_ID mapId, int challengeId)
    {
        return string.Format("ChallengeRef/BMXChallenge-{0}-{1}-{2}", gameDifficulty, mapId, challengeId);
    }
    private static string FileNameNewChallengeReference()
    {
        return "BMXGhostRun-Latest.txt";
    }
    private static string FileNameDemoGhostRun(GAME_MODE gameMode, GAME_DIFFICULTY gameDifficulty, MAP_ID mapId)
    {
        return string.Format("BMXDemo-{0}-{1}-{2}.txt", gameMode, gameDifficulty, mapId);
    }
    private static string ResourceNameDemoGhostRun(GAME_MODE gameMode, GAME_DIFFICULTY gameDifficulty, MAP_ID mapId)
    {
        return string.Format("DemoRef/BMXDemo-{0}-{1}-{2}", gameMode, gameDifficulty, mapId);
    }
    /// <summary>
    /// Per-level file holding the kept run for a mode, difficulty and map; StartGhostRun plays it
    /// as the ghost and names it as the recording's final destination.
    /// </summary>
    private static string FileNameGhostRun(GAME_MODE gameMode, GAME_DIFFICULTY gameDifficulty, MAP_ID mapId)
    {
        return string.Format("BMXGhostRun-{0}-{1}-{2}.txt", gameMode, gameDifficulty, mapId);
    }
    /// <summary>
    /// Needs ghostSubGO assigned before this runs. The index arrays are sized once from
    /// maxEntriesTotal, so changing that value later does not resize them.
    /// </summary>
    private void Awake()
    {
        ghostSprites = ghostSubGO.GetComponentsInChildren<PackedSprite>();
        this.playbackArrayOfOffsets = new long[this.maxEntriesTotal];
        this.playbackArrayOfTimes = new float[this.maxEntriesTotal];
        this.playbackArrayCount = 0;
    }
    /// <summary>
    /// Drops the references to scene objects, the callbacks and the save batch when the component
    /// is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        guiManager = null;
        myCamera = null;
        specialFX = null;
        playerTransform = null;
        playerRigidbody = null;
        playerBMX = null;
        playerBikeAnim = null;
        playerSubGO = null;
        playerSprite = null;
        bikeTrick = null;
        ghostSprite = null;
        ghostSprites = null;
        deadPlayer = null;
        playerInputStandard = null;
        playerInputSimplified = null;
        playerInputStandardSliding = null;
        playerInputSimplifiedSliding = null;
        playerInputStandardStick = null;
        playerInputSimplifiedStick = null;
        callbackOnStart = null;
        callbackOnFinish = null;
        savingGhostRunBatch = null;
    }
    /// <summary>
    /// Stops playback and recording without keeping the recording, hides the wreck and switches the
    /// ghost off, so nothing of an earlier run stays on screen.
    /// </summary>
    public void Restart()
    {
        FinishGhostRun(false, 0.0f);
        deadPlayer.Hide();
        ghost.SetActiveRecursively(false);
    }
    public void SetCamera(Camera2D cam)
    {
        this.myCamera = cam;
    }
    /// <summary>
    /// Does nothing until the game master exists. Playback runs while unpaused, or also while
    /// paused when it uses real time; recording runs only while unpaused, so a pause adds no time
    /// to a recording.
    /// </summary>
    public void Update()
    {
        if (!GameMasterX.HasInstance( )) { return; }
        // realtime
        this.realDeltaTime = Time.realtimeSinceStartup - this.lastRealtimeSinceStartup;
        this.lastRealtimeSinceStartup = Time.realtimeSinceStartup;
        if (!GameMasterX.Instance().IsPaused() || this.playDoUseRealTime) {
            PlayEntry();
        }
        if (!GameMasterX.Instance().IsPaused()) {
            SaveEntry();
        }
    }
    /// <summary>
    /// Swaps the finish callback and returns the previous one so a caller can put it back later;
    /// the start setter below works the same way.
    /// </summary>
    public virtual GhostRunCallback SetCallbackOnFinishDelegate(GhostRunCallback del)
    {
        GhostRunCallback d = callbackOnFinish;
        callbackOnFinish = del;
        return d;
    }
    public virtual GhostRunCallback SetCallbackOnStartDelegate( GhostRunCallback del)
    {
        GhostRunCallback d = callbackOnStart;
        callbackOnStart = del;
        return d;
    }
    public bool IsPlaying()
    {
        return doPlay;
    }
    public bool IsSaving()
    {
        return doSave;
    }
    /// <summary>
    /// Copies a TextAsset from Resources into the user folder under destfilename, but only when
    /// that file does not exist yet, so an existing file is never overwritten. A loading panel,
    /// mini or full per the flag, is shown first; a missing resource writes nothing and a write
    /// failure is logged.
    /// </summary>
    public void UnpackInbuiltGhostRun(string destfilename, string resourcename, bool miniLoadingPanel)
    {
        if (!File.Exists(GetUserGhostrunFolder() + "/" + destfilename))
        {
            if (miniLoadingPanel) {
                guiManager.ShowMiniLoadingPanel();
            } else {
                guiManager.ShowLoadingPanel();
            }
            TextAsset ta = Resources.Load(resourcename, typeof(TextAsset)) as TextAsset;
            if (ta != null)
            {
                try
                {
                    StreamWriter sw = new StreamWriter(GetUserGhostrunFolder() + "/" + destfilename, false);
                    sw.Write(ta.text);
                    sw.Close();
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.ToString());
                }
            }
            // Frees the loaded TextAsset and other unreferenced assets once the text is on disk.
            Resources.UnloadUnusedAssets();
        }
    }
    public void UnpackTrickReferenceGhostRun(GAME_DIFFICULTY gameDifficulty, string trickName)
    {
        string fileName = FileNameTrickReference(gameDifficulty, trickName);
        string resourceName = ResourceNameTrickReference(gameDifficulty, trickName);
        UnpackInbuiltGhostRun(fileName, resourceName, false);
    }
    /// <summary>
    /// Challenge references show the mini loading panel while unpacking; trick and demo references
    /// use the full one.
    /// </summary>
    public void UnpackChallengeReferenceGhostRun(GAME_DIFFICULTY gameDifficulty, MAP_ID mapId, int challengeId)
    {
        string fileName = FileNameChallengeReference(gameDifficulty, mapId, challengeId);
        string resourceName = ResourceNameChallengeReference(gameDifficulty, mapId, challengeId);
        UnpackInbuiltGhostRun(fileName, resourceName, true);
    }
    public void UnpackDemoGhostRun(GAME_MODE gameMode, GAME_DIFFICULTY gameDifficulty, MAP_ID mapId)
    {
        string fileName = FileNameDemoGhostRun(gameMode, gameDifficulty, mapId);
        string resourceName = ResourceNameDemoGhostRun(gameMode, gameDifficulty, mapId);
        UnpackInbuiltGhostRun(fileName, resourceName, false);
    }
    /// <summary>
    /// Tries the existing file first without finishing on failure. If nothing started, the file was
    /// missing or StartPlayingGhostRun has just deleted it as obsolete or unreadable, so unpacking
    /// writes a fresh copy and the second attempt finishes playback if it fails too.
    /// </summary>
    public void PlayTrickReferenceGhostRun(GAME_DIFFICULTY gameDifficulty, string trickName)
    {
        string fileName = FileNameTrickReference(gameDifficulty, trickName);
        // Debug option: deleting the file forces a fresh copy from resources on every play.
        if (GlobalGameOptions.dbgGhostRunAlwaysUnpack == true) {
            File.Delete(GhostRun.GetUserGhostrunFolder() + "/" + fileName);
        }
        // A running recording stops here without being kept before the reference plays.
        FinishSavingGhostRun(false, 0.0f);
        StartPlayingGhostRun(fileName, GHOSTRUN_PLAYBACK_TYPE.TRICK_REFERENCE, false);
        if (!doPlay) {
            UnpackTrickReferenceGhostRun(gameDifficulty, trickName);
            StartPlayingGhostRun(fileName, GHOSTRUN_PLAYBACK_TYPE.TRICK_REFERENCE, true);
        }
    }
    /// <summary>
    /// Stops playback and records with player controls and without item masks into the latest-run
    /// file; since temporary and final names are the same, finishing leaves the file in place.
    /// </summary>
    public void SaveTrickReferenceGhostRun()
    {
        FinishPlayingGhostRun();
        string fileName = FileNameNewTrickReference();
        StartSavingGhostRun(fileName, fileName, true, false);
    }
    /// <summary>
    /// Same try, unpack and retry sequence as the trick reference, with the challenge file and the
    /// mini loading panel.
    /// </summary>
    public void PlayChallengeReferenceGhostRun(GAME_DIFFICULTY gameDifficulty, MAP_ID mapId, int challengeId)
    {
        string fileName = FileNameChallengeReference(gameDifficulty, mapId, challengeId);
        if (GlobalGameOptions.dbgGhostRunAlwaysUnpack == true) {
            File.Delete(GhostRun.GetUserGhostrunFolder() + "/" + fileName);
        }
        FinishSavingGhostRun(false, 0.0f);
        StartPlayingGhostRun(fileName, GHOSTRUN_PLAYBACK_TYPE.CHALLENGE_REFERENCE, false);
        if (!doPlay) {
            UnpackChallengeReferenceGhostRun(gameDifficulty, mapId, challengeId);
            StartPlayingGhostRun(fileName, GHOSTRUN_PLAYBACK_TYPE.CHALLENGE_REFERENCE, true);
        }
    }
    public void SaveChallengeReferenceGhostRun()
    {
        FinishPlayingGhostRun();
        string fileName = FileNameNewChallengeReference();
        StartSavingGhostRun(fileName, fileName, true, false);
    }
    /// <summary>
    /// Same try, unpack and retry sequence as the trick reference, with the demo file for the mode,
    /// difficulty and map.
    /// </summary>
    public void PlayDemoForLevel(GAME_MODE gameMode, GAME_DIFFICULTY gameDifficulty, MAP_ID mapId)
    {
        string fileName = FileNameDemoGhostRun(gameMode, gameDifficulty, mapId);
        if (GlobalGameOptions.dbgGhostRunAlwaysUnpack == true) {
            File.Delete(GhostRun.GetUserGhostrunFolder() + "/" + fileName);
        }
        FinishSavingGhostRun(false, 0.0f);
        StartPlayingGhostRun(fileName, GHOSTRUN_PLAYBACK_TYPE.DEMO_REFERENCE, false);
        if (!doPlay) {
            UnpackDemoGhostRun(gameMode, gameDifficulty, mapId);
            StartPlayingGhostRun(fileName, GHOSTRUN_PLAYBACK_TYPE.DEMO_REFERENCE, true);
        }
    }
    /// <summary>
    /// Replays the latest recording with seek controls; the announcer is reset first so no earlier
    /// message lingers.
    /// </summary>
    public void PlayLatestGhostRun()
    {
        Announcer.instance.Restart();
        Announcer.instance.AnnounceReplay();
        StartPlayingGhostRun(latestFileName, GHOSTRUN_PLAYBACK_TYPE.USER_FOCUSED, true);
    }
    /// <summary>
    /// Plays the latest recording with the challenge reference flags, for checking a freshly
    /// recorded reference.
    /// </summary>
    public void PlayLatestReferenceGhostRun()
    {
        Announcer.instance.Restart();
        Announcer.instance.AnnounceReplay();
        StartPlayingGhostRun(latestFileName, GHOSTRUN_PLAYBACK_TYPE.CHALLENGE_REFERENCE, true);
    }
    public void PlayGhostRunForLevel(GAME_MODE gameMode, GAME_DIFFICULTY gameDifficulty, MAP_ID mapId)
    {
        Announcer.instance.Restart();
        Announcer.instance.AnnounceReplay();
        string fileName = GhostRun.FileNameGhostRun(gameMode, gameDifficulty, mapId);
        StartPlayingGhostRun(fileName, GHOSTRUN_PLAYBACK_TYPE.USER_FOCUSED, true);
    }
    /// <summary>
    /// Begins a live run: the level's kept run plays as the tinted ghost, and since this start does
    /// not finish on error a missing file just means no ghost; meanwhile a new recording goes to
    /// the latest file with the level file as its final name, recording controls only when the
    /// debug option is on.
    /// </summary>
    public void StartGhostRun()
    {
        string fileName = GhostRun.FileNameGhostRun(GameMasterX.Instance().GetGameMode(), GameMasterX.Instance().GetGameDifficulty(), GameMasterX.Instance().GetMapId());
        StartPlayingGhostRun(fileName, GHOSTRUN_PLAYBACK_TYPE.USER_UNFOCUSED, false);
        StartSavingGhostRun(latestFileName, fileName, GlobalGameOptions.dbgGhostRunPlaybackControls, false);
    }
    /// <summary>
    /// Ends a live run. SaveEntry(true) records one last entry regardless of the spacing, so the
    /// recording ends on the finishing pose; with shouldSave the recording replaces the level file
    /// and score is stored under its name.
    /// </summary>
    public void FinishGhostRun(bool shouldSave, float score)
    {
        this.playPingPong = false;
        FinishPlayingGhostRun();
        SaveEntry(true);
        FinishSavingGhostRun(shouldSave, score);
    }
    /// <summary>
    /// True only when the level file exists, its stored score is greater than scoreToExceed and its
    /// header carries the current version; a read or parse error is logged and counts as false.
    /// Example: a stored 5000 against 4000 with a matching version gives true, against 5000 gives
    /// false.
    /// </summary>
    public static bool HasExistingGhostRunForLevel(GAME_MODE gameMode, GAME_DIFFICULTY gameDifficulty, MAP_ID mapId, float scoreToExceed)
    {
        string fileName = GhostRun.FileNameGhostRun(gameMode, gameDifficulty, mapId);
        if (File.Exists(GhostRun.GetUserGhostrunFolder() + "/" + fileName) && GlobalGameOptions.GetGhostRunScore(fileName) > scoreToExceed)
        {
            try
            {
                StreamReader sr = new StreamReader(GhostRun.GetUserGhostrunFolder() + "/" + fileName);
                string hdrline = sr.ReadLine();
                sr.Close();
                string[] hdrparts = hdrline.Split(tabChar);
                if (hdrparts.Length > 0 && int.Parse(hdrparts[0]) == GhostRun.version)
                {
                    return true;
                }
            }
            catch (System.Exception e)
            {
                Debug.Log(e.ToString());
            }
        }
        return false;
    }
    /// <summary>
    /// Stored score for the level's file, or 0 when the file is absent; the file's contents are not
    /// checked.
    /// </summary>
    public static float GetGhostRunScoreForLevel(GAME_MODE gameMode, GAME_DIFFICULTY gameDifficulty, MAP_ID mapId)
    {
        string fileName = GhostRun.FileNameGhostRun(gameMode, gameDifficulty, mapId);
        if (File.Exists(GhostRun.GetUserGhostrunFolder() + "/" + fileName))
        {
            return GlobalGameOptions.GetGhostRunScore(fileName);
        }
        return 0.0f;
    }
    /// <summary>
    /// The seek calls act only on playback-only runs. Rewind sets the clock to 0; the next lookup
    /// finds the clock before currentEntry and seeks backward, and the camera snaps to the ghost.
    /// </summary>
    public void Rewind()
    {
        if(!playbackOnly) { return;}
        playCurrentTime = 0.0f;
        shouldSnapCamera = true;
    }
    /// <summary>
    /// Moves ahead only when the target stays below both the recorded run length and the game
    /// length. Example: at 10 s with a 5 s offset and a 12 s run, 15 s is past the end, so nothing
    /// changes.
    /// </summary>
    public void JumpForward()
    {
        if(!playbackOnly) { return;}
        if (playCurrentTime + playbackSeekOffset < playbackGhostRunLength && playCurrentTime + playbackSeekOffset < playbackGameLength)
        {
            playCurrentTime += playbackSeekOffset;
            shouldSnapCamera = true;
        }
    }
    /// <summary>
    /// Clamps at 0: at 3 s, a 5 s jump back lands on 0 s.
    /// </summary>
    public void JumpBackward()
    {
        if(!playbackOnly) { return;}
        float p = playCurrentTime - playbackSeekOffset;
        playCurrentTime = (p < 0.0f) ? 0.0f : p;
        shouldSnapCamera = true;
    }
    /// <summary>
    /// Flags read on each frame: backward makes PlayEntry run the clock in reverse, and either one
    /// makes playback set the game speed to very fast.
    /// </summary>
    public void SpeedForward(bool v)
    {
        if(!playbackOnly) { return;}
        playbackSpeedForward = v;
    }
    public void SpeedBackward(bool v)
    {
        if(!playbackOnly) { return;}
        playbackSpeedBackward = v;
    }
    /// <summary>
    /// Records at most one entry per call, once updateFrequency seconds of game time have passed
    /// since the previous one or whenever forced. Each entry combines the player's transform and
    /// rigidbody, bike and sprite state, GameMasterX values, the strings and flags of dataHolder
    /// and, when enabled, item masks and the active input's presses. A full batch is written out,
    /// and reaching maxEntriesTotal ends the recording and keeps it.
    /// </summary>
    private void SaveEntry(bool forced = false)
    {
        if (doSave == false) { return; }
        // Added before the spacing check, so the clock advances on every call and entry times
        // follow the whole run; entry 0 therefore carries the first frame's delta rather than 0.
        saveCurrentTime += Time.deltaTime;
        if (savedTotal < maxEntriesTotal)
        {
            // Example: with updateFrequency 0.1 and the last entry at Time.time 4.00, frames at
            // 4.05 and 4.09 record nothing and one at 4.11 records. lastSaveTime starts at 0, so
            // the first call normally records.
            if (forced || (Time.time - lastSaveTime) >= updateFrequency)
            {
                savingGhostRunBatch[savingBatchIndex].entryId = savedTotal;
                savingGhostRunBatch[savingBatchIndex].time = saveCurrentTime;
                // Refreshed only while a life remains, so after the fatal crash the entries keep
                // the last living pose, position and velocity.
                if (GameMasterX.Instance().GetNumLives() > 0)
                {
                    saveLastGoodPositionX = playerTransform.position.x;
                    saveLastGoodPositionY = playerTransform.position.y;
                    saveLastGoodPositionZ = playerTransform.position.z;
                    saveLastGoodEulerAnglesX = playerTransform.rotation.eulerAngles.x;
                    saveLastGoodEulerAnglesY = playerTransform.rotation.eulerAngles.y;
                    saveLastGoodEulerAnglesZ = playerTransform.rotation.eulerAngles.z;
                    saveLastGoodVelocityX = playerRigidbody.velocity.x;
                    saveLastGoodVelocityY = playerRigidbody.velocity.y;
                    saveLastGoodVelocityZ = playerRigidbody.velocity.z;
                }
                savingGhostRunBatch[savingBatchIndex].x = saveLastGoodPositionX;
                savingGhostRunBatch[savingBatchIndex].y = saveLastGoodPositionY;
                savingGhostRunBatch[savingBatchIndex].z = saveLastGoodPositionZ;
                savingGhostRunBatch[savingBatchIndex].rx = saveLastGoodEulerAnglesX;
                savingGhostRunBatch[savingBatchIndex].ry = saveLastGoodEulerAnglesY;
                savingGhostRunBatch[savingBatchIndex].rz = saveLastGoodEulerAnglesZ;
                savingGhostRunBatch[savingBatchIndex].vx = saveLastGoodVelocityX;
                savingGhostRunBatch[savingBatchIndex].vy = saveLastGoodVelocityY;
                savingGhostRunBatch[savingBatchIndex].vz = saveLastGoodVelocityZ;
                savingGhostRunBatch[savingBatchIndex].rpm = playerBMX.GetRPM();
                this.contactPoint = playerBMX.GetContactPointF();
                savingGhostRunBatch[savingBatchIndex].contactFx = contactPoint.x;
                savingGhostRunBatch[savingBatchIndex].contactFy = contactPoint.y;
                savingGhostRunBatch[savingBatchIndex].contactFz = contactPoint.z;
                this.contactPoint = playerBMX.GetContactPointR();
                savingGhostRunBatch[savingBatchIndex].contactRx = contactPoint.x;
                savingGhostRunBatch[savingBatchIndex].contactRy = contactPoint.y;
                savingGhostRunBatch[savingBatchIndex].contactRz = contactPoint.z;
                savingGhostRunBatch[savingBatchIndex].subY = playerSubGO.localEulerAngles.y;
                // Entries store the animation's index, 0 when none plays; playback casts it back
                // to BIKE_SPRITE_ANIM.
                SuperSpriteAnim ssa = playerSprite.GetCurAnim();
                if (ssa == null) {
                    savingGhostRunBatch[savingBatchIndex].anim = 0;
                } else {
                    savingGhostRunBatch[savingBatchIndex].anim = ssa.index;
                }
                savingGhostRunBatch[savingBatchIndex].showWheels = playerBikeAnim.GetWheelRendererVisibility() ? 1 : 0;
                // Wheel spin is kept as one X angle, normalised so both Euler forms Unity may
                // report for the same wheel rotation store the same value.
                savingGhostRunBatch[savingBatchIndex].wheelRotationF = GetConsistentWheelRotX(this.playerWheelTransformF.localEulerAngles);
                savingGhostRunBatch[savingBatchIndex].wheelRotationR = GetConsistentWheelRotX(this.playerWheelTransformR.localEulerAngles);
                savingGhostRunBatch[savingBatchIndex].numLives = GameMasterX.Instance().GetNumLives();
                // The strings and tyre flags are taken from dataHolder as they stand now; it is
                // cleared below, so each event appears in this entry only.
                savingGhostRunBatch[savingBatchIndex].scoreString = GhostRun.dataHolder.scoreString;
                savingGhostRunBatch[savingBatchIndex].normalSpeed = (GameMasterX.Instance().IsNormalSpeed() ? 1 : 0);
                savingGhostRunBatch[savingBatchIndex].powerupTimePercent = playerBMX.GetPowerupTimePercent();
                savingGhostRunBatch[savingBatchIndex].bulletTimePercent = playerBMX.GetBulletTimePercent();
                savingGhostRunBatch[savingBatchIndex].turboTimePercent = playerBMX.GetTurboTimePercent();
                savingGhostRunBatch[savingBatchIndex].comboString = GhostRun.dataHolder.comboString;
                savingGhostRunBatch[savingBatchIndex].trickString = GhostRun.dataHolder.trickString;
                savingGhostRunBatch[savingBatchIndex].comboScoreString = GhostRun.dataHolder.comboScoreString;
                savingGhostRunBatch[savingBatchIndex].lastComboStringWon = GhostRun.dataHolder.lastComboStringWon;
                savingGhostRunBatch[savingBatchIndex].lastTrickStringWon = GhostRun.dataHolder.lastTrickStringWon;
                savingGhostRunBatch[savingBatchIndex].lastComboScoreWon = GhostRun.dataHolder.lastComboScoreWon;
                savingGhostRunBatch[savingBatchIndex].lastComboStringLost = GhostRun.dataHolder.lastComboStringLost;
                savingGhostRunBatch[savingBatchIndex].lastTrickStringLost = GhostRun.dataHolder.lastTrickStringLost;
                savingGhostRunBatch[savingBatchIndex].lastComboScoreLost = GhostRun.dataHolder.lastComboScoreLost;
                savingGhostRunBatch[savingBatchIndex].doTyreJumpF = (GhostRun.dataHolder.doTyreJumpF ? 1 : 0);
                savingGhostRunBatch[savingBatchIndex].doTyreJumpR = (GhostRun.dataHolder.doTyreJumpR ? 1 : 0);
                savingGhostRunBatch[savingBatchIndex].doTyreTouchF = (GhostRun.dataHolder.doTyreTouchF ? 1 : 0);
                savingGhostRunBatch[savingBatchIndex].doTyreTouchR = (GhostRun.dataHolder.doTyreTouchR ? 1 : 0);
                savingGhostRunBatch[savingBatchIndex].doTyreLandF = (GhostRun.dataHolder.doTyreLandF ? 1 : 0);
                savingGhostRunBatch[savingBatchIndex].doTyreLandR = (GhostRun.dataHolder.doTyreLandR ? 1 : 0);
                savingGhostRunBatch[savingBatchIndex].doTyreBurnF = (GhostRun.dataHolder.doTyreBurnF ? 1 : 0);
                savingGhostRunBatch[savingBatchIndex].doTyreBurnR = (GhostRun.dataHolder.doTyreBurnR ? 1 : 0);
                savingGhostRunBatch[savingBatchIndex].doTyreSkidF = (GhostRun.dataHolder.doTyreSkidF ? 1 : 0);
                savingGhostRunBatch[savingBatchIndex].doTyreSkidR = (GhostRun.dataHolder.doTyreSkidR ? 1 : 0);
                savingGhostRunBatch[savingBatchIndex].doRailGrindF = (GhostRun.dataHolder.doRailGrindF ? 1 : 0);
                savingGhostRunBatch[savingBatchIndex].doRailGrindR = (GhostRun.dataHolder.doRailGrindR ? 1 : 0);
                // Masks are filled only when the recording was started with them, and
                // SaveGhostRunBatch writes their columns under the same flag.
                if (this.saveTransientMasks == true) {
                    savingGhostRunBatch[savingBatchIndex].healthTransientMask = GlobalGameOptions.GetRealItemVisibilityMaskAsString(COLLECTABLE_PIECE.HEALTH);
                    savingGhostRunBatch[savingBatchIndex].ticketTransientMask = GlobalGameOptions.GetRealItemVisibilityMaskAsString(COLLECTABLE_PIECE.TICKET);
                    savingGhostRunBatch[savingBatchIndex].starTransientMask = GlobalGameOptions.GetRealItemVisibilityMaskAsString(COLLECTABLE_PIECE.STAR);
                }
                // The presses come from the input component of the controls mode in use at this
                // sample, so a mode change during a run switches the stored group from the next
                // entry on.
                if (this.savePlayerControls == true)
                {
                    savingGhostRunBatch[savingBatchIndex].playerControlsMode = (int) GameMasterX.Instance().GetPlayerControlsMode();
                    if (GameMasterX.Instance().GetPlayerControlsMode() == PLAYER_CONTROLS_MODE.STANDARD)
                    {
                        savingGhostRunBatch[savingBatchIndex].standardPedalIsPressed = playerInputStandard.pedalIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardBrakeIsPressed = playerInputStandard.brakeIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardJumpIsPressed = playerInputStandard.jumpIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardGrindIsPressed = playerInputStandard.grindIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardGrindIsPressedDir = (int) playerInputStandard.grindIsPressedDir;
                        savingGhostRunBatch[savingBatchIndex].standardTrickIsPressed = playerInputStandard.trickIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardTrickIsPressedDir = (int) playerInputStandard.trickIsPressedDir;
                        savingGhostRunBatch[savingBatchIndex].standardFlipIsPressed = playerInputStandard.flipIsPressed ? 1 : 0;
                    }
                    else if (GameMasterX.Instance().GetPlayerControlsMode() == PLAYER_CONTROLS_MODE.STANDARD_SLIDING)
                    {
                        savingGhostRunBatch[savingBatchIndex].standardPedalIsPressed = playerInputStandardSliding.pedalIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardBrakeIsPressed = playerInputStandardSliding.brakeIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardJumpIsPressed = playerInputStandardSliding.jumpIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardGrindIsPressed = playerInputStandardSliding.grindIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardGrindIsPressedDir = (int) playerInputStandardSliding.grindIsPressedDir;
                        savingGhostRunBatch[savingBatchIndex].standardTrickIsPressed = playerInputStandardSliding.trickIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardTrickIsPressedDir = (int) playerInputStandardSliding.trickIsPressedDir;
                        savingGhostRunBatch[savingBatchIndex].standardFlipIsPressed = playerInputStandardSliding.flipIsPressed ? 1 : 0;
                    }
                    else if (GameMasterX.Instance().GetPlayerControlsMode() == PLAYER_CONTROLS_MODE.STANDARD_STICK)
                    {
                        savingGhostRunBatch[savingBatchIndex].standardPedalIsPressed = playerInputStandardStick.pedalIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardBrakeIsPressed = playerInputStandardStick.brakeIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardJumpIsPressed = playerInputStandardStick.jumpIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardGrindIsPressed = playerInputStandardStick.grindIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardGrindIsPressedDir = (int) playerInputStandardStick.grindIsPressedDir;
                        savingGhostRunBatch[savingBatchIndex].standardTrickIsPressed = playerInputStandardStick.trickIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardTrickIsPressedDir = (int) playerInputStandardStick.trickIsPressedDir;
                        savingGhostRunBatch[savingBatchIndex].standardFlipIsPressed = playerInputStandardStick.flipIsPressed ? 1 : 0;
                    }
                    else if (GameMasterX.Instance().GetPlayerControlsMode() == PLAYER_CONTROLS_MODE.SIMPLIFIED)
                    {
                        savingGhostRunBatch[savingBatchIndex].simplifiedBrakeIsPressed = playerInputSimplified.brakeIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].simplifiedJumpIsPressed = playerInputSimplified.jumpIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].simplifiedGrindIsPressed = playerInputSimplified.grindIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].simplifiedGrindIsPressedDir = (int) playerInputSimplified.grindIsPressedDir;
                        savingGhostRunBatch[savingBatchIndex].simplifiedTrickIsPressed = playerInputSimplified.trickIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].simplifiedTrickIsPressedDir = (int) playerInputSimplified.trickIsPressedDir;
                        savingGhostRunBatch[savingBatchIndex].simplifiedFlipIsPressed = playerInputSimplified.flipIsPressed ? 1 : 0;
                    }
                    else if(GameMasterX.Instance().GetPlayerControlsMode() == PLAYER_CONTROLS_MODE.SIMPLIFIED_SLIDING)
                    {
                        savingGhostRunBatch[savingBatchIndex].simplifiedBrakeIsPressed = playerInputSimplifiedSliding.brakeIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].simplifiedJumpIsPressed = playerInputSimplifiedSliding.jumpIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].simplifiedGrindIsPressed = playerInputSimplifiedSliding.grindIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].simplifiedGrindIsPressedDir = (int) playerInputSimplifiedSliding.grindIsPressedDir;
                        savingGhostRunBatch[savingBatchIndex].simplifiedTrickIsPressed = playerInputSimplifiedSliding.trickIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].simplifiedTrickIsPressedDir = (int) playerInputSimplifiedSliding.trickIsPressedDir;
                        savingGhostRunBatch[savingBatchIndex].simplifiedFlipIsPressed = playerInputSimplifiedSliding.flipIsPressed ? 1 : 0;
                    }
                    else if (GameMasterX.Instance().GetPlayerControlsMode() == PLAYER_CONTROLS_MODE.SIMPLIFIED_STICK)
                    {
                        // SIMPLIFIED_STICK fills the standard fields, pedal included, matching the
                        // column group it is written and read with.
                        savingGhostRunBatch[savingBatchIndex].standardPedalIsPressed = playerInputSimplifiedStick.pedalIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardBrakeIsPressed = playerInputSimplifiedStick.brakeIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardJumpIsPressed = playerInputSimplifiedStick.jumpIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardGrindIsPressed = playerInputSimplifiedStick.grindIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardGrindIsPressedDir = (int) playerInputSimplifiedStick.grindIsPressedDir;
                        savingGhostRunBatch[savingBatchIndex].standardTrickIsPressed = playerInputSimplifiedStick.trickIsPressed ? 1 : 0;
                        savingGhostRunBatch[savingBatchIndex].standardTrickIsPressedDir = (int) playerInputSimplifiedStick.trickIsPressedDir;
                        savingGhostRunBatch[savingBatchIndex].standardFlipIsPressed = playerInputSimplifiedStick.flipIsPressed ? 1 : 0;
                    }
                    // Auto-balance state and tilt are stored whatever the mode and are written
                    // after the presses.
                    savingGhostRunBatch[savingBatchIndex].autoBalanceOn = (GameMasterX.Instance().GetUseAutoBalance() ? 1 : 0);
                    savingGhostRunBatch[savingBatchIndex].tiltValue = playerBMX.GetTilt();
                }
                // Clears the momentary data so the next entry starts without the events just
                // stored.
                GhostRun.dataHolder.ClearData();
                savedTotal++;
                savingBatchIndex++;
                lastSaveTime = Time.time;
                // Example: with batches of 10, entries 0 to 9 fill the buffer, the tenth one
                // triggers the write, and the buffer index is back at 0 for entry 10.
                if (savingBatchIndex >= maxEntriesBatchSaving)
                {
                    SaveGhostRunBatch();
                }
            }
        }
        else
        {
            // At the cap the recording finishes and is kept, copied to its final name when that
            // differs, with score 0.
            FinishSavingGhostRun(true, 0.0f);
        }
    }
    /// <summary>
    /// Advances the playback clock by one frame, fires the start callback on the first frame,
    /// brackets the clock with two entries and shows their blend. When the file runs out the final
    /// pose is shown once and playback finishes; a camera snap requested by a start or a seek is
    /// applied after the ghost has moved.
    /// </summary>
    private void PlayEntry()
    {
        if (doPlay == false) { return;}
        // Real-time playback uses the unscaled delta so slow motion and pauses do not slow it.
        float dt = this.playDoUseRealTime ? this.realDeltaTime : Time.deltaTime;
        // During the start delay the clock stays at 0 and the ghost holds the first entry; with a
        // 1 s delay at 60 frames per second, about 60 frames pass before it moves.
        if (this.playbackDelay > 0.0f) {
            this.playbackDelay -= dt;
            this.playCurrentTime = 0.0f;
        } else {
            if (this.playbackSpeedBackward == true)
            {
                this.playCurrentTime -= dt;
            }
            else
            {
                this.playCurrentTime += dt;
            }
            // Backward play stops at 0; in ping-pong mode it turns forward again there.
            if (playCurrentTime < 0.0f)
            {
                playCurrentTime = 0.0f;
                if (this.playPingPong == true)
                {
                    SpeedBackward(false);
                }
            }                    
        }
        if(playbackHasStarted == false)
        {
            playbackHasStarted = true;
            if(callbackOnStart != null){callbackOnStart();}
        }
        // Optionally reports the playback time to the game master every frame.
        if(playDoCallbackOnTick)
        {
            GameMasterX.Instance().OnGhostRunPlaybackTick(playCurrentTime);
        }
        if(FindCurrentAndNextGhostRunEntries(playCurrentTime))
        {
            PlayEntryBlended();
        }
        else
        {
            // Blends even though the lookup failed, so the final entry is drawn before
            // FinishPlayingGhostRun closes the file.
            PlayEntryBlended();
            FinishPlayingGhostRun();
        }
        // Snapping after the blend makes the camera jump to the ghost's new position rather than
        // glide from the old one.
        if(shouldSnapCamera == true)
        {
            shouldSnapCamera = false;
            myCamera.SetTarget(this.ghostTransform, true);
        }
    }
    /// <summary>
    /// Applies the bracketing entries to the scene for the current clock. Pose, velocity and wheel
    /// spin are interpolated by the clock's fraction of the gap between the two entry times, while
    /// texts, lives, HUD, input display and effects come from currentEntry. Playback-only runs also
    /// drive announcements, effects, masks, controls, progress, HUD and game speed, whereas the
    /// ghost beside a live run only moves, animates and shows its wreck.
    /// </summary>
    private void PlayEntryBlended( )
    {
        // Death is judged from nextEntry, so the wreck appears as soon as the clock enters the gap
        // leading to the entry with no lives.
        bool dead = (nextEntry.numLives == 0);
        if(dead == false)
        {
            // Switching the ghost back on lets it return when a rewind moves the clock before the
            // crash; the wreck is hidden at the same time.
            if(!ghost.active)
            {
                ghost.SetActiveRecursively(true);
                deadPlayer.Hide();
            }
            if(playbackOnly == true)
            {
                // Turns the camera back on if a previous finish switched it off, then keeps it on
                // the ghost without snapping.
                if(!myCamera.gameObject.active)
                {
                    myCamera.gameObject.active = true;
                    myCamera.Restart();
                }
                myCamera.SetTarget(ghostTransform, false);
            }
        }
        // Fraction of the gap between the two entries: entries at 2.0 s and 2.1 s with the clock
        // at 2.03 give 0.3. When both entries are the same one and the clock is past it, the
        // division by zero gives infinity, which clamps to 1.
        float factor = Mathf.Clamp01((playCurrentTime - currentEntry.time) / (nextEntry.time - currentEntry.time));
        if(playbackOnly == true)
        {
            if(playDoAnnouncements == true)
            {
                if(playDoAnnounceTime) {
                    // Remaining time is game length minus the entry's time: a 90 s game at an
                    // entry of 31.4 s announces 58.6 s.
                    Announcer.instance.AnnounceTimeRemaining(this.playbackGameLength - currentEntry.time);
                }
                // An empty recorded score leaves the score display untouched.
                if (this.playDoAnnounceScore && currentEntry.scoreString != GhostRun.emptyString) {
                    guiManager.ShowScoreString(currentEntry.scoreString);
                }
                if (this.playDoAnnounceCurrentCombo || this.playDoAnnounceCurrentTrick) {
                    // Fires only when the entry carries a trick text or a won or lost trick. The
                    // combo text is passed only when current-combo announcing is on, and the combo
                    // score only when score announcing is on as well; otherwise empty strings take
                    // their places and the trick text goes alone.
                    if (currentEntry.trickString != GhostRun.emptyString || currentEntry.lastTrickStringWon != GhostRun.emptyString || currentEntry.lastTrickStringLost != GhostRun.emptyString)
                    {
                        if (this.playDoAnnounceScore) {
                            if (this.playDoAnnounceCurrentCombo) {
                                Announcer.instance.AnnounceCurrentCombo(myCamera.IsTargetOnRightSide(), currentEntry.comboString, currentEntry.trickString, currentEntry.comboScoreString);
                            } else {
                                Announcer.instance.AnnounceCurrentCombo(myCamera.IsTargetOnRightSide(), GhostRun.emptyString, currentEntry.trickString, GhostRun.emptyString);
                            }
                        } else {
                            if (this.playDoAnnounceCurrentCombo) {
                                Announcer.instance.AnnounceCurrentCombo(myCamera.IsTargetOnRightSide(), currentEntry.comboString, currentEntry.trickString, GhostRun.emptyString);
                            } else {
                                Announcer.instance.AnnounceCurrentCombo(myCamera.IsTargetOnRightSide(), GhostRun.emptyString, currentEntry.trickString, GhostRun.emptyString);
                            }
                        }
                    }
                }
            }
            if(playDoHUD == true)
            {
                guiManager.ShowNumLives(currentEntry.numLives);
            }
            // The camera helper's velocity follows the same blend as the pose, taking the exact
            // endpoint at factor 0 or 1.
            if(factor == 1.0f)
            {
                ghostVelocity.velocity = nextFrameVel;
            }
            else if(factor == 0.0f)
            {
                ghostVelocity.velocity = curFrameVel;
            }
            else
            {
                ghostVelocity.velocity = Vector3.Lerp(curFrameVel, nextFrameVel, factor);
            }
            // A new entry counts as reached when currentEntry's time is ahead of the previous
            // frame's by more than 0 and less than 1 s. Example: 4.0 s then 4.1 s fires once; the
            // same entry next frame gives 0 and does not; a 5 s jump or backward play falls
            // outside the range, so won and lost texts and one-shot effects are not replayed on
            // seeks.
            float timeBetween = currentEntry.time - latestPlayedEntryTime;
            bool newPlayEntry = (timeBetween > 0.0f && timeBetween < 1.0f);
            if(newPlayEntry)
            {
                if(playDoAnnouncements && playDoAnnounceWonCombo) {
                    if(currentEntry.lastComboStringLost != GhostRun.emptyString)
                    {
                        Announcer.instance.AnnounceLastComboStringLost(currentEntry.lastComboStringLost);
                    }
                    if(currentEntry.lastTrickStringLost != GhostRun.emptyString)
                    {
                        Announcer.instance.AnnounceLastTrickStringLost(currentEntry.lastTrickStringLost);
                    }
                    if (this.playDoAnnounceScore && currentEntry.lastComboScoreLost != GhostRun.emptyString) {
                       Announcer.instance.AnnounceLastComboScoreLost(currentEntry.lastComboScoreLost);
                    }
                    if(currentEntry.lastComboStringWon != GhostRun.emptyString)
                    {
                        Announcer.instance.AnnounceLastComboStringWon(currentEntry.lastComboStringWon);
                    }
                    if(currentEntry.lastTrickStringWon != GhostRun.emptyString)
                    {
                        Announcer.instance.AnnounceLastTrickStringWon(currentEntry.lastTrickStringWon);
                    }
                    if (this.playDoAnnounceScore && currentEntry.lastComboScoreWon != GhostRun.emptyString) {
                        Announcer.instance.AnnounceLastComboScoreWon(currentEntry.lastComboScoreWon);
                    }
                }
                // Tyre effects are placed at the recorded contact point; when the next entry
                // continues the same effect with a non-zero contact, the point is blended toward
                // that one.
                if (playDoFX) {
                    if (currentEntry.doTyreJumpF == 1) {
                        specialFX.DoJumpFrontFX(curFrameContactF);
                    }
                    if (currentEntry.doTyreJumpR == 1) {
                        specialFX.DoJumpRearFX(curFrameContactR);
                    }
                    if (currentEntry.doTyreTouchF == 1) {
                        if (nextEntry.doTyreTouchF == 1 && nextFrameContactF != Vector3.zero) {
                            specialFX.DoTyreTouchFrontFX(Vector3.Lerp(curFrameContactF, nextFrameContactF, factor));
                        } else {
                            specialFX.DoTyreTouchFrontFX(curFrameContactF);
                        }
                    }
                    if (currentEntry.doTyreTouchR == 1) {
                        if (nextEntry.doTyreTouchR == 1 && nextFrameContactR != Vector3.zero) {
                            specialFX.DoTyreTouchRearFX(Vector3.Lerp(curFrameContactR, nextFrameContactR, factor));
                        } else {
                            specialFX.DoTyreTouchRearFX(curFrameContactR);
                        }
                    }
                    if (currentEntry.doTyreLandF == 1) {
                        if (nextEntry.doTyreLandF == 1 && nextFrameContactF != Vector3.zero) {
                            specialFX.DoTyreLandFrontFX(Vector3.Lerp(curFrameContactF, nextFrameContactF, factor));
                        } else {
                            specialFX.DoTyreLandFrontFX(curFrameContactF);
                        }
                    }
                    if (currentEntry.doTyreLandR == 1) {
                        if (nextEntry.doTyreLandR == 1 && nextFrameContactR != Vector3.zero) {
                            specialFX.DoTyreLandRearFX(Vector3.Lerp(curFrameContactR, nextFrameContactR, factor));
                        } else {
                            specialFX.DoTyreLandRearFX(curFrameContactR);
                        }
                    }
                    if (currentEntry.doTyreBurnF == 1) {
                        if (nextEntry.doTyreBurnF == 1 && nextFrameContactF != Vector3.zero) {
                            specialFX.DoTyreBurnFrontFX(Vector3.Lerp(curFrameContactF, nextFrameContactF, factor));
                        } else {
                            specialFX.DoTyreBurnFrontFX(curFrameContactF);
                        }
                    }
                    if (currentEntry.doTyreBurnR == 1) {
                        if (nextEntry.doTyreBurnR == 1 && nextFrameContactR != Vector3.zero) {
                            specialFX.DoTyreBurnRearFX(Vector3.Lerp(curFrameContactR, nextFrameContactR, factor));
                        } else {
                            specialFX.DoTyreBurnRearFX(curFrameContactR);
                        }
                    }
                    if (currentEntry.doTyreSkidF == 1) {
                        if (nextEntry.doTyreSkidF == 1 && nextFrameContactF != Vector3.zero) {
                            specialFX.DoTyreSkidFrontFX(Vector3.Lerp(curFrameContactF, nextFrameContactF, factor));
                        } else {
                            specialFX.DoTyreSkidFrontFX(curFrameContactF);
                        }
                    }
                    if (currentEntry.doTyreSkidR == 1) {
                        if (nextEntry.doTyreSkidR == 1 && nextFrameContactR != Vector3.zero) {
                            specialFX.DoTyreSkidRearFX(Vector3.Lerp(curFrameContactR, nextFrameContactR, factor));
                        } else {
                            specialFX.DoTyreSkidRearFX(curFrameContactR);
                        }
                    }
                    if (currentEntry.doRailGrindF == 1) {
                        // Grind effects follow the ghost's wheel; the flag is true above a squared
                        // speed of 2, that is a speed of about 1.41 units per second.
                        specialFX.DoGrindFrontFX(ghostWheelTransformF, (this.ghostVelocity.velocity.sqrMagnitude > 2.0f));
                    }
                    if (currentEntry.doRailGrindR == 1) {
                        specialFX.DoGrindRearFX(ghostWheelTransformR, (this.ghostVelocity.velocity.sqrMagnitude > 2.0f));
                    }
                    // With neither wheel grinding, any running grind effect is stopped.
                    if (currentEntry.doRailGrindF == 0 && currentEntry.doRailGrindR == 0) {
                        specialFX.StopGrindFX();
                    }
                    // The sprocket effect is on while the recorded animation is the pedalling one,
                    // at the recorded rpm.
                    specialFX.DoBikeSprocketFX((int)BIKE_SPRITE_ANIM.PEDAL == currentEntry.anim, currentEntry.rpm);
                    // A drop in lives against the previous frame's entry plays the non-fatal crash
                    // effect at the rider.
                    if (currentEntry.numLives < latestNumLives) {
                        specialFX.DoNonFatalPlayerCrashFX(ghostRider);
                    }
                }
            }
            // Applied every frame, passing along whether this frame reached a new entry.
            if(playDoTransientMasks == true)
            {
                GlobalGameOptions.SetGhostRunItemVisibilityMaskFromString(COLLECTABLE_PIECE.HEALTH, currentEntry.healthTransientMask, newPlayEntry);
                GlobalGameOptions.SetGhostRunItemVisibilityMaskFromString(COLLECTABLE_PIECE.TICKET, currentEntry.ticketTransientMask, newPlayEntry);
                GlobalGameOptions.SetGhostRunItemVisibilityMaskFromString(COLLECTABLE_PIECE.STAR, currentEntry.starTransientMask, newPlayEntry);
            }
            // The standard, sliding, stick and simplified-stick modes use the standard columns, and
            // the simplified and simplified-sliding modes the simplified ones, the same split as the
            // reader and writer. The recorded presses are shown on the
            // input type the current options select, not the one used while recording.
            if(playDoPlayerControls == true)
            {
                if(currentEntry.playerControlsMode == (int)PLAYER_CONTROLS_MODE.STANDARD || currentEntry.playerControlsMode == (int)PLAYER_CONTROLS_MODE.STANDARD_SLIDING || currentEntry.playerControlsMode == (int)PLAYER_CONTROLS_MODE.STANDARD_STICK || currentEntry.playerControlsMode == (int)PLAYER_CONTROLS_MODE.SIMPLIFIED_STICK)
                {
                    if (GlobalGameOptions.GetPlayerControlsType() == PLAYER_CONTROLS_TYPE.SLIDING)
                    {
                        guiManager.ShowSimulationStandardSlidingControls();
                        playerInputStandardSliding.simulationIsFlipped = (currentEntry.subY == 0.0f) ? false : true;
                        playerInputStandardSliding.pedalIsPressed = (currentEntry.standardPedalIsPressed == 1) ? true : false;
                        playerInputStandardSliding.brakeIsPressed = (currentEntry.standardBrakeIsPressed == 1) ? true : false;
                        playerInputStandardSliding.jumpIsPressed = (currentEntry.standardJumpIsPressed == 1) ? true : false;
                        playerInputStandardSliding.grindIsPressed = (currentEntry.standardGrindIsPressed == 1) ? true : false;
                        playerInputStandardSliding.grindIsPressedDir = (PLAYER_CONTROLS_SLIDE_DIRECTION) currentEntry.standardGrindIsPressedDir;
                        playerInputStandardSliding.trickIsPressed = (currentEntry.standardTrickIsPressed == 1) ? true : false;
                        playerInputStandardSliding.trickIsPressedDir = (PLAYER_CONTROLS_SLIDE_DIRECTION) currentEntry.standardTrickIsPressedDir;
                        playerInputStandardSliding.flipIsPressed = (currentEntry.standardFlipIsPressed == 1) ? true : false;
                    }
                    else if (GlobalGameOptions.GetPlayerControlsType() == PLAYER_CONTROLS_TYPE.STICK)
                    {
                        // SIMPLIFIED_STICK is stored in the standard columns but replayed
                        // through the simplified stick input.
                        if(currentEntry.playerControlsMode == (int)PLAYER_CONTROLS_MODE.SIMPLIFIED_STICK)
                        {
                            guiManager.ShowSimulationSimplifiedStickControls();
                            playerInputSimplifiedStick.simulationIsFlipped = (currentEntry.subY == 0.0f) ? false : true;
                            playerInputSimplifiedStick.pedalIsPressed = (currentEntry.standardPedalIsPressed == 1) ? true : false;
                            playerInputSimplifiedStick.brakeIsPressed = (currentEntry.standardBrakeIsPressed == 1) ? true : false;
                            playerInputSimplifiedStick.jumpIsPressed = (currentEntry.standardJumpIsPressed == 1) ? true : false;
                            playerInputSimplifiedStick.grindIsPressed = (currentEntry.standardGrindIsPressed == 1) ? true : false;
                            playerInputSimplifiedStick.grindIsPressedDir = (PLAYER_CONTROLS_SLIDE_DIRECTION) currentEntry.standardGrindIsPressedDir;
                            playerInputSimplifiedStick.trickIsPressed = (currentEntry.standardTrickIsPressed == 1) ? true : false;
                            playerInputSimplifiedStick.trickIsPressedDir = (PLAYER_CONTROLS_SLIDE_DIRECTION) currentEntry.standardTrickIsPressedDir;
                            playerInputSimplifiedStick.flipIsPressed = (currentEntry.standardFlipIsPressed == 1) ? true : false;
                        }
                        else
                        {
                            guiManager.ShowSimulationStandardStickControls();
                            playerInputStandardStick.simulationIsFlipped = (currentEntry.subY == 0.0f) ? false : true;
                            playerInputStandardStick.pedalIsPressed = (currentEntry.standardPedalIsPressed == 1) ? true : false;
                            playerInputStandardStick.brakeIsPressed = (currentEntry.standardBrakeIsPressed == 1) ? true : false;
                            playerInputStandardStick.jumpIsPressed = (currentEntry.standardJumpIsPressed == 1) ? true : false;
                            playerInputStandardStick.grindIsPressed = (currentEntry.standardGrindIsPressed == 1) ? true : false;
                            playerInputStandardStick.grindIsPressedDir = (PLAYER_CONTROLS_SLIDE_DIRECTION) currentEntry.standardGrindIsPressedDir;
                            playerInputStandardStick.trickIsPressed = (currentEntry.standardTrickIsPressed == 1) ? true : false;
                            playerInputStandardStick.trickIsPressedDir = (PLAYER_CONTROLS_SLIDE_DIRECTION) currentEntry.standardTrickIsPressedDir;
                            playerInputStandardStick.flipIsPressed = (currentEntry.standardFlipIsPressed == 1) ? true : false;
                        }
                    }
                    else // button
                    {
                        guiManager.ShowSimulationStandardControls();
                        playerInputStandard.simulationIsFlipped = (currentEntry.subY == 0.0f) ? false : true;
                        playerInputStandard.pedalIsPressed = (currentEntry.standardPedalIsPressed == 1) ? true : false;
                        playerInputStandard.brakeIsPressed = (currentEntry.standardBrakeIsPressed == 1) ? true : false;
                        playerInputStandard.jumpIsPressed = (currentEntry.standardJumpIsPressed == 1) ? true : false;
                        playerInputStandard.grindIsPressed = (currentEntry.standardGrindIsPressed == 1) ? true : false;
                        playerInputStandard.grindIsPressedDir = (PLAYER_CONTROLS_SLIDE_DIRECTION) currentEntry.standardGrindIsPressedDir;
                        playerInputStandard.trickIsPressed = (currentEntry.standardTrickIsPressed == 1) ? true : false;
                        playerInputStandard.trickIsPressedDir = (PLAYER_CONTROLS_SLIDE_DIRECTION) currentEntry.standardTrickIsPressedDir;
                        playerInputStandard.flipIsPressed = (currentEntry.standardFlipIsPressed == 1) ? true : false;
                    }
                }
                else if(currentEntry.playerControlsMode == (int)PLAYER_CONTROLS_MODE.SIMPLIFIED || currentEntry.playerControlsMode == (int)PLAYER_CONTROLS_MODE.SIMPLIFIED_SLIDING)
                {
                    if (GlobalGameOptions.GetPlayerControlsType() == PLAYER_CONTROLS_TYPE.SLIDING)
                    {
                        guiManager.ShowSimulationSimplifiedSlidingControls();
                        playerInputSimplifiedSliding.simulationIsFlipped = (currentEntry.subY == 0.0f) ? false : true;
                        playerInputSimplifiedSliding.brakeIsPressed = (currentEntry.simplifiedBrakeIsPressed == 1) ? true : false;
                        playerInputSimplifiedSliding.jumpIsPressed = (currentEntry.simplifiedJumpIsPressed == 1) ? true : false;
                        playerInputSimplifiedSliding.grindIsPressed = (currentEntry.simplifiedGrindIsPressed == 1) ? true : false;
                        playerInputSimplifiedSliding.grindIsPressedDir = (PLAYER_CONTROLS_SLIDE_DIRECTION) currentEntry.simplifiedGrindIsPressedDir;
                        playerInputSimplifiedSliding.trickIsPressed = (currentEntry.simplifiedTrickIsPressed == 1) ? true : false;
                        playerInputSimplifiedSliding.trickIsPressedDir = (PLAYER_CONTROLS_SLIDE_DIRECTION) currentEntry.simplifiedTrickIsPressedDir;
                        playerInputSimplifiedSliding.flipIsPressed = (currentEntry.simplifiedFlipIsPressed == 1) ? true : false;
                    }
                    else if (GlobalGameOptions.GetPlayerControlsType() == PLAYER_CONTROLS_TYPE.STICK)
                    {
                        guiManager.ShowSimulationSimplifiedStickControls();
                        playerInputSimplifiedStick.simulationIsFlipped = (currentEntry.subY == 0.0f) ? false : true;
                        playerInputSimplifiedStick.pedalIsPressed = (currentEntry.simplifiedJumpIsPressed == 1) ? true : false;
                        playerInputSimplifiedStick.brakeIsPressed = (currentEntry.simplifiedBrakeIsPressed == 1) ? true : false;
                        playerInputSimplifiedStick.jumpIsPressed = (currentEntry.simplifiedJumpIsPressed == 1) ? true : false;
                        playerInputSimplifiedStick.grindIsPressed = (currentEntry.simplifiedGrindIsPressed == 1) ? true : false;
                        playerInputSimplifiedStick.grindIsPressedDir = (PLAYER_CONTROLS_SLIDE_DIRECTION) currentEntry.simplifiedGrindIsPressedDir;
                        playerInputSimplifiedStick.trickIsPressed = (currentEntry.simplifiedTrickIsPressed == 1) ? true : false;
                        playerInputSimplifiedStick.trickIsPressedDir = (PLAYER_CONTROLS_SLIDE_DIRECTION) currentEntry.simplifiedTrickIsPressedDir;
                        playerInputSimplifiedStick.flipIsPressed = (currentEntry.simplifiedFlipIsPressed == 1) ? true : false;
                    }
                    else // button
                    {
                        guiManager.ShowSimulationSimplifiedControls();
                        playerInputSimplified.simulationIsFlipped = (currentEntry.subY == 0.0f) ? false : true;
                        playerInputSimplified.brakeIsPressed = (currentEntry.simplifiedBrakeIsPressed == 1) ? true : false;
                        playerInputSimplified.jumpIsPressed = (currentEntry.simplifiedJumpIsPressed == 1) ? true : false;
                        playerInputSimplified.grindIsPressed = (currentEntry.simplifiedGrindIsPressed == 1) ? true : false;
                        playerInputSimplified.grindIsPressedDir = (PLAYER_CONTROLS_SLIDE_DIRECTION) currentEntry.simplifiedGrindIsPressedDir;
                        playerInputSimplified.trickIsPressed = (currentEntry.simplifiedTrickIsPressed == 1) ? true : false;
                        playerInputSimplified.trickIsPressedDir = (PLAYER_CONTROLS_SLIDE_DIRECTION) currentEntry.simplifiedTrickIsPressedDir;
                        playerInputSimplified.flipIsPressed = (currentEntry.simplifiedFlipIsPressed == 1) ? true : false;
                    }
                }
                // With the stick type and auto-balance off, the tilt goes to the balance indicator
                // when the controller mode is the accelerometer one below, otherwise into the
                // standard stick input's simulated tilt; auto-balance on sets that tilt to 0.
                // Other control types only show the indicator, and only when auto-balance was off.
                if (GlobalGameOptions.GetPlayerControlsType() == PLAYER_CONTROLS_TYPE.STICK) {
                    if (currentEntry.autoBalanceOn == 0) {
                        if (GlobalGameOptions.GetControllerHardwareMode() == CONTROLLER_HARDWARE.ICONTROLPAD_ACCELEROMETER) {
                            guiManager.ShowGhostRunDeviceBalanceIndicator(currentEntry.tiltValue);
                        } else {
                            playerInputStandardStick.simulationTiltValue = currentEntry.tiltValue;
                        }
                    } else {
                        playerInputStandardStick.simulationTiltValue = 0.0f;
                    }
                } else {
                    if (currentEntry.autoBalanceOn == 0) {
                        guiManager.ShowGhostRunDeviceBalanceIndicator(currentEntry.tiltValue);
                    }
                }
            }
            // Progress is the fraction of the recorded run length: 30 s into a 120 s run gives
            // 0.25.
            if(playDoGRProgress == true)
            {
                guiManager.SetGhostRunProgressValue(playCurrentTime / playbackGhostRunLength);
            }
            if(playDoHUD == true)
            {
                // Bullet time takes precedence over turbo, and either one hides the powerup
                // indicator; with neither active, the powerup indicator shows the recorded
                // percentage and the powerup announcement gets an empty string.
                if(currentEntry.bulletTimePercent > 0.0f)
                {
                    Announcer.instance.AnnouncePowerupActivated(Constants.focusString);
                    guiManager.HidePowerUpTimeIndicator();
                    guiManager.HideTurboTimeIndicator();
                    guiManager.ShowBulletTimeIndicator();
                    guiManager.SetBulletTimeIndicatorValue(currentEntry.bulletTimePercent);
                    specialFX.DoPlayerFocusFX(ghostRider);
                }
                else if(currentEntry.turboTimePercent > 0.0f)
                {
                    Announcer.instance.AnnouncePowerupActivated(Constants.adrenalineString);
                    guiManager.HidePowerUpTimeIndicator();
                    guiManager.HideBulletTimeIndicator();
                    guiManager.ShowTurboTimeIndicator();
                    guiManager.SetTurboTimeIndicatorValue(currentEntry.turboTimePercent);
                    specialFX.DoPlayerAdrenalineFX(ghostRider);
                }
                else
                {
                    Announcer.instance.AnnouncePowerupActivated(GhostRun.emptyString);
                    guiManager.HideBulletTimeIndicator();
                    guiManager.HideTurboTimeIndicator();
                    guiManager.ShowPowerUpTimeIndicator();
                    guiManager.SetPowerUpTimeIndicatorValue(currentEntry.powerupTimePercent);
                }
            }
            // Seek speeds force very fast game speed; otherwise the recorded normal or slow speed
            // is reproduced.
            if (playDoAdjustSpeed) {
                if (this.playbackSpeedForward == true || this.playbackSpeedBackward == true) {
                    GameMasterX.Instance().SetSpeedToVeryFast();
                } else {
                    if (currentEntry.normalSpeed == 1) {
                        GameMasterX.Instance().SetSpeedToNormal();
                    } else {
                        GameMasterX.Instance().SetSpeedToSlow();
                    }
                }
            }
        }
        else if(playDoFX == false)
        {
            // The ghost beside a live run, with effects off, marks a lost life with dust only.
            if(currentEntry.numLives < latestNumLives)
            {
                GameMasterX.Instance().DoDustFX(this.ghostRider);
            }
        }
        // The pose takes the exact entry at either end and blends position and rotation in
        // between; rotation blends quaternions built from the stored Euler angles.
        if(factor == 1.0f)
        {
            ghostTransform.position = nextFramePos;
            ghostTransform.rotation = nextFrameRotQ;
        }
        else if(factor == 0.0f)
        {
            ghostTransform.position = curFramePos;
            ghostTransform.rotation = curFrameRotQ;
        }
        else
        {
            ghostTransform.position = Vector3.Lerp(curFramePos, nextFramePos, factor);                    
            ghostTransform.rotation = Quaternion.Lerp(curFrameRotQ, nextFrameRotQ, factor);                    
        }
        // The facing flip comes from currentEntry only, so it switches at entry boundaries rather
        // than turning gradually.
        ghostSubGO.localEulerAngles = curFrameSubGO;
        // Plays the recorded animation, reversed when playback runs backward.
        ghostSprite.DoAnim((BIKE_SPRITE_ANIM)currentEntry.anim, false, playbackSpeedBackward);
        // Wheels follow the recorded visibility; when shown, their spin blends like the body's
        // rotation.
        if (currentEntry.showWheels == 1)
        {
            ghostWheelRendererF.enabled = true;
            ghostWheelRendererR.enabled = true;
            if(factor == 1.0f)
            {
                ghostWheelTransformF.localRotation = nextFrameWheelFRotQ;
                ghostWheelTransformR.localRotation = nextFrameWheelRRotQ;
            }
            else if(factor == 0.0f)
            {
                ghostWheelTransformF.localRotation = curFrameWheelFRotQ;
                ghostWheelTransformR.localRotation = curFrameWheelRRotQ;
            }
            else
            {
                ghostWheelTransformF.localRotation = Quaternion.Lerp(curFrameWheelFRotQ, nextFrameWheelFRotQ, factor);
                ghostWheelTransformR.localRotation = Quaternion.Lerp(curFrameWheelRRotQ, nextFrameWheelRRotQ, factor);
            }
        }
        else
        {
            ghostWheelRendererF.enabled = false;
            ghostWheelRendererR.enabled = false;
        }
        // Checking ghost.active makes this run once per death: the ghost hides, the wreck appears
        // at the rider with the current entry's velocity and the playback colour, and the crash or
        // dust effect plays.
        if(dead == true && ghost.active == true)
        {
            ghost.SetActiveRecursively(false);
            deadPlayer.Show(this.ghostRider, curFrameVel, Vector3.zero, ghostWheelTransformF, ghostWheelTransformR, this.playbackColor);
            if(playDoFX == true)
            {
                specialFX.DoFatalPlayerCrashFX(deadPlayer.head.transform);
            }
            else
            {
                GameMasterX.Instance().DoDustFX(ghostRider);
            }
            if(playDoHUD == true)
            {
                guiManager.ShowNumLives(0);
            }
        }
        // Kept for the next frame's life-loss and new-entry tests.
        latestNumLives = currentEntry.numLives;
        latestPlayedEntryTime = currentEntry.time;
    }
    /// <summary>
    /// Keeps the current pair while currentTime lies from currentEntry.time up to just before
    /// nextEntry.time; earlier times seek backward and later ones forward. Returns false only when
    /// no later entry exists, which PlayEntry treats as the end.
    /// </summary>
    private bool FindCurrentAndNextGhostRunEntries(float currentTime)
    {
        if(currentTime < currentEntry.time)
        {
            return SeekEntriesBackward(currentTime);
        }
        else if(currentTime >= nextEntry.time)
        {
            return SeekEntriesForward(currentTime);
        }
        return true;
    }
    /// <summary>
    /// Backward lookup in two stages: first within the loaded batch, then through the offset index,
    /// repositioning the reader and reloading. Either way SeekEntriesForward picks the final pair
    /// from the chosen starting entry.
    /// </summary>
    private bool SeekEntriesBackward(float currentTime)
    {
        for(int i=nextEntryBatchIndex;i>=0;i--)
        {
            // An entry at or before the target, or entry 0 as the floor, becomes both current and
            // next, and the forward scan then finds the real pair from there.
            if(playingGhostRunBatch[i].time <= currentTime || playingGhostRunBatch[i].entryId == 0)
            {
                currentEntry = playingGhostRunBatch[i];
                nextEntry = playingGhostRunBatch[i];
                nextEntryBatchIndex = i;
                return SeekEntriesForward(currentTime);
            }
        }
        // Not in the batch: searches the index from currentEntry's id downward for the last entry
        // not after the target, stopping at entry 0.
        for(int i=currentEntry.entryId;i>=0 && i<playbackArrayCount;i--)
        {
            if(playbackArrayOfTimes[i] <= currentTime || i == 0)
            {
                // Starts the reload maxEntriesBatchPlayback minus 2 entries earlier, so the batch
                // ends just past the target and leaves room for further backward play. Example:
                // target entry 50 with batches of 10 seeks to entry 42 and loads 42 to 51; target
                // 3 clamps to 0.
                i = i - maxEntriesBatchPlayback + 2;
                if(i < 0) {i = 0;}
                PlaybackSeekToOffset(playbackArrayOfOffsets[i]);
                LoadNextGhostRunBatch();
                return SeekEntriesForward(currentTime);
            }
        }
        return false;
    }
    /// <summary>
    /// Scans the batch from nextEntryBatchIndex for the first entry later than currentTime, making
    /// it nextEntry and its predecessor currentEntry. When the batch runs out it loads the next
    /// one, jumping through the index when an entry further ahead is already known, until an entry
    /// matches or the file ends.
    /// </summary>
    private bool SeekEntriesForward(float currentTime)
    {
        for(;;)
        {
            for(int i=nextEntryBatchIndex;i<playingBatchCount;i++)
            {
                if(playingGhostRunBatch[i].time > currentTime)
                {
                    nextEntryBatchIndex = i;
                    nextEntry = playingGhostRunBatch[i];
                    // At index 0 the predecessor belongs to the previous batch, and currentEntry
                    // already holds it from the end-of-batch step below.
                    if(i > 0)
                    {
                        currentEntry = playingGhostRunBatch[i-1];
                    }
                    else if(currentEntry.entryId > nextEntry.entryId)
                    {
                        // Reached when a freshly loaded batch starts after the target, as after a
                        // rewind to 0 s, since entry 0 carries the first frame's delta. If
                        // currentEntry is a later entry left from before the seek, both ends
                        // collapse onto nextEntry and the ghost holds there.
                        currentEntry = nextEntry;
                    }
                    UpdateCurrentAndNextVectors();
                    return true;
                }
            }
            // Batch used up: its last entry becomes both ends, so if the file ends here the ghost
            // rests on it.
            if(playingBatchCount > 0)
            {
                currentEntry = playingGhostRunBatch[playingBatchCount-1];
                nextEntry = currentEntry;
                nextEntryBatchIndex = playingBatchCount - 1;
            }
            // Searches the index from the current entry for the first time after the target; only
            // entries read at some earlier point can be found.
            for(int i=currentEntry.entryId;i<playbackArrayCount;i++)
            {
                if(playbackArrayOfTimes[i] > currentTime)
                {
                    // If that entry lies more than one past the current one, the reader jumps to
                    // the entry just before it, which then opens the new batch and becomes
                    // currentEntry. Example: current id 30 and a match at id 81 seek to entry 80's
                    // line; a match at 31 means the next line already follows, so there is no
                    // seek.
                    if(i > (currentEntry.entryId + 1))
                    {
                        i--;
                        if(i < 0) {i = 0;}
                        PlaybackSeekToOffset(playbackArrayOfOffsets[i]);
                    }
                    break;
                }
            }
            // No more lines, or a parse error, ends the search with the last entry shown.
            if(LoadNextGhostRunBatch() <= 0)
            {
                break;
            }
        }
        // Refreshes the cached vectors so the final pair is what gets drawn.
        UpdateCurrentAndNextVectors();
        return false;
    }
    /// <summary>
    /// Resets all playback state, applies the defaults and the type's overrides, then opens the
    /// file and checks its header. Playback starts, with doPlay set, only when the version matches
    /// and at least one entry loads. An obsolete or unreadable file is deleted, and with
    /// finishOnError a failed start runs FinishPlayingGhostRun.
    /// </summary>
    void StartPlayingGhostRun(string fname, GHOSTRUN_PLAYBACK_TYPE ptype, bool finishOnError)
    {
        // Closes any earlier reader first, so only one playback is open at a time.
        TurnOffPlayback();
        playbackHasStarted = false;
        playFileName = fname;
        playbackOnly = true;

        // Controls display defaults to the debug option; the reference types turn it on, and the
        // header flag can still turn it off.
        playDoPlayerControls = GlobalGameOptions.dbgGhostRunPlaybackControls;
        playDoTransientMasks = true;
        playDoAnnouncements = true;
        playDoAnnounceWonCombo = true;
        playDoAnnounceCurrentCombo = true;
        playDoAnnounceCurrentTrick = true;
        playDoAnnounceScore = true;
        playDoAnnounceTime = true;

        // The per-type branches below start from these defaults: effects and progress off, HUD on,
        // no delay, game time, white.
        playDoCallbackOnTick = false;
        playPingPong = false;
        playDoFX = false;
        playDoHUD = true;
        playDoGRProgress = false;
        playStartTime = Time.time;
        playCurrentTime = 0;
        nextEntryBatchIndex = 0;
        playingBatchCount = 0;
        currentEntry = new GhostRunEntry();
        nextEntry = new GhostRunEntry();
        playbackSpeedForward = false;
        playbackSpeedBackward = false;
        latestNumLives = 0;
        playbackArrayCount = 0;
        playbackFileOffset = 0;

        doPlay = false;
        playDoUseRealTime = false;
        playDoAdjustSpeed = true;
        playDoHideGhostOnFinish = false;
        playbackType = ptype;
        playbackColor = Color.white;
        playbackDelay = 0.0f;
        string fullPath = GhostRun.GetUserGhostrunFolder();
        bool isTypeUserFocused = false;
        bool isMiniTypeUserFocused = false;
        // Watched replay: progress bar, effects and a snapped camera; its seek controls are shown
        // once the file loads.
        if(playbackType == GHOSTRUN_PLAYBACK_TYPE.USER_FOCUSED)
        {
            isTypeUserFocused = true;
            playDoGRProgress = true;
            playDoFX = true;
            shouldSnapCamera = true;
        }
        else if(playbackType == GHOSTRUN_PLAYBACK_TYPE.USER_UNFOCUSED)
        {
            // Ghost beside a live run: not playback-only, so the player keeps the camera, HUD and
            // recording, and the ghost takes ghostColor.
            playDoAnnouncements = false;
            playbackOnly = false;
            playDoTransientMasks = false;
            playDoHUD = false;
            playbackColor = ghostColor;
        }
        else if(playbackType == GHOSTRUN_PLAYBACK_TYPE.TRICK_REFERENCE)
        {
            // Trick reference: real-time playback after a 1 s delay, announcing only the current
            // trick, drawn black and hidden when done.
            playDoPlayerControls = true;
            playDoAnnouncements = true;
            playDoAnnounceScore = false;
            playDoAnnounceWonCombo = false;
            playDoAnnounceCurrentCombo = false;
            playDoAnnounceCurrentTrick = true;
            playDoAnnounceTime = false;
            playDoUseRealTime = true;
            playDoTransientMasks = false;
            playDoAdjustSpeed = false;
            playDoHideGhostOnFinish = true;
            playDoHUD = false;                    
            shouldSnapCamera = true;
            playbackColor = Color.black;
            playbackDelay = 1.0f;
        }
        else if(playbackType == GHOSTRUN_PLAYBACK_TYPE.CHALLENGE_REFERENCE)
        {
            // Challenge reference: mini controls, effects and current-combo announcements without
            // score, on game time, cyan, with no camera snap.
            isMiniTypeUserFocused = true;
            playDoGRProgress = false;
            playDoFX = true;
            playDoPlayerControls = true;
            playDoAnnouncements = true;
            playDoAnnounceScore = false;
            playDoAnnounceWonCombo = false;
            playDoAnnounceCurrentCombo = true;
            playDoAnnounceTime = false;
            playDoUseRealTime = false;
            playDoTransientMasks = false;
            playDoAdjustSpeed = false;
            playDoHideGhostOnFinish = true;
            playDoHUD = false;                    
            shouldSnapCamera = false;
            playbackColor = Color.cyan;
        }
        else if(playbackType == GHOSTRUN_PLAYBACK_TYPE.DEMO_REFERENCE)
        {
            // Demo: timing and announcements like the trick reference, but with progress and
            // effects, drawn white.
            playDoGRProgress = true;
            playDoFX = true;
            playDoPlayerControls = true;
            playDoAnnouncements = true;
            playDoAnnounceScore = false;
            playDoAnnounceWonCombo = false;
            playDoAnnounceCurrentCombo = false;
            playDoAnnounceCurrentTrick = true;
            playDoAnnounceTime = false;
            playDoUseRealTime = true;
            playDoTransientMasks = false;
            playDoAdjustSpeed = false;
            playDoHideGhostOnFinish = true;
            playDoHUD = false;
            shouldSnapCamera = true;
            playbackColor = Color.white;
            playbackDelay = 1.0f;
        }
        try
        {
            if(File.Exists(fullPath + "/" + playFileName))
            {
                streamReader = new StreamReader(fullPath + "/" + playFileName);
                // Read through PlaybackReadLine so the header's length is counted and entry 0's
                // offset comes out right.
                string hdrline = PlaybackReadLine();
                string[] hdrparts = hdrline.Split(tabChar);
                if(hdrparts.Length > 0 && int.Parse(hdrparts[0]) == GhostRun.version)
                {
                    // Header columns: 0 version, 1 mode, 2 map, 3 game length, 4 recorded length,
                    // 5 mask flag, 6 controls flag, 7 skin flag, in the order GetFormattedHeader
                    // writes them.
                    playbackGameLength = float.Parse(hdrparts[3]);
                    playbackGhostRunLength = int.Parse(hdrparts[4]);
                    // Each optional column group is read only when the file has it and the
                    // playback type wants it, because LoadNextGhostRunBatch parses columns by
                    // position.
                    playDoTransientMasks = (int.Parse(hdrparts[5]) == 1) && playDoTransientMasks;
                    playDoPlayerControls = (int.Parse(hdrparts[6]) == 1) && playDoPlayerControls;
                    if(playbackType == GHOSTRUN_PLAYBACK_TYPE.USER_FOCUSED)
                    {
                        // A replay draws the ghost cyan when the skin flag records a rider colour
                        // other than white, white otherwise.
                        playbackColor = (int.Parse(hdrparts[7]) == 1 ? Color.cyan : Color.white);
                    }
                    playingGhostRunBatch = new GhostRunEntry[maxEntriesBatchPlayback];
                    // The first entry serves as both ends until the first lookup; a file without
                    // entry lines leaves doPlay false.
                    if(LoadNextGhostRunBatch() > 0)
                    {
                        currentEntry = playingGhostRunBatch[0];
                        nextEntry = playingGhostRunBatch[0];
                        nextEntryBatchIndex = 0;
                        deadPlayer.Hide();
                        if(isTypeUserFocused == true)
                        {
                            guiManager.ShowGhostRunControls();
                        }
                        else if(isMiniTypeUserFocused == true)
                        {
                            guiManager.ShowMiniGhostRunControls();
                        }
                        doPlay = true;
                    }
                    // A playback-only run clears the score text and ends any recording without
                    // keeping it; the ghost beside a live run leaves the recording going.
                    if(playbackOnly == true)
                    {
                        guiManager.ShowScoreString(GhostRun.emptyString);
                        FinishSavingGhostRun(false, 0.0f);
                    }
                    // Switches item visibility over to the recorded masks for this playback.
                    if(playDoTransientMasks == true)
                    {
                        GlobalGameOptions.SetUseGhostRunItemVisibilityMasks(true);
                    }
                    foreach(PackedSprite ps in ghostSprites)
                    {
                        ps.SetColor(playbackColor);
                    }
                }
                else
                {
                    // A version mismatch deletes the file, so a later unpack can replace it.
                    Debug.Log("Ghostrun is obsolete");
                    File.Delete(fullPath + "/" + playFileName);
                }
            }
            else
            {
                Debug.Log("Ghostrun '" + fullPath + "/" + playFileName + "' does not exist.");
            }
        }
        catch(System.Exception e)
        {
            // Any exception while opening the file or parsing the header also deletes it.
            File.Delete(fullPath + "/" + playFileName);
            Debug.Log(e.ToString());
        }
        // Ends playback cleanly when the caller asked for that and nothing started.
        if(finishOnError && !doPlay)
        {
            FinishPlayingGhostRun();
        }
    }
    /// <summary>
    /// Moves the reader to a line start taken from the index; discarding the buffer makes the next
    /// ReadLine read from the new position instead of returning text buffered earlier.
    /// </summary>
    private void PlaybackSeekToOffset(long destOffset)
    {
        this.playbackFileOffset = destOffset;
        streamReader.BaseStream.Position = destOffset;
        streamReader.DiscardBufferedData();
    }
    /// <summary>
    /// Adds the line's length plus one for its terminator; the counted offset matches the byte
    /// position while lines end in a single newline character and each character takes one byte.
    /// </summary>
    private string PlaybackReadLine()
    {
        string line = streamReader.ReadLine();
        if (line != null) {
            this.playbackFileOffset += line.Length + 1;
        }
        return line;
    }
    /// <summary>
    /// Closes the reader, optionally switches off the camera and drops the batch; doPlay is left
    /// for the callers to set.
    /// </summary>
    private void TurnOffPlayback()
    {
        if(streamReader != null)
        {
            streamReader.Close();
            streamReader = null;
        }
        if(disableCameraOnFinish && myCamera)
        {
            myCamera.gameObject.active = false;
        }
        playingGhostRunBatch = null;
    }
    /// <summary>
    /// In ping-pong mode the end of playback only calls the finish callback and turns the clock
    /// backward. Otherwise the reader closes, and if playback was running it stops, hides the ghost
    /// when configured and, for playback-only runs, clears announcements, hides the controls and
    /// calls callbackOnFinish. When idle it only runs TurnOffPlayback.
    /// </summary>
    private void FinishPlayingGhostRun()
    {
        if (doPlay == true && this.playPingPong == true)
        {
            if (callbackOnFinish != null) { callbackOnFinish(); }
            SpeedBackward(true);
            return;
        }
        TurnOffPlayback();
        if (doPlay)
        {
            this.doPlay = false;
            if (this.playDoHideGhostOnFinish == true)
            {
                ghost.SetActiveRecursively(false);
            }
            if (playbackOnly == true)
            {
                Announcer.instance.ClearAnnouncements();
                guiManager.HideGhostRunControls();
                if (callbackOnFinish != null) { callbackOnFinish(); }
            }
        }
    }
    /// <summary>
    /// Parses up to maxEntriesBatchPlayback lines from the reader's position into
    /// playingGhostRunBatch and returns how many were read: 0 at the end of the file or on any
    /// parse error. The first time an entry id is read, its line offset and time join the index.
    /// </summary>
    private int LoadNextGhostRunBatch()
    {
        try
        {
            // The array is reused, so slots beyond the returned count still hold entries of an
            // earlier batch; callers read only up to playingBatchCount.
            playingBatchCount = 0;
            while(playingBatchCount < maxEntriesBatchPlayback)
            {
                // Offset of this line's start, taken before the read moves it, for the index.
                long oldFilePosition = this.playbackFileOffset;
                string entryLine = PlaybackReadLine();
                // End of file ends the batch early, possibly with fewer entries than the batch
                // size.
                if(entryLine == null) {break;}
                string[] entryParts = entryLine.Split(tabChar);
                int offset = 0;
                playingGhostRunBatch[playingBatchCount].entryId = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].time = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].x = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].y = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].z = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].rx = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].ry = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].rz = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].vx = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].vy = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].vz = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].rpm = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].contactFx = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].contactFy = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].contactFz = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].contactRx = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].contactRy = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].contactRz = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].subY = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].anim = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].showWheels = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].wheelRotationF = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].wheelRotationR = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].numLives = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].scoreString = entryParts[offset++];
                playingGhostRunBatch[playingBatchCount].normalSpeed = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].powerupTimePercent = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].bulletTimePercent = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].turboTimePercent = float.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].comboString = entryParts[offset++];
                playingGhostRunBatch[playingBatchCount].trickString = entryParts[offset++];
                playingGhostRunBatch[playingBatchCount].comboScoreString = entryParts[offset++];
                playingGhostRunBatch[playingBatchCount].lastComboStringWon = entryParts[offset++];
                playingGhostRunBatch[playingBatchCount].lastTrickStringWon = entryParts[offset++];
                playingGhostRunBatch[playingBatchCount].lastComboScoreWon = entryParts[offset++];
                playingGhostRunBatch[playingBatchCount].lastComboStringLost = entryParts[offset++];
                playingGhostRunBatch[playingBatchCount].lastTrickStringLost = entryParts[offset++];
                playingGhostRunBatch[playingBatchCount].lastComboScoreLost = entryParts[offset++];
                playingGhostRunBatch[playingBatchCount].doTyreJumpF = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].doTyreJumpR = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].doTyreTouchF = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].doTyreTouchR = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].doTyreLandF = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].doTyreLandR = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].doTyreBurnF = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].doTyreBurnR = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].doTyreSkidF = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].doTyreSkidR = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].doRailGrindF = int.Parse(entryParts[offset++]);
                playingGhostRunBatch[playingBatchCount].doRailGrindR = int.Parse(entryParts[offset++]);
                if(playDoTransientMasks == true)
                {
                    playingGhostRunBatch[playingBatchCount].healthTransientMask = entryParts[offset++];
                    playingGhostRunBatch[playingBatchCount].ticketTransientMask = entryParts[offset++];
                    playingGhostRunBatch[playingBatchCount].starTransientMask = entryParts[offset++];
                }
                if(playDoPlayerControls == true)
                {
                    playingGhostRunBatch[playingBatchCount].playerControlsMode = int.Parse(entryParts[offset++]);
                    // Which optional controls columns follow depends on the mode column just read,
                    // so a line's column count varies with its mode.
                    if(playingGhostRunBatch[playingBatchCount].playerControlsMode == (int)PLAYER_CONTROLS_MODE.STANDARD || playingGhostRunBatch[playingBatchCount].playerControlsMode == (int)PLAYER_CONTROLS_MODE.STANDARD_SLIDING || playingGhostRunBatch[playingBatchCount].playerControlsMode == (int)PLAYER_CONTROLS_MODE.STANDARD_STICK || playingGhostRunBatch[playingBatchCount].playerControlsMode == (int)PLAYER_CONTROLS_MODE.SIMPLIFIED_STICK)
                    {
                        playingGhostRunBatch[playingBatchCount].standardPedalIsPressed = int.Parse(entryParts[offset++]);
                        playingGhostRunBatch[playingBatchCount].standardBrakeIsPressed = int.Parse(entryParts[offset++]);
                        playingGhostRunBatch[playingBatchCount].standardJumpIsPressed = int.Parse(entryParts[offset++]);
                        playingGhostRunBatch[playingBatchCount].standardGrindIsPressed = int.Parse(entryParts[offset++]);
                        playingGhostRunBatch[playingBatchCount].standardGrindIsPressedDir = int.Parse(entryParts[offset++]);
                        playingGhostRunBatch[playingBatchCount].standardTrickIsPressed = int.Parse(entryParts[offset++]);
                        playingGhostRunBatch[playingBatchCount].standardTrickIsPressedDir = int.Parse(entryParts[offset++]);
                        playingGhostRunBatch[playingBatchCount].standardFlipIsPressed = int.Parse(entryParts[offset++]);
                    }
                    else if(playingGhostRunBatch[playingBatchCount].playerControlsMode == (int)PLAYER_CONTROLS_MODE.SIMPLIFIED || playingGhostRunBatch[playingBatchCount].playerControlsMode == (int)PLAYER_CONTROLS_MODE.SIMPLIFIED_SLIDING)
                    {
                        playingGhostRunBatch[playingBatchCount].simplifiedBrakeIsPressed = int.Parse(entryParts[offset++]);
                        playingGhostRunBatch[playingBatchCount].simplifiedJumpIsPressed = int.Parse(entryParts[offset++]);
                        playingGhostRunBatch[playingBatchCount].simplifiedGrindIsPressed = int.Parse(entryParts[offset++]);
                        playingGhostRunBatch[playingBatchCount].simplifiedGrindIsPressedDir = int.Parse(entryParts[offset++]);
                        playingGhostRunBatch[playingBatchCount].simplifiedTrickIsPressed = int.Parse(entryParts[offset++]);
                        playingGhostRunBatch[playingBatchCount].simplifiedTrickIsPressedDir = int.Parse(entryParts[offset++]);
                        playingGhostRunBatch[playingBatchCount].simplifiedFlipIsPressed = int.Parse(entryParts[offset++]);
                    }
                    playingGhostRunBatch[playingBatchCount].autoBalanceOn = int.Parse(entryParts[offset++]);
                    playingGhostRunBatch[playingBatchCount].tiltValue = float.Parse(entryParts[offset++]);
                }
                if(playbackArrayCount < maxEntriesTotal)
                {
                    int eid = playingGhostRunBatch[playingBatchCount].entryId;
                    // Appends only the next id in sequence, so lines reread after a backward seek
                    // are not added twice. Example: with 40 indexed, id 40 is added while a reread
                    // id 12 is not.
                    if(eid == playbackArrayCount)
                    {
                        playbackArrayOfOffsets[eid] = oldFilePosition;
                        playbackArrayOfTimes[eid] = playingGhostRunBatch[playingBatchCount].time;
                        playbackArrayCount++;
                    }
                }
                playingBatchCount++;
            }
            // Scanning restarts at the front of the new batch.
            nextEntryBatchIndex = 0;
            return playingBatchCount;
        }
        catch(System.Exception e)
        {
            Debug.Log(e.ToString());
            return 0;
        }
    }
    /// <summary>
    /// Formats the buffered entries as tab-separated lines, appends them and empties the buffer;
    /// returns false when there is no writer or writing fails. Floats are written with at most
    /// three decimals, so 1.23456 becomes 1.235.
    /// </summary>
    private bool SaveGhostRunBatch()
    {
        if(streamWriter != null)
        {
            try
            {
                for(int i=0;i<savingBatchIndex;i++)
                {
                    // The fixed columns in the order listed above strGREntryMain, each followed by
                    // a tab, so the optional groups can be appended directly.
                    string entryLine = string.Format(strGREntryMain, savingGhostRunBatch[i].entryId, savingGhostRunBatch[i].time, savingGhostRunBatch[i].x, savingGhostRunBatch[i].y, savingGhostRunBatch[i].z, savingGhostRunBatch[i].rx, savingGhostRunBatch[i].ry, savingGhostRunBatch[i].rz, savingGhostRunBatch[i].vx, savingGhostRunBatch[i].vy, savingGhostRunBatch[i].vz, savingGhostRunBatch[i].rpm, savingGhostRunBatch[i].contactFx, savingGhostRunBatch[i].contactFy, savingGhostRunBatch[i].contactFz, savingGhostRunBatch[i].contactRx, savingGhostRunBatch[i].contactRy, savingGhostRunBatch[i].contactRz, savingGhostRunBatch[i].subY, savingGhostRunBatch[i].anim, savingGhostRunBatch[i].showWheels, savingGhostRunBatch[i].wheelRotationF, savingGhostRunBatch[i].wheelRotationR, savingGhostRunBatch[i].numLives, savingGhostRunBatch[i].scoreString, savingGhostRunBatch[i].normalSpeed, savingGhostRunBatch[i].powerupTimePercent, savingGhostRunBatch[i].bulletTimePercent, savingGhostRunBatch[i].turboTimePercent, savingGhostRunBatch[i].comboString, savingGhostRunBatch[i].trickString, savingGhostRunBatch[i].comboScoreString, savingGhostRunBatch[i].lastComboStringWon, savingGhostRunBatch[i].lastTrickStringWon, savingGhostRunBatch[i].lastComboScoreWon, savingGhostRunBatch[i].lastComboStringLost, savingGhostRunBatch[i].lastTrickStringLost, savingGhostRunBatch[i].lastComboScoreLost, savingGhostRunBatch[i].doTyreJumpF, savingGhostRunBatch[i].doTyreJumpR, savingGhostRunBatch[i].doTyreTouchF, savingGhostRunBatch[i].doTyreTouchR, savingGhostRunBatch[i].doTyreLandF, savingGhostRunBatch[i].doTyreLandR, savingGhostRunBatch[i].doTyreBurnF, savingGhostRunBatch[i].doTyreBurnR, savingGhostRunBatch[i].doTyreSkidF, savingGhostRunBatch[i].doTyreSkidR, savingGhostRunBatch[i].doRailGrindF, savingGhostRunBatch[i].doRailGrindR);
                    if(this.saveTransientMasks == true)
                    {
                        entryLine += string.Format(strGREntryTransientMasks, savingGhostRunBatch[i].healthTransientMask, savingGhostRunBatch[i].ticketTransientMask, savingGhostRunBatch[i].starTransientMask);
                    }
                    if(this.savePlayerControls == true)
                    {
                        // The mode goes into the group's first column, which is what the reader
                        // uses to choose the columns that follow.
                        if(savingGhostRunBatch[i].playerControlsMode == (int)PLAYER_CONTROLS_MODE.STANDARD || savingGhostRunBatch[i].playerControlsMode == (int)PLAYER_CONTROLS_MODE.STANDARD_SLIDING || savingGhostRunBatch[i].playerControlsMode == (int)PLAYER_CONTROLS_MODE.STANDARD_STICK || savingGhostRunBatch[i].playerControlsMode == (int)PLAYER_CONTROLS_MODE.SIMPLIFIED_STICK)
                        {
                            entryLine += string.Format(strGREntryStandardControls, savingGhostRunBatch[i].playerControlsMode, savingGhostRunBatch[i].standardPedalIsPressed, savingGhostRunBatch[i].standardBrakeIsPressed, savingGhostRunBatch[i].standardJumpIsPressed, savingGhostRunBatch[i].standardGrindIsPressed, savingGhostRunBatch[i].standardGrindIsPressedDir, savingGhostRunBatch[i].standardTrickIsPressed, savingGhostRunBatch[i].standardTrickIsPressedDir, savingGhostRunBatch[i].standardFlipIsPressed, savingGhostRunBatch[i].autoBalanceOn, savingGhostRunBatch[i].tiltValue);
                        }
                        else if(savingGhostRunBatch[i].playerControlsMode == (int)PLAYER_CONTROLS_MODE.SIMPLIFIED || savingGhostRunBatch[i].playerControlsMode == (int)PLAYER_CONTROLS_MODE.SIMPLIFIED_SLIDING)
                        {
                            entryLine += string.Format(strGREntryEasyControls, savingGhostRunBatch[i].playerControlsMode, savingGhostRunBatch[i].simplifiedBrakeIsPressed, savingGhostRunBatch[i].simplifiedJumpIsPressed, savingGhostRunBatch[i].simplifiedGrindIsPressed, savingGhostRunBatch[i].simplifiedGrindIsPressedDir, savingGhostRunBatch[i].simplifiedTrickIsPressed, savingGhostRunBatch[i].simplifiedTrickIsPressedDir, savingGhostRunBatch[i].simplifiedFlipIsPressed, savingGhostRunBatch[i].autoBalanceOn, savingGhostRunBatch[i].tiltValue);
                        }
                    }
                    streamWriter.WriteLine(entryLine);
                }
                // Reset only after every buffered line has been written.
                savingBatchIndex = 0;
                return true;
            }
            catch(System.Exception e)
            {
                Debug.Log(e.ToString());
                return false;
            }
        }
        return false;
    }
    /// <summary>
    /// Ends any running recording without keeping it, resets the clock, counters and last-good
    /// pose, clears dataHolder, then creates or overwrites the temporary file and writes a
    /// provisional header. doSave is set only if all of that succeeded, so a failure leaves
    /// recording off.
    /// </summary>
    private void StartSavingGhostRun(string fname, string finalname, bool withPlayerControls, bool withTransientMasks)
    {
        FinishSavingGhostRun(false, 0.0f);
        saveTempFileName = fname;
        saveFinalFileName = finalname;
        savePlayerControls = withPlayerControls;
        saveTransientMasks = withTransientMasks;

        saveStartTime = Time.time;
        saveCurrentTime = 0;
        lastSaveTime = 0;
        savingBatchIndex = 0;
        savedTotal = 0;
        saveLastGoodPositionX = 0.0f;
        saveLastGoodPositionY = 0.0f;
        saveLastGoodPositionZ = 0.0f;
        saveLastGoodEulerAnglesX = 0.0f;
        saveLastGoodEulerAnglesY = 0.0f;
        saveLastGoodEulerAnglesZ = 0.0f;
        saveLastGoodVelocityX = 0.0f;
        saveLastGoodVelocityY = 0.0f;
        saveLastGoodVelocityZ = 0.0f;
        GhostRun.dataHolder.ClearData();
        try
        {
            streamWriter = new StreamWriter(GhostRun.GetUserGhostrunFolder() + "/" + saveTempFileName, false);
            // The provisional header stores a recorded length of 0; SaveHeaderAndClose rewrites it
            // when the recording ends.
            streamWriter.WriteLine(this.GetFormattedHeader());
            savingGhostRunBatch = new GhostRunEntry[maxEntriesBatchSaving];
            doSave = true;
        }
        catch(System.Exception e)
        {
            Debug.Log(e.ToString());
        }
    }
    /// <summary>
    /// Numbers are written at fixed width, six digits and one for flags, so the final rewrite at
    /// the start of the file yields a line of the same width as the provisional one. Example: a
    /// recorded length of 0 is written 000000, and 75 s becomes 000075.
    /// </summary>
    private string GetFormattedHeader()
    {
        return string.Format(strGRHeader,
             GhostRun.version,
             GameMasterX.Instance().GetGameMode(),
             GameMasterX.Instance().GetMapId(),
             (int) GameMasterX.Instance().GetGameLength(),
             (int) this.saveCurrentTime,
             (this.saveTransientMasks == true ? 1 : 0),
             (this.savePlayerControls == true ? 1 : 0),
             (playerBMX.GetSkinColor() != Color.white ? 1 : 0));
    }
    /// <summary>
    /// Flushes, seeks the underlying stream to the start and writes the header again with the final
    /// recorded length before closing. Flushing first puts the buffered entries in the file before
    /// the position moves.
    /// </summary>
    private void SaveHeaderAndClose(bool saveHeader = true)
    {
        if(streamWriter != null)
        {
            try
            {
                if (saveHeader) {
                    streamWriter.Flush();
                    streamWriter.BaseStream.Seek(0 , SeekOrigin.Begin);
                    streamWriter.WriteLine(this.GetFormattedHeader());
                }
                streamWriter.Close();
                streamWriter = null;
            }
            catch(System.Exception e)
            {
                Debug.Log(e.ToString());
            }
        }
    }
    /// <summary>
    /// Does nothing unless recording. Writes the remaining buffered entries, finalises the header
    /// and closes the file. With shouldSave, playback stops first, the temporary file is copied
    /// over the final one when the names differ, after deleting the old final file, and score is
    /// stored under the final name; exceptions are logged.
    /// </summary>
    private void FinishSavingGhostRun(bool shouldSave, float score = 0)
    {
        if(!doSave) { return;}
        try
        {
            SaveGhostRunBatch();
            SaveHeaderAndClose();
            savingGhostRunBatch = null;
            doSave = false;
            if(shouldSave)
            {
                // Stopping playback closes the reader, which during a live run has the very file
                // about to be replaced open.
                FinishPlayingGhostRun();
                if(saveTempFileName != saveFinalFileName)
                {
                    if(File.Exists(GhostRun.GetUserGhostrunFolder() + "/" + saveFinalFileName))
                    {
                        File.Delete(GhostRun.GetUserGhostrunFolder() + "/" + saveFinalFileName);
                    }
                    File.Copy(GhostRun.GetUserGhostrunFolder() + "/" + saveTempFileName, GhostRun.GetUserGhostrunFolder() + "/" + saveFinalFileName);
                }
                GlobalGameOptions.SetGhostRunScore(saveFinalFileName, score);
            }
        }
        catch(System.Exception e)
        {
            Debug.Log(e.ToString());
        }
    }
    /// <summary>
    /// Copies both entries' fields into the cached vectors and builds quaternions from the stored
    /// Euler angles; the blend in PlayEntryBlended reads only these.
    /// </summary>
    private void UpdateCurrentAndNextVectors()
    {
        curFramePos.x = currentEntry.x;
        curFramePos.y = currentEntry.y;
        curFramePos.z = currentEntry.z;
        curFrameRotE.x = currentEntry.rx;
        curFrameRotE.y = currentEntry.ry;
        curFrameRotE.z = currentEntry.rz;
        curFrameVel.x = currentEntry.vx;
        curFrameVel.y = currentEntry.vy;
        curFrameVel.z = currentEntry.vz;
        curFrameContactF.x = currentEntry.contactFx;
        curFrameContactF.y = currentEntry.contactFy;
        curFrameContactF.z = currentEntry.contactFz;
        curFrameContactR.x = currentEntry.contactRx;
        curFrameContactR.y = currentEntry.contactRy;
        curFrameContactR.z = currentEntry.contactRz;
        curFrameSubGO.y = currentEntry.subY;
        curFrameRotQ = Quaternion.Euler(curFrameRotE);
        nextFramePos.x = nextEntry.x;
        nextFramePos.y = nextEntry.y;
        nextFramePos.z = nextEntry.z;
        nextFrameRotE.x = nextEntry.rx;
        nextFrameRotE.y = nextEntry.ry;
        nextFrameRotE.z = nextEntry.rz;
        nextFrameVel.x = nextEntry.vx;
        nextFrameVel.y = nextEntry.vy;
        nextFrameVel.z = nextEntry.vz;
        nextFrameContactF.x = nextEntry.contactFx;
        nextFrameContactF.y = nextEntry.contactFy;
        nextFrameContactF.z = nextEntry.contactFz;
        nextFrameContactR.x = nextEntry.contactRx;
        nextFrameContactR.y = nextEntry.contactRy;
        nextFrameContactR.z = nextEntry.contactRz;
        nextFrameRotQ = Quaternion.Euler(nextFrameRotE);
        curFrameWheelFRotE.x = currentEntry.wheelRotationF;
        curFrameWheelRRotE.x = currentEntry.wheelRotationR;
        curFrameWheelFRotQ = Quaternion.Euler(curFrameWheelFRotE);
        curFrameWheelRRotQ = Quaternion.Euler(curFrameWheelRRotE);
        nextFrameWheelFRotE.x = nextEntry.wheelRotationF;
        nextFrameWheelRRotE.x = nextEntry.wheelRotationR;
        nextFrameWheelFRotQ = Quaternion.Euler(nextFrameWheelFRotE);
        nextFrameWheelRRotQ = Quaternion.Euler(nextFrameWheelRRotE);
    }
    /// <summary>
    /// Reduces a wheel's local Euler angles to one X angle. Unity can report a pure X rotation as
    /// (x, 0, 0) or as (180 − x, 180, 180); the second form is turned back, so (30, 180, 180) gives
    /// 150. Angles more than 5° from both forms give 0.
    /// </summary>
    private float GetConsistentWheelRotX(Vector3 euler)
    {
        if ((euler.y > 355.0f || euler.y < 5.0f) && (euler.z > 355.0f || euler.z < 5.0f)) {
            return euler.x;
        } else if ((euler.y > 175.0f && euler.y < 185.0f) && (euler.z > 175.0f && euler.z < 185.0f)) {
            return 180.0f - euler.x;
        }
        return 0.0f;
    }
}
