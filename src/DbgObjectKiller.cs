/*
 * Removes a fixed set of scene objects at runtime from an on-screen button, apparently for
 * debugging. Awake logs a warning and looks up each object once by absolute hierarchy path,
 * keeping the results in a list. OnGUI draws the button; a click disables the component, destroys
 * every object that was found, then asks Unity to unload unused assets.
 */
using System.Collections;
using UnityEngine;
using System;

public class DbgObjectKiller : MonoBehaviour
{
	GameObject[] gameObjects;
	bool expandMenu;

	/// <summary>
	/// Filled once in Awake, one entry per path; an entry is null when no object existed at that
	/// path at lookup time.
	/// </summary>
	ArrayList trs = new ArrayList();
	public void Awake()
	{
		Debug.LogError("Warning: DbgObjectKiller is enabled");
		// A leading slash makes Find start from the scene root, so where this component sits in
		// the hierarchy does not affect the lookups.
		trs.Add(transform.Find("/ExitButton"));
		trs.Add(transform.Find("/GameMasterX/GameMasterCompetition"));
		trs.Add(transform.Find("/GameMasterX/GameMasterFreeride"));
		trs.Add(transform.Find("/GameMasterX/GameMasterGhostRecorder"));
		trs.Add(transform.Find("/GameMasterX/GameMasterPlayback"));	
		trs.Add(transform.Find("/GameMasterX/GameMasterStory"));			
		trs.Add(transform.Find("/PropManager"));			
		trs.Add(transform.Find("/Trick Reference GhostBMX"));		
		trs.Add(transform.Find("/Trick Reference GhostRun"));	
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Challenge Start"));	
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Controls Reference Easy Buttons Panel"));
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Controls Reference Easy Sliding Panel"));
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Controls Reference Easy Stick Panel"));
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Controls Reference Hard Buttons Panel"));
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Controls Reference Hard Sliding Panel"));
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Controls Reference Hard Stick Panel"));		
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Level Screen End Competition Podium"));			
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Level Screen End Competition Run"));		
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Level Screen End Freeride"));			
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Level Screen End Playback"));			
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Level Screen End Story"));			
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Level Screen Start Comp"));			
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Level Screen Start Freeride"));				
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/Level Screen Start Story"));
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/LiteVersionAd0"));						
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/LiteVersionAd1"));						
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/LiteVersionAd2"));						
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/LiteVersionAd3"));						
		trs.Add(transform.Find("/GUI - Mutex Panels/GUIPanelManager/LiteVersionAd4"));				
	}
	public void OnGUI()
	{		
		// Drawn at the screen's top-left corner, 200 by 50 pixels; the body runs only in the GUI
		// pass where the click registers.
		if (GUI.Button(new Rect(0, 0, 200, 50), "Object Killer"))
		{
			// Disabling stops later OnGUI calls, so the button disappears and the removal runs at
			// most once; the rest of this call still completes.
			this.enabled = false;
			
			foreach (Transform tr in trs)
			{
				// Unity's overloaded null check skips paths that were never found and also objects
				// destroyed elsewhere since Awake.
				if (tr != null)
				{
					UnityEngine.Object.Destroy(tr.gameObject);	
				}
			}

			// Asks Unity to release assets that loaded objects no longer reference.
			Resources.UnloadUnusedAssets();
		}
	}
}
