/*
 * Runs one play session of a bike level as a Unity MonoBehaviour: it finds the scene's managers,
 * loads and caches a map prefab, steps the player through a chained startup, then tracks lives,
 * crashes, combos, achievements and time scale while play runs. Restart and NextRound both run
 * PrepareRound and then ContinueStartup; Restart first runs PrepareGame, which may unload the
 * current map. ContinueStartup is re-entered by callbacks and guards each stage with a flag so
 * that no stage runs twice. Many virtual hooks return neutral defaults and are meant to be
 * overridden per game mode, while the map, lives, pause state and input gates are shared state
 * that all paths read.
 */
using UnityEngine;
using System;

public class GameMaster : MonoBehaviour
{
	public int startLives	= 3;
	/// <summary>
	/// Ceiling for AddLife. When it is above 0, any lives count of 0 or less that reaches
	/// OnPlayerLivesChanged ends in OnPlayerDie.
	/// </summary>
	public int maxLives		= 5;
	/// <summary>
	/// Third gate in ContinueStartup for the controls reference screen, checked alongside the
	/// extra-help option and the hasShownButtonRef flag.
	/// </summary>
	public bool mayShowButtonReference	= true;

	// needed references, to be setup in the Unity editor
	public GhostRun ghostRun;
	public GhostRun trickReferenceGhost;
	public GAME_MODE gameMode;
	/// <summary>
	/// Read by IsWithinBoundary; Rect.Contains on a Vector3 tests only x and y, so depth never
	/// matters.
	/// </summary>
	public Rect boundary;
	public Bicycle playerBMX;
	public Transform rider;
	public BikeTrick bikeTrick;
	public DeadPlayer deadPlayer;			// the active GameMaster will take care of this
	
	// controller vars, found in Awake()
	protected CameraMan cameraMan;
	protected CutSceneManager cutsceneManager;
	protected GuiManager guiManager;
	protected SpecialFX specialFX;
	protected SoundFXManager soundFXManager;
	protected GameObject mapHealthPHs;
	protected GameObject mapTicketPHs;
	protected GameObject mapStarPHs;
	protected GameObject mapEasyChallengePHs;
	protected GameObject mapNormalChallengePHs;
	protected GameObject mapBarrierPHs;
	protected string mapTitle;
	protected LevelAttributes levelAttributes;
	protected LevelBounds levelBounds;
	/// <summary>
	/// Cached from the map's PlayerSpawnPoint child by CacheMapDetails and reset to Vector3.zero
	/// when the map is unloaded.
	/// </summary>
	private Vector3 playerSpawnPoint;
	
	// controller vars
	protected bool doMapLoading 				= true;
	protected string emptyString				= string.Empty;
	/// <summary>
	/// Method names sent with BroadcastMessage, which calls the method of that name on every
	/// component of a placeholder group and its children.
	/// </summary>
	private string strRefreshVisibility 		= "RefreshVisibility";				// just for optimization
	private string strRefreshCollectedStatus	= "RefreshCollectedStatus";			// just for optimization

	private GAME_DIFFICULTY gameDifficulty;
	/// <summary>
	/// Set to startLives each round. Crashes decrement it, health pieces add to it up to maxLives,
	/// and OnPlayerDie and InstantDeath set it to 0.
	/// </summary>
	protected int numLives;
	/// <summary>
	/// Counts only crashes that cost a life. InstantDeath adds every remaining life at once.
	/// </summary>
	protected int numCrashes;
	protected bool isGameOn;
	protected int round;
	protected int bestComboScore;
	protected int bestComboLength;

	protected GameObject map;
	protected string mapName;
	protected MAP_ID mapId;

	/// <summary>
	/// Stamped from Time.realtimeSinceStartup in PrepareRound, so each round gets a new value that
	/// time scaling does not affect.
	/// </summary>
	private float gameId;
	private bool disableInputControls;
	/// <summary>
	/// Read through ShouldHaltPlayer. It is true from PrepareMap until StartGame, which freezes the
	/// bike during the startup screens.
	/// </summary>
	private bool haltPlayer;
	private bool isQuiting;
	private bool isLoading;
	private bool isRestarting;
	/// <summary>
	/// Cleared in every PrepareRound, so the map is prepared again each round. It is set before
	/// PrepareMap runs, so re-entry into ContinueStartup skips that step.
	/// </summary>
	private bool hasPreparedMap;
	/// <summary>
	/// These two flags are reset only in Awake, so the in-game cutscene and the start level screen
	/// can show at most once for each GameMaster, even across Restart and NextRound.
	/// </summary>
	private bool hasShownCutSceneInGame;
	private bool hasShownStartLevelScreen;
	private bool skipCutScene;
	protected bool didKamcordRecordGhostRun;


#region utilities

