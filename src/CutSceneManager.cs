/*
 * Plays cut scenes made of dialogue pages, either from a loaded CutSceneGroup of panels or from a
 * CutSceneInGame object in the level. CutSceneManager wires the forward, backward and skip buttons
 * in Awake. It starts a player by calling its Play with itself, then routes each button press to
 * whichever player is set, checking the group first. The players call back into the manager to
 * update the page counter and the coloured dialogue text. When a forward step returns false, or
 * skip is pressed, the manager destroys any group, hides the controls and invokes the finish
 * callback.
 */
using UnityEngine;

/// <summary>
/// Pages through an array of cut scenes, each shown as a panel through the inherited BringIn and
/// each holding zero or more dialogue lines. A cut scene with no lines still counts as one page,
/// shown with cleared dialogue. The page number runs across the whole group, not per cut scene.
/// </summary>
public class CutSceneGroup : UIPanelManager
{
    public CutScene[] cutScenes;

    /// <summary>
    /// Cut scenes before this index are counted into the starting page number. An index at or past
    /// the array length makes Play show nothing.
    /// </summary>
    public int startCutSceneIndex;
    private CutSceneManager cutSceneManager;
    private int currentCutSceneIndex;
    /// <summary>
    /// Index into the current cut scene's dialogueText and dialogueType arrays, which are read in
    /// parallel at the same index; it is -1 after stepping back into a cut scene that has no lines.
    /// </summary>
    private int currentCutSceneDialogIndex;

    private int pageNumber;
    private int pageCount;

    /// <summary>
    /// Must be called before StepForward or StepBackward, because it stores the manager that they
    /// report to.
    /// </summary>
    public void Play(CutSceneManager csManager)
    {
        cutSceneManager = csManager;

        pageNumber = 1;
        // Each cut scene adds max(1, line count) pages. Example: line counts 2, 0 and 3 with
        // startCutSceneIndex 1 give pageCount 2+1+3 = 6 and pageNumber 1+2 = 3.
        for(var i = 0; i < cutScenes.Length; ++i)
        {
            pageCount += Mathf.Max(1, cutScenes[i].dialogueText.Length);

            if(startCutSceneIndex > i)
                pageNumber += Mathf.Max(1, cutScenes[i].dialogueText.Length);
        }
        currentCutSceneIndex = startCutSceneIndex;

        if(currentCutSceneIndex < cutScenes.Length)
        {
            cutSceneManager.CutScenePageCountText(pageNumber, pageCount);
            ActivateCutScene();

            currentCutSceneDialogIndex = 0;
            if(currentCutSceneDialogIndex < cutScenes[currentCutSceneIndex].dialogueText.Length)
            {
                cutSceneManager.CutSceneDialogue(cutScenes[currentCutSceneIndex].dialogueText[currentCutSceneDialogIndex],
                    cutScenes[currentCutSceneIndex].dialogueType[currentCutSceneDialogIndex], false);
            }
            else
                cutSceneManager.CutSceneClearDialogue();
        }
    }

    public bool StepForward()
    {
        if(currentCutSceneIndex < cutScenes.Length)
        {
            // Stays in the current cut scene while a later line exists. On the last line, or when
            // there are no lines (Length - 1 is -1), control falls through to the next cut scene.
            if(currentCutSceneDialogIndex < cutScenes[currentCutSceneIndex].dialogueText.Length - 1)
            {
                ++currentCutSceneDialogIndex;
                ++pageNumber;
                cutSceneManager.CutScenePageCountText(pageNumber, pageCount);
                cutSceneManager.CutSceneDialogue(cutScenes[currentCutSceneIndex].dialogueText[currentCutSceneDialogIndex],
                    cutScenes[currentCutSceneIndex].dialogueType[currentCutSceneDialogIndex], false);

                return true;
            }
            else if(currentCutSceneIndex < cutScenes.Length - 1)
            {
                // Moves to the next cut scene's first page. On the last cut scene neither branch
                // applies, so false is returned, which the manager treats as the end.
                ++currentCutSceneIndex;
                ++pageNumber;
                cutSceneManager.CutScenePageCountText(pageNumber, pageCount);
                ActivateCutScene();

                currentCutSceneDialogIndex = 0;
                if(currentCutSceneDialogIndex < cutScenes[currentCutSceneIndex].dialogueText.Length)
                {
                    cutSceneManager.CutSceneDialogue(cutScenes[currentCutSceneIndex].dialogueText[currentCutSceneDialogIndex],
                        cutScenes[currentCutSceneIndex].dialogueType[currentCutSceneDialogIndex], false);
                }
                else
                    cutSceneManager.CutSceneClearDialogue();

                return true;
            }
        }

        return false;
    }

