/*
 * Keeps one controller alive across scene loads. It stores credits and race progress in
 * PlayerPrefs, chooses which race scene to load, and builds each race once its scene is up. A load
 * method sets currentRaceIndex and playerCarPrefab and then loads the scene. OnLevelWasLoaded then
 * routes to the menu, garage or race handler. HandleRaceLoaded spawns start positions, the player
 * car and AI cars before creating the intro and race controller. The intro-finished, race-finished
 * and outro-finished handlers move the race to countdown, then to outro, then save progress and
 * load the garage.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class AdjustableCarProperties {
		/// <summary>
		/// A value of zero or less leaves the car prefab's own value in place; SpawnPlayerCar and
		/// SpawnAICars only copy positive values.
		/// </summary>
		public float TopSpeedMPH;
		public float EngineTorque;	
		public float Drag;
}

[System.Serializable]
public class RaceInfo {
	
	public string sceneName;	
	public RaceType raceType = RaceType.Normal;
	public StartType startType = StartType.Normal;
	public CarType carType;
	/// <summary>
	/// Also fixes the player's spot: AI cars take StartPosition1 through StartPositionN, and the
	/// player takes StartPositionN+1.
	/// </summary>
	public int numberOfAICars;
	public int numberOfLaps = 1;
	public float timeLimit;
	public int baseScoreValue = 1000;
	public int bonusScoreValue = 1000;
	public RaceIntroBase raceIntro;
	public RaceOutroBase raceOutro;
	public RaceControllerBase raceController;	
	public GameObject startPositionPrefab;
	public GameObject[] aiPrefabs;
	/// <summary>
	/// Entry i applies to the i-th spawned AI car; cars past the array's length keep their prefab
	/// values.
	/// </summary>
	public AdjustableCarProperties[] aiCarProperties;
	public AdjustableCarProperties playerCarProperties;
}

[System.Serializable]
public class GameController : MonoBehaviour {

	/// <summary>
	/// Index 0 is the tutorial race. The progress code treats indices 1 and up as the regular
	/// races.
	/// </summary>
	public RaceInfo[] circuitRaceInfo;

	public int currentRaceIndex = 0;
	protected int currentLevelIndex;

	public GameObject tutorialCar;

	public GameObject loadingScreen;
	public GameObject SelrelioText;
	public GameObject ContinueScreen;

	public AudioSource MainMusic;

	/// <summary>
	/// Static, so a duplicate controller that destroys itself does not reset it. Update clears it
	/// on the first frame, so the music coroutine starts only once.
	/// </summary>
	public static bool playVid = true;

	protected RaceIntroBase raceIntro;
	protected RaceOutroBase raceOutro;
	protected RaceControllerBase raceController;

	protected GameObject playerCarPrefab;

	protected bool cachedTutorialFinished = false;

	public virtual int GetTotalCredits() {
		return PlayerPrefs.GetInt("CreditsTotal");
	}

	/// <summary>
	/// PlayerPrefs returns 0 for missing keys, so a fresh install has 0 available.
	/// </summary>
	public virtual int GetAvailableCredits() {
		
		int totalCredits = PlayerPrefs.GetInt("CreditsTotal");
		int spentCredits = PlayerPrefs.GetInt("CreditsSpent");
		
		return totalCredits - spentCredits;
	}

	/// <summary>
	/// Rejects non-positive amounts and any amount above the balance; only CreditsSpent changes.
	/// With total 500 and spent 300, spending 250 fails, while spending 200 succeeds and leaves 0
	/// available.
	/// </summary>
	public virtual bool SpendCredits(int amountToSpend) {
		
		if(amountToSpend <= 0)
			return false;
			
		int totalCredits = PlayerPrefs.GetInt("CreditsTotal");
		int spentCredits = PlayerPrefs.GetInt("CreditsSpent");
		
		if(spentCredits + amountToSpend > totalCredits)
			return false;
		
		spentCredits += amountToSpend;
		PlayerPrefs.SetInt("CreditsSpent", spentCredits);
		
		return true;
	}

	/// <summary>
	/// Adds any amount, including a negative one, with no bounds check.
	/// </summary>
	public virtual void AddTotalCredits(int amountToAdd) {
		
		int totalCredits = GetTotalCredits();
		totalCredits += amountToAdd;
		PlayerPrefs.SetInt("CreditsTotal", totalCredits);		
	}

	/// <summary>
	/// This base version always returns 0, so scores here carry no time component unless a subclass
	/// overrides it.
	/// </summary>
	public virtual int GetTimeBonus(float raceTime) {
		return 0;
	}

	/// <summary>
	/// Position bonus is bonusScoreValue times (4 - position), floored at 0. With 1000 for both
	/// values, 1st scores 4000, 2nd 3000, 3rd 2000, and 4th or lower 1000, before any time bonus.
	/// </summary>
	public virtual int GetRaceScore(int finishPosition, float raceTime) {
		
		int finishingPositionBonus = circuitRaceInfo[currentRaceIndex].bonusScoreValue * Mathf.Max( 0, 4 - finishPosition );
		
		int timeBonus = GetTimeBonus(raceTime);
			
		return (circuitRaceInfo[currentRaceIndex].baseScoreValue + finishingPositionBonus + timeBonus);
	}

	public virtual void SpawnStartPositions()
	{
		Debug.Log("SpawnStartPositions currentRaceIndex:" + currentRaceIndex);
		// The prefab is placed at the world origin and must hold objects named StartPosition1 and
		// up, which the car spawners find by name.
		GameObject startPositions = (GameObject)Instantiate(circuitRaceInfo[currentRaceIndex].startPositionPrefab, Vector3.zero, Quaternion.identity);
	}

	public virtual void SpawnPlayerCar()
	{		
		// With 3 AI cars the player starts at "StartPosition4".
		GameObject playerStartPosition = GameObject.Find("StartPosition" + (circuitRaceInfo[currentRaceIndex].numberOfAICars + 1));
		GameObject playerCar = (GameObject)Instantiate(playerCarPrefab, playerStartPosition.transform.position, playerStartPosition.transform.rotation);
		Car_Base playerCarBase = (Car_Base)playerCar.GetComponent("Car_Base");
		
		if(circuitRaceInfo[currentRaceIndex].playerCarProperties.TopSpeedMPH > 0)
			playerCarBase.TopSpeedMPH = circuitRaceInfo[currentRaceIndex].playerCarProperties.TopSpeedMPH;
			
		if(circuitRaceInfo[currentRaceIndex].playerCarProperties.EngineTorque > 0)
			playerCarBase.EngineTorque = circuitRaceInfo[currentRaceIndex].playerCarProperties.EngineTorque;
			
		if(circuitRaceInfo[currentRaceIndex].playerCarProperties.Drag > 0)
			playerCarBase.Drag = circuitRaceInfo[currentRaceIndex].playerCarProperties.Drag;
		
		SelectionBase tempSelection = null;

		// Each selection is built from the car's name with true. SpawnAICars passes false and then
		// picks a random option.
		tempSelection = new AirfoilSelections(playerCar.name, true);
			
		tempSelection = new HoodSelections(playerCar.name, true);
		
		tempSelection = new BodykitSelections(playerCar.name, true);
			
		tempSelection = new PaintSelections(playerCar.name, true);
		
		tempSelection = new DecalSelections(playerCar.name, true);

		tempSelection = new RimSelections(playerCar.name, true);
		
		// The camera follows the player's car only if an object named "Main Camera" with a
		// SwitchCamera component exists; otherwise this just logs.
		GameObject mainCamera = GameObject.Find("Main Camera");
		
		if(!mainCamera)
			Debug.Log("Main Camera Not Found!");	
		else {
		
			SwitchCamera cameraSwitchScript = (SwitchCamera)mainCamera.GetComponent("SwitchCamera"); 
			if(cameraSwitchScript) {
				cameraSwitchScript.SetCameraTarget(playerCar.transform);
			}
			Debug.Log("SpawnPlayerCar");
		}
	}

	public virtual void SpawnAICars()
	{
		for(int i =0;i < circuitRaceInfo[currentRaceIndex].numberOfAICars;i++)
		{
			// AI car i uses StartPosition(i+1), so with 3 AI cars they fill spots 1 to 3.
			GameObject startingSpot = GameObject.Find("StartPosition" + (i+1));
		
			// The integer overload of Random.Range excludes its maximum, so any prefab index from
			// 0 to Length-1 can be drawn.
			int aiCarIndex = Random.Range(0,circuitRaceInfo[currentRaceIndex].aiPrefabs.Length);
			
			GameObject aiCar = (GameObject)Instantiate(circuitRaceInfo[currentRaceIndex].aiPrefabs[aiCarIndex], startingSpot.transform.position, startingSpot.transform.rotation);
			Car_Base baseScript = (Car_Base)aiCar.GetComponent("Car_Base");
			
			// The race's properties for this AI car, where it has some, as for the player's car.
			if(i < circuitRaceInfo[currentRaceIndex].aiCarProperties.Length) {
				AdjustableCarProperties aiCarProperties = circuitRaceInfo[currentRaceIndex].aiCarProperties[i];
				if(aiCarProperties.TopSpeedMPH > 0)
					baseScript.TopSpeedMPH = aiCarProperties.TopSpeedMPH;
				if(aiCarProperties.EngineTorque > 0)
					baseScript.EngineTorque = aiCarProperties.EngineTorque;
				if(aiCarProperties.Drag > 0)
					baseScript.Drag = aiCarProperties.Drag;
			}
			
			//apply class difficulity modifier
			float torqueBonus = Random.Range(0f,5.0f);
			// Each AI car gets a random torque boost of 0 to 5 on top of its prefab or race value.
			baseScript.EngineTorque += torqueBonus;
			
			//unique name
			aiCar.name = aiCar.name + i;
			
			//set car appearance
			SelectionBase tempSelection = null;
			
			// The name already carries the index suffix, so each AI car's selections are built
			// from a distinct name.
			tempSelection = new AirfoilSelections(aiCar.name, false);
			// Picks a random option index from 0 to Num()-1.
			tempSelection.UpdateSelected(Random.Range(0,tempSelection.Num()));
			
			tempSelection = new HoodSelections(aiCar.name, false);
			tempSelection.UpdateSelected(Random.Range(0,tempSelection.Num()));

			tempSelection = new BodykitSelections(aiCar.name, false);
			tempSelection.UpdateSelected(Random.Range(0,tempSelection.Num()));

			tempSelection = new PaintSelections(aiCar.name, false);
			tempSelection.UpdateSelected(Random.Range(0,tempSelection.Num()));

			tempSelection = new DecalSelections(aiCar.name, false);
			tempSelection.UpdateSelected(Random.Range(0,tempSelection.Num()));

			tempSelection = new RimSelections(aiCar.name, false);
			tempSelection.UpdateSelected(Random.Range(0,tempSelection.Num()));
		}
		
		Debug.Log("SpawnAICars");
	}

	public virtual void OnLevelWasLoaded (int levelNum)
	{
			Debug.Log("OnLevelWasLoaded: " + levelNum);
			
			// Recorded before dispatch; a scene named "Blank" at any index above 1 runs no handler
			// at all.
			currentLevelIndex = levelNum;
			
			// Scene index 0 and 1 are menus; any other index but the Blank scene is handled as a race.
			if (levelNum == 0)	// 0 is main menu
			{
				HandleMainMenuLoaded();
			} 
			else if (levelNum == 1) // 1 is garage menu
			{	
				HandleGarageLoaded();
			}
			else if (Application.loadedLevelName != "Blank") {	// Everything else is the race
				// Run as a coroutine because HandleRaceLoaded waits a frame before spawning.
				StartCoroutine(HandleRaceLoaded());       
			}
			
	}

	/// <summary>
	/// Only waits 5 seconds and does nothing after.
	/// </summary>
	public virtual IEnumerator DelayContinueText() {
	    yield return new WaitForSeconds (5);
	}

	public virtual IEnumerator ShowContinueText()
	{
		if(ContinueScreen == null)
			yield break;
			
		UIButton contButton = (UIButton)ContinueScreen.GetComponentInChildren(typeof(UIButton));
		if(contButton == null)
			yield break;
		
		contButton.Text = "Preparing the race track...";
		
		yield return new WaitForSeconds (5);
		
		// Checked again after the wait because OnContinue or HandleRaceLoaded may destroy
		// ContinueScreen in the meantime, and a destroyed Unity object compares equal to null.
		if(ContinueScreen != null)
		{
			contButton = (UIButton)ContinueScreen.GetComponentInChildren(typeof(UIButton));
			if(contButton != null)
				contButton.Text = "Tap to continue";
		}
	}

	/// <summary>
	/// Requires raceIntro to have been created by HandleRaceLoaded; the intro moves on to
	/// ShowDialog once the continue screen is gone.
	/// </summary>
	public virtual void OnContinue()
	{
		Destroy(ContinueScreen);
		raceIntro.introState = IntroState.ShowDialog;
	}

	/// <summary>
	/// A true offset places the loading screen at y 100, as RestartRace, LoadGarage and
	/// LoadMainMenu do. The SelrelioText object is always placed at the origin.
	/// </summary>
	public virtual void ShowLoadingScreen(bool offset)
	{	
		GameObject loadingGameObject = null;
		
		if(offset)
			loadingGameObject = (GameObject)Instantiate(loadingScreen, new Vector3(0.0f, 100.0f, 0.5f), Quaternion.identity);
		else
			loadingGameObject = (GameObject)Instantiate(loadingScreen, new Vector3(0.0f, 0.0f, 0.5f), Quaternion.identity);

		
		GameObject kLogo = (GameObject)Instantiate(SelrelioText, new Vector3(0.0f, 0.0f, 0.5f), Quaternion.identity);
	}

	public virtual void LoadNextRace(GameObject playerCarPrefab_)
	{
		// An unfinished tutorial forces race 0; otherwise any index outside 1 to Length-1 wraps to
		// 1. With 5 races, index 5 after winning the last one becomes 1.
		if(!TutorialFinished())
			currentRaceIndex = 0;
		else if(currentRaceIndex < 1 || currentRaceIndex >= circuitRaceInfo.Length)
			currentRaceIndex = 1;
			
		playerCarPrefab = playerCarPrefab_;
		Debug.Log("LoadNextRace - currentRaceIndex = " + currentRaceIndex + ", scene = " + circuitRaceInfo[currentRaceIndex].sceneName + ", playerCarPrefab = " + playerCarPrefab.name);
		ShowLoadingScreen(false);
		Application.LoadLevel(circuitRaceInfo[currentRaceIndex].sceneName);
	}	

	/// <summary>
	/// Reloads the current scene with the stored index and playerCarPrefab, so a race must have
	/// been loaded before.
	/// </summary>
	public virtual void RestartRace()
	{
		Debug.Log("RestartRace - currentRaceIndex = " + currentRaceIndex + ", scene = " + circuitRaceInfo[currentRaceIndex].sceneName + ", playerCarPrefab = " + playerCarPrefab.name);
		ShowLoadingScreen(true);
		Application.LoadLevel(circuitRaceInfo[currentRaceIndex].sceneName);
	}

	public virtual void LoadRace(GameObject playerCarPrefab_, int index)
	{
		// Unlike LoadNextRace, an out-of-range index here falls back to 0, the tutorial race.
		if(index < 0 || index >= circuitRaceInfo.Length)
			currentRaceIndex = 0;
		else
			currentRaceIndex = index;
			
		playerCarPrefab = playerCarPrefab_;
		Debug.Log("LoadRace - currentRaceIndex = " + currentRaceIndex + ", scene = " + circuitRaceInfo[currentRaceIndex].sceneName + ", playerCarPrefab = " + playerCarPrefab.name);
		ShowLoadingScreen(false);
		Application.LoadLevel(circuitRaceInfo[currentRaceIndex].sceneName);
	}	

	public virtual IEnumerator HandleRaceLoaded() {
		
		Debug.Log("HandleRaceLoaded");
			
		yield return null; // wait a frame, otherwise SpawnStartPosition will fail because GameObject.Find("StartPosition..") will return null
			
		// Start positions must exist before the car spawners look them up by name.
		SpawnStartPositions();
			
		SpawnPlayerCar();
	    
	 	SpawnAICars();
	 	
		// Back from a pit stop, the kept race controller goes on with the race, with no intro.
		RaceControllerBase keptRaceController = (RaceControllerBase)FindObjectOfType(typeof(RaceControllerBase));
		if (keptRaceController) {
			raceController = keptRaceController;
			Destroy(ContinueScreen);
			yield break;
		}
		
		raceIntro = (RaceIntroBase)Instantiate(circuitRaceInfo[currentRaceIndex].raceIntro,new Vector3(0.5f, 0.5f, 0.5f),Quaternion.identity);
		// Held inactive until the race controller is configured, then switched to Startup below.
		raceIntro.introState = IntroState.Inactive;
		
		raceController = (RaceControllerBase)Instantiate(circuitRaceInfo[currentRaceIndex].raceController,new Vector3(0.5f, 0.5f, 0.5f),Quaternion.identity);
		raceController.raceState = RaceState.Inactive;
		raceController.raceType = circuitRaceInfo[currentRaceIndex].raceType;
		raceController.startType = circuitRaceInfo[currentRaceIndex].startType;
		raceController.totalLaps = circuitRaceInfo[currentRaceIndex].numberOfLaps;
		raceController.timeLimit = circuitRaceInfo[currentRaceIndex].timeLimit;
		
		raceIntro.introState = IntroState.Startup;
		Debug.Log("HandleRaceLoaded Finished");
	}

	/// <summary>
	/// Destroys the intro and starts the race controller's countdown.
	/// </summary>
	public virtual void HandleRaceIntroFinished() {
		
		Debug.Log("HandleRaceIntroFinished");
		
		Destroy(raceIntro.gameObject);
		raceController.raceState = RaceState.Countdown;

	}

	public virtual void HandleRaceFinished() {
		Debug.Log("HandleRaceFinished");
		raceOutro = (RaceOutroBase)Instantiate(circuitRaceInfo[currentRaceIndex].raceOutro,new Vector3(0.5f, 0.5f, 0.5f),Quaternion.identity);
		raceOutro.outroState = OutroState.Startup;
	}

	public virtual void HandleRaceOutroFinished() {
		
		Debug.Log("HandleRaceOutroFinished");
		
		// Read before the controller is destroyed.
		bool raceSuccess = raceController.GetRaceSuccess();
		
		Destroy(raceController.gameObject);
		Destroy(raceOutro.gameObject);
		
		UnlockController unlockController = (UnlockController)FindObjectOfType(typeof(UnlockController));
		// Finishing race 0 marks the tutorial done whether it was won or lost.
		if(currentRaceIndex == 0)
			SetTutorialFinished(true);
		
		// Only a win unlocks items and advances the index. A lost tutorial leaves the index at 0,
		// so LoadGarage reloads the tutorial race.
		if(raceSuccess) {
			unlockController.UnlockItems(currentRaceIndex);
			currentRaceIndex++;
		}
		
		SaveRaceProgress();
		
		LoadGarage();
	}

	public virtual void LoadRaceProgress() {
		
		// Same clamp as LoadNextRace: without the tutorial the index is 0, otherwise a saved value
		// outside 1 to Length-1 becomes 1.
		currentRaceIndex = PlayerPrefs.GetInt( "CurrentRaceIndex" );
		
		if(!TutorialFinished())
			currentRaceIndex = 0;
		else if(currentRaceIndex < 1 || currentRaceIndex >= circuitRaceInfo.Length)
			currentRaceIndex = 1;
	}

	public virtual void SaveRaceProgress() {	
		// MaxRaceIndex only grows: saved 3 with current 2 stays 3, and a saved 0 counts as unset
		// and takes the current value.
		int savedRaceIndex = PlayerPrefs.GetInt("MaxRaceIndex");
		if(savedRaceIndex == 0 || currentRaceIndex > savedRaceIndex)
			PlayerPrefs.SetInt("MaxRaceIndex", currentRaceIndex);

		PlayerPrefs.SetInt( "CurrentRaceIndex", currentRaceIndex );
	}

	public virtual UnityScript.Lang.Array GetAvailableTracks()
	{
		UnityScript.Lang.Array availableTracks = new UnityScript.Lang.Array();
		
		// Lists the current index down to 1 and excludes 0: index 3 gives 3, 2, 1, and index 0
		// gives an empty list.
		for(int raceIndex = currentRaceIndex; raceIndex > 0; raceIndex--)
		{
			availableTracks.Add(raceIndex);
		}
		
	    return availableTracks;
	}

	public virtual void SetFaceBookLike()
	{
	    if( PlayerPrefs.GetString("FaceBookLike").Length == 0 )
	        PlayerPrefs.SetString("FaceBookLike","I like Selrelio");
	    
	    Application.OpenURL( "http://www.facebook.com/ExampleRacingPage" );
	}

	public virtual void LoadGarage()
	{
		Debug.Log("LoadGarage");
		ShowLoadingScreen(true);
		// From a regular race this loads scene 1. At index 0 it skips the garage, stores the
		// tutorial car as the selection and loads the tutorial race directly.
		if(currentRaceIndex > 0)
			Application.LoadLevel(1);
		else {
			//This is the tutorial - We know they want the race car.
			PlayerPrefs.SetString("SelectedCarPrefab", tutorialCar.name);
			PlayerPrefs.SetInt("SelectedCarIndex", 0);
			playerCarPrefab = tutorialCar;
			Application.LoadLevel(circuitRaceInfo[currentRaceIndex].sceneName);
		}
	}

	public virtual void HandleGarageLoaded()
	{	
	    cachedTutorialFinished = TutorialFinished();
	}

	public virtual void LoadMainMenu()
	{
		Debug.Log("LoadMainMenu");
		ShowLoadingScreen(true);
		Application.LoadLevel(0);
	}

	public virtual void HandleMainMenuLoaded()
	{	
	}

	public virtual void Update()
	{
		// Runs once per run, since playVid is static and cleared here.
		if(playVid)
		{
			playVid = false;
			StartCoroutine(StartVideo());
		}
	}
				
	public virtual IEnumerator StartVideo()
	{
		// Music starts one second after the first Update.
		yield return new WaitForSeconds(1);
		
		Debug.Log("AfterWaiting - Playing Music");
		if(MainMusic)MainMusic.Play();
	}

	public virtual void Awake() {
	}

	public virtual void Start() {
		Debug.Log("GameController - Start");
		
		// A second controller arriving with a newly loaded scene destroys itself, so the first one
		// and its progress stay in charge.
		if(FindObjectsOfType(typeof(GameController)).Length > 1) {
			Debug.Log("Found multiple game controllers - Destroying this one.");
			Destroy(this.gameObject);
			this.enabled = false;
		} else {
			
			DontDestroyOnLoad(this);
			
			// Load CurrentRaceIndex
			LoadRaceProgress();
	    	cachedTutorialFinished = TutorialFinished();
		}
	}

	/// <summary>
	/// Stored as 1 or 0 in PlayerPrefs.
	/// </summary>
	public virtual void SetTutorialFinished(bool newValue) {

		PlayerPrefs.SetInt("TutorialFinished", newValue ? 1 : 0);
	}

	public virtual bool TutorialFinished() {
		
		// Anything other than 1, including a missing key read as 0, counts as not finished.
		int returnValue = PlayerPrefs.GetInt("TutorialFinished");
		
		return returnValue == 1;
	}

	public virtual void OnGUI()
	{
	}
}
