// Stand-in for the EZ GUI / SpriteManager 2 plug-in's sprites and texts (SpriteRoot, SpriteBase,
// AutoSpriteBase, PackedSprite, SpriteText) and its SuperSprite animator. Nothing is drawn: sprites keep
// their colour and state, a SpriteText writes a line when its text changes, a SuperSprite plays anims of set
// lengths on game time and writes a line when it starts a different anim.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
    public bool pixelPerfect;
    public Camera renderCamera;
    public Color color = Color.white;

    public virtual void SetColor(Color c) { color = c; }
    /// <summary>The plug-in lets scripts call Start early; this stand-in's sprites need no setting up, so it does nothing.</summary>
    public virtual void Start() { }
}

public class SpriteBase : SpriteRoot { }

public class AutoSpriteBase : SpriteBase
{
    public float defaultFramerate = 15f;
    public float framerate = 15f;
    public bool playingInReverse;
    int curAnimIndex;

    public int CurAnimIndex { get { return curAnimIndex; } }
    public void SetFramerate(float fps) { framerate = fps; }
    public void PlayAnimInReverse(int index) { curAnimIndex = index; playingInReverse = true; }
    internal void PlayAnim(int index) { curAnimIndex = index; playingInReverse = false; framerate = defaultFramerate; }
}

public class PackedSprite : AutoSpriteBase { }

public class SpriteText : MonoBehaviour
{
    public bool pixelPerfect;
    public Camera renderCamera;
    public Color color = Color.white;
    string text = string.Empty;

    public string Text
    {
        get { return text; }
        set
        {
            value = value ?? string.Empty;
            if (value == text) return;
            text = value;
            Engine.Print("text " + name + " = \"" + value.Replace("\n", " / ") + "\"");
        }
    }
    public void SetColor(Color c) { color = c; }
}

/// <summary>One anim of a SuperSprite: a number of frames played once by its sprite.</summary>
public class SuperSpriteAnim
{
    public string name;
    public int index;
    public int frames = 1;
    internal float played;
    internal bool running;

    public AutoSpriteBase CurrentSprite;
    public bool IsRunning { get { return running; } }
}

public class SuperSprite : MonoBehaviour
{
    public SuperSpriteAnim[] anims = new SuperSpriteAnim[0];
    SuperSpriteAnim current;

    public SuperSpriteAnim GetCurAnim() { return current; }

    public void DoAnim(int index)
    {
        SuperSpriteAnim anim = null;
        foreach (SuperSpriteAnim a in anims) if (a.index == index) anim = a;
        if (anim == null) { Debug.LogError("SuperSprite " + name + " has no anim " + index); return; }
        if (anim != current) Engine.Print("anim " + name + ": " + anim.name);
        current = anim;
        anim.played = 0f;
        anim.running = true;
        if (anim.CurrentSprite != null) anim.CurrentSprite.PlayAnim(index);
    }

    void Update()
    {
        if (current == null || !current.running) return;
        float fps = current.CurrentSprite != null ? current.CurrentSprite.framerate : 15f;
        current.played += Time.deltaTime * fps;
        if (current.played < current.frames) return;
        current.running = false;
    }
}
