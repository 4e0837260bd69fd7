/*
 * Runs the post-race outro as a state machine on outroState. Startup moves straight to
 * ShowScoreDialog, which scores the race, credits the player, rewrites the first dialog line with
 * the result and appends pages listing new unlocks. The player then taps through the lines as in
 * the intro. Exit hands off to a coroutine that re-enables SmoothFollow, waits half a second,
 * notifies the GameController and disables the component.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class RaceOutroBase : MonoBehaviour {
	
	public OutroState outroState = OutroState.Inactive;
	
	public GUIStyle dialogStyle;
	public GUIStyle tapTextStyle;
	public String[] dialogLines;
	public String tapPrompt;
	public Texture2D dialogBackground;
	public Texture2D ashTexture;
	
	// These values are filled in when the score dialog is shown
	protected RaceControllerBase raceController;
	protected GameController gameController;
	protected UnlockController unlockController;
	
	protected int currentDialog;
	
	// Use this for initialization
	public virtual void Start () {
	}
	
	public virtual void Update () {
		switch (outroState) {
		case OutroState.Startup:
			HandleStartup();
			break;
		case OutroState.ShowScoreDialog:
			HandleShowScoreDialog();
			break;
		case OutroState.ShowDialog:
			HandleShowDialog();
			break;
		case OutroState.WaitForTap:
			HandleWaitForTap();
			break;
		case OutroState.Exit:
			// Left at once, so the half-second wait in HandleExit runs only once.
			outroState = OutroState.Inactive;
			StartCoroutine(HandleExit());
			break;
		}
	}
	
	public virtual
	void HandleStartup () {
		outroState = OutroState.ShowScoreDialog;
	}
	
	public virtual
	void HandleShowScoreDialog () {
		// Controllers are looked up here rather than in Start; all three must exist, since they
		// are used without null checks.
		gameController = (GameController)FindObjectOfType(typeof(GameController));
		raceController = (RaceControllerBase)FindObjectOfType(typeof(RaceControllerBase));
		unlockController = (UnlockController)FindObjectOfType(typeof(UnlockController));

		int finalPosition = raceController.GetPlayerFinishPosition();
		float finalTime = raceController.GetRaceTime();

		int score = gameController.GetRaceScore(finalPosition, finalTime);

		bool raceSuccess = raceController.GetRaceSuccess();
		// Credits are added whether or not the race counts as a success.
		gameController.AddTotalCredits(score);

		// dialogLines[0] is a format string: {0} gets the position name (finalPosition is 1-based,
		// hence the -1) and {1} the score, and the result replaces that entry in place.
		string scoreText = (raceSuccess ? "Success!" : "Failure!") + "\n\n" + String.Format(dialogLines[0], raceController.positionNames[finalPosition - 1], score);
		dialogLines[0] = scoreText;
		
		// If they actually won, show any new unlockables they got
		if (raceSuccess) {
			String[] unlocksForRace = unlockController.GetUnlocksForRace(gameController.currentRaceIndex);
			if (unlocksForRace.Length > 0) {
				UnityScript.Lang.Array newDialog = new UnityScript.Lang.Array();
				foreach (String tempDialog in dialogLines)
					newDialog.Add(tempDialog);

				// This is inefficient as hell
				int unlocksPerPage = 4;
				// Ceiling division: 6 unlocks at 4 per page gives (6+3)/4 = 2 pages, the first
				// with four names and the second with two.
				int numberPages = (unlocksForRace.Length + unlocksPerPage - 1) / unlocksPerPage;
				int unlockCounter = 0;
				String thisPage = "You have unlocked these items:";
				for (int page = 0; page < numberPages; page++) {
					for (int item = 0; item < unlocksPerPage; item++, unlockCounter++) {
						if (unlockCounter >= unlocksForRace.Length)
							break;
						
						thisPage = thisPage + "\n    " + unlocksForRace[unlockCounter];
					}
					newDialog.Add(thisPage);
					thisPage = "You have unlocked these items:";
					
					if (unlockCounter >= unlocksForRace.Length)
						break;
				}
				
				// The score line stays at index 0, with each unlock page after it.
				dialogLines = (String[])newDialog.ToBuiltin(typeof(String));
			}
		}

		// Skips ShowDialog: the score line at index 0 shows at once, and taps advance from there.
		outroState = OutroState.WaitForTap;
	}
		
	
	public virtual
	void HandleShowDialog () {
		if (currentDialog >= dialogLines.Length)
			outroState = OutroState.Exit;
		else
			outroState = OutroState.WaitForTap;
	}
	
	public virtual
	void HandleWaitForTap () {
	
		if (Input.GetMouseButtonUp(0)) {
			currentDialog++;
			if (currentDialog < dialogLines.Length)
				outroState = OutroState.ShowDialog;
			else
				outroState = OutroState.Exit;
		}
	}
	
	public virtual
	IEnumerator HandleExit () {
		SmoothFollow smoothFollowCameraScript = (SmoothFollow)Camera.main.GetComponent("SmoothFollow");
		if (smoothFollowCameraScript)
			smoothFollowCameraScript.enabled = true;
		
		yield return new WaitForSeconds (0.5f);
		
		gameController = (GameController)FindObjectOfType(typeof(GameController));
		gameController.HandleRaceOutroFinished();
		outroState = OutroState.Inactive;
		enabled = false;
	}
	
	public virtual void OnGUI ()
	{
		if (outroState == OutroState.ShowDialog || outroState == OutroState.WaitForTap) {
			int w = dialogBackground.width;
			int h = dialogBackground.height;
			
			int x = (Screen.width - w) / 2;
			int y = (Screen.height - h) / 2;

			GUI.Label(new Rect(x, y, w, h), dialogBackground, dialogStyle);
			GUI.Label(new Rect(x + w - ashTexture.width, y + h - ashTexture.height, ashTexture.width, ashTexture.height), ashTexture, dialogStyle);
			
			// The index stays in range because HandleWaitForTap leaves these states once
			// currentDialog reaches the array length.
			GUI.Label(new Rect(x + 5, y + 30, w - ashTexture.width - 10, h - 30), dialogLines[currentDialog], dialogStyle);
			GUI.Label(new Rect(0, Screen.height - 26, Screen.width, 26), tapPrompt, tapTextStyle);
		}
	}
}
