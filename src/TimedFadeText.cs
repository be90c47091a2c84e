/*
 * SetMessage replaces the text and drops alpha to 0. Update raises alpha by deltaTime / fadeInTime
 * until it reaches 1. Each tint multiplies the chosen colour's own alpha by this value.
 */
using UnityEngine;

/// <summary>A text that fades in over fadeInTime each time it gets a new message.</summary>
public class TimedFadeText : MonoBehaviour
{
    public float fadeInTime = 0.3f;
    public float alpha;
    private Color colour = Color.white;

    SpriteText text { get { return GetComponent<SpriteText>(); } }

    public void SetMessage(string message)
    {
        text.Text = message;
        alpha = 0f;
        Tint();
    }

    public void SetColor(Color c)
    {
        colour = c;
        Tint();
    }

    public void ClearMessage()
    {
        text.Text = string.Empty;
    }

    void Tint()
    {
        text.SetColor(new Color(colour.r, colour.g, colour.b, colour.a * alpha));
    }

    void Update()
    {
        if (alpha >= 1f) return;
        // At 30 frames a second with fadeInTime 0.3, each step adds about 0.111, so the text is
        // fully shown after about nine frames.
        alpha = Mathf.Clamp01(alpha + Time.deltaTime / fadeInTime);
        Tint();
    }
}