	/// <summary>
	/// When a LevelAttributes object already exists in the scene, that object's GameObject becomes
	/// the map and prefab loading is turned off. InstantiateMap then only caches details from it.
	/// </summary>
	public virtual void Awake()
	{
		mapId		= MAP_ID.NONE;
		mapName 	= emptyString;

		// check to see if we really have to load this level? (used to profile reload times)
		LevelAttributes a 	= FindObjectOfType(typeof(LevelAttributes)) as LevelAttributes;
		if (a != null)
		{
			map				= a.gameObject;
			doMapLoading 	= false;
		}
		else
			doMapLoading 	= true;

		GlobalGameOptions.UpdateMemoryFromPlayerPrefs();	// make sure we've got the latest options values from PlayerPrefs

		skipCutScene 			= GlobalGameOptions.dbgSkipCutScenes;
		hasShownCutSceneInGame 	= false;
		hasShownStartLevelScreen= false;
		hasPreparedMap			= false;
		
		// Each manager is looked up only when the field is still unassigned. Most later calls on
		// these managers check for null, but HaltPlayer, DisablePlayerInput and similar methods do
		// not.
		if (cameraMan == null)		cameraMan		= FindObjectOfType(typeof(CameraMan)) 		as CameraMan;
		if (cutsceneManager == null)cutsceneManager	= FindObjectOfType(typeof(CutSceneManager)) as CutSceneManager;
		if (guiManager == null)		guiManager		= FindObjectOfType(typeof(GuiManager)) 		as GuiManager;
		if (specialFX == null)		specialFX		= FindObjectOfType(typeof(SpecialFX)) 		as SpecialFX;
		if (soundFXManager == null)	soundFXManager	= FindObjectOfType(typeof(SoundFXManager)) 	as SoundFXManager;
	}
	
	
	/// <summary>
	/// Forces the map to unload even when ShouldUnloadMap would keep it, then drops every scene
	/// reference this object holds.
	/// </summary>
	public virtual void OnDestroy()
	{
		UnloadUnusedMap(true);

		// avoid leaks
		ghostRun			= null;
		trickReferenceGhost	= null;
		playerBMX 			= null;
		rider				= null;
		bikeTrick			= null;
		deadPlayer			= null;
		cameraMan			= null;
		cutsceneManager		= null;
		guiManager			= null;
		specialFX			= null;
		soundFXManager		= null;
	}

	/// <summary>
	/// Stores and flushes the chosen map, then reloads a scene by its build index so the selection
	/// is read again there.
	/// </summary>
	public void LoadMap(MAP_ID i)
	{
		if (cameraMan) { cameraMan.DisableMainCameras(); }

		GlobalGameOptions.SetSelectedMap(i);
		GlobalGameOptions.Flush();

		// Setting isLoading makes IsGameOn false during the scene change, so input and crash
		// handling stop at once.
		isLoading	= true;
		playerBMX.Disable();
		// Time.timeScale is global and survives scene loads, so a slowed or paused speed would
		// otherwise carry into the next scene.
		SetSpeedToNormal();
		Application.LoadLevel(3);
	}
	
	public void QuitToMenu()
	{
		GlobalGameOptions.Flush();
		
		// isQuiting has the same effect on IsGameOn as isLoading does in LoadMap.
		isQuiting	= true;
		SetSpeedToNormal();
		Application.LoadLevel(1);
	}

	public void ShowEndingSequence()
	{
		Resources.UnloadUnusedAssets();

		GlobalGameOptions.SetShowEndingSequence(true);
		GlobalGameOptions.Flush();
		Application.LoadLevel(3);
	}

	public void Resume()
	{
		OnReadyToBegin();
	}

	/// <summary>
	/// PrepareGame resets the round to 1 and may unload the map when another map is now selected.
	/// PrepareRound resets the per-round state, and ContinueStartup then runs the startup chain
	/// again.
	/// </summary>
	public void Restart()
	{
		PrepareGame();	// keeps track of the round number
		PrepareRound();
		ContinueStartup();
	}

	/// <summary>
	/// Unlike Restart, this keeps the loaded map and the difficulty read earlier, and only advances
	/// the round counter.
	/// </summary>
	public virtual void NextRound()
	{
		round++;
		PrepareRound();
		ContinueStartup();
	}

	public virtual void CleanUp()
	{

	}

	// this function is called the first time a player starts this application, or when player leaves the game and returns
	protected virtual void PrepareGame() 
	{
		// Stays true until StartGame clears it, so IsRestarting reports the whole startup phase.
		isRestarting		= true;
		// Unforced, so the map survives when ShouldUnloadMap finds it is already the selected one.
		UnloadUnusedMap();

		// Difficulty is read from the options only here, so a change made during play takes effect
		// on the next Restart and not on NextRound.
		gameDifficulty 		= GlobalGameOptions.GetGameDifficulty();
		round 				= 1;
	}
	
	// this function is called when the player starts a new round
	protected virtual void PrepareRound()
	{
		if (cameraMan) { cameraMan.DisableMainCameras(); }

		if (ghostRun)
		{
			didKamcordRecordGhostRun	= false;
			ghostRun.Restart();
			// The callbacks are registered again after each ghost run restart, tying playback
			// start and finish to the virtual hooks below.
			ghostRun.SetCallbackOnStartDelegate(OnGhostRunPlaybackStarted);
			ghostRun.SetCallbackOnFinishDelegate(OnGhostRunPlaybackFinished);
		}

		if (trickReferenceGhost) { trickReferenceGhost.Restart(); }
		Scoreboard.instance.Restart();
		hasPreparedMap			= false;
		disableInputControls	= false;
		haltPlayer				= false;
		isGameOn				= false;
		isQuiting				= false;
		isLoading				= false;
		gameId					= Time.realtimeSinceStartup;
		
		SetSpeedToNormal();

		numCrashes				= 0;
		// The lives change is announced right away so the GUI shows the new count. With startLives
		// at 0 and maxLives above 0, this call would go on to OnPlayerDie.
		numLives				= startLives;
		OnPlayerLivesChanged(numLives);
		bestComboScore			= 0;
		bestComboLength			= 0;

		if (guiManager) 	{ guiManager.Restart(); }
		if (Announcer.Exists())			{ Announcer.instance.Restart(); Announcer.instance.ClearAnnouncements(); }
		if (ParticleManager.Exists())	{ ParticleManager.instance.Restart(); }
		if (PropManager.Exists())		{ PropManager.instance.Restart(); }
		if (deadPlayer) 	{ deadPlayer.Hide(); }
		// The bike stays disabled until PrepareMap enables it and places it at the spawn point.
		if (playerBMX) 		{ playerBMX.Disable(); }
	}

