/*
 * Shows the assigned car's current speed in whole miles per hour at the bottom of the screen while
 * the car is enabled and its showSpeed flag is set.
 */
using UnityEngine;
using System;

[Serializable]
public class Speed : MonoBehaviour {
	
	public Car_Base car;
	public GUIStyle textStyle;
	
	private Rect guiArea;
	
	// Use this for initialization

	public virtual void Start () {
		guiArea = new Rect(Screen.width / 4 * 2 + 20, Screen.height - 20, Screen.width - 180, Screen.height - 20);
	}
	
	public virtual void OnGUI () {
		if (car && car.enabled && car.showSpeed) {
			GUILayout.BeginArea(guiArea);
			
			GUILayout.Label(car.currentSpeedMPH.ToString("F0") + " MPH", textStyle);
			
			GUILayout.EndArea();
		}
	}
}
