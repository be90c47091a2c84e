/*
 * Runs when the loading scene starts: it shows a random loading panel, then plays a cut scene if
 * one applies, or otherwise loads the game level. PlayCutScene tries, in order, a group already in
 * the scene (editor only), the ending sequence when flagged, and the selected map's cut scene for
 * a level not yet complete. When the cut scene finishes, OnCutSceneFinish goes to the menu after
 * the ending, or shows the loading panel again and loads the game.
 */
using System.Collections;
using UnityEngine;

public class CutScenePlayerAndGamePreloader : MonoBehaviour
{
    public CutSceneManager cutsceneManager;
    public GameObject loadingScreen;

    public UIPanel[] generalPreloadScreens;
    public UIPanel storyPreloadScreen;
    public UIPanel competitionPreloadScreen;
    public UIPanel onlinescoresPreloadScreen;
    public UIPanel localscoresPreloadScreen;
    public UIPanel icadePreloadScreen;
    public UIPanel kamcordPreloadScreen;

    public bool dbgDontLoadLevel;

    private UIPanelManager panelManager;
    private bool cutSceneGroupIsWin;
    private ArrayList candidateLoadingScreens = new ArrayList();

    private void Awake()
    {
        panelManager = GetComponent<UIPanelManager>();
        cutSceneGroupIsWin = false;
    }

    private void OnDestroy()
    {
        cutsceneManager = null;
        loadingScreen = null;
        panelManager = null;
    }

    private IEnumerator Start()
    {
        ShowLoadingScreen();
        // The callback is set before any cut scene can start, so finishing or skipping reaches
        // OnCutSceneFinish.
        cutsceneManager.SetCallbackOnFinishDelegate(OnCutSceneFinish);
        if(PlayCutScene())
        {
            // Only the loading screen object is hidden; the chosen loading panel stays with
            // panelManager until OnCutSceneFinish dismisses it.
            loadingScreen.SetActiveRecursively(false);
            yield return null;
        }
        else
        {
            // Waits one frame before loading the level.
            yield return null;
            LoadGame();
        }
    }

    private bool PlayCutScene()
    {
        if(Application.isEditor && cutsceneManager.HasExisting() && cutsceneManager.PlayExisting())
        {
            return true;
        }

        if(GlobalGameOptions.GetShowEndingSequence())
        {
            // The flag is cleared before playing, so the ending is requested at most once even if
            // loading it fails.
            GlobalGameOptions.SetShowEndingSequence(false);
            cutSceneGroupIsWin = true;
            if(cutsceneManager.PlayCutSceneGroup("Ending"))
            {
                return true;
            }
        }

        if(Constants.HasCutScene(GlobalGameOptions.GetGameMode(), GlobalGameOptions.GetSelectedMapId())
            && !GlobalGameOptions.IsLevelComplete(GlobalGameOptions.GetGameMode(),
                                                  GlobalGameOptions.GetGameDifficulty(),
                                                  GlobalGameOptions.GetSelectedMapId()))
        {
            if(cutsceneManager.PlayCutSceneGroup(Constants.GetMapFilename(GlobalGameOptions.GetSelectedMapId())))
            {
                return true;
            }
        }

        return false;
    }

    public void OnCutSceneFinish()
    {
        panelManager.Dismiss();
        if(cutSceneGroupIsWin)
        {
            LoadMenu();
        }
        else
        {
            ShowLoadingScreen();
            LoadGame();
        }
    }

    #region Loading
    private void ShowLoadingScreen()
    {
        loadingScreen.SetActiveRecursively(true);

        // Candidates are the general screens plus one screen for the current mode; modes not
        // listed add none. Example: 3 general screens in STORY mode give 4 candidates, and the
        // integer Random.Range(0, 4) picks index 0 to 3.
        candidateLoadingScreens.AddRange(generalPreloadScreens);
        switch(GlobalGameOptions.GetGameMode())
        {
            case GAME_MODE.STORY:
                candidateLoadingScreens.Add(storyPreloadScreen);
                break;
            case GAME_MODE.COMPETITION:
                candidateLoadingScreens.Add(competitionPreloadScreen);
                break;
            case GAME_MODE.TIMED:
                candidateLoadingScreens.Add(localscoresPreloadScreen);
                break;
        }

        var chosenScreen =
            (candidateLoadingScreens[Random.Range(0,
                                                  candidateLoadingScreens.Count)]) as UIPanel;
        panelManager.BringIn(chosenScreen);
    }

    private void LoadGame()
    {
        // With dbgDontLoadLevel set, no level loads and the loading screen stays up.
        if(dbgDontLoadLevel)
            return;

        Flurry.OnLoadLevel();
        GlobalGameOptions.Flush();
        Resources.UnloadUnusedAssets();

        Application.LoadLevel(5);
    }

    private void LoadMenu()
    {
        GlobalGameOptions.Flush();
        Resources.UnloadUnusedAssets();
        Application.LoadLevel(1);
    }
    #endregion
}
