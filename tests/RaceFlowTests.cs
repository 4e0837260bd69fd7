/*
 * These tests play races from load through intro and countdown to running, then the outro and the
 * garage, using ToRunning and ToEnd. They press the race's on-screen buttons and check time scale,
 * audio pause, weather, tire friction, and which level and race controller exist. Several tests
 * follow the race controller across level loads: a pit stop keeps it alive in the garage and
 * brings it back on continue, while other loads destroy it. Assert.True and Assert.False on Unity
 * objects use UnityEngine.Object's bool conversion, which turns false once the object is
 * destroyed.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RaceFlowTests : GameTest
{
	[Fact]
	public void RaceButtonsPauseSwitchCameraWeatherTiresAndRestart()
	{
		ToRunning(0);
		RaceControllerBase race = Race;
		Assert.Same(race, Get<UIButton>("PitStopButton").scriptWithMethodToInvoke);
		// Pausing sets timeScale to 0 and pauses audio. Race 0's pause screen has no GarageButton,
		// while race 1's does, as the next test uses.
		Play.Tap("PauseButton");
		Assert.Equal(0, Time.timeScale);
		Assert.True(AudioListener.pause);
		Assert.True(Object("PauseScreen"));
		Assert.False(Object("GarageButton"));
		Play.Tap("PauseButton");
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.False(Object("PauseScreen"));

		SwitchCamera cameras = Get<SwitchCamera>("Main Camera");
		// The camera button switches to the bumper camera, and the C key switches back to the
		// follow camera on the next frame.
		Play.Tap("CameraButton");
		Assert.True(cameras.BumperCamScript.enabled && !cameras.FollowCamScript.enabled);
		Input.SetKey(KeyCode.C, true);
		Play.Frame();
		Assert.True(cameras.FollowCamScript.enabled && !cameras.BumperCamScript.enabled);

		// Rain is switched on by the track state button. The tire button then puts the player on
		// rain tires, so forward stiffness is 0.95 - 0.025 = 0.925, the same value a rain tire
		// gets in rain in the car-part test.
		Play.Tap("TrackStateButton");
		Assert.Equal(TrackCondition.Rain, race.trackCondition);
		Assert.True(Get<ParticleEmitter>("FX_RainLightDrops").emit);
		Play.Tap("TireStateButton");
		WheelSkid skid = (WheelSkid)Player.GetComponentInChildren(typeof(WheelSkid));
		Assert.Equal(0.95f - 0.025f, skid.wheelCollider.forwardFriction.stiffness, 3);
		Play.Tap("TrackStateButton");
		Assert.Equal(TrackCondition.Normal, race.trackCondition);
		Assert.False(Get<ParticleEmitter>("FX_RainLightDrops").emit);

		Play.Tap("PauseButton");
		// Restart reloads Track1a with time and audio running again. The old controller is
		// destroyed, and the new one starts Inactive.
		Play.Tap("RestartButton");
		Play.Frames(3);
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.False(race);
		Assert.Equal(RaceState.Inactive, Race.raceState);
		Assert.Equal("Track1a", Application.loadedLevelName);
	}

	[Fact]
	public void GarageButtonLeavesTheRaceForTheGarage()
	{
		Progress(1, 1, 0);
		ToRunning(1);
		Play.Tap("PauseButton");
		Play.Tap("GarageButton");
		Play.Frames(3);
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.Equal("Garage", Application.loadedLevelName);
		Assert.False(Race);
	}

	[Fact]
	public void WeatherChallengeBringsRainThenRainTiresForTheAI()
	{
		// In the weather challenge the tire button stays hidden until rain begins. Rain begins
		// once the leader reaches waypoint 107, and 106 is not enough.
		Progress(4, 4, 0);
		RaceControllerBase race = ToRunning(4);
		Assert.True(Get<UIStateToggleBtn>("TireStateButton").IsHidden());
		Car_Base leader = race.cars[0];
		leader.SetCurrentWaypoint(106);
		Play.Frames(2);
		Assert.Equal(TrackCondition.Normal, race.trackCondition);
		leader.SetCurrentWaypoint(107);
		Play.Frames(2);
		Assert.Equal(TrackCondition.Rain, race.trackCondition);
		Assert.False(Get<UIStateToggleBtn>("TireStateButton").IsHidden());
		Assert.Equal("Tap the Tire button\nto switch to rain tires", race.guiText.text);

		// Moving the leader onto the last waypoint and then setting car 0 to waypoint 4 is what
		// triggers the AI switch. Only after that does the log show the switched AI tires.
		foreach (Car_Base car in race.cars)
			car.SetCurrentWaypoint(Levels.WaypointCount - 1);
		leader.transform.position = leader.GetCurrentWaypointPosition();
		Play.Frames(2);
		Assert.DoesNotContain("Switched AI Tires", log.ToString());
		race.cars[0].SetCurrentWaypoint(4);
		Play.Frames(2);
		Assert.Contains("Switched AI Tires", log.ToString());
		WheelSkid aiWheel = (WheelSkid)FindAll<Car_AI>()[0].GetComponentInChildren(typeof(WheelSkid));
		WheelSkid playerWheel = (WheelSkid)Player.GetComponentInChildren(typeof(WheelSkid));
		// The AI wheel reads 0.925, a rain tire in rain. The player never tapped the tire button,
		// so the player's wheel reads 0.6, a dry tire in rain.
		Assert.Equal(0.95f - 0.025f, aiWheel.wheelCollider.forwardFriction.stiffness, 3);
		Assert.Equal(0.6f, playerWheel.wheelCollider.forwardFriction.stiffness, 3);
	}

	[Fact]
	public void PitStopGoesToTheGarageAndTheRaceGoesOnToItsEnd()
	{
		Progress(1, 1, 0);
		RaceControllerBase race = ToRunning(1);
		Car_Player player = Player;
		// The player is put on the last waypoint so the race moves it onto lap 2 before the pit
		// stop.
		player.SetCurrentWaypoint(Levels.WaypointCount - 1);
		player.transform.position = player.GetCurrentWaypointPosition();
		Play.Frames(100);
		Play.Tap("PitStopButton");
		Play.Frames(2);
		Assert.Equal("Garage", Application.loadedLevelName);
		// The pit stop loads the garage but keeps the race controller, in the PitStopRunning
		// state, with one saved entry for each of the four cars. The player is car 4.
		Assert.True(race);
		Assert.Equal(RaceState.PitStopRunning, race.raceState);
		Assert.Equal(4, race.savedCars.Length);
		SavedCarValues playerSaved = race.savedCars.Single(s => s.carNumber == 4);

		Play.Tap("ContinueButton");
		// Continuing must reload Track1b and resume within 10 frames with the same controller. It
		// rewires the pit stop button to it and puts the player back within 1 unit of its saved
		// position and waypoint.
		Assert.True(Play.Until(() => race.raceState == RaceState.Running, 10));
		Assert.Equal("Track1b", Application.loadedLevelName);
		Assert.Same(race, Race);
		Assert.Same(race, Get<UIButton>("PitStopButton").scriptWithMethodToInvoke);
		player = Player;
		Assert.True((player.transform.position - playerSaved.carPosition).magnitude < 1);
		Assert.Equal(playerSaved.carCurrentWaypoint, player.GetCurrentWaypoint());
		Assert.True(player.enabled && player.showSpeed);
		Assert.False(Object("ContinueScreen"));
		Play.Frame();
		// Back on the lap it left on, with the pause screen at hand.
		Assert.True(OnScreen("Lap 2/2"));
		Assert.All(race.cars, car => Assert.Equal(race.savedCars.Single(s => s.carNumber == car.carNumber).carCurrentLap, car.GetCurrentLap()));
		Play.Tap("PauseButton");
		Assert.True(Object("PauseScreen/RestartButton"));
		Play.Tap("PauseButton");
		// Engine.Frame runs one frame directly, so a single frame with the pedal pressed is enough
		// to set the brake to 1.
		Get<UIPedal>("BrakePedal").Press();
		Engine.Frame();
		Assert.Equal(1, player.inputParams.brake);
		Get<UIPedal>("BrakePedal").Release();

		// The player finishes on lap 3, having completed both laps. ToEnd then returns to the
		// garage and the controller is destroyed. Any finish scores at least the 1000 base.
		Assert.True(Play.Until(() => race.raceState == RaceState.Finish, 1500));
		Assert.Equal(3, player.GetCurrentLap());
		ToEnd();
		Assert.Equal("Garage", Application.loadedLevelName);
		Assert.False(race);
		Assert.True(Game.GetTotalCredits() >= 1000);
	}

	// After a pit stop, a race picked in its garage, a restart and the pause screen's garage button
	// each let the kept controller go, and the race loads get their own; with no race in progress
	// the garage's continue button loads Blank, which runs no race.
	[Fact]
	public void OtherLoadsAfterAPitStopLetItsControllerGoAndBlankRunsNoRace()
	{
		// The first load after the pit stop is a new race picked in the garage. It must destroy
		// the kept controller and run its own race.
		Progress(1, 1, 0);
		RaceControllerBase kept = ToRunning(1);
		Play.Tap("PitStopButton");
		Play.Frames(2);
		Play.Tap("RacePanelButton");
		Play.Tap("RaceOption1");
		Play.Tap("GoRaceButton");
		ThroughIntro();
		Assert.True(Play.Until(() => Race && Race.raceState == RaceState.Running, 400));
		Assert.False(kept);

		// For each button, a fresh pit stop and continue makes the running controller the kept
		// one, and pressing the button must then destroy it. Restart also plays its new race up to
		// running, so the next round can pit again.
		foreach (string button in new[] { "RestartButton", "GarageButton" }) {
			kept = Race;
			Play.Frame();
			Play.Tap("PitStopButton");
			Play.Frames(2);
			Play.Tap("ContinueButton");
			Play.Until(() => kept.raceState == RaceState.Running, 10);
			Play.Frame();
			Play.Tap("PauseButton");
			Play.Tap(button);
			Play.Frames(3);
			Assert.False(kept);
			if (button == "RestartButton") {
				ThroughIntro();
				Assert.True(Play.Until(() => Race && Race.raceState == RaceState.Running, 400));
			}
		}
		Assert.Equal("Garage", Application.loadedLevelName);
		// After the garage button there is no race in progress, so Continue in the garage loads
		// Blank.
		Play.Tap("ContinueButton");
		Play.Frames(3);
		Assert.Equal("Blank", Application.loadedLevelName);
	}

	[Fact]
	public void TutorialEndsWithScoreUnlockPagesAndTheGarage()
	{
		Boot();
		UnlockController unlocks = Find<UnlockController>();
		// Three extra items unlocked at race 0 make seven unlocks in all, enough to spread over
		// two pages.
		unlocks.unlockableItems = unlocks.unlockableItems.Concat(new[] { "Spoiler", "Skirt", "Mirror" }.Select(name => {
			UnlockableItem item = new UnlockableItem();
			item.objectName = item.friendlyName = name;
			item.raceNumberUnlocked = 0;
			return item;
		})).ToArray();
		Play.Tap("PlayButton");
		Play.Frames(3);
		Assert.Equal("Track1a", Application.loadedLevelName);
		Assert.Equal("PlayerCar1(Clone)", Player.name);
		Play.Until(() => Get<UIButton>("ContinueButton").Text == "Tap to continue", 400);
		Play.Tap("ContinueButton");
		// The intro's object is destroyed when it ends, so the loop taps until the object is gone
		// rather than checking its state.
		while (Find<RaceIntroBase>())
			Play.TapScreen();
		RaceControllerBase race = Race;
		Assert.True(Play.Until(() => race.raceState == RaceState.Finish, 3000));
		Assert.Equal(2, Player.GetCurrentLap());
		Play.Until(() => Find<RaceOutroBase>() && Find<RaceOutroBase>().outroState == OutroState.WaitForTap, 100);
		int position = race.GetPlayerFinishPosition();
		// The score is 1000 plus 1000 for each place ahead of fourth, for example 4000 for first,
		// and it becomes the whole credit total.
		int score = 1000 + 1000 * Mathf.Max(0, 4 - position);
		Assert.True(OnScreen("Success!\n\nYou finished " + race.positionNames[position - 1] + ".\nScore: " + score));
		Assert.Equal(score, Game.GetTotalCredits());
		Assert.True(PlayerPrefs.GetFloat("Tutorial_RaceTime") > 0);
		Play.TapScreen();
		Assert.True(OnScreen("See you at the garage."));
		Play.TapScreen();
		// Each unlock page lists up to four items, so the seven unlocks show as four and then
		// three.
		Assert.True(OnScreen("You have unlocked these items:\n    Carbon Wing\n    Vented Hood\n    Quavevex LE Sport\n    Spoiler"));
		Play.TapScreen();
		Assert.True(OnScreen("You have unlocked these items:\n    Skirt\n    Mirror"));
		// The last tap ends the outro once, even when a long frame ends its wait.
		Play.TapScreen();
		Play.Frames(10);
		// A single 0.5 s frame is long enough to end any wait the outro still has. The log must
		// still show only one outro-finished handler.
		Engine.frameTime = 0.5f;
		Play.Frame();
		Engine.frameTime = 0.02f;
		Play.Frames(3);
		Assert.Single(Regex.Matches(log.ToString(), "HandleRaceOutroFinished"));
		Assert.Equal("Garage", Application.loadedLevelName);
		Assert.True(Game.TutorialFinished());
		// Finishing the tutorial saves race 1 as both current and maximum. It also opens Airfoil1
		// for purchase while Airfoil2 stays locked.
		Assert.Equal(1, PlayerPrefs.GetInt("CurrentRaceIndex"));
		Assert.Equal(1, PlayerPrefs.GetInt("MaxRaceIndex"));
		Assert.Equal(LockState.AvailableForPurchase, unlocks.GetItemState("Airfoil1"));
		Assert.Equal(LockState.Locked, unlocks.GetItemState("Airfoil2"));
	}

	[Fact]
	public void RaceEndsAfterTheLastLapOrTwiceTheTimeLimitAndSucceedsByType()
	{
		Progress(2, 2, 0);
		RaceControllerBase race = ToRunning(2);
		// With the player's script off, the race only ends on the time limit. Race 2's limit is 25
		// s, and the race runs until twice that.
		Player.enabled = false;
		// At 0.02 s a frame, 2490 frames are 49.8 s, so the race is still running. Twenty more
		// frames pass 50 s, and the race time is recorded as 50.
		Play.Frames(2490);
		Assert.Equal(RaceState.Running, race.raceState);
		Play.Frames(20);
		Assert.NotEqual(RaceState.Running, race.raceState);
		Assert.Equal(50, race.GetRaceTime(), 0);

		// Success is checked by hand on set times. Finishing in 25 s beats the clock and 25.5 s
		// does not. Pass Them All succeeds only in first place, and the weather challenge succeeds
		// here in any case.
		race.raceStartTime = 0;
		race.raceEndTime = 25;
		race.CheckForSuccess();
		Assert.True(race.GetRaceSuccess());
		race.raceEndTime = 25.5f;
		race.CheckForSuccess();
		Assert.False(race.GetRaceSuccess());
		race.raceType = RaceType.PassThemAll;
		race.CheckForSuccess();
		Assert.Equal(race.GetPlayerFinishPosition() == 1, race.GetRaceSuccess());
		race.raceType = RaceType.WeatherChallenge;
		race.CheckForSuccess();
		Assert.True(race.GetRaceSuccess());
	}
}
