/*
 * Picks which game-master component is live for the current game mode and hands it out through
 * static accessors. Awake copies the inspector references into statics and deactivates all of
 * them. Start gets the live master from Instance and restarts it. Instance switches on demand:
 * when there is no master or the mode has changed, it reloads options from PlayerPrefs, cleans up
 * and deactivates the old master, then activates the one for the new mode. OnDestroy clears the
 * statics, so a later scene cannot use references to destroyed objects.
 */
using UnityEngine;

public class GameMasterX : MonoBehaviour
{
	public GameMasterCompetition competitionMode;
    public GameMasterGhostRecorder ghostRecorderMode;
    public GameMasterPlayback playbackMode;
    public GameMasterStory storyMode;
	public GameMasterTimed timedMode;
	public GameMasterFreeride freerideMode;
	
    /// <summary>
    /// Static state shared by every caller of Instance; it stays valid only while this component
    /// exists.
    /// </summary>
    static GAME_MODE instanceMode = GAME_MODE.NONE;
    static GameMaster instance = null;

	static GameMasterStory storyModeInstance = null;
	static GameMasterCompetition competitionModeInstance = null;
	static GameMasterTimed timedModeInstance = null;
	static GameMasterFreeride freerideModeInstance = null;
    static GameMasterPlayback playbackModeInstance = null;
    public static GameMasterGhostRecorder ghostRecorderModeInstance = null;
	
    public void Awake()
    {
        // Resetting the mode means the first Instance call picks a master again.
        instanceMode = GAME_MODE.NONE;

        storyModeInstance = storyMode;
        competitionModeInstance = competitionMode;
        timedModeInstance = timedMode;
        freerideModeInstance = freerideMode;
        playbackModeInstance = playbackMode;
        ghostRecorderModeInstance = ghostRecorderMode;
        
        // Empty inspector slots are skipped; the others start inactive until Instance activates
        // the chosen one.
        if (storyModeInstance)
            storyModeInstance.gameObject.active = false;
        if (competitionModeInstance)
            competitionModeInstance.gameObject.active = false;
        if (timedModeInstance)
            timedModeInstance.gameObject.active = false;
        if (freerideModeInstance)
            freerideModeInstance.gameObject.active = false;
        if (playbackModeInstance)
            playbackModeInstance.gameObject.active = false;
        if (ghostRecorderModeInstance)
            ghostRecorderModeInstance.gameObject.active = false;
    }

    public void Start()
    {
        Instance().Restart();
    }

    public void OnDestroy()
    {
        instanceMode = GAME_MODE.NONE;
        instance = null;
        storyModeInstance = null;
        competitionModeInstance = null;
        timedModeInstance = null;
        freerideModeInstance = null;
        playbackModeInstance = null;
        ghostRecorderModeInstance = null;
    }
    
    public static bool HasInstance()
    {
        return instance != null;
    }
    
    public static GameMaster Instance()
    {
        // The mode is read again on each call, so a mode change made elsewhere swaps the master on
        // the next call.
        if (instance == null
            || instanceMode != GlobalGameOptions.GetSmartGameMode())
        {
            GlobalGameOptions.UpdateMemoryFromPlayerPrefs();

            if (instance != null)
            {
                instance.CleanUp();
                instance.gameObject.active = false;
                instance = null;
            }
    
            instanceMode = GlobalGameOptions.GetSmartGameMode();
            
            if (instanceMode == GAME_MODE.STORY)
            {
                instance = storyModeInstance;
            }
            else if (instanceMode == GAME_MODE.COMPETITION)
            {
                instance = competitionModeInstance;
            }
            else if (instanceMode == GAME_MODE.TIMED)
            {
                instance = timedModeInstance;
            }
            else if (instanceMode == GAME_MODE.FREERIDE)
            {
                instance = freerideModeInstance;
            }
            else if (instanceMode == GAME_MODE.PLAYBACK)
            {
                instance = playbackModeInstance;
            }
            else if (instanceMode == GAME_MODE.GHOST_RECORDER)
            {
                instance = ghostRecorderModeInstance;
            }
            else
            {
                // For an unknown mode the method logs and returns null. Because instance stays
                // null, the next call tries the selection again.
                print("ERROR: Unknown Game Mode "+GlobalGameOptions.GetSmartGameMode());
                instance = null;
            }

            if (instance != null)
            {
                instance.gameObject.active = true;
            }
        }
        
        return instance;
    }
}
