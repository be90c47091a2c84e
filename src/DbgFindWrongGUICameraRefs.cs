using UnityEngine;

/// <summary>
/// Debug aid: counts sprites whose renderCamera is not correctCamera. pixperf counts incorrect ones
/// and notpixperv the rest.
/// </summary>
public class DbgFindWrongGUICameraRefs : MonoBehaviour
{
    public Camera correctCamera;
    public bool printNames = false;
    public bool searchSprites = true;
    public bool searchSpriteTexts = true;

    private void Start()
    {
        Debug.LogWarning("DbgFindWrongGUICameraRefs is on!!!!!!!");

        int pixperf = 0;
        int notpixperv = 0;

        if(searchSprites)
        {
            SpriteRoot[] arr = FindObjectsOfType(typeof(SpriteRoot)) as SpriteRoot[];
            foreach(SpriteRoot comp in arr)
            {
                // With correctCamera unset, every sprite that has a camera counts as incorrect.
                if(comp.renderCamera != correctCamera)
                {
                    ++pixperf;
                    if(printNames)
                        PrintFullName("Incorrect: ", comp.gameObject);
                }
                else
                {
                    ++notpixperv;
                    if(printNames)
                        PrintFullName("Ok: ", comp.gameObject);
                }
            }

            Debug.LogError(string.Format("Found {0} SpriteRoots with incorrect camera, and {1} ok.", pixperf, notpixperv));
        }

        if(searchSpriteTexts)
        {
            pixperf = 0;
            notpixperv = 0;

            SpriteText[] arr = FindObjectsOfType(typeof(SpriteText)) as SpriteText[];
            foreach(SpriteText comp in arr)
            {
                if(comp.renderCamera != correctCamera)
                {
                    ++pixperf;
                    if(printNames)
                        PrintFullName("Incorrect: ", comp.gameObject);
                }
                else
                {
                    ++notpixperv;
                    if(printNames)
                        PrintFullName("Ok: ", comp.gameObject);
                }
            }

            Debug.LogError(string.Format("Found {0} SpriteText with incorrect camera, and {1} ok.", pixperf, notpixperv));
        }
    }

    /// <summary>
    /// Same root-first path as in DbgFindPixelPerfectObjects, for example "Root &gt; Panel &gt;
    /// Label".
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
