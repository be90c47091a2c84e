/*
 * Debug aid run on Start that compares each loaded SpriteRoot's and SpriteText's renderCamera with
 * correctCamera and logs the two counts per component type. With printNames set, each object's
 * hierarchy path is printed with an "Incorrect: " or "Ok: " prefix.
 */
using UnityEngine;

/// <summary>
/// Debug aid: counts the sprites whose renderCamera is not correctCamera, and those whose it is.
/// </summary>
public class DbgFindWrongGUICameraRefs : MonoBehaviour
{
    /// <summary>
    /// If left null, sprites with no render camera count as correct and all others as incorrect.
    /// </summary>
    public Camera correctCamera;
    public bool printNames = false;
    public bool searchSprites = true;
    public bool searchSpriteTexts = true;

    private void Start()
    {
        Debug.LogWarning("DbgFindWrongGUICameraRefs is on!!!!!!!");

        int incorrectCameraCount = 0;
        int correctCameraCount = 0;

        if(searchSprites)
        {
            SpriteRoot[] arr = FindObjectsOfType(typeof(SpriteRoot)) as SpriteRoot[];
            foreach(SpriteRoot comp in arr)
            {
                // Only objects loaded in the scene are searched; assets are not included.
                if(comp.renderCamera != correctCamera)
                {
                    ++incorrectCameraCount;
                    if(printNames)
                        PrintFullName("Incorrect: ", comp.gameObject);
                }
                else
                {
                    ++correctCameraCount;
                    if(printNames)
                        PrintFullName("Ok: ", comp.gameObject);
                }
            }

            Debug.LogError(string.Format("Found {0} SpriteRoots with incorrect camera, and {1} ok.", incorrectCameraCount, correctCameraCount));
        }

        if(searchSpriteTexts)
        {
            // Reset so the text totals do not include the sprite totals.
            incorrectCameraCount = 0;
            correctCameraCount = 0;

            SpriteText[] arr = FindObjectsOfType(typeof(SpriteText)) as SpriteText[];
            foreach(SpriteText comp in arr)
            {
                if(comp.renderCamera != correctCamera)
                {
                    ++incorrectCameraCount;
                    if(printNames)
                        PrintFullName("Incorrect: ", comp.gameObject);
                }
                else
                {
                    ++correctCameraCount;
                    if(printNames)
                        PrintFullName("Ok: ", comp.gameObject);
                }
            }

            Debug.LogError(string.Format("Found {0} SpriteText with incorrect camera, and {1} ok.", incorrectCameraCount, correctCameraCount));
        }
    }

    /// <summary>
    /// Builds the path from root to object, joined by " &gt; ".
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
