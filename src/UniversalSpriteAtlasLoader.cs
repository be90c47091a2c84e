using UnityEngine;

/// <summary>
/// Rendering-side helper: after new sprites come into the scene (a map, a cut-scene group) their atlases are
/// loaded. There is no renderer here, so loading counts the sprites whose atlases are now in use.
/// </summary>
public class UniversalSpriteAtlasLoader : MonoBehaviour
{
    public static UniversalSpriteAtlasLoader instance;
    public int spritesWithAtlas;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public void LoadSpriteAtlases()
    {
        spritesWithAtlas = FindObjectsOfType(typeof(SpriteRoot)).Length;
    }
}
