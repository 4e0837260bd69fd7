/*
 * While a race is running, draws the player's position, lap count, current lap time and best lap
 * time along the bottom of the screen with immediate-mode GUI. The label rectangles are computed
 * once in Start from the screen size. OnGUI reads every value from the assigned race controller
 * each frame.
 */
using UnityEngine;
using System;

[Serializable]
public class LapTime : MonoBehaviour {
	
	public RaceControllerBase raceController;
	public GUIStyle textStyle;
	
	private Rect guiArea1;
	private Rect guiArea2;
	private Rect guiArea3;
	private Rect bestLapArea;
	
	// Use this for initialization
	public virtual void Start () {
		guiArea1 = new Rect(10, Screen.height - 20, Screen.width - 180, Screen.height - 20);
		guiArea2 = new Rect(Screen.width / 4 + 20, Screen.height - 20, Screen.width - 180, Screen.height - 20);
		guiArea3 = new Rect(Screen.width / 4 * 3 + 20, Screen.height - 20, Screen.width - 180, Screen.height - 20);
		bestLapArea = new Rect(Screen.width / 4 * 3 - 27, Screen.height - 47, Screen.width - 180, Screen.height - 20);
	}
	
	public virtual void OnGUI () {
		if (raceController && raceController.raceState == RaceState.Running) {
			int index = 0;
			int i = 0;
			// The type match is exact, so subclasses of Car_Player are not picked; the last match
			// wins, and index stays 0 if there is none.
			foreach (Car_Base car in raceController.cars) {
				if (car.GetType() == typeof(Car_Player))
					index = i;
				i++;
			}
				
			GUILayout.BeginArea(guiArea1);
			GUILayout.Label("Position: " + raceController.positionNames[index], textStyle);
			GUILayout.EndArea();
			
			GUILayout.BeginArea(guiArea2);
			GUILayout.Label("Lap " + raceController.currentLapNumber + "/" + raceController.totalLaps, textStyle);
			GUILayout.EndArea();

			GUILayout.BeginArea(guiArea3);
			GUILayout.Label(FormatTime(Time.time - raceController.lapStartTime), textStyle);
			GUILayout.EndArea();
			
			if (raceController.bestLapTime > 1) {
				GUILayout.BeginArea(bestLapArea);
				GUILayout.Label("Best Lap: " + FormatTime(raceController.bestLapTime), textStyle);
				GUILayout.EndArea();
			}
		}
	}
	
	/// <summary>
	/// Truncates to whole milliseconds, then splits off milliseconds, seconds and minutes; for
	/// example 75.25 gives 75250 ms, then 250 ms, 15 s and 1 min, shown as 01:15:250.
	/// </summary>
	public static string FormatTime (float time) {
		int msTime = (int) (time * 1000);
		
		int milliseconds = msTime % 1000;
		msTime /= 1000;
		
		int seconds = msTime % 60;
		msTime /= 60;
		
		int min = msTime;
		
		return string.Format("{0:00}:{1:00}:{2:000}", min, seconds, milliseconds);
	}
}