	// calls a chain of events which must happen before the game begins, some are asynchronous events
	public void ContinueStartup()
	{
		// an asynchronous callback is used to re-enter this function
		if ( ! hasPreparedMap)
		{
			hasPreparedMap	= true;
			PrepareMap();
		}

		// this async function calls the callback at the end
		if ( ! skipCutScene && ! hasShownCutSceneInGame && cutsceneManager)
		{
			// The flag is set before the check, so a map without a cutscene, or one already
			// completed, never checks again.
			hasShownCutSceneInGame	= true;
			if (Constants.HasCutScene(GetGameMode(), GlobalGameOptions.GetSelectedMapId()) &&
				! GlobalGameOptions.IsLevelComplete(GetGameMode(), GetGameDifficulty(), GlobalGameOptions.GetSelectedMapId()) )
			{
				// The cutscene manager calls ContinueStartup when it finishes. Returning here only
				// when the cutscene really started keeps the chain from running twice.
				cutsceneManager.SetCallbackOnFinishDelegate(ContinueStartup);
				if (cutsceneManager.PlayInGameCutScene(map.GetComponent(typeof(CutSceneInGame)) as CutSceneInGame))
				{	return; }
			}
		}

		if ( ! hasShownStartLevelScreen && ! GlobalGameOptions.dbgSkipStartScreens)
		{
			hasShownStartLevelScreen	= true;
			// A subclass returns true when its screen is asynchronous and will resume the chain
			// itself. A false return falls through to the next stage.
			if (ShowStartLevelScreen())
			{	return; }
		}

		// show the control buttons reference screen which the player can bypass in options settings
		if (!GlobalGameOptions.dbgSkipStartScreens
			&& GlobalGameOptions.GetShowExtraHelp() && mayShowButtonReference && ! GlobalGameOptions.hasShownButtonRef)
		{
			// The flag lives in GlobalGameOptions, so the reference screen appears once across
			// rounds and scenes. After it shows, the chain ends here without reaching
			// OnReadyToBegin; Resume is one path that calls it.
			GlobalGameOptions.hasShownButtonRef	= true;
			guiManager.ShowControlsReference();
			return;
		}

		// Reached only when no stage above is waiting on a callback.
		OnReadyToBegin();
	}

	// just load the map game objects and prepare the props
	private void PrepareMap()
	{
		InstantiateMap();	// cache the map

		// this freezes the player until the call from ContinueStartup()
		if (playerBMX)
		{
			playerBMX.Enable();
			// The bike is placed at the cached spawn point and turned 90 degrees about the
			// vertical axis. It is then held by HaltPlayer until StartGame releases it.
			playerBMX.transform.position	= GetPlayerSpawnPoint();
			playerBMX.transform.rotation	= Quaternion.Euler( 0f, 90f, 0f );
			playerBMX.Restart();
		}
		HaltPlayer(true);
		GlobalGameOptions.SetUseGhostRunItemVisibilityMasks(false);
		// CacheMapDetails has just set mapId inside InstantiateMap, so the masks are built for the
		// map now loaded, before the placeholders are refreshed without effects.
		GlobalGameOptions.InitRealItemVisibilityMasks(mapId);
		RefreshVisibleCollectables(false);
		RefreshVisibleProps(false);
		EnablePlayerCamera();
	}
	
	protected virtual void OnReadyToBegin()
	{
		EnablePlayerCamera();
	}

	protected virtual void StartGame()
	{
		// Clearing isRestarting and releasing the halt happen together here. The game controls
		// appear only if CanAcceptPlayerInput allows it, which also needs the game to be unpaused.
		isGameOn					= true;
		isRestarting				= false;
		HaltPlayer(false);

		if (CanAcceptPlayerInput()) 		{ guiManager.ShowGameControls(); }
	}

	// always overridden by subclass
	protected virtual bool ShowStartLevelScreen()
	{	return false; } // return true if asychronous, false if it shows already (so we don't wait for any callbacks)

	/// <summary>
	/// Does nothing when no CameraMan was found. Otherwise the camera is reset and aimed at the
	/// bike when one is assigned.
	/// </summary>
	protected void EnablePlayerCamera()
	{
		if ( ! cameraMan) { return; }

		cameraMan.Restart();
		cameraMan.EnablePlayerCamera();
		if (playerBMX) { cameraMan.SetTarget(playerBMX.transform, true); }
	}

	public bool IsQuiting()
	{ return isQuiting; }
	
	public bool IsLoading()
	{ return isLoading; }

	public bool IsRestarting()
	{ return isRestarting; }
	
	public string GetMapTitle()
	{	return mapTitle; }

	// turn props on or off based on whether they are showable or not in this game
	protected void RefreshVisibleProps(bool withEffects)
	{
		if (mapBarrierPHs != null) { mapBarrierPHs.BroadcastMessage(strRefreshVisibility, withEffects, SendMessageOptions.DontRequireReceiver); }
	}

