using UnityEngine;

/// <summary>
/// One scene of a cut-scene group: a panel with its dialogue lines and who speaks each. A scene may set off the
/// cut-scene particles while it is shown.
/// </summary>
public class CutScene : UIPanel
{
    public string[] dialogueText = new string[0];
    public DIALOGUE_TYPE[] dialogueType = new DIALOGUE_TYPE[0];
    public bool fireworks;
    public bool confetti;

    public override void BringIn()
    {
        base.BringIn();
        CutSceneParticles particles = FindObjectOfType(typeof(CutSceneParticles)) as CutSceneParticles;
        if (particles == null) return;
        if (fireworks) particles.FireworksFX();
        if (confetti) particles.ConfettiFX();
    }

    public override void Dismiss()
    {
        base.Dismiss();
        CutSceneParticles particles = FindObjectOfType(typeof(CutSceneParticles)) as CutSceneParticles;
        if (particles != null && (fireworks || confetti)) particles.Restart();
    }
}
