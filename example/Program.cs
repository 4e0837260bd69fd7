// The start: plays the game through its levels as a player would, with simulated frames.
// Usage: dotnet run --project example [prefs-file]   (without a file, a fresh one is used)
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string prefs = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "racing-example-prefs.json");
		if (args.Length == 0)
			File.Delete(prefs);
		Play.Start(prefs);
		Play.Frames(60);

		Play.Step("Main menu: Play");
		Play.Tap("PlayButton");
		// Until the tutorial is finished, Play leads to the tutorial race; then to the garage.
		if (Application.loadedLevel >= 2)
			Play.Race();

		Play.Step("Garage: customize the airfoil and buy the carbon wing");
		Play.Tap("CustomizePanelButton");
		Play.Tap("SelectAirfoil");
		Play.Tap(Play.Garage().selectionListItems[1].transform.Find("CostButton").gameObject);
		Play.Tap("BuyButton");
		Play.Step("Garage: paint the car");
		Play.Tap("SelectPaint");
		Play.Tap(Play.Garage().selectionListItems[2].gameObject);
		Play.Step("Garage: choose the wet tire");
		Play.Tap("SelectTires");
		Play.Tap(Play.Garage().tireListItems[2].transform.Find("TireButton").gameObject);
		Play.Tap("BuyButton");
		Play.Step("Garage: pick race 1");
		Play.Tap("RacePanelButton");
		Play.Tap("RaceOption1");
		Play.Tap("GoRaceButton");
		Play.Race();

		Play.Step("Back in the garage: " + PlayerPrefs.GetInt("CreditsTotal") + " credits won, " + PlayerPrefs.GetInt("CreditsSpent") + " spent, next race " + PlayerPrefs.GetInt("CurrentRaceIndex"));
		return Engine.errors.Count == 0 ? 0 : 1;
	}
}

// What a player does: taps controls, drives the car and reads the screen.
public static class Play
{
	public static bool quiet;

	public static void Start(string prefsFile)
	{
		PlayerPrefs.Open(prefsFile);
		Levels.Register();
		Engine.LoadLevel(0);
	}

	public static void Step(string text)
	{
		if (!quiet)
			Console.WriteLine("== " + text);
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Frame();
	}

	// A frame with the player at the wheel: throttle on, steering toward the next waypoint, and
	// what is on screen printed once a second of a race.
	public static void Frame()
	{
		Car_Player car = (Car_Player)UnityEngine.Object.FindObjectOfType(typeof(Car_Player));
		if (car && car.enabled && car.waypoints != null) {
			Vector3 target = car.transform.InverseTransformPoint(car.GetCurrentWaypointPosition());
			Input.SetAxis("Horizontal", target.magnitude > 0 ? Mathf.Clamp(2 * target.x / target.magnitude, -1, 1) : 0);
			Input.SetAxis("Vertical", 1);
		}
		Engine.Frame();
		if (!quiet && car && Time.frameCount % 50 == 0 && GUI.drawn.Count > 0)
			Console.WriteLine("   [screen] " + string.Join(" | ", GUI.drawn.Select(d => d.Value).Where(t => t.Length > 0)));
	}

	public static T Find<T>(string path) where T : Component
	{
		GameObject go = GameObject.Find(path);
		if (!go)
			throw new InvalidOperationException("No " + path + " on screen");
		return (T)go.GetComponent(typeof(T));
	}

	public static GarageController Garage()
	{
		return (GarageController)UnityEngine.Object.FindObjectOfType(typeof(GarageController));
	}

	// A tap on a control, then frames for its handler to run.
	public static void Tap(string path)
	{
		Tap(Find<Transform>(path).gameObject);
	}

	public static void Tap(GameObject control)
	{
		((AutoSpriteControlBase)control.GetComponent(typeof(AutoSpriteControlBase))).Tap();
		Frames(2);
	}

	// A tap anywhere on the screen: the mouse goes down one frame and up the next.
	public static void TapScreen()
	{
		Input.SetMouse(0, true, new Vector3(240, 160, 0));
		Frame();
		Input.SetMouse(0, false, new Vector3(240, 160, 0));
		Frames(2);
	}

	public static bool Until(Func<bool> condition, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !condition(); i++)
			Frame();
		return condition();
	}

	// The race's buttons, each tapped and what it did printed; the track and tire buttons show on
	// Track1a only.
	public static void RaceButtons(RaceControllerBase race)
	{
		SwitchCamera cameras = Find<SwitchCamera>("Main Camera");
		Tap("CameraButton");
		Step("Camera button: bumper camera " + cameras.BumperCamScript.enabled);
		Tap("CameraButton");
		Tap("PauseButton");
		Step("Pause button: time scale " + Time.timeScale + ", pause screen " + (bool)GameObject.Find("PauseScreen"));
		Tap("PauseButton");
		Tap("TrackStateButton");
		Step("Track button: " + race.trackCondition);
		Tap("TireStateButton");
		Tap("TrackStateButton");
		Step("Track button: " + race.trackCondition);
		Car_Player car = (Car_Player)UnityEngine.Object.FindObjectOfType(typeof(Car_Player));
		UIPedal brake = Find<UIPedal>("BrakePedal");
		brake.Press();
		Frame();
		Step("Brake pedal pressed: brake " + car.inputParams.brake);
		brake.Release();
		Frame();
	}

	// From a race level's load to the garage: continue, intro pages, the race, the result pages.
	public static void Race()
	{
		Until(() => Application.loadedLevel >= 2, 10);
		Step("Race on " + Application.loadedLevelName);
		Until(() => GameObject.Find("ContinueButton") && Find<UIButton>("ContinueButton").Text == "Tap to continue", 400);
		Tap("ContinueButton");
		RaceIntroBase intro = (RaceIntroBase)UnityEngine.Object.FindObjectOfType(typeof(RaceIntroBase));
		while (intro && intro.introState != IntroState.Inactive)
			TapScreen();
		Step("Countdown");
		RaceControllerBase race = (RaceControllerBase)UnityEngine.Object.FindObjectOfType(typeof(RaceControllerBase));
		Until(() => race.raceState == RaceState.Running, 400);
		Step("Racing " + race.totalLaps + " lap(s)");
		Frames(100);
		RaceButtons(race);
		Until(() => UnityEngine.Object.FindObjectOfType(typeof(RaceOutroBase)), 20000);
		Step("Skid marks drawn: " + Find<MeshFilter>("Skidmarks").mesh.triangles.Length / 6 + " sections");
		Step("Results");
		Until(() => ((RaceOutroBase)UnityEngine.Object.FindObjectOfType(typeof(RaceOutroBase))).outroState == OutroState.WaitForTap, 100);
		foreach (var label in GUI.drawn)
			Step(label.Value);
		while (Application.loadedLevel >= 2) {
			TapScreen();
			RaceOutroBase outro = (RaceOutroBase)UnityEngine.Object.FindObjectOfType(typeof(RaceOutroBase));
			if (outro && outro.outroState == OutroState.WaitForTap)
				Frames(1);
		}
		Frames(5);
	}
}