	// just show / hide the collectables
	public void RefreshVisibleCollectables(bool withEffects)
	{
		if (mapHealthPHs != null) 				{ mapHealthPHs.BroadcastMessage(strRefreshCollectedStatus, withEffects, SendMessageOptions.DontRequireReceiver); }
		if (mapTicketPHs != null) 				{ mapTicketPHs.BroadcastMessage(strRefreshCollectedStatus, withEffects, SendMessageOptions.DontRequireReceiver); }
		if (mapStarPHs != null) 				{ mapStarPHs.BroadcastMessage(strRefreshCollectedStatus, withEffects, SendMessageOptions.DontRequireReceiver); }
		if (mapEasyChallengePHs != null) 		{ mapEasyChallengePHs.BroadcastMessage(strRefreshCollectedStatus, withEffects, SendMessageOptions.DontRequireReceiver); }
		if (mapNormalChallengePHs != null) 		{ mapNormalChallengePHs.BroadcastMessage(strRefreshCollectedStatus, withEffects, SendMessageOptions.DontRequireReceiver); }
	}
	/// <summary>
	/// Refreshes a single placeholder group, but only while a map is loaded. Piece types without a
	/// case are ignored.
	/// </summary>
	public void RefreshVisibleCollectables(COLLECTABLE_PIECE type, bool withEffects)
	{
		if (map)
		{
			switch(type)
			{
				case COLLECTABLE_PIECE.HEALTH: 				if (mapHealthPHs != null) 				{ mapHealthPHs.BroadcastMessage(strRefreshCollectedStatus, withEffects, SendMessageOptions.DontRequireReceiver); } break;
				case COLLECTABLE_PIECE.TICKET: 				if (mapTicketPHs != null) 				{ mapTicketPHs.BroadcastMessage(strRefreshCollectedStatus, withEffects, SendMessageOptions.DontRequireReceiver); } break;
				case COLLECTABLE_PIECE.STAR: 				if (mapStarPHs != null) 				{ mapStarPHs.BroadcastMessage(strRefreshCollectedStatus, withEffects, SendMessageOptions.DontRequireReceiver); } break;
				case COLLECTABLE_PIECE.EASY_CHALLENGE: 		if (mapEasyChallengePHs != null) 		{ mapEasyChallengePHs.BroadcastMessage(strRefreshCollectedStatus, withEffects, SendMessageOptions.DontRequireReceiver); } break;
				case COLLECTABLE_PIECE.NORMAL_CHALLENGE: 	if (mapNormalChallengePHs != null) 		{ mapNormalChallengePHs.BroadcastMessage(strRefreshCollectedStatus, withEffects, SendMessageOptions.DontRequireReceiver); } break;
			}
		}
	}

	/// <summary>
	/// Hides the live player and the game UI, then starts the latest recorded ghost run at normal
	/// speed. None of these references are checked for null.
	/// </summary>
	public void ReplayGhostRun()
	{
		SetSpeedToNormal();
		Flurry.OnReplayLatestGhostRun();
		playerBMX.Disable();
		deadPlayer.Hide();
		guiManager.HidePanels();
		guiManager.HideGameControls();
		ghostRun.PlayLatestGhostRun();
	}

	public bool CanAddLife()
	{
		return numLives < maxLives;
	}

	public void AddLife()
	{
		if (CanAddLife())
		{
			numLives++;
			OnPlayerLivesChanged(numLives);
		}
	}

	public virtual float GetGameLength()
	{	return 0f; }	// must be overridden to work

	public int GetNumLives()
	{	return numLives; }

	public virtual Color GetSkinColor()
	{	if (GlobalGameOptions.GetUseNinjaSkin()) { return Color.cyan; }	else { return Color.white; } }

	public virtual bool IsBarrierShowable(BarrierPH barrierInfo)
	{
		return false;		// this function needs to be overridden by subclass
	}

	public virtual bool IsCollectablePiecesEnabled(COLLECTABLE_PIECE type)
	{
		return false;		// this function needs to be overridden by subclass
	}

	public GAME_DIFFICULTY GetGameDifficulty()
	{	return gameDifficulty; }

	/// <summary>
	/// Easy difficulty maps each control type to its SIMPLIFIED mode, and every other difficulty
	/// maps it to its STANDARD mode. An unlisted control type falls back to plain SIMPLIFIED or
	/// STANDARD.
	/// </summary>
	public virtual PLAYER_CONTROLS_MODE GetPlayerControlsMode()
	{
		// figure out the correct moving type
		if (GetGameDifficulty() == GAME_DIFFICULTY.EASY) {
			if (GlobalGameOptions.GetPlayerControlsType() == PLAYER_CONTROLS_TYPE.BUTTONS)			{	return PLAYER_CONTROLS_MODE.SIMPLIFIED; }
			else if (GlobalGameOptions.GetPlayerControlsType() == PLAYER_CONTROLS_TYPE.SLIDING)		{	return PLAYER_CONTROLS_MODE.SIMPLIFIED_SLIDING; }
			else if (GlobalGameOptions.GetPlayerControlsType() == PLAYER_CONTROLS_TYPE.STICK)		{	return PLAYER_CONTROLS_MODE.SIMPLIFIED_STICK; }
			else																					{	return PLAYER_CONTROLS_MODE.SIMPLIFIED; }
		}
		else {
			if (GlobalGameOptions.GetPlayerControlsType() == PLAYER_CONTROLS_TYPE.BUTTONS)			{	return PLAYER_CONTROLS_MODE.STANDARD; }
			else if (GlobalGameOptions.GetPlayerControlsType() == PLAYER_CONTROLS_TYPE.SLIDING)		{	return PLAYER_CONTROLS_MODE.STANDARD_SLIDING; }
			else if (GlobalGameOptions.GetPlayerControlsType() == PLAYER_CONTROLS_TYPE.STICK)		{	return PLAYER_CONTROLS_MODE.STANDARD_STICK; }
			else																					{	return PLAYER_CONTROLS_MODE.STANDARD; }
		}
	}

	public virtual bool GetUseAutoBalance()
	{
		return GetGameDifficulty() == GAME_DIFFICULTY.EASY;
	}

	public virtual bool GetUseAccelerometerBalance()
	{
		// Accelerometer balance is used only on normal difficulty, and never with stick controls.
		return GetGameDifficulty() == GAME_DIFFICULTY.NORMAL
			   && GlobalGameOptions.GetPlayerControlsType() != PLAYER_CONTROLS_TYPE.STICK;
	}

	protected void DisablePlayerInput()
	{
		disableInputControls		= true;
		guiManager.HideGameControls();
	}
	
	protected void EnablePlayerInput()
	{
		disableInputControls		= false;
		guiManager.ShowGameControls();
	}