    public bool StepBackward()
    {
        if(currentCutSceneIndex < cutScenes.Length)
        {
            // Steps back within the cut scene only when not on its first line; at index 0 or -1 it
            // moves to the previous cut scene instead.
            if(currentCutSceneDialogIndex > 0 && currentCutSceneDialogIndex < cutScenes[currentCutSceneIndex].dialogueText.Length)
            {
                --currentCutSceneDialogIndex;
                --pageNumber;
                cutSceneManager.CutScenePageCountText(pageNumber, pageCount);
                cutSceneManager.CutSceneDialogue(cutScenes[currentCutSceneIndex].dialogueText[currentCutSceneDialogIndex],
                    cutScenes[currentCutSceneIndex].dialogueType[currentCutSceneDialogIndex], false);

                return true;
            }
            else if(currentCutSceneIndex > 0 && currentCutSceneIndex < cutScenes.Length)
            {
                // Crossing back lands on the previous cut scene's last line. For a cut scene with
                // no lines the index becomes -1 and the dialogue is cleared; from there either
                // step moves straight to a neighbouring cut scene.
                --currentCutSceneIndex;
                --pageNumber;
                cutSceneManager.CutScenePageCountText(pageNumber, pageCount);
                ActivateCutScene();

                currentCutSceneDialogIndex = cutScenes[currentCutSceneIndex].dialogueText.Length - 1;
                if(currentCutSceneDialogIndex >= 0)
                {
                    cutSceneManager.CutSceneDialogue(cutScenes[currentCutSceneIndex].dialogueText[currentCutSceneDialogIndex],
                        cutScenes[currentCutSceneIndex].dialogueType[currentCutSceneDialogIndex], false);
                }
                else
                    cutSceneManager.CutSceneClearDialogue();

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// After bringing in the current panel, calls Show on each active TimedFadeSprite found under
    /// this object, not only those of the current cut scene.
    /// </summary>
    private void ActivateCutScene()
    {
        BringIn(cutScenes[currentCutSceneIndex]);

        var group = GetComponentsInChildren<TimedFadeSprite>();
        foreach(var item in group)
        {
            item.Show();
        }
    }
}

/// <summary>
/// Single-sequence player whose pages equal its dialogue lines; dialogue goes through
/// CutSceneInGameDialogue, so speaker heads are shown.
/// </summary>
public class CutSceneInGame : MonoBehaviour
{
    public string[] dialogueText;
    public DIALOGUE_TYPE[] dialogueType;

    private CutSceneManager cutSceneManager;
    private int currentCutSceneDialogIndex;

    private int pageNumber;
    private int pageCount;

    public void OnDestroy()
    {
        cutSceneManager = null;
    }

    public void Play(CutSceneManager csManager)
    {
        cutSceneManager = csManager;

        pageNumber = 1;
        // With no lines, pageCount is 0, the counter reads "1/0" and no dialogue is sent.
        pageCount = dialogueText.Length;

        cutSceneManager.CutScenePageCountText(pageNumber, pageCount);

        currentCutSceneDialogIndex = 0;
        if(currentCutSceneDialogIndex < dialogueText.Length)
        {
            cutSceneManager.CutSceneInGameDialogue(dialogueText[currentCutSceneDialogIndex],
                dialogueType[currentCutSceneDialogIndex]);
        }
    }

    public bool StepForward()
    {
        // Returns false on the last line so the manager ends the scene; with no lines, Length - 1
        // is -1, so it returns false at once.
        if(currentCutSceneDialogIndex < dialogueText.Length - 1)
        {
            ++currentCutSceneDialogIndex;
            ++pageNumber;
            cutSceneManager.CutScenePageCountText(pageNumber, pageCount);
            cutSceneManager.CutSceneInGameDialogue(dialogueText[currentCutSceneDialogIndex],
                dialogueType[currentCutSceneDialogIndex]);

            return true;
        }

        return false;
    }

    public bool StepBackward()
    {
        if(currentCutSceneDialogIndex > 0 && currentCutSceneDialogIndex < dialogueText.Length)
        {
            --currentCutSceneDialogIndex;
            --pageNumber;
            cutSceneManager.CutScenePageCountText(pageNumber, pageCount);
            cutSceneManager.CutSceneInGameDialogue(dialogueText[currentCutSceneDialogIndex],
                dialogueType[currentCutSceneDialogIndex]);

            return true;
        }

        return false;
    }
}

public class CutSceneManager : MonoBehaviour
{
    public UIPanelManager panelManager;
    public UIPanel cutsceneControlsPanel;

    /// <summary>
    /// Speaker heads are optional; each one is null-checked and is only shown for in-game dialogue.
    /// </summary>
    public TimedFadeSprite optionalDialogueHeadPlayer;
    public TimedFadeSprite optionalDialogueHeadNinja;
    public TimedFadeSprite optionalDialogueHeadMcgreedy;

    public TimedFadeText dialogueText;
    public TimedFadeText pageCountText;

    public UIButton stepForwardButton;
    public UIButton stepBackwardButton;
    public UIButton skipButton;

    /// <summary>
    /// Invoked after a skip or after a forward step past the last page. SetCallbackOnFinishDelegate
    /// replaces it and returns the previous delegate.
    /// </summary>
    public CutSceneCallback callbackOnFinish;

    public delegate void CutSceneCallback();

    /// <summary>
    /// When both players are set, the button delegates drive the group and ignore the in-game cut
    /// scene.
    /// </summary>
    private CutSceneGroup cutSceneGroup;
    private CutSceneInGame cutSceneInGame;

    private readonly string emptyString = string.Empty;

    /// <summary>
    /// The buttons are wired here, so the three button fields must be assigned before this object
    /// wakes.
    /// </summary>
    private void Awake()
    {
        cutSceneGroup = null;
        cutSceneInGame = null;

        stepForwardButton.SetInputDelegate(CutSceneStepForwardButtonDelegate);
        stepBackwardButton.SetInputDelegate(CutSceneStepBackwardButtonDelegate);
        skipButton.SetInputDelegate(CutSceneSkipButtonDelegate);
    }

    public void OnDestroy()
    {
        UnloadCutSceneGroup();

        panelManager = null;
        callbackOnFinish = null;

        cutSceneGroup = null;
        cutSceneInGame = null;
    }

    public virtual CutSceneCallback SetCallbackOnFinishDelegate(CutSceneCallback del)
    {
        var prev = callbackOnFinish;
        callbackOnFinish = del;
        return prev;
    }

    #region Public
    public bool HasExisting()
    {
        return FindObjectOfType(typeof(CutSceneGroup)) as CutSceneGroup != null;
    }

    public bool PlayExisting()
    {
        // Adopts the first CutSceneGroup found in the scene instead of loading one from Resources.
        cutSceneGroup = FindObjectOfType(typeof(CutSceneGroup)) as CutSceneGroup;
        if(cutSceneGroup)
        {
            ShowCutSceneControls();
            cutSceneGroup.Play(this);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Destroys any current group immediately so the old and new groups never coexist, then loads
    /// "CutScenes/&lt;name&gt; CutScenes" from Resources. Example: "Ending" loads "CutScenes/Ending
    /// CutScenes". Returns false if the instance is not a GameObject or carries no CutSceneGroup.
    /// </summary>
    public bool PlayCutSceneGroup(string cutSceneName)
    {
        // Clear out old
        if(cutSceneGroup)
        {
            DestroyImmediate(cutSceneGroup.gameObject);
            Resources.UnloadUnusedAssets();
        }

        cutSceneGroup = null;

        var go =
            Instantiate(Resources.Load("CutScenes/" + cutSceneName + " CutScenes"),
                        Vector3.zero,
                        Quaternion.identity) as GameObject;
        if(go != null)
        {
            // Texts are sized and atlases loaded on the freshly instantiated objects before Play
            // shows the first panel.
            UniversalSpriteTextSizer.instance.SizeSpriteTexts();
            UniversalSpriteAtlasLoader.instance.LoadSpriteAtlases();

            cutSceneGroup = go.GetComponent(typeof(CutSceneGroup)) as CutSceneGroup;
            if(cutSceneGroup)
            {
                ShowCutSceneControls();
                cutSceneGroup.Play(this);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Leaves cutSceneGroup as it is; if a group is still set, the buttons keep driving that group
    /// instead of cs.
    /// </summary>
    public bool PlayInGameCutScene(CutSceneInGame cs)
    {
        cutSceneInGame = cs;
        if(cutSceneInGame)
        {
            ShowCutSceneControls();
            cutSceneInGame.Play(this);
            return true;
        }
        return false;
    }
    #endregion

    #region Cuts & Dialogue
    /// <summary>
    /// Brings in the controls with blank dialogue and page counter; the player's Play fills them
    /// right after.
    /// </summary>
    private void ShowCutSceneControls()
    {
        panelManager.BringIn(cutsceneControlsPanel);
        CutSceneClearDialogue();
        pageCountText.SetMessage(emptyString);
    }

    /// <summary>
    /// Dismisses only when the controls panel is in front, so a different panel on top is left
    /// alone.
    /// </summary>
    private void HideCutSceneRunControls()
    {
        if(panelManager.CurrentPanel == cutsceneControlsPanel)
        {
            panelManager.Dismiss();
        }
    }

    /// <summary>
    /// Example: count 3 and max 6 display "3/6".
    /// </summary>
    public void CutScenePageCountText(int count, int max)
    {
        pageCountText.SetMessage(string.Format("{0}/{1}", count, max));
    }

    public void CutSceneInGameDialogue(string speech, DIALOGUE_TYPE type)
    {
        CutSceneDialogue(speech, type, true);
    }

    /// <summary>
    /// Clears all heads first so only the current speaker's head can show. Each speaker type sets
    /// its own text colour; NARRATOR and any unlisted type give white text with no head.
    /// </summary>
    public void CutSceneDialogue(string speech, DIALOGUE_TYPE type, bool withHeads)
    {
        CutSceneClearDialogue();
        switch(type)
        {
            case DIALOGUE_TYPE.PLAYER:
                {
                    if(withHeads && optionalDialogueHeadPlayer != null)
                    {
                        optionalDialogueHeadPlayer.gameObject.SetActiveRecursively(true);
                        optionalDialogueHeadPlayer.ShowRecursively();
                    }
                    dialogueText.SetColor(Color.red);
                    dialogueText.SetMessage(speech);
                    break;
                }
            case DIALOGUE_TYPE.NINJA:
                {
                    if(withHeads && optionalDialogueHeadNinja != null)
                    {
                        optionalDialogueHeadNinja.gameObject.SetActiveRecursively(true);
                        optionalDialogueHeadNinja.ShowRecursively();
                    }
                    dialogueText.SetColor(Color.cyan);
                    dialogueText.SetMessage(speech);
                    break;
                }
            case DIALOGUE_TYPE.MCGREEDY:
                {
                    if(withHeads && optionalDialogueHeadMcgreedy != null)
                    {
                        optionalDialogueHeadMcgreedy.gameObject.SetActiveRecursively(true);
                        optionalDialogueHeadMcgreedy.ShowRecursively();
                    }
                    dialogueText.SetColor(Color.yellow);
                    dialogueText.SetMessage(speech);
                    break;
                }
            case DIALOGUE_TYPE.NARRATOR:
            default:
                {
                    dialogueText.SetColor(Color.white);
                    dialogueText.SetMessage(speech);
                    break;
                }
        }
    }

    public void CutSceneClearDialogue()
    {
        if(optionalDialogueHeadPlayer != null)
        {
            optionalDialogueHeadPlayer.gameObject.SetActiveRecursively(false);
        }
        if(optionalDialogueHeadMcgreedy != null)
        {
            optionalDialogueHeadMcgreedy.gameObject.SetActiveRecursively(false);
        }
        if(optionalDialogueHeadNinja != null)
        {
            optionalDialogueHeadNinja.gameObject.SetActiveRecursively(false);
        }
        dialogueText.ClearMessage();
    }
    #endregion

    #region Delegates
    /// <summary>
    /// On press, a false result from StepForward means the last page was passed, which ends the cut
    /// scene the same way skip does.
    /// </summary>
    private void CutSceneStepForwardButtonDelegate(ref POINTER_INFO ptr)
    {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            if(cutSceneGroup)
            {
                if(!cutSceneGroup.StepForward())
                {
                    SkipCutScene();
                }
            }
            else if(cutSceneInGame)
            {
                if(!cutSceneInGame.StepForward())
                {
                    SkipCutScene();
                }
            }
        }
    }

    /// <summary>
    /// At the first page StepBackward returns false, and that result is ignored.
    /// </summary>
    private void CutSceneStepBackwardButtonDelegate(ref POINTER_INFO ptr)
    {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            if(cutSceneGroup)
            {
                cutSceneGroup.StepBackward();
            }
            else if(cutSceneInGame)
            {
                cutSceneInGame.StepBackward();
            }
        }
    }

    private void CutSceneSkipButtonDelegate(ref POINTER_INFO ptr)
    {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            SkipCutScene();
        }
    }
    #endregion

    #region Skipping
    /// <summary>
    /// The group is destroyed and the controls hidden before the callback runs, so the callback
    /// never sees them.
    /// </summary>
    private void SkipCutScene()
    {
        // Only a group is destroyed; an in-game cut scene stays referenced and untouched.
        UnloadCutSceneGroup();
        HideCutSceneRunControls();

        if(callbackOnFinish != null)
            callbackOnFinish();
    }
    #endregion

    #region Unload
    /// <summary>
    /// Uses a deferred Destroy, unlike the DestroyImmediate in PlayCutSceneGroup, then unloads
    /// assets that are no longer referenced; OnDestroy also calls it.
    /// </summary>
    private void UnloadCutSceneGroup()
    {
        if(cutSceneGroup)
        {
            Destroy(cutSceneGroup.gameObject);
            cutSceneGroup = null;
            Resources.UnloadUnusedAssets();
        }
    }
    #endregion
}
