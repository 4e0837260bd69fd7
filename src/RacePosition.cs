/*
 * Holds race controller, text style and area fields; no behaviour.
 */
using UnityEngine;
using System;

[Serializable]
public class RacePosition : MonoBehaviour {
	
	public RaceControllerBase raceController;
	public GUIStyle textStyle;
	
	private Rect guiArea;
}