	public virtual bool ShouldHaltPlayer()
	{
		return haltPlayer;
	}

	/// <summary>
	/// Each call also stops the sprocket effect, whether the player is being halted or released.
	/// specialFX must have been found in Awake.
	/// </summary>
	public virtual void HaltPlayer(bool b)
	{
		haltPlayer					= b;
		specialFX.StopBikeSprocketFX();
	}
	
	public bool IsWithinBoundary(Vector3 pos)
	{	return boundary.Contains(pos); }

	public float GameId()
	{	return gameId; }

	public string GetMapName()
	{	return mapName; }
	
	public MAP_ID GetMapId()
	{	return mapId; }
	
	/// <summary>
	/// The count is the number of direct children under the placeholder group, or 0 when the map
	/// has no such group. The next two methods work the same way.
	/// </summary>
	public int GetMapNumHealth()
	{	return (mapHealthPHs != null) ? mapHealthPHs.transform.childCount : 0; }
	
	public int GetMapNumTickets()
	{	return (mapTicketPHs != null) ? mapTicketPHs.transform.childCount : 0; }
	
	public int GetMapNumStars()
	{	return (mapStarPHs != null) ? mapStarPHs.transform.childCount : 0; }
	
	/// <summary>
	/// Picks the challenge group that matches the difficulty. Any difficulty other than easy or
	/// normal reports 0.
	/// </summary>
	public int GetMapNumChallenges()
	{
		if (GetGameDifficulty() == GAME_DIFFICULTY.NORMAL)
		{	return (mapNormalChallengePHs != null) ? mapNormalChallengePHs.transform.childCount : 0; }
		else if (GetGameDifficulty() == GAME_DIFFICULTY.EASY)
		{	return (mapEasyChallengePHs != null) ? mapEasyChallengePHs.transform.childCount : 0; }
		else
			return 0;
	}

	public int GetMapObjectiveNumTickets()
	{	return (levelAttributes != null) ? levelAttributes.ObjectiveNumTickets() : 0;		}
	
	public int GetMapObjectiveNumStars()
	{	return (levelAttributes != null) ? levelAttributes.ObjectiveNumStars() : 0;			}
	
	public int GetMapObjectiveNumChallenges()
	{
		if (levelAttributes != null)
		{
			if (GetGameDifficulty() == GAME_DIFFICULTY.NORMAL)
			{	return levelAttributes.ObjectiveNumNormalChallenges(); }
			else if (GetGameDifficulty() == GAME_DIFFICULTY.EASY)
			{	return levelAttributes.ObjectiveNumEasyChallenges(); }
		}
		return 0;
	}
	
	public Vector3 GetPlayerPosition()
	{
		// While the dead player's head object is active, its position counts as the player's
		// position, so camera and distance checks follow the dead player after a fatal crash.
		if (deadPlayer.head.active)
			return deadPlayer.head.transform.position;
		else
			return playerBMX.transform.position;
	}
	
	public GAME_MODE GetGameMode()
	{	return gameMode; }

