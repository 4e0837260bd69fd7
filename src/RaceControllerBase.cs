/*
 * Runs one race from countdown to finish as a per-frame state machine in Update, keyed on
 * raceState. Countdown starts a timed start sequence. Running re-sorts the cars array into race
 * order every frame and checks laps, the finish and weather events, and Finish and Exit hand the
 * result to the GameController. A pit stop leaves the scene: car and camera state are copied into
 * fields, this object survives the Garage load, and after EndPitStop the race level is reloaded
 * and the copies are written onto the new cars. UI controls are found by object name, pointed back
 * at this component and shown only while the race runs.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class RaceControllerBase : MonoBehaviour
{
	public string raceName;
	/// <summary>
	/// Drives Update; starting at Countdown makes the first frame launch the start sequence.
	/// </summary>
	public RaceState raceState = RaceState.Countdown;
	public bool assistedBraking;
	public string[] positionNames;
	public AudioClip countdownSound;
	public AudioClip goSound;
	public AudioClip finishSound;
	public float raceStartTime;
	public float raceEndTime;
	public float lapStartTime;
	public float lapEndTime;
	public float bestLapTime;
	public int currentLapNumber;
	public int totalLaps;
	public float timeLimit;
	public RaceType raceType = RaceType.Normal;
	public StartType startType = StartType.Normal;
	/// <summary>
	/// Filled in Start and sorted in place every Running frame, so index 0 is the leader and array
	/// order gives positions. It is set to null for a pit stop and found again by RestoreCarValues.
	/// </summary>
	public Car_Base[] cars;
	bool countdownStarted;
	bool finishStarted;
	bool pitstopShouldEnd;
	bool tutorialShown;
	bool raceShouldEnd;
	bool raceSuccessful;
	string raceLevelName;
	bool tireSwitchActive;
	bool aiTiresSwitched;
	UIPedal GasPedal;
	UIPedal BrakePedal;
	UIStateToggleBtn PauseButton;
	UIButton PitStopButton;
	UIStateToggleBtn CameraButton;
	UIStateToggleBtn TrackStateButton;
	UIStateToggleBtn TireStateButton;
	GameObject StatBar;
	public GameObject PauseScreen;
	bool ButtonsWired;
	ParticleEmitter rainParticleLightDrops;
	ParticleEmitter rainParticleWindshield;
	ParticleEmitter countdown01;
	ParticleEmitter countdown02;
	ParticleEmitter countdown03;
	ParticleEmitter countdownGO;
	protected GameController gameController;
	float savedTimeScale;
	bool paused;
	Game gameScript;
	public Vector3 minmaxavgFPS;
	Car_Player playerCar;
	public TrackCondition trackCondition = TrackCondition.Normal;
	/// <summary>
	/// Each table is indexed by (int)trackCondition, so it needs an entry for every condition value
	/// used with that tire type.
	/// </summary>
	public TireFrictionMod[] TireFrictionNormal;
	public TireFrictionMod[] TireFrictionRain;
	public TireFrictionMod[] TireFrictionSnow;
	/// <summary>
	/// Offset added per stored tire level read from PlayerPrefs in Start.
	/// </summary>
	protected float tirePerformanceMod = 0.025f;
	public float normalTireMod;
	public float wetTireMod;
	bool usingAllWeatherTires;
	public TireFrictionMod tireFrictionMod;
	/// <summary>
	/// Filled by SaveCarValues before the Garage load and matched by carNumber in RestoreCarValues.
	/// </summary>
	public SavedCarValues[] savedCars;
	public Vector3 savedCameraPosition;
	public Quaternion savedCameraRotation;
	
	/// <summary>
	/// Builds a new friction value on every call. With all-weather tires the tire type and track
	/// condition are ignored, and the first Normal entry plus normalTireMod is used; for example,
	/// entry forward 1.0 at level 4 gives 1.0 + 4 × 0.025 = 1.1. Otherwise Normal and Rain tires
	/// add their own offset to the entry for the current condition. Snow tires take the table entry
	/// with no offset, and any other tire type returns the fresh value unchanged.
	/// </summary>
	public virtual TireFrictionMod GetTrackTireFrictionMod(TireType tireType)
	{
		tireFrictionMod = new TireFrictionMod();
		
		if (usingAllWeatherTires) {
			tireFrictionMod.forward = TireFrictionNormal[0].forward + normalTireMod;
			tireFrictionMod.sideways = TireFrictionNormal[0].sideways + normalTireMod;
			return tireFrictionMod;
		} else {
			switch (tireType) {
				case TireType.Normal:
					tireFrictionMod.forward = TireFrictionNormal[(int)trackCondition].forward + normalTireMod;
					tireFrictionMod.sideways = TireFrictionNormal[(int)trackCondition].sideways + normalTireMod;
					break;
				case TireType.Rain:
					tireFrictionMod.forward = TireFrictionRain[(int)trackCondition].forward + wetTireMod;
					tireFrictionMod.sideways = TireFrictionRain[(int)trackCondition].sideways + wetTireMod;
					break;
				case TireType.Snow:
					tireFrictionMod = TireFrictionSnow[(int)trackCondition];
					break;
			}
			return tireFrictionMod;
		}
	}
	
	/// <summary>
	/// The toggle's state index is cast straight to a TrackCondition, so the button's states must
	/// be ordered like the enum.
	/// </summary>
	public virtual void OnTrackStateButton()
	{
		if (TrackStateButton) {
			SetTrackCondition((TrackCondition)TrackStateButton.StateNum);
		}
	}
	
	/// <summary>
	/// Changes only the player's tires: state name "Normal" fits rain tires, "Rain" fits normal
	/// ones, and any other name does nothing.
	/// </summary>
	public virtual void OnTireStateButton()
	{
		if (TireStateButton) {
			switch (TireStateButton.StateName) {
				case "Normal":
					SetTireType(TireType.Rain, true, false);
					break;
				case "Rain":
					SetTireType(TireType.Normal, true, false);
					break;
			}
		}
	}
	
	/// <summary>
	/// A camera switch can change whether the bumper camera is active, which decides the windshield
	/// rain, so the particles are re-evaluated after the toggle.
	/// </summary>
	public virtual void OnCameraButton()
	{
		SwitchCamera switchCamera = (SwitchCamera)Camera.main.GetComponent("SwitchCamera");
		switchCamera.ToggleRaceCamera();
		UpdateParticles();
	}
	
	/// <summary>
	/// Brake and gas handlers act only once playerCar has been set, by HandleCountdown or at the
	/// end of a pit stop; a press before that is ignored.
	/// </summary>
	public virtual void OnBrakeButton()
	{
		if (playerCar) {
			playerCar.SetBraking(1);
		}
	}
	
	public virtual void OnBrakeRelease()
	{
		if (playerCar) {
			playerCar.SetBraking(0);
		}
	}
	
	public virtual void OnGasButton()
	{
		if (playerCar) {
			playerCar.SetAcceleration(1);
		}
	}
	
	public virtual void OnGasRelease()
	{
		if (playerCar) {
			playerCar.SetAcceleration(0);
		}
	}
	
	/// <summary>
	/// Pausing stores the current time scale and sets it to 0, which stops Time.time and the scaled
	/// WaitForSeconds timers in the coroutines. Resuming puts the stored scale back. Audio pause
	/// and the pause screen follow the same flag.
	/// </summary>
	public virtual void OnPauseButton()
	{
		if (PauseButton) {
			if (paused) {
				Time.timeScale = savedTimeScale;
				AudioListener.pause = false;
				if (PauseScreen) {
					PauseScreen.SetActiveRecursively(false);
				}
				paused = false;
			} else {
				savedTimeScale = Time.timeScale;
				Time.timeScale = 0;
				AudioListener.pause = true;
				if (PauseScreen) {
					PauseScreen.SetActiveRecursively(true);
				}
				// In the race at index 0 the garage button is hidden. It is looked up after the
				// pause screen is activated, since GameObject.Find returns only active objects.
				if (gameController.currentRaceIndex == 0) {
					GameObject garageButton = GameObject.Find("GarageButton");
					garageButton.SetActiveRecursively(false);
				}
				paused = true;
			}
		}
	}
	
	/// <summary>
	/// Restart and Garage both undo a pause and disable every player car so its input stops. They
	/// set Inactive so Update does nothing more before the GameController changes the level.
	/// </summary>
	public virtual void OnRestartButton()
	{
		Time.timeScale = savedTimeScale;
		AudioListener.pause = false;
		foreach (Car_Player playerCar in (Car_Player[])FindObjectsOfType(typeof(Car_Player))) {
			playerCar.enabled = false;
		}
		raceState = RaceState.Inactive;
		gameController.RestartRace();
	}
	
	public virtual void OnGarageButton()
	{
		Time.timeScale = savedTimeScale;
		AudioListener.pause = false;
		foreach (Car_Player playerCar in (Car_Player[])FindObjectsOfType(typeof(Car_Player))) {
			playerCar.enabled = false;
		}
		raceState = RaceState.Inactive;
		gameController.LoadGarage();
	}
	
	/// <summary>
	/// Stores the condition that later GetTrackTireFrictionMod calls index with, then updates the
	/// rain effects.
	/// </summary>
	public virtual void SetTrackCondition(TrackCondition condition)
	{
		trackCondition = condition;
		UpdateParticles();
	}
	
	/// <summary>
	/// Only Normal and Rain change the emitters; any other condition leaves them as they were.
	/// </summary>
	public virtual void UpdateParticles()
	{
		switch (trackCondition) {
			case TrackCondition.Normal:
				if (rainParticleLightDrops) {
					rainParticleLightDrops.emit = false;
				}
				if (rainParticleWindshield) {
					rainParticleWindshield.emit = false;
				}
				break;
			case TrackCondition.Rain:
				if (rainParticleLightDrops) {
					rainParticleLightDrops.emit = true;
				}
				if (rainParticleWindshield) {
					SwitchCamera switchCamera = (SwitchCamera)Camera.main.GetComponent("SwitchCamera");
					if (switchCamera) {
						// Windshield drops emit only while the bumper camera script is on, so rain
						// shows on the glass only in that view.
						rainParticleWindshield.emit = switchCamera.BumperCamScript.enabled;
					}
				}
				break;
		}
	}
	
	/// <summary>
	/// Finds cars by type at call time, so it reaches the cars in the current scene whether or not
	/// they are in the cars array.
	/// </summary>
	public virtual void SetTireType(TireType tireType, bool includePlayer, bool includeAI)
	{
		if (includePlayer) {
			Debug.Log ("Setting Tire Type:" + tireType);
			foreach (Car_Player playerCar in (Car_Player[])FindObjectsOfType(typeof(Car_Player))) {
				playerCar.SetTireType(tireType);
			}
		}
		if (includeAI) {
			foreach (Car_AI aiCar in (Car_AI[])FindObjectsOfType(typeof(Car_AI))) {
				aiCar.SetTireType(tireType);
			}
		}
	}
	
	/// <summary>
	/// The one-argument overloads show and enable, or hide and disable, in one call; a null or
	/// destroyed control is skipped.
	/// </summary>
	public virtual void EnableButton(AutoSpriteControlBase button)
	{
		EnableButton(button, true, true);
	}
	
	public virtual void EnableButton(AutoSpriteControlBase button, bool show, bool enable)
	{
		if(button) {
			if (enable) {
				button.enabled = true;
			}
			if (show) {
				button.Hide(false);
			}
		}
	}
	
	public virtual void DisableButton(AutoSpriteControlBase button)
	{
		DisableButton(button, true, true);
	}
	
	public virtual void DisableButton(AutoSpriteControlBase button, bool hide, bool disable)
	{
		if(button) {
			if (hide) {
				button.Hide(true);
			}
			if (disable) {
				button.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Each control is found by GameObject name and hidden and disabled here; Update shows them
	/// once the race runs. All but the pit stop button are pointed at this component through
	/// scriptWithMethodToInvoke, so their events call the handlers here. A field already set is
	/// kept; after a level reload, Unity's null check treats references to destroyed objects as
	/// false, so they are found again.
	/// </summary>
	public virtual void WireUpButtons()
	{
		if (!ButtonsWired) {
			GameObject temp = null;
			if (!GasPedal) {
				temp = GameObject.Find("GasPedal");
				if (temp) {
					GasPedal = (UIPedal)temp.GetComponent(typeof(UIPedal));
					GasPedal.scriptWithMethodToInvoke = this;
				}
				DisableButton(GasPedal);
			}
			if (!BrakePedal) {
				temp = GameObject.Find("BrakePedal");
				if (temp) {
					BrakePedal = (UIPedal)temp.GetComponent(typeof(UIPedal));
					BrakePedal.scriptWithMethodToInvoke = this;
				}
				DisableButton(BrakePedal);
			}
			if (!PitStopButton) {
				temp = GameObject.Find("PitStopButton");
				if (temp) {
					PitStopButton = (UIButton)temp.GetComponent(typeof(UIButton));
				}
				DisableButton(PitStopButton);
			}
			if (!PauseButton) {
				temp =  GameObject.Find("PauseButton");
				if (temp) {
					PauseButton = (UIStateToggleBtn)temp.GetComponent(typeof(UIStateToggleBtn));
					PauseButton.scriptWithMethodToInvoke = this;
				}
				DisableButton(PauseButton);
				// The level's pause screen is inactive, so one handed over by HookupRaceController stays.
				if (!PauseScreen)
					PauseScreen = GameObject.Find("PauseScreen");
			}
			if (!CameraButton) {
				temp = GameObject.Find("CameraButton");
				if (temp) {
					CameraButton = (UIStateToggleBtn)temp.GetComponent(typeof(UIStateToggleBtn));
					CameraButton.scriptWithMethodToInvoke = this;
				}
				DisableButton(CameraButton);
			}
			if (!TrackStateButton) {
				temp = GameObject.Find("TrackStateButton");
				if (temp) {
					TrackStateButton = (UIStateToggleBtn)temp.GetComponent(typeof(UIStateToggleBtn));
					TrackStateButton.scriptWithMethodToInvoke = this;
				}
				DisableButton(TrackStateButton);
			}
			if (!TireStateButton) {
				temp = GameObject.Find("TireStateButton");
				if (temp) {
					TireStateButton = (UIStateToggleBtn)temp.GetComponent(typeof(UIStateToggleBtn));
					TireStateButton.scriptWithMethodToInvoke = this;
				}
				DisableButton(TireStateButton);
			}
			// The stat bar starts off here and is switched on in each Running frame.
			if (!StatBar) {
				StatBar = GameObject.Find("StatBar");
				StatBar.active = false;
			}
			ButtonsWired = true;
		}
	}
	
	/// <summary>
	/// A controller kept across a pit stop has already run Start, so when the race level reloads,
	/// only that level's new controller runs this check and removes itself.
	/// </summary>
	public virtual void Start()
	{
		Debug.Log("RaceController Start");
		
		//Make sure there's only one RaceController and destroy it if there's more
		if (FindObjectsOfType(typeof(RaceControllerBase)).Length > 1) {
			Debug.Log("Found multiple race controllers - Destroying this one.");
			// Set Inactive and disabled so this instance does nothing before Destroy takes effect
			// at the end of the frame.
			raceState = RaceState.Inactive;
			enabled = false;
			Destroy(gameObject);
		} else { 
			gameController = (GameController)FindObjectOfType(typeof(GameController));
			cars = (Car_Base[])FindObjectsOfType(typeof(Car_Base));
			Car_Player myCar = (Car_Player)FindObjectOfType(typeof(Car_Player));
			// The camera follows the first Car_Player found.
			SwitchCamera switchCamera = (SwitchCamera)Camera.main.GetComponent("SwitchCamera");
			if (switchCamera) {
				switchCamera.SetCameraTarget(myCar.gameObject.transform);
			}
			// The level name is kept to reload this race after the pit stop and to pick the
			// weather challenge thresholds.
			raceLevelName = Application.loadedLevelName;
			//Get pause screen
			WireUpButtons();
			GameObject temp;
			temp = GameObject.Find("FX_RainLightDrops");
			if (temp) {
				rainParticleLightDrops = (ParticleEmitter)temp.GetComponent(typeof(ParticleEmitter));
			}
			temp = GameObject.Find("FX_RainLightWindshield");
			if (temp) {
				rainParticleWindshield = (ParticleEmitter)temp.GetComponent(typeof(ParticleEmitter));
			}
			temp = GameObject.Find("FX_Countdown01");
			if (temp) {
				countdown01 = (ParticleEmitter)temp.GetComponent(typeof(ParticleEmitter));
			}
			temp = GameObject.Find("FX_Countdown02");
			if (temp) {
				countdown02 = (ParticleEmitter)temp.GetComponent(typeof(ParticleEmitter));
			}
			temp = GameObject.Find("FX_Countdown03");
			if (temp) {
				countdown03 = (ParticleEmitter)temp.GetComponent(typeof(ParticleEmitter));
			}
			temp = GameObject.Find("FX_CountdownGO");
			if (temp) {
				countdownGO = (ParticleEmitter)temp.GetComponent(typeof(ParticleEmitter));
			}
			
			UpdateParticles();
			// Tire offsets grow by 0.025 per stored level: DryTire 2 gives 0.05, WetTire 3 gives
			// (3 - 1) × 0.025 = 0.05, and WetTire 0 gives -0.025. Missing keys read as 0.
			normalTireMod = PlayerPrefs.GetInt("DryTire") * tirePerformanceMod;
			wetTireMod = (PlayerPrefs.GetInt("WetTire") - 1) * tirePerformanceMod;
			// DryTire level 4 switches to all-weather tires, which GetTrackTireFrictionMod handles
			// before looking at track condition.
			if (PlayerPrefs.GetInt("DryTire") == 4) {
				usingAllWeatherTires = true;
			}
			// An unsaved best lap reads as 0, which UpdateLapTime treats as no record.
			bestLapTime = PlayerPrefs.GetFloat(raceName + "_BestLapTime");
			gameController.StartCoroutine(gameController.ShowContinueText());
			Debug.Log("RaceController Start Finished");
		}
	}
	
	/// <summary>
	/// Relies on the cars array being sorted by SortCars, so the player's 1-based index is its
	/// position; a player at index 2 gives 3. Returns 0 if the array holds no Car_Player. The match
	/// is on the exact type.
	/// </summary>
	public virtual int GetPlayerFinishPosition()
	{
		int i = 1;
		foreach (Car_Base car in cars) {
			if (car.GetType() == typeof(Car_Player)) {
				return i;
			}
			++i;
		}
		return 0;
	}
	
	/// <summary>
	/// Meaningful only after UpdateLapTime(true) has set raceEndTime.
	/// </summary>
	public virtual float GetRaceTime()
	{
		return raceEndTime - raceStartTime;
	}
	
	/// <summary>
	/// Recomputed from scratch on each call. A timed race also ends once the elapsed time passes
	/// twice the limit: with timeLimit 90 that is after 180 s, even with laps left. Otherwise the
	/// race ends when the player's lap counter passes totalLaps; a 3-lap race ends when it reads 4.
	/// </summary>
	public virtual void CheckForRaceEnd()
	{
		raceShouldEnd = false;
		if (raceType == RaceType.Timed) {
			//Limit timed races to Time Limit * 2
			if (Time.time - raceStartTime > timeLimit * 2) {
				raceShouldEnd = true;
			} else {
				//Check to see if the Player Made It to Lap
				foreach (Car_Base car in cars) {
					if (car.GetType() == typeof(Car_Player)) {
						//If the player completes the last lap, the race is over.
						if (car.GetCurrentLap() > totalLaps) {
							raceShouldEnd = true;
						}
					}
				}
			}
		} else {
			foreach (Car_Base car in cars) {
				if (car.GetType() == typeof(Car_Player)) {
					//If the player completes the last lap, the race is over.
					if (car.GetCurrentLap() > totalLaps) {
						raceShouldEnd = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Normal and WeatherChallenge races always succeed. A timed race succeeds if its total is at
	/// most timeLimit, so 85 s against 90 passes. PassThemAll needs the player first in the sorted
	/// array. Any other type stays unsuccessful.
	/// </summary>
	public virtual void CheckForSuccess()
	{
		raceSuccessful = false;
		switch (raceType) {
			case RaceType.Normal:
				raceSuccessful = true;
				break;
			case RaceType.Timed:
				Debug.Log (" getRaceTime:" + GetRaceTime() + " timeLimit:" + timeLimit);
				if ( GetRaceTime() <= timeLimit ) {
					raceSuccessful = true;
				}
				break;
			case RaceType.PassThemAll:
				if (GetPlayerFinishPosition() == 1) {
					raceSuccessful = true;
				}
				break;
			case RaceType.WeatherChallenge:
				raceSuccessful = true;
				break;
		}
	}
	
	public virtual bool GetRaceSuccess()
	{
		return raceSuccessful;
	}
	
	/// <summary>
	/// Runs on each lap crossing. A lap becomes the best if it beats the stored one, or if the
	/// stored value is under 1, which covers the unsaved 0. For example, a lap from 10 s to 72.5 s
	/// gives 62.5 and replaces a stored 64. The next lap starts where this one ended.
	/// </summary>
	public virtual IEnumerator UpdateLapTime(bool raceOver)
	{
		lapEndTime = Time.time;
		float elapsedLapTime = lapEndTime - lapStartTime;
		if ((bestLapTime < 1) || (elapsedLapTime < bestLapTime)) {
			bestLapTime = elapsedLapTime;
			PlayerPrefs.SetFloat(raceName + "_BestLapTime", bestLapTime);
		}
		lapStartTime = lapEndTime;
		
		// On the last lap the end time is fixed, and the race total is stored when none is saved
		// yet (0) or when it beats the saved one.
		if (raceOver) {
			raceEndTime = lapEndTime;
			Debug.Log("Race End Time:" + GetRaceTime());
			
			float currentBestRaceTime = PlayerPrefs.GetFloat(raceName + "_RaceTime");
			Debug.Log("Got Current Best Race Time:" + currentBestRaceTime);
			
			if ((currentBestRaceTime == 0) || (GetRaceTime() < currentBestRaceTime)) {
				PlayerPrefs.SetFloat(raceName + "_RaceTime", GetRaceTime());
				Debug.Log("Setting New Current Race Time:" + currentBestRaceTime);
			}
			
		} else {
			// During the race the lap time shows for 3 s of scaled time; it is headed as best when
			// this lap just set the record.
			guiText.material.color = Color.blue;
			if (bestLapTime == elapsedLapTime) {
				guiText.text = "Best Lap Time\n" + LapTime.FormatTime(elapsedLapTime);
			} else {
				guiText.text = "Lap Time\n" + LapTime.FormatTime(elapsedLapTime);
			}
			yield return new WaitForSeconds(3);
			guiText.text = string.Empty;
		}
	}

	/// <summary>
	/// Uses the same GUIText as the lap times, so the two messages can overwrite each other.
	/// </summary>
	public virtual IEnumerator DisplayTireSwitchText()
	{
		guiText.material.color = Color.blue;
		guiText.text = "Tap the Tire button\nto switch to rain tires";
		yield return new WaitForSeconds(3);
		guiText.text = string.Empty;
	}

	/// <summary>
	/// After SortCars, cars[0] is the leader, so rain starts when whoever leads is on lap 1 at or
	/// past the given waypoint. The flag makes it fire once per race.
	/// </summary>
	public virtual void CheckShowTireStateButton(int waypointThreshold)
	{
		if (!tireSwitchActive && (cars[0].GetCurrentLap() == 1) && (cars[0].GetCurrentWaypoint() >= waypointThreshold)) {
			SetTrackCondition(TrackCondition.Rain);
			EnableButton(TireStateButton);
			tireSwitchActive = true;
			StartCoroutine(DisplayTireSwitchText());
		}
	}

	/// <summary>
	/// Same check on lap 2, but it switches only the AI cars to rain tires, and only once.
	/// </summary>
	public virtual void CheckSetAIRainTires(int waypointThreshold)
	{
		if (!aiTiresSwitched && (cars[0].GetCurrentLap() == 2) && (cars[0].GetCurrentWaypoint() >= waypointThreshold)) {
			SetTireType(TireType.Rain, false, true);
			aiTiresSwitched = true;
			Debug.Log("Switched AI Tires");
		}
	}
	
	/// <summary>
	/// Each state either starts a coroutine once, guarded by a flag, or moves raceState on.
	/// </summary>
	public virtual void Update()
	{
		switch (raceState) {
			case RaceState.Countdown:
				if (!countdownStarted) {
					countdownStarted = true;
					StartCoroutine(HandleCountdown());
				}
				break;
			case RaceState.Running:
				//Get the current race position
				SortCars(cars);
				// The end check comes before lap detection, so the crossing that ends the race is
				// timed through UpdateLapTime(true) rather than as an ordinary lap.
				CheckForRaceEnd();
				if (raceShouldEnd) {
					raceState = RaceState.Finish;
					StartCoroutine(UpdateLapTime(true));
				} else {
					//Got through to the next lap.
					int lastLap = currentLapNumber;
					foreach (Car_Base car in cars) {
						if (car.GetType() == typeof(Car_Player)) {
							currentLapNumber = car.GetCurrentLap();
						}
					}
					// A rise in the player's lap counter since the last frame means a lap was
					// completed.
					if (currentLapNumber > lastLap) {
						StartCoroutine(UpdateLapTime(false));
					}
				}
				
				// The waypoint numbers are per-level thresholds for the rain and AI tire events in
				// the WeatherChallenge tracks.
				if (raceType == RaceType.WeatherChallenge) {
					if (raceLevelName == "Track1c") {
						CheckShowTireStateButton(107);
						CheckSetAIRainTires(4);
					} else if (raceLevelName == "Track2c") {
						CheckShowTireStateButton(89);
						CheckSetAIRainTires(8);
					} else if (raceLevelName == "Track3c") {
						CheckShowTireStateButton(134);
						CheckSetAIRainTires(10);
					}
				}
				
				// Only this level offers the track and tire state buttons; elsewhere the tire
				// button appears only through CheckShowTireStateButton.
				if (raceLevelName == "Track1a") {
					if (TireStateButton && TireStateButton.IsHidden()) {
						EnableButton(TireStateButton);
					}
					if (TrackStateButton && TrackStateButton.IsHidden()) {
						EnableButton(TrackStateButton);
					}
				}
				// Controls hidden by WireUpButtons are shown on the first Running frame; the
				// IsHidden checks leave visible ones alone.
				if (PitStopButton && PitStopButton.IsHidden()) {
					EnableButton(PitStopButton);
				}
				if (CameraButton && CameraButton.IsHidden()) {
					EnableButton(CameraButton);
				}
				if (PauseButton && PauseButton.IsHidden()) {
					EnableButton(PauseButton);
				}
				if (GasPedal && GasPedal.IsHidden()) {
					EnableButton(GasPedal);
				}
				if (BrakePedal && BrakePedal.IsHidden()) {
					EnableButton(BrakePedal);
				}
				if (StatBar) {
					StatBar.active = true;
				}
				break;
			case RaceState.PitStopStart:
				Debug.Log("RaceState.PitStopStart");
				// Positions, velocities, waypoints and laps are copied first, because the level
				// load destroys these cars.
				SaveCarValues();
				SaveCameraValues();
				// The old array points at objects the load destroys; RestoreCarValues fills it
				// again.
				cars = null;
				raceState = RaceState.PitStopRunning;
				// Kept through the Garage load, to take the race up again.
				DontDestroyOnLoad(gameObject);
				Application.LoadLevel("Garage");
				break;
			case RaceState.PitStopRunning:
				// Waits for EndPitStop. The flag is cleared right after the race level load is
				// requested, so the load is requested once.
				if (pitstopShouldEnd) {
					Application.LoadLevel(raceLevelName);
					pitstopShouldEnd = false;
					raceState = RaceState.PitStopEnd;
				}
				break;
			case RaceState.PitStopEnd:
				// The race level's cars are spawned a frame after it loads.
				if (!FindObjectOfType(typeof(Car_Base)))
					break;
				Debug.Log("RaceState.PitStopEnd");
				RestoreCarValues();
				RestoreCameraValues();
				// Clearing the flag makes WireUpButtons look the controls up again in the reloaded
				// level.
				ButtonsWired = false;
				WireUpButtons();
				// The respawned cars drive on, and the pedals reach the new player car.
				foreach (Car_Base car in cars) {
					car.enabled = true;
				}
				playerCar = (Car_Player)FindObjectOfType(typeof(Car_Player));
				playerCar.showSpeed = true;
				raceState = RaceState.Running;
				break;
			case RaceState.Finish:
				// Neither finishStarted nor countdownStarted is ever cleared, so each coroutine
				// runs once per controller.
				if (!finishStarted) {
					finishStarted = true;
					StartCoroutine(HandleFinish());
				}
				break;
			// HandleExit sets Inactive, so the GameController is told only once.
			case RaceState.Exit:
				HandleExit();
				break;
		}
	}
	
	/// <summary>
	/// In a Normal start all cars are enabled but held by forceBraking. In a Rolling start the cars
	/// drive from the start, with the player under AI control. The three countdown steps come at 3,
	/// 4 and 5 s and GO at 6 s, all in scaled time. After GO the cars are released or the player
	/// takes over.
	/// </summary>
	public virtual IEnumerator HandleCountdown()
	{
		if (startType == StartType.Normal) {
			foreach (Car_Base car in cars) {
				car.forceBraking = true;
				car.enabled = true;
				if (car.GetType() == typeof(Car_Player)) {
					playerCar = (Car_Player)car;
				}
			}
		} else if (startType == StartType.Rolling) {
			foreach (Car_Base car in cars) {
				car.enabled = true;
				if (car.GetType() == typeof(Car_Player)) {
					playerCar = (Car_Player)car;
					playerCar.aiControl = true;
				}
			}
		}
		yield return new WaitForSeconds(3);
		if (countdown03) {
			countdown03.emit = true;
		}
		if (countdownSound) {
			audio.PlayOneShot(countdownSound);
		}
		yield return new WaitForSeconds(1);
		if (countdown02) {
			countdown02.emit = true;
		}
		if (countdownSound) {
			audio.PlayOneShot(countdownSound);
		}
		yield return new WaitForSeconds(1);
		if (countdown01) {
			countdown01.emit = true;
		}
		if (countdownSound) {
			audio.PlayOneShot(countdownSound);
		}
		yield return new WaitForSeconds(1);
		if (countdownGO) {
			countdownGO.emit = true;
		}
		if (goSound) {
			audio.PlayOneShot(goSound);
		}
		if (startType == StartType.Normal) {
			foreach (Car_Base car in cars) {
				car.forceBraking = false;
				car.enabled = true;
				if (car.GetType() == typeof(Car_Player)) {
					Car_Player myCar = (Car_Player)car;
					myCar.showSpeed = true;
					if (assistedBraking) {
						myCar.accelerationType = AccelerationType.BrakingInTurns;
					}
				}
			}
		} else if (startType == StartType.Rolling) {
			foreach (Car_Base car in cars) {
				if (car.GetType() == typeof(Car_Player)) {
					playerCar = (Car_Player)car;
					playerCar.aiControl = false;
					playerCar.showSpeed = true;
				}
			}
		}
		// Input gathered during the countdown is reset before timing starts.
		if (playerCar) {
			playerCar.inputParams.Reset();
		}
		// Race and first-lap timing start at GO, not at scene load. totalLaps is raised to at
		// least 1, so a setting of 0 still gives a one-lap race.
		raceStartTime = Time.time;
		lapStartTime = raceStartTime;
		currentLapNumber = 1;
		totalLaps = Mathf.Max(totalLaps, 1);
		raceState = RaceState.Running;
		gameScript = (Game)Camera.main.GetComponent("Game");
		if (gameScript) {
			gameScript.ResetMinMaxFPS();
		}
	}
	
	/// <summary>
	/// Success is decided here, after UpdateLapTime(true) has fixed the race time and while cars is
	/// still sorted from the last Running frame. Exit is set 1 s later.
	/// </summary>
	public virtual IEnumerator HandleFinish()
	{
		gameScript = (Game)Camera.main.GetComponent("Game");
		if (gameScript) {
			minmaxavgFPS = gameScript.GetMinMaxAvgFPS();
		}
		foreach (Car_Base car in cars) {
			if (car.GetType() == typeof(Car_Player)) {
				Car_Player myCar = (Car_Player)car;
				myCar.showSpeed = false;
				myCar.aiControl = true;
				myCar.accelerationType = AccelerationType.BrakingInTurns;
			}
		}
		CheckForSuccess();
		if (PitStopButton && !PitStopButton.IsHidden()) {
			DisableButton(PitStopButton);
		}
		if (CameraButton && !CameraButton.IsHidden()) {
			DisableButton(CameraButton);
		}
		if (PauseButton && !PauseButton.IsHidden()) {
			DisableButton(PauseButton);
		}
		if (TireStateButton && !TireStateButton.IsHidden()) {
			DisableButton(TireStateButton);
		}
		if (TrackStateButton && !TrackStateButton.IsHidden()) {
			DisableButton(TrackStateButton);
		}
		if (GasPedal && !GasPedal.IsHidden()) {
			DisableButton(GasPedal);
		}
		if (BrakePedal && !BrakePedal.IsHidden()) {
			DisableButton(BrakePedal);
		}
		if (StatBar) {
			StatBar.active = false;
		}
		if (finishSound) {
			audio.PlayOneShot(finishSound);
		}
		yield return new WaitForSeconds(1);
		raceState = RaceState.Exit;
	}
	
	public virtual void HandleExit()
	{
		gameController.HandleRaceFinished();
		raceState = RaceState.Inactive;
	}
	
	/// <summary>
	/// Exchange sort in place on the array passed in, which is the shared cars field. Each slot i
	/// is compared with every later car and swapped when that car is ahead, so after pass i, slot i
	/// holds the leader of the rest. This takes n(n-1)/2 comparisons; 8 cars take 28.
	/// </summary>
	public virtual void SortCars(Car_Base[] carArray)
	{
		for (int i = 0; i < carArray.Length - 1; i++) {
			for (int j = i + 1; j < carArray.Length; j++) {
				if (HasHigherPosition(carArray[j], carArray[i])) {
					Car_Base temp = carArray[i];
					carArray[i] = carArray[j];
					carArray[j] = temp;
				}
			}
		}
	}
	
	/// <summary>
	/// Squared distances keep the order of the real distances without a square root; the car nearer
	/// its current waypoint is ahead. Equal distances return false, so ties are not swapped.
	/// </summary>
	public virtual bool HasHigherPosition(Car_Base lhs, Car_Base rhs) 
	{
        //Compare based on the lap the car is in first, then the waypoint, then distance to the next waypoint.
		if (lhs.GetCurrentLap() != rhs.GetCurrentLap()) {
			return lhs.GetCurrentLap() > rhs.GetCurrentLap();
		} else if (lhs.GetCurrentWaypoint() != rhs.GetCurrentWaypoint()) {
			return lhs.GetCurrentWaypoint() > rhs.GetCurrentWaypoint();
		} else {
			float sqrLhsDist = (lhs.GetCurrentWaypointPosition() - lhs.transform.position).sqrMagnitude;
			float sqrRhsDist = (rhs.GetCurrentWaypointPosition() - rhs.transform.position).sqrMagnitude;
			return sqrLhsDist < sqrRhsDist;
    	}
    }
	
	/// <summary>
	/// Entries are stored by array index, but each is tagged with carNumber, which RestoreCarValues
	/// matches on instead of order.
	/// </summary>
	public virtual void SaveCarValues()
	{
		Debug.Log("Saving " + cars.Length + " cars.");
		savedCars = new SavedCarValues[cars.Length];
		int i = 0;
		foreach (Car_Base car in cars) {
			Debug.Log("Saving car #" + car.carNumber + " - " + car.GetPlayerName());
            savedCars[i] = new SavedCarValues();
			savedCars[i].carNumber 			= car.carNumber;
			savedCars[i].carPosition 		= car.transform.position;
			savedCars[i].carRotation 		= car.transform.rotation;
			savedCars[i].carVelocity 		= car.rigidbody.velocity;
			savedCars[i].carAngularVelocity	= car.rigidbody.angularVelocity;
			savedCars[i].carCurrentWaypoint = car.GetCurrentWaypoint();
			savedCars[i].carCurrentLap		= car.GetCurrentLap();
			i++;
		}
	}

	/// <summary>
	/// Finds the cars again in the reloaded level. If the car count differs, nothing is restored.
	/// Otherwise each car takes the saved entry with its carNumber, so the array order may differ.
	/// A car whose number has no entry keeps its spawn state; if two entries share a number, the
	/// later one wins.
	/// </summary>
	public virtual void RestoreCarValues()
	{
		cars = (Car_Base[])FindObjectsOfType(typeof(Car_Base));	
		Debug.Log("Restoring " + cars.Length + " cars from " + savedCars.Length + " saved cars.");
		if (cars.Length != savedCars.Length) {
			Debug.Log("Size mismatch!");
		} else {
			//Compare the carNumber currently on the car to the ones in saved cars
			//This allows the player to change cars in between.
			foreach (Car_Base car in cars) {
				for (int i = 0; i < savedCars.Length; i++) {
					Debug.Log("Looking for car # " + car.carNumber + " this one is # " + savedCars[i].carNumber);
					if (car.carNumber == savedCars[i].carNumber) {
						Debug.Log("Restoring car #" + car.carNumber + " - " + car.GetPlayerName());
						Debug.Log("    Setting position to " + savedCars[i].carPosition);
						car.transform.position  		= savedCars[i].carPosition;
						Debug.Log("    Setting rotation to " + savedCars[i].carRotation);
						car.transform.rotation 			= savedCars[i].carRotation;
						Debug.Log("    Setting velocity to " + savedCars[i].carVelocity);
						car.rigidbody.velocity			= savedCars[i].carVelocity;
						Debug.Log("    Setting angular velocity to " + savedCars[i].carAngularVelocity);
						car.rigidbody.angularVelocity 	= savedCars[i].carAngularVelocity;
						Debug.Log("    Setting current waypoint to " + savedCars[i].carCurrentWaypoint);
						car.SetCurrentWaypoint(savedCars[i].carCurrentWaypoint);
						car.SetCurrentLap(savedCars[i].carCurrentLap);
					}
				}
			}
		}
	}
		
		
	/// <summary>
	/// Stores the main camera pose before the Garage load; RestoreCameraValues puts it back once
	/// the race level returns.
	/// </summary>
	public virtual void SaveCameraValues()
	{
		savedCameraPosition = Camera.main.transform.position;
		savedCameraRotation = Camera.main.transform.rotation;
	}
	
	public virtual void RestoreCameraValues()
	{
		Camera.main.transform.position = savedCameraPosition;
		Camera.main.transform.rotation = savedCameraRotation;
	}
	
	/// <summary>
	/// Ignored unless the race is running, so a press during the countdown, the finish or an
	/// ongoing stop does nothing.
	/// </summary>
	public virtual void BeginPitStop()
	{
		if (raceState == RaceState.Running) {
			raceState = RaceState.PitStopStart;
		}
	}
	
	/// <summary>
	/// Only sets a flag; Update requests the level load on its next PitStopRunning frame.
	/// </summary>
	public virtual void EndPitStop()
	{
		if (raceState == RaceState.PitStopRunning) {
			pitstopShouldEnd = true;
		}
	}
	
	public virtual void ToggleRaceCamera()
	{
		SwitchCamera switchCamera = (SwitchCamera)Camera.main.GetComponent("SwitchCamera");
		switchCamera.ToggleRaceCamera();
		UpdateParticles();
	}
	
	public virtual bool TutorialShown()
	{
		return tutorialShown;
	}
	
	public virtual void SetTutorialShown(bool shown)
	{
		tutorialShown = shown;
	}
	
	/// <summary>
	/// A controller kept for a pit stop goes on only into the Garage and back to its own race; any
	/// other level load, level 0 among them, removes it.
	/// </summary>
	public virtual void OnLevelWasLoaded(int levelNum) {
		// Level index 1 is accepted only while waiting in the pit stop. Any level is accepted once
		// PitStopEnd is set, since that state is entered just before the race level load
		// completes.
		bool pitStop = (raceState == RaceState.PitStopRunning && levelNum == 1) || raceState == RaceState.PitStopEnd;
		if (levelNum == 0 || !pitStop) {
			Destroy(gameObject);
		}
	}
}
