using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's levels from a fresh prefs file, with the log captured.
public abstract class GameTest : IDisposable
{
	protected readonly string prefsFile = Path.GetTempFileName();
	readonly TextWriter console = Console.Out;
	protected readonly StringWriter log = new StringWriter();

	protected GameTest()
	{
		File.Delete(prefsFile);
		Console.SetOut(log);
		Play.quiet = true;
		GameController.playVid = true;
		AudioListener.pause = false;
		Application.platform = RuntimePlatform.LinuxPlayer;
		PlayerPrefs.Open(prefsFile);
		Levels.Register();
	}

	public void Dispose()
	{
		Console.SetOut(console);
		File.Delete(prefsFile);
		// No script threw while the test played.
		Assert.Empty(Engine.errors);
	}

	protected static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }
	protected static T[] FindAll<T>() where T : UnityEngine.Object { return (T[])UnityEngine.Object.FindObjectsOfType(typeof(T)); }
	protected static GameController Game { get { return Find<GameController>(); } }
	protected static RaceControllerBase Race { get { return Find<RaceControllerBase>(); } }
	protected static Car_Player Player { get { return Find<Car_Player>(); } }
	protected static GameObject Object(string path) { return GameObject.Find(path); }
	protected static T Get<T>(string path) where T : Component { return (T)Object(path).GetComponent(typeof(T)); }
	protected static bool OnScreen(string text) { return GUI.drawn.Any(d => d.Value.Contains(text)); }

	protected static void Progress(int raceIndex, int maxRaceIndex, int credits)
	{
		PlayerPrefs.SetInt("TutorialFinished", 1);
		PlayerPrefs.SetInt("CurrentRaceIndex", raceIndex);
		PlayerPrefs.SetInt("MaxRaceIndex", maxRaceIndex);
		PlayerPrefs.SetInt("CreditsTotal", credits);
	}

	protected static void Boot()
	{
		Engine.LoadLevel(0);
		Play.Frames(3);
	}

	protected static GarageController ToGarage()
	{
		Boot();
		Game.LoadGarage();
		Play.Frames(3);
		return Find<GarageController>();
	}

	// Loads a race and plays it to the end of the intro, waiting for the tap to continue.
	protected static void ToCountdown(int index)
	{
		Boot();
		Game.LoadRace(Levels.playerCars[0], index);
		ThroughIntro();
	}

	// From a race level's load: the tap to continue once it is offered, then a tap a page.
	protected static void ThroughIntro()
	{
		Play.Until(() => Object("ContinueButton") && Get<UIButton>("ContinueButton").Text == "Tap to continue", 400);
		Play.Tap("ContinueButton");
		while (Find<RaceIntroBase>() && Find<RaceIntroBase>().introState != IntroState.Inactive)
			Play.TapScreen();
	}

	protected static RaceControllerBase ToRunning(int index)
	{
		ToCountdown(index);
		Play.Until(() => Race.raceState == RaceState.Running, 400);
		// The race buttons show from the next frame.
		Play.Frame();
		return Race;
	}

	// Plays the race from where it is to the garage: its end, then a tap for each result page.
	protected static void ToEnd()
	{
		Assert.True(Play.Until(() => Find<RaceOutroBase>(), 20000));
		while (Application.loadedLevel >= 2)
			Play.TapScreen();
		Play.Frames(3);
	}
}