	/// <summary>
	/// The forced call from OnDestroy skips ShouldUnloadMap. Every cached map reference is cleared
	/// so that CacheMapDetails starts fresh on the next load.
	/// </summary>
	private void UnloadUnusedMap(bool forced = false)
	{
		if ( ! forced && !ShouldUnloadMap()) { return; }
		
		if (map != null) { Destroy(map); }
		map						= null;
		mapName					= null;
		levelAttributes			= null;
		levelBounds				= null;
		playerSpawnPoint		= Vector3.zero;
		
		mapHealthPHs			= null;
		mapTicketPHs			= null;
		mapStarPHs				= null;
		mapEasyChallengePHs		= null;
		mapNormalChallengePHs	= null;
		mapBarrierPHs			= null;

		mapId					= MAP_ID.NONE;
		mapTitle				= emptyString;
		
		// Destroy takes effect at the end of the frame, so assets used only by the old map may
		// still be referenced during this call.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Keeps the map when loading is off, when nothing is loaded, or when the selected map's
	/// filename equals the loaded one. For example, restarting on the same map keeps it.
	/// </summary>
	private bool ShouldUnloadMap()
	{
		// only unload if we're going to a new level
		if (!doMapLoading) { return false; }	// don't load at all if we already have a map loaded
		if ( ! map ) { return false; }
		string mapName			= Constants.GetMapFilename(GlobalGameOptions.GetSelectedMapId());
		if (mapName == this.mapName) { return false; }

		return true;
	}
	
	private GameObject InstantiateMap()
	{
		MAP_ID mapId			= GlobalGameOptions.GetSelectedMapId();
		// Unity's integer Range excludes the upper bound, so the value cast to MAP_ID is from 1 to
		// 22.
		if (GlobalGameOptions.dbgDoRandomMap) { mapId = (MAP_ID) UnityEngine.Random.Range(1, 23); }
		string mapFilename		= Constants.GetMapFilename(mapId);	// this is what we're loading
		// A map found in the scene at Awake is used as it is. Only its details are cached and
		// nothing is instantiated.
		if (!doMapLoading) { CacheMapDetails(); return map; }
		// A new prefab is loaded only when the filename changes, so NextRound and same-map
		// restarts reuse the instance already in the scene.
		if (mapFilename != this.mapName)
		{
			UnloadUnusedMap();
			
			// The prefab is loaded from the Resources folder "Maps" by filename and placed at the
			// origin. The name is recorded so the next comparison can find it.
			map					= Instantiate(Resources.Load("Maps/" + mapFilename), Vector3.zero, Quaternion.identity) as GameObject;
			mapName				= mapFilename;
			
			UniversalSpriteAtlasLoader.instance.LoadSpriteAtlases();
		}
		
		CacheMapDetails();
		return map;
	}

	// just grab some vars from the object hierarchy saving precious ms on the next level loading
	private void CacheMapDetails()
	{	
		// setup the level attributes
		levelAttributes			= map.GetComponent(typeof(LevelAttributes)) as LevelAttributes;
		// The map id and title come from the prefab's LevelAttributes and not from the selected
		// id, so a debug random pick is what gets reported.
		levelBounds				= map.GetComponent(typeof(LevelBounds)) as LevelBounds;
		if (levelAttributes != null) {
			mapId				= levelAttributes.mapId;
			mapTitle			= Constants.GetMapTitle(mapId);
		}
		else {
			mapId				= MAP_ID.NONE;
			mapTitle			= "None";
		}

		// find the player spawn point and cache the position vector
		Transform tempT			= map.transform.Find("PlayerSpawnPoint");
		// If the spawn point is missing, an error is logged and the position keeps its earlier
		// value, which is zero after an unload.
		if (tempT != null)
			playerSpawnPoint	= tempT.position;
		else
			Debug.LogError("There needs to be one active PlayerSpawnPoint script in the level.");
			
		// go to the map's props heirarchy and cache off the placeholders
		tempT					= map.transform.Find("Items/HealthPHs");
		// Transform.Find with a slash path goes through the Items child. A group that is not found
		// leaves its field unchanged, which after an unload means null.
		if (tempT != null) { mapHealthPHs = tempT.gameObject; }
		
		tempT					= map.transform.Find("Items/TicketPHs");
		if (tempT != null) { mapTicketPHs = tempT.gameObject; }
		
		tempT					= map.transform.Find("Items/StarPHs");
		if (tempT != null) { mapStarPHs = tempT.gameObject; }
		
		tempT					= map.transform.Find("Items/EasyChallengePHs");
		if (tempT != null) { mapEasyChallengePHs = tempT.gameObject; }
		
		tempT					= map.transform.Find("Items/NormalChallengePHs");
		if (tempT != null) { mapNormalChallengePHs = tempT.gameObject; }
		
		tempT					= map.transform.Find("Items/BarrierPHs");
		if (tempT != null) { mapBarrierPHs = tempT.gameObject; }
	}

	public Vector3 GetPlayerSpawnPoint()
	{	return playerSpawnPoint; }
	
	public LevelAttributes GetLevelAttributes()
	{	return levelAttributes; }
	
	public LevelBounds GetLevelBounds()
	{	return levelBounds; }

	/// <summary>
	/// isGameOn alone is not enough, because loading and quitting leave it set while the scene is
	/// going away.
	/// </summary>
	public bool IsGameOn()
	{	return isGameOn && ! isLoading && ! isQuiting; }

#endregion

#region rules 

	/// <summary>
	/// Time.timeScale at 0 counts as paused here, so input stops during a pause even though
	/// isGameOn stays true.
	/// </summary>
	public virtual bool CanAcceptPlayerInput()
	{	return IsGameOn() && ! IsPaused() && ! disableInputControls; }

	public void PlayCollectedPieceFX(Vector3 pos, COLLECTABLE_PIECE type)
	{	ParticleManager.instance.CollectedPieceFX(type, pos); soundFXManager.PlayCollectedPieceFX(type); }
	
	public virtual void DoDustFX(Transform t)
	{	ParticleManager.instance.CrashDustFX(t); }

	// override this if you want to disable anything, default is nothing
	public virtual string GetPausedMenuText()
	{	return emptyString; }

#endregion
	
#region events (eventually)

	// this should be overridden by subclass to add different amounts per level
	// if you want to be fair, award the level completion here, not in map script
	public virtual void OnCollectedHealthPiece(HealthPiece piece)
	{
		AddLife();
	}
	
	public virtual void OnCollectedTicketPiece(TicketPiece piece)
	{	}

	public virtual void OnCollectedStarPiece(StarPiece piece)
	{
		// Checked on every star collected, so the achievement is marked as soon as the running
		// total reaches the requirement.
		if (GlobalGameOptions.GetNumCollectedStarsTotal() >= ACHIEVEMENT_REQUIREMENT.TOTAL_STAR_COUNT)
			Scoreboard.instance.MarkAchievement(ACHIEVEMENT.STAR_COLLECTOR, true);
	}
	
	public virtual void OnChallengeTriggered(ChallengePiece c, ChallengePiecePH challengeInfo)
	{}
	
	public virtual void OnChallengeAccepted()
	{}
	
	public virtual void OnChallengeShowMe()
	{ }
	
	public virtual void OnChallengeDeclined()
	{ }
	
	public virtual void OnChallengeRetry()
	{ }
	
	public virtual void OnCheckPointReached(CheckPointPH checkPoint)
	{}
	
	public virtual void OnBarrierReached(BarrierPH barrier)
	{}

	// override this if your game uses challenges
	public virtual bool IsChallengeOn()
	{	return false; }

	public virtual bool IsCheckPointShowable(CheckPointPH checkPointInfo)
	{
		return false;		// this function needs to be overridden by subclass
	}

	public virtual bool IsCheckPointCurrent(CheckPointPH checkPointInfo)
	{
		return false;		// this function needs to be overridden by subclass
	}
	
	public virtual ChallengePiecePH GetChallengeInfo()
	{	return null; }

	// override this if your game uses ChallengeShowMe. defaults to false
	public virtual bool IsDoingChallengeShowMe()
	{
		return false;		// this function needs to be overridden by subclass
	}

	public virtual bool ShouldShowComboScore()
	{ return false; }
	
	public virtual bool ShouldShowTotalScore()
	{ return false; }
	
	public virtual bool ShouldShowBestComboScore()
	{	return false; }
	
	public virtual bool ShouldShowBanner()
	{	return false; }
	
	public virtual void OnComboAwarded()
	{
		// get the best combo score
		if (bestComboScore < bikeTrick.GetFinalComboScore())
		{
			// The best score is replaced only by a strictly higher one, so on a tie the earlier
			// combo's length is kept.
			bestComboScore	= bikeTrick.GetFinalComboScore();
			bestComboLength	= bikeTrick.GetComboLength();
		}

		if (ShouldShowTotalScore())			{	guiManager.ShowScore(bikeTrick.GetTotalScore());	}	
		if (ShouldShowBestComboScore())		{	guiManager.ShowBestComboScore(bestComboScore, bestComboLength);	}
		
		// handle the achievements for a big combo
		if (bikeTrick.GetComboLength() >= ACHIEVEMENT_REQUIREMENT.PARAM_NEEDED_FOR_BIG_COMBO_1)
		{
			Scoreboard.instance.MarkAchievement(ACHIEVEMENT.BIG_COMBO_1, true);
			Announcer.instance.ShowPopupTitleForNiceCombo();
		}
		if (bikeTrick.GetComboLength() >= ACHIEVEMENT_REQUIREMENT.PARAM_NEEDED_FOR_BIG_COMBO_2)
			Scoreboard.instance.MarkAchievement(ACHIEVEMENT.BIG_COMBO_2, true);
			
		// Commits the pending marks made by OnTrickPerformed. OnPlayerCrash clears them if a crash
		// comes before a combo is awarded.
		Scoreboard.instance.CommitPendingAchievements();
	}
	
	// mark off various achievements, override this to do it
	public virtual void OnTrickPerformed(BIKE_TRICK trick, BIKE_TRICK_FAMILY trick_family, float param, int score, int positionInCombo)
	{
		// The checks form one else-if chain on the trick first and then its family, so each call
		// marks at most one achievement. Flip families need a value of 2 or more, and a grind
		// transfer counts with any value.
		if (trick == BIKE_TRICK.BIGAIR)
		{
			if (param >= ACHIEVEMENT_REQUIREMENT.PARAM_NEEDED_FOR_BIGAIR)
			{ Scoreboard.instance.MarkPendingAchievement(ACHIEVEMENT.HIGH_JUMPER, true); Announcer.instance.ShowPopupTitleForRandomCompliment(); }
		}
		else if (trick == BIKE_TRICK.LONGAIR)
		{
			if (param >= ACHIEVEMENT_REQUIREMENT.PARAM_NEEDED_FOR_LONGAIR)
			{ Scoreboard.instance.MarkPendingAchievement(ACHIEVEMENT.LONG_JUMPER, true); Announcer.instance.ShowPopupTitleForRandomCompliment(); }
		}
		else if (trick_family == BIKE_TRICK_FAMILY.BACKFLIP)
		{
			if (param >= 2f)
			{ Scoreboard.instance.MarkPendingAchievement(ACHIEVEMENT.DOUBLE_BACKFLIP, true); Announcer.instance.ShowPopupTitleForRandomCompliment(); }
		}
		else if (trick_family == BIKE_TRICK_FAMILY.FRONTFLIP)
		{
			if (param >= 2f)
			{ Scoreboard.instance.MarkPendingAchievement(ACHIEVEMENT.DOUBLE_FRONTFLIP, true); Announcer.instance.ShowPopupTitleForRandomCompliment(); }
		}
		else if (trick_family == BIKE_TRICK_FAMILY.POGO || trick_family == BIKE_TRICK_FAMILY.FRONTPOGO)
		{
			if (param >= ACHIEVEMENT_REQUIREMENT.PARAM_NEEDED_FOR_POGO)
			{ Scoreboard.instance.MarkPendingAchievement(ACHIEVEMENT.POGO, true); }
		}
		else if (trick_family == BIKE_TRICK_FAMILY.THREESIXTY)
		{
			if (param >= ACHIEVEMENT_REQUIREMENT.PARAM_NEEDED_FOR_SPIN_DOCTOR)
			{ Scoreboard.instance.MarkPendingAchievement(ACHIEVEMENT.SPIN_DOCTOR, true); Announcer.instance.ShowPopupTitleForRandomCompliment(); }
		}
		else if (trick_family == BIKE_TRICK_FAMILY.MANUAL)
		{
			if (param >= ACHIEVEMENT_REQUIREMENT.PARAM_NEEDED_FOR_LONG_MANUAL)
			{ Scoreboard.instance.MarkPendingAchievement(ACHIEVEMENT.LONG_MANUAL, true); Announcer.instance.ShowPopupTitleForRandomCompliment(); }
		}
		else if (trick_family == BIKE_TRICK_FAMILY.ENDO)
		{
			if (param >= ACHIEVEMENT_REQUIREMENT.PARAM_NEEDED_FOR_LONG_ENDO)
			{ Scoreboard.instance.MarkPendingAchievement(ACHIEVEMENT.LONG_ENDO, true); Announcer.instance.ShowPopupTitleForRandomCompliment(); }
		}
		else if (trick_family == BIKE_TRICK_FAMILY.RAILRIDE		|| trick_family == BIKE_TRICK_FAMILY.FIFTYFIFTYGRIND
			  || trick_family == BIKE_TRICK_FAMILY.FEEBLEGRIND	|| trick_family == BIKE_TRICK_FAMILY.SMITHGRIND
			  || trick_family == BIKE_TRICK_FAMILY.TOOTHPICKGRIND|| trick_family == BIKE_TRICK_FAMILY.ICEPICKGRIND)
		{
			if (param >= ACHIEVEMENT_REQUIREMENT.PARAM_NEEDED_FOR_LONG_GRIND)
			{ Scoreboard.instance.MarkPendingAchievement(ACHIEVEMENT.LONG_GRIND, true); Announcer.instance.ShowPopupTitleForRandomCompliment(); }
		}
		else if (trick_family == BIKE_TRICK_FAMILY.GRINDTRANSFER)
		{
			Scoreboard.instance.MarkPendingAchievement(ACHIEVEMENT.GRINDTRANSFER, true);
		}
	}

	// override this to do something different
	public virtual void OnPlayerCrash()
	{
		// Pending trick achievements are dropped on every crash, even when the game is not on.
		Scoreboard.instance.ClearPendingAchievements();
		// The non-fatal effect plays only when more than one life remains. With one life the crash
		// below drops the count to 0 and OnPlayerLivesChanged leads to OnPlayerDie instead.
		if (numLives > 1) { specialFX.DoNonFatalPlayerCrashFX(rider); }
		
		if ( ! IsGameOn()) { return; }		// don't process lives and crashes when the game isn't on
	
		// With the debug invincibility option set, crashes neither cost lives nor count. For
		// example, 3 lives become 2 and numCrashes rises by 1.
		if (numLives > 0 && ! GlobalGameOptions.dbgIsInvincible)
		{
			numCrashes++;
			numLives--;
			OnPlayerLivesChanged(numLives);	// let subclass override this
		}
	}
	
	public void OnOutOfBounds()
	{	OnPlayerDie(); }

	// no death FX, used when the ghost catches a player
	public virtual void InstantDeath ()
	{
		// While a ghost run is playing back and not saving, being caught only ends the ghost run.
		// Otherwise, in a running game, all remaining lives are lost at once; for example, 2 lives
		// left adds 2 to numCrashes.
		if (ghostRun.IsPlaying() && ! ghostRun.IsSaving())
		{
			ghostRun.FinishGhostRun(false, 0f);
		}
		else if (IsGameOn())
		{
			numCrashes+= numLives;
			numLives	= 0;
			OnPlayerLivesChanged(numLives);	// let subclass override this
		}
	}

	// the most final of final.
	public virtual void OnPlayerDie()
	{
		// The count is set directly, because going through OnPlayerLivesChanged with 0 would call
		// back into this method.
		numLives = 0;
		deadPlayer.Show(rider, playerBMX.rigidbody.velocity, playerBMX.rigidbody.angularVelocity, playerBMX.wheelTransformF, playerBMX.wheelTransformR, playerBMX.GetSkinColor());
		specialFX.DoFatalPlayerCrashFX(deadPlayer.head.transform);
		playerBMX.Disable();
	}
	
	public virtual void OnPlayerLivesChanged (int numLives)
	{
		if (guiManager) { guiManager.ShowNumLives(numLives); }
		// Any count of 0 or less triggers death while maxLives is positive. When maxLives is 0 or
		// less, running out of lives is not fatal here.
		if (numLives <= 0 && maxLives > 0)	// not necessarily "dead" if no maxLives
		{	OnPlayerDie(); }
	}
	
	// override this to add to the user's statistics, and call the ending cutscene, etc.
	public virtual void OnLevelExit()
	{
	}
	
	public virtual void OnGhostRunPlaybackFinished()
	{
		didKamcordRecordGhostRun	= false;
		SetSpeedToNormal();
	}
	
	public virtual void OnGhostRunPlaybackStarted()
	{	}
	
	public virtual void OnGhostRunPlaybackTick(float ghostRunTime)
	{}

	protected virtual void EndGame()
	{
		// The IsGameOn guard makes extra calls do nothing. The pending combo is awarded, the speed
		// is restored and the bike's inputs are reset only once.
		if (IsGameOn()) {
			isGameOn 			= false;
			bikeTrick.AwardCombo(true);
			SetSpeedToNormal();
			guiManager.HideGameControls();
			playerBMX.ResetPlayerInputs();					// reset input axes
		}
	}
	
#endregion
	
#region time scaling

	/// <summary>
	/// These checks compare floats exactly, which holds because the time scale is only ever set
	/// from the same constants.
	/// </summary>
	public bool IsPaused()
	{	return Time.timeScale == 0f; }

	public bool IsNormalSpeed()
	{	return Time.timeScale == Constants.NORMAL_TIME_SCALE; }

	public bool IsSlowSpeed()
	{	return Time.timeScale == Constants.SLOW_TIME_SCALE; }

	public void SetPaused(bool status)
	{
		// Pausing sets the scale to 0 and leaves fixedDeltaTime as it was. Unpausing always
		// returns to normal speed rather than to a slow or fast speed used before the pause.
		if (status)
			Time.timeScale		= 0f;
		else
			SetSpeedToNormal();
	}
	
	/// <summary>
	/// fixedDeltaTime is scaled along with timeScale, so the number of physics steps per game
	/// second stays the same. For example, a scale of 0.5 halves the fixed step, and the same holds
	/// for the slow, fast and very fast setters below.
	/// </summary>
	public void SetSpeedToNormal()
	{ Time.timeScale = Constants.NORMAL_TIME_SCALE;   Time.fixedDeltaTime = Constants.FIXED_DELTA_TIME * Time.timeScale; }
			
	public void SetSpeedToSlow()
	{ Time.timeScale = Constants.SLOW_TIME_SCALE;	  Time.fixedDeltaTime = Constants.FIXED_DELTA_TIME * Time.timeScale; }
	
	public void SetSpeedToFast()
	{ Time.timeScale = Constants.FAST_TIME_SCALE;	  Time.fixedDeltaTime = Constants.FIXED_DELTA_TIME * Time.timeScale; }
	
	public void SetSpeedToVeryFast()
	{ Time.timeScale = Constants.VERYFAST_TIME_SCALE; Time.fixedDeltaTime = Constants.FIXED_DELTA_TIME * Time.timeScale; }
#endregion	
}
