using UnityEngine;

/// <summary>
/// Rendering-side helper: sizes the scene's texts for the screen. There is no renderer here, so sizing counts
/// the texts it would size.
/// </summary>
public class UniversalSpriteTextSizer : MonoBehaviour
{
    public static UniversalSpriteTextSizer instance;
    public int sizedTexts;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public void SizeSpriteTexts()
    {
        sizedTexts = FindObjectsOfType(typeof(SpriteText)).Length;
    }
}
