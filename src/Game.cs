/*
 * Measures frame rate and applies the GUI skin for a component found on the main camera. Update
 * counts frames and, once fpsUpdateInterval real seconds pass, turns the count into an fps sample
 * that updates the current, minimum, maximum and running-sum fields. GetMinMaxAvgFPS reads those
 * fields, and ResetMinMaxFPS restarts them.
 */
using UnityEngine;

[AddComponentMenu("Game/Game")]
public class Game : MonoBehaviour
{
	public GUISkin skin;
	
	public float fpsUpdateInterval = 0.5f;
	public float fps = 0;
	/// <summary>
	/// Starts high so the first fps sample becomes the minimum; ResetMinMaxFPS restores the same
	/// start values.
	/// </summary>
	public float minfps = 1000;
	public float maxfps = 0;
	public float fpsaccum = 0;
	public int totalframes = 0;
	double lastInterval;
	int frames = 0;
	[Owned] public Vector2 lastScreenSize;
	public float lastUpdateTime = 0;
	public bool paused = false;
	
	public float yieldInterval = 1.0f / 3f;
	
	public static Game theGame = null;	

	public void ResetMinMaxFPS()
	{
		minfps = 1000;
		maxfps = 0;
		fpsaccum = 0;
		totalframes = 0;
	}
	
	public Vector3 GetMinMaxAvgFPS()
	{
		// totalframes counts samples, so this is the mean of per-interval fps; before any sample
		// it is 0 and the float division gives NaN.
		return new Vector3(minfps, maxfps, fpsaccum / totalframes);
	}
	
	public static Game Instance()
	{
		if (theGame == null)
			theGame = (Game)Camera.main.GetComponent(typeof(Game));
		return theGame;	
	}
	
	void OnLevelWasLoaded(int level)
	{

	}
	
	void Start()
	{
		// With layout off, OnGUI on this component must not use GUILayout calls.
		useGUILayout = false;
		lastInterval = Time.realtimeSinceStartup;
  		frames = 0;
		
		if (PlayerPrefs.GetInt("DataLoaded")==0) {
		}
	}
	
	void OnGUI() {
		GUI.skin = skin;
		GUI.skin.label.normal.textColor = new Color(1,1,1,1);
		
		if (Time.realtimeSinceStartup - lastUpdateTime > 3.0f) {
			lastUpdateTime = Time.realtimeSinceStartup;
		}
		
		if (lastScreenSize != new Vector2(Screen.width, Screen.height)) {
		}
	}
	
	void Update() {
		frames++;
		float time = Time.realtimeSinceStartup;
		
		if (time > lastInterval + fpsUpdateInterval)
		{
			// Example: 30 frames over 0.5 real seconds gives 60 fps.
			fps = (float)(frames / (time - lastInterval));
			
			frames = 0;
			lastInterval = time;
			
			if (fps < minfps)
				minfps = fps;
			if (fps > maxfps)
				maxfps = fps;
			
			fpsaccum += fps;
			totalframes++;
		}
		
		Vector2 screenPos = new Vector2();
		
		// Testing to see if any touch event has occured
		if (Event.current == null)
			return;

        if (Event.current.type == EventType.MouseDrag)
            return;
        else if (Event.current.type == EventType.MouseUp) {
	        // Input.mousePosition has a bottom-left origin and GUI a top-left one; on a
	        // 320-pixel-high screen, y 300 becomes 20.
	        screenPos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			Vector3 point = camera.ScreenToWorldPoint(Input.mousePosition);
		} else if (Event.current.type == EventType.MouseDown)
	        screenPos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
	}
}
