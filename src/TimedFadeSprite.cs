/*
 * Show sets alpha to 1 and restarts the timer. Update then counts game time and, after showTime,
 * lowers alpha linearly to 0 over fadeTime, passing it to a SpriteRoot on the same object if one
 * exists.
 */
using UnityEngine;

/// <summary>A sprite that shows fully when asked, stays for showTime, then fades out over fadeTime.</summary>
public class TimedFadeSprite : MonoBehaviour
{
    public float showTime = 3f;
    public float fadeTime = 1f;
    public float alpha;
    private float shownFor;

    public void Show()
    {
        alpha = 1f;
        shownFor = 0f;
        Tint();
    }

    public void ShowRecursively()
    {
        foreach (TimedFadeSprite s in GetComponentsInChildren<TimedFadeSprite>()) s.Show();
    }

    void Tint()
    {
        SpriteRoot sprite = GetComponent<SpriteRoot>();
        if (sprite != null) sprite.SetColor(new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha));
    }

    void Update()
    {
        if (alpha <= 0f) return;
        shownFor += Time.deltaTime;
        if (shownFor <= showTime) return;
        // With showTime 3 and fadeTime 1, shownFor 3.25 gives alpha 0.75 and 4 gives 0. From then
        // on the check at the top of Update stops all work.
        alpha = Mathf.Clamp01(1f - (shownFor - showTime) / fadeTime);
        Tint();
    }
}
