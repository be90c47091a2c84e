// Stand-in for the EZ GUI plug-in's controls, panels and pointer manager (POINTER_INFO, EZInputDelegate,
// UIButton, UIPanel, UIPanelManager, UIManager). A panel writes a line when it is brought in or dismissed. The
// pointer manager is driven by the host through a button's object name: press (PRESS, then NO_CHANGE every
// frame while held), drag (DRAG with devicePos = origPos + offset, then NO_CHANGE), release (RELEASE) and tap
// (PRESS then TAP), delivered to the button's input delegate. A held button that stops being shown gets RELEASE_OFF.
using System.Collections.Generic;
using UnityEngine;

public struct POINTER_INFO
{
    public enum INPUT_EVENT { NO_CHANGE, PRESS, TAP, RELEASE, RELEASE_OFF, MOVE_OFF, DRAG }
    public INPUT_EVENT evt;
    public Vector3 devicePos;
    public Vector3 origPos;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public class UIButton : AutoSpriteBase
{
    public enum CONTROL_STATE { NORMAL, ACTIVE, DISABLED }
    public CONTROL_STATE controlState;
    public string look;
    EZInputDelegate inputDelegate;

    public void SetInputDelegate(EZInputDelegate del) { inputDelegate = del; }
    public void SetControlState(CONTROL_STATE s) { controlState = s; }
    /// <summary>Takes on the look of another sprite.</summary>
    public void Copy(SpriteRoot s) { look = s.name; color = s.color; }

    internal void Deliver(ref POINTER_INFO ptr) { if (inputDelegate != null) inputDelegate(ref ptr); }
    internal Vector3 ScreenPosition
    { get { return renderCamera != null ? renderCamera.WorldToScreenPoint(transform.position) : transform.position; } }
}

public class UIPanel : MonoBehaviour
{
    public virtual void BringIn()
    {
        gameObject.SetActiveRecursively(true);
        Engine.Print("panel in: " + name);
    }
    public virtual void Dismiss()
    {
        if (!gameObject.active) return;
        gameObject.SetActiveRecursively(false);
        Engine.Print("panel out: " + name);
    }
}

/// <summary>Shows one of its panels at a time.</summary>
public class UIPanelManager : MonoBehaviour
{
    UIPanel current;
    public UIPanel CurrentPanel { get { return current; } }

    public void BringIn(UIPanel panel)
    {
        if (current == panel && panel.gameObject.active) return;
        Dismiss();
        current = panel;
        if (panel != null) panel.BringIn();
    }
    public void Dismiss()
    {
        if (current != null) current.Dismiss();
        current = null;
    }
}

/// <summary>The pointer manager: one touch per held button.</summary>
public class UIManager : MonoBehaviour
{
    public static UIManager instance;
    readonly Dictionary<UIButton, POINTER_INFO> held = new Dictionary<UIButton, POINTER_INFO>();

    void Awake() { instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }

    static UIButton Find(string buttonName)
    {
        foreach (UIButton b in FindObjectsOfType(typeof(UIButton)) as UIButton[])
            if (b.name == buttonName) return b;
        Debug.LogError("no button '" + buttonName + "' on screen");
        return null;
    }

    static void Send(UIButton b, ref POINTER_INFO ptr, POINTER_INFO.INPUT_EVENT evt)
    {
        ptr.evt = evt;
        b.Deliver(ref ptr);
    }

    public bool Press(string buttonName)
    {
        UIButton b = Find(buttonName);
        if (b == null) return false;
        POINTER_INFO ptr = new POINTER_INFO { origPos = b.ScreenPosition, devicePos = b.ScreenPosition };
        Send(b, ref ptr, POINTER_INFO.INPUT_EVENT.PRESS);
        held[b] = ptr;
        return true;
    }

    public bool Drag(string buttonName, float dx, float dy)
    {
        UIButton b = Find(buttonName);
        if (b == null || !held.ContainsKey(b) && !Press(buttonName)) return false;
        POINTER_INFO ptr = held[b];
        ptr.devicePos = ptr.origPos + new Vector3(dx, dy, 0f);
        Send(b, ref ptr, POINTER_INFO.INPUT_EVENT.DRAG);
        held[b] = ptr;
        return true;
    }

    public bool Release(string buttonName)
    {
        UIButton b = Find(buttonName);
        if (b == null) return false;
        POINTER_INFO ptr;
        if (!held.TryGetValue(b, out ptr)) ptr = new POINTER_INFO { origPos = b.ScreenPosition, devicePos = b.ScreenPosition };
        held.Remove(b);
        Send(b, ref ptr, POINTER_INFO.INPUT_EVENT.RELEASE);
        return true;
    }

    public bool Tap(string buttonName)
    {
        UIButton b = Find(buttonName);
        if (b == null) return false;
        POINTER_INFO ptr = new POINTER_INFO { origPos = b.ScreenPosition, devicePos = b.ScreenPosition };
        Send(b, ref ptr, POINTER_INFO.INPUT_EVENT.PRESS);
        Send(b, ref ptr, POINTER_INFO.INPUT_EVENT.TAP);
        held.Remove(b);
        return true;
    }

    void Update()
    {
        foreach (UIButton b in new List<UIButton>(held.Keys))
        {
            POINTER_INFO ptr = held[b];
            if (b && b.gameObject.active) { Send(b, ref ptr, POINTER_INFO.INPUT_EVENT.NO_CHANGE); continue; }
            held.Remove(b);
            if (b) Send(b, ref ptr, POINTER_INFO.INPUT_EVENT.RELEASE_OFF);
        }
    }
}
