/*
 * Runs the pre-race intro as a state machine on introState, calling one handler per Update.
 * Startup parks the main camera at a fixed overhead pose with SmoothFollow off and leaves the
 * state unchanged, so it stays there until outside code changes introState. ShowDialog and
 * WaitForTap step through dialogLines on each mouse-button release. Exit restores camera
 * following, tells the GameController the intro is done and disables the component. OnGUI draws
 * the current line while either dialog state is active.
 */
using UnityEngine;
using System;

[Serializable]
public class RaceIntroBase : MonoBehaviour {
	
	public IntroState introState = IntroState.Inactive;
	
	public Vector3 cameraPosition = new Vector3(0,50,0);
	public Vector3 cameraRotation = new Vector3(90,0,0);
	
	public GUIStyle dialogStyle;
	public GUIStyle tapTextStyle;
	public String[] dialogLines;
	public String tapPrompt;
	public Texture2D dialogBackground;
	public Texture2D ashTexture;
	
	protected RaceControllerBase raceController;
	protected GameController gameController;
	
	protected int currentDialog;
	
	// Use this for initialization

	public virtual void Start () {
		// HandleExit calls gameController without a null check, so a GameController must exist in
		// the scene.
		gameController = (GameController)FindObjectOfType(typeof(GameController));
		raceController = (RaceControllerBase)FindObjectOfType(typeof(RaceControllerBase));
	}
	
	// Update is called once per frame
	public virtual void Update () {
		switch (introState) {
		case IntroState.Startup:
			HandleStartup();
			break;
		case IntroState.ShowDialog:
			HandleShowDialog();
			break;
		case IntroState.WaitForTap:
			HandleWaitForTap();
			break;
		case IntroState.Exit:
			HandleExit();
			break;
		
		}
	}
	
	public virtual
	void HandleStartup () {
		SmoothFollow smoothFollowCameraScript = (SmoothFollow)Camera.main.GetComponent("SmoothFollow");
		if (smoothFollowCameraScript)
			smoothFollowCameraScript.enabled = false;
		
		Camera.main.transform.position = cameraPosition;
		Quaternion quaternion = Camera.main.transform.rotation;
		// The Euler angles are applied through a copied quaternion; the default (90,0,0) points
		// the camera straight down from 50 units up.
		quaternion.eulerAngles = cameraRotation;
		Camera.main.transform.rotation = quaternion;
	}
	
	public virtual
	void HandleShowDialog () {
		if (currentDialog >= dialogLines.Length)
			introState = IntroState.Exit;
		else
			introState = IntroState.WaitForTap;
	}
	
	public virtual
	void HandleWaitForTap () {
	
		// A release of the left mouse button counts as a tap; currentDialog advances before the
		// bounds check, so the tap on the last line leads to Exit.
		if (Input.GetMouseButtonUp(0)) {
			currentDialog++;
			if (currentDialog < dialogLines.Length)
				introState = IntroState.ShowDialog;
			else
				introState = IntroState.Exit;
		}
	}
	
	public virtual
	void HandleExit () {
		
		// Make sure the camera animation is stopped
		Animation animationCameraScript = (Animation)Camera.main.GetComponent("Animation");
		if (animationCameraScript)
			animationCameraScript.Stop();
			
		SmoothFollow smoothFollowCameraScript = (SmoothFollow)Camera.main.GetComponent("SmoothFollow");
		if (smoothFollowCameraScript)
			smoothFollowCameraScript.enabled = true;
		
		gameController.HandleRaceIntroFinished();
		
		introState = IntroState.Inactive;
		enabled = false;
	}
	
	public virtual void OnGUI ()
	{
		if (introState == IntroState.ShowDialog || introState == IntroState.WaitForTap) {
			int w = dialogBackground.width;
			int h = dialogBackground.height;
			
			// Centres the box: a 512x256 background on a 1024x768 screen sits at (256, 256), and
			// the ash texture is pinned to its bottom-right corner.
			int x = (Screen.width - w) / 2;
			int y = (Screen.height - h) / 2;

			GUI.Label(new Rect(x, y, w, h), dialogBackground, dialogStyle);
			GUI.Label(new Rect(x + w - ashTexture.width, y + h - ashTexture.height, ashTexture.width, ashTexture.height), ashTexture, dialogStyle);
			
			// For timed races the first line is a format string whose {0} receives the time limit
			// formatted by FormatTime.
			if (raceController && raceController.raceType == RaceType.Timed && currentDialog == 0)
				GUI.Label(new Rect(x + 5, y + 30, w - ashTexture.width - 10, h - 30), String.Format(dialogLines[0], RaceIntroBase.FormatTime(raceController.timeLimit)), dialogStyle);
			else
				GUI.Label(new Rect(x + 5, y + 30, w - ashTexture.width - 10, h - 30), dialogLines[currentDialog], dialogStyle);
			
			GUI.Label(new Rect(0, Screen.height - 26, Screen.width, 26), tapPrompt, tapTextStyle);
		}
	}
	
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
