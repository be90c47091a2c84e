/// <summary>One scene of a cut-scene group: a panel with its dialogue lines and who speaks each.</summary>
public class CutScene : UIPanel
{
    public string[] dialogueText = new string[0];
    public DIALOGUE_TYPE[] dialogueType = new DIALOGUE_TYPE[0];
}
