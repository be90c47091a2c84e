/*
 * Debug aid that, on Start, counts SpriteRoot and SpriteText components whose pixelPerfect flag is
 * on versus off, and logs each pair of totals with Debug.LogError. Each type can be searched in
 * the loaded scene and, optionally, again including assets such as prefabs. The counters are reset
 * before each later search so every logged pair covers one search. With printNames set, each
 * object's hierarchy path is printed with an "ON: " or "Without: " prefix.
 */
using UnityEngine;

public class DbgFindPixelPerfectObjects : MonoBehaviour
{
    public bool printNames = false;
    public bool searchSprites = true;
    public bool searchSpriteTexts = true;
    public bool searchIncludePrefabs = true;

    private void Start()
    {
        Debug.LogWarning("DbgFindPixelPerfectObjects is on!!!!!!!");

        int pixelPerfectCount = 0;
        int notPixelPerfectCount = 0;

        // The counters start at zero, so this first search needs no reset.
        if(searchSprites)
        {
            SpriteRoot[] arr = FindObjectsOfType(typeof(SpriteRoot)) as SpriteRoot[];
            foreach(SpriteRoot comp in arr)
            {
                if(comp.pixelPerfect)
                {
                    ++pixelPerfectCount;
                    if(printNames)
                        PrintFullName("ON: ", comp.gameObject);
                }
                else
                {
                    ++notPixelPerfectCount;
                    if(printNames)
                        PrintFullName("Without: ", comp.gameObject);
                }
            }

            Debug.LogError(string.Format("Found {0} SpriteRoots with PixelPerfect, and {1} without.", pixelPerfectCount, notPixelPerfectCount));

            if(searchIncludePrefabs)
            {
                pixelPerfectCount = 0;
                notPixelPerfectCount = 0;

                // This search includes assets as well as scene objects, so scene objects are
                // counted again in these totals.
                arr = FindObjectsOfTypeIncludingAssets(typeof(SpriteRoot)) as SpriteRoot[];
                foreach(SpriteRoot comp in arr)
                {
                    if(comp.pixelPerfect)
                    {
                        ++pixelPerfectCount;
                        if(printNames)
                            PrintFullName("ON: ", comp.gameObject);
                    }
                    else
                    {
                        ++notPixelPerfectCount;
                        if(printNames)
                            PrintFullName("Without: ", comp.gameObject);
                    }
                }

                Debug.LogError(string.Format("Found {0} SpriteRoots incl Prefabs with PixelPerfect, and {1} without.", pixelPerfectCount, notPixelPerfectCount));
            }
        }
        if(searchSpriteTexts)
        {
            // Reset here because the counters may still hold the sprite totals logged above.
            pixelPerfectCount = 0;
            notPixelPerfectCount = 0;

            SpriteText[] arr = FindObjectsOfType(typeof(SpriteText)) as SpriteText[];
            foreach(SpriteText comp in arr)
            {
                if(comp.pixelPerfect)
                {
                    ++pixelPerfectCount;
                    if(printNames)
                        PrintFullName("ON: ", comp.gameObject);
                }
                else
                {
                    ++notPixelPerfectCount;
                    if(printNames)
                        PrintFullName("Without: ", comp.gameObject);
                }
            }

            Debug.LogError(string.Format("Found {0} SpriteText with PixelPerfect, and {1} without.", pixelPerfectCount, notPixelPerfectCount));

            if(searchIncludePrefabs)
            {
                pixelPerfectCount = 0;
                notPixelPerfectCount = 0;

                arr = FindObjectsOfTypeIncludingAssets(typeof(SpriteText)) as SpriteText[];
                foreach(SpriteText comp in arr)
                {
                    if(comp.pixelPerfect)
                    {
                        ++pixelPerfectCount;
                        if(printNames)
                            PrintFullName("ON: ", comp.gameObject);
                    }
                    else
                    {
                        ++notPixelPerfectCount;
                        if(printNames)
                            PrintFullName("Without: ", comp.gameObject);
                    }
                }

                Debug.LogError(string.Format("Found {0} SpriteText incl Prefabs with PixelPerfect, and {1} without.", pixelPerfectCount, notPixelPerfectCount));
            }
        }
    }

    /// <summary>
    /// Walks up the parents, prepending each name. Example: Button under Panel under UI prints "UI
    /// &gt; Panel &gt; Button".
    /// </summary>
    private void PrintFullName(string prefix, GameObject go)
    {
        string txt = go.name;
        while(go.transform.parent != null)
        {
            go = go.transform.parent.gameObject;
            txt = go.name + " > " + txt;
        }
        print(prefix + txt);
    }
}
