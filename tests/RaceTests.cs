/*
 * These tests check the race level's parts: spawning and intro, start types, player and AI input,
 * car parts, skidmarks, crash sounds, the HUD, car order and tire friction. Most begin with
 * Progress and ToRunning so a race is live. They then set waypoints, positions, input axes or
 * frame times directly and call FixedUpdate, Update, GetInput or similar by hand to read one
 * step's result.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : GameTest
{
	[Fact]
	public void RaceLoadSpawnsTheCarsAndWaitsForTheTap()
	{
		Progress(1, 1, 0);
		Boot();
		AdjustableCarProperties firstAI = new AdjustableCarProperties();
		firstAI.TopSpeedMPH = 120;
		firstAI.EngineTorque = 300;
		firstAI.Drag = 0.1f;
		// Only the first AI entry is given, and its top speed, torque and drag are what the first
		// AI car should pick up.
		Game.circuitRaceInfo[1].aiCarProperties = new[] { firstAI };
		Game.LoadRace(Levels.playerCars[1], 1);
		// The loading screen and the quip text exist as soon as LoadRace returns, before any frame
		// runs. The saved quip must be one of that text's lines.
		Assert.True(Object("LoadingScreen(Clone)"));
		DialogBlurb quips = Get<DialogBlurb>("SelrelioText(Clone)");
		Play.Frames(3);
		Assert.Equal("Track1b", Application.loadedLevelName);
		Assert.Contains(PlayerPrefs.GetString("SelrelioQuip"), quips.selrelioDialog);
		Car_Player player = Player;
		Assert.Equal("PlayerCar2(Clone)", player.name);
		// The player takes StartPosition4 and car number 4, and the follow camera targets its
		// transform.
		Assert.Equal(Object("StartPosition4").transform.position, player.transform.position);
		Assert.Equal(4, player.carNumber);
		Assert.Equal(90, player.TopSpeedMPH);
		Assert.Same(player.transform, Get<SwitchCamera>("Main Camera").FollowCamScript.target);
		Car_AI[] ai = FindAll<Car_AI>();
		Assert.Equal(3, ai.Select(car => car.name).Distinct().Count());
		// The first AI car takes the race's properties, the others keep their prefab's; each adds a
		// torque bonus.
		Assert.All(ai, car => Assert.InRange(car.EngineTorque, car.name.EndsWith("0") ? 300 : 200, car.name.EndsWith("0") ? 305 : 205));
		Car_AI first = ai.Single(car => car.name.EndsWith("0"));
		Assert.Equal(new[] { 120, 0.1f }, new[] { first.TopSpeedMPH, first.Drag });
		RaceControllerBase race = Race;
		Assert.Equal("Race1", race.raceName);
		Assert.Equal(2, race.totalLaps);
		Assert.Equal(RaceState.Inactive, race.raceState);
		Assert.Equal(IntroState.Startup, Find<RaceIntroBase>().introState);

		// The continue button shows its preparing text first and offers the tap within 250 frames.
		// Tapping it hides the continue screen and sets the intro to wait for page taps.
		Assert.Equal("Preparing the race track...", Get<UIButton>("ContinueButton").Text);
		Play.Frames(250);
		Assert.Equal("Tap to continue", Get<UIButton>("ContinueButton").Text);
		Play.Tap("ContinueButton");
		Assert.False(Object("ContinueScreen"));
		Assert.Equal(IntroState.WaitForTap, Find<RaceIntroBase>().introState);
	}

	[Fact]
	public void IntroPlacesTheCameraAndTurnsOnePageATap()
	{
		Progress(2, 2, 0);
		Boot();
		Game.LoadRace(Levels.playerCars[0], 2);
		Play.Frames(3);
		// Race 2's intro starts with the camera 50 units up, pitched 90 degrees to look straight
		// down.
		Assert.Equal(new Vector3(0, 50, 0), Camera.main.transform.position);
		Assert.Equal(90, Camera.main.transform.eulerAngles.x, 3);
		Play.Frames(250);
		Play.Tap("ContinueButton");
		// The intro has two pages, one tap each. The second tap starts the countdown, removes the
		// intro and turns on the follow camera.
		Assert.True(OnScreen("Beat the clock: finish within 00:25:000."));
		Play.TapScreen();
		Assert.True(OnScreen("The clock starts at GO."));
		Assert.Equal(RaceState.Inactive, Race.raceState);
		Play.TapScreen();
		Assert.Equal(RaceState.Countdown, Race.raceState);
		Assert.False(Find<RaceIntroBase>());
		Assert.True(Get<SmoothFollow>("Main Camera").enabled);
	}

	[Fact]
	public void NormalStartHoldsTheCarsUntilGo()
	{
		Progress(1, 1, 0);
		ToCountdown(1);
		Play.Frames(2);
		// During the countdown each car is enabled but held by forceBraking, so the player's speed
		// stays near 0.
		Assert.All(FindAll<Car_Base>(), car => Assert.True(car.enabled && car.forceBraking));
		Play.Frames(160);
		Assert.True(Get<ParticleEmitter>("FX_Countdown03").emit);
		Assert.False(Get<ParticleEmitter>("FX_CountdownGO").emit);
		Assert.Equal("Countdown", Race.audio.lastPlayed.name);
		Assert.Equal(0, Player.currentSpeedMPH, 1);
		// At GO the brakes are released, the speed display turns on and lap 1 begins. The Game
		// component on the camera reads 0 frames.
		Play.Until(() => Race.raceState == RaceState.Running, 200);
		Assert.True(Get<ParticleEmitter>("FX_CountdownGO").emit);
		Assert.Equal("Go", Race.audio.lastPlayed.name);
		Assert.All(FindAll<Car_Base>(), car => Assert.False(car.forceBraking));
		Assert.True(Player.showSpeed);
		Assert.Equal(0, ((Game)Camera.main.GetComponent(typeof(Game))).totalframes);
		Assert.Equal(1, Race.currentLapNumber);
	}

	[Fact]
	public void RollingStartDrivesThePlayerCarByAIUntilGo()
	{
		Progress(3, 3, 0);
		ToCountdown(3);
		// Race 3 has a rolling start: the player's car is driven by AI and is already above 5 MPH
		// before GO, when control is handed back.
		Play.Frames(200);
		Assert.True(Player.aiControl);
		Assert.True(Player.currentSpeedMPH > 5);
		Play.Until(() => Race.raceState == RaceState.Running, 200);
		Assert.False(Player.aiControl);
		Play.Frame();
		Assert.True(OnScreen(" MPH"));
	}

	[Fact]
	public void PlayerCarFollowsKeysTiltAIAndPedals()
	{
		Progress(1, 1, 0);
		ToRunning(1);
		Car_Player player = Player;
		// With the keys, Vertical 1 gives full throttle.
		Input.SetAxis("Vertical", 1);
		Input.SetAxis("Horizontal", 0);
		Engine.Frames(100);
		Assert.Equal(1, player.inputParams.accel);
		Assert.True(player.currentSpeedMPH > 10);
		// Without Shift, the key back brakes fully instead.
		Input.SetAxis("Vertical", -1);
		Input.SetKey(KeyCode.LeftShift, true);
		Input.SetAxis("Horizontal", 1);
		Engine.Frames(3);
		// Shift with the key back drives backward at half strength.
		Assert.Equal(-0.5f, player.inputParams.accel);
		Assert.Equal(0, player.inputParams.brake);
		// Horizontal 1 gives a steer of 0.875 after three frames, not a full 1.
		Assert.Equal(0.875f, player.inputParams.steer, 3);
		Input.SetKey(KeyCode.LeftShift, false);
		Engine.Frame();
		Assert.Equal(1, player.inputParams.brake);

		// Under AI control the steer is the waypoint's sideways share of its local direction, x
		// divided by the distance.
		player.aiControl = true;
		Engine.Frame();
		Vector3 toWaypoint = player.transform.InverseTransformPoint(player.GetCurrentWaypointPosition());
		Assert.Equal(toWaypoint.x / toWaypoint.magnitude, player.inputParams.steer, 2);
		player.aiControl = false;

		// On Android: tilt steers, a held touch builds the brake up over a second, the pedals drive.
		Application.platform = RuntimePlatform.Android;
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		// In LandscapeLeft a tilt of +1 on y steers fully left (-1). A held touch brakes with no
		// throttle.
		Input.acceleration = new Vector3(0, 1, 0);
		Input.SetMouse(0, true, Vector3.zero);
		// At 0.02 s a frame, 25 frames are half a second and give a brake of 0.5. By 175 frames
		// the brake is 1 and the car has nearly stopped.
		Engine.Frames(25);
		Assert.Equal(-1, player.inputParams.steer, 3);
		Assert.Equal(0, player.inputParams.accel);
		Assert.Equal(0.5f, player.inputParams.brake, 2);
		Engine.Frames(150);
		Assert.Equal(1, player.inputParams.brake);
		Assert.True(player.currentSpeedMPH < 1);
		Input.SetMouse(0, false, Vector3.zero);
		Input.acceleration = Vector3.zero;

		// The brake is released first so that only the gas pedal acts.
		Get<UIPedal>("BrakePedal").Release();
		Get<UIPedal>("GasPedal").Press();
		Engine.Frames(100);
		Assert.Equal(1, player.inputParams.accel);
		Assert.True(player.currentSpeedMPH > 10);
		// A pedal's handler runs in the frame it is touched, after the car's Update.
		Get<UIPedal>("GasPedal").Release();
		Engine.Frames(2);
		Assert.Equal(0, player.inputParams.accel);
		WheelCollider[] wheels = player.GetComponentsInChildren(typeof(WheelCollider)).Cast<WheelCollider>().ToArray();
		// After the gas is released no wheel gets motor torque, so the speed can only hold or fall
		// while coasting.
		Assert.All(wheels, wheel => Assert.Equal(0, wheel.motorTorque));
		float coasting = player.currentSpeedMPH;
		Engine.Frames(50);
		Assert.True(player.currentSpeedMPH <= coasting);
		Get<UIPedal>("BrakePedal").Press();
		Engine.Frames(2);
		// The brake pedal puts the car's MaxBrakeTorque on every wheel.
		Assert.All(wheels, wheel => Assert.Equal(player.MaxBrakeTorque, wheel.brakeTorque));
	}

	[Fact]
	public void AICarsLapTheWaypointLoop()
	{
		Progress(1, 1, 0);
		ToRunning(1);
		Car_AI ai = FindAll<Car_AI>()[0];
		// The AI car must reach lap 2, past waypoint 10, within 2000 frames. It should be in a
		// forward gear at a speed between 40 MPH and its top speed.
		Assert.True(Play.Until(() => ai.GetCurrentLap() == 2 && ai.GetCurrentWaypoint() > 10, 2000));
		Assert.True(ai.CurrentGear > 0 && ai.EngineRPM > 0);
		Assert.InRange(ai.currentSpeedMPH, 40, ai.TopSpeedMPH);
		ai.debugDisplay = true;
		Engine.Frame();
		// The debug display shows the waypoint counted from 1, so index 10 shows as WP: 11.
		Assert.True(OnScreen("MPH: ") && OnScreen("Gear: ") && OnScreen("WP: " + (ai.currentWaypoint + 1)));
	}

	[Fact]
	public void AccelerationTypesSetThrottleAndBrakeInTurns()
	{
		Progress(1, 1, 0);
		ToRunning(1);
		Car_AI ai = FindAll<Car_AI>()[0];
		// The car turned so that its waypoint lies to its right.
		ai.SetCurrentWaypoint((ai.GetCurrentWaypoint() + 20) % Levels.WaypointCount);
		ai.transform.rotation = Quaternion.LookRotation(Vector3.Cross(ai.GetCurrentWaypointPosition() - ai.transform.position, Vector3.up), Vector3.up);
		// Each row is one acceleration type, 0 to 3, with its expected throttle and brake. Type 3
		// passes the 0.3 and 0.2 set just before through unchanged.
		float[,] expected = { { 0, 0 }, { 1, 0 }, { 0, 1 }, { 0.3f, 0.2f } };
		for (int type = 0; type < 4; type++) {
			ai.accelerationType = (AccelerationType)type;
			ai.SetAcceleration(0.3f);
			ai.SetBraking(0.2f);
			ai.GetInput();
			// Because the waypoint lies to the right, every type steers harder than TurnSteer.
			Assert.True(ai.inputParams.steer > ai.TurnSteer);
			Assert.Equal(expected[type, 0], ai.inputParams.accel);
			Assert.Equal(expected[type, 1], ai.inputParams.brake);
		}
		// forceBraking overrides the type with no throttle and full brake.
		ai.forceBraking = true;
		ai.GetInput();
		Assert.Equal(0, ai.inputParams.accel);
		Assert.Equal(1, ai.inputParams.brake);
	}

	[Fact]
	public void CarPartsActOnTheCarAndTheTrack()
	{
		Progress(1, 1, 0);
		ToRunning(1);
		Car_AI ai = FindAll<Car_AI>()[0];
		// At 10 units per second forward the wing computes a lift of 50.
		ai.rigidbody.velocity = new Vector3(0, 0, 10);
		Wing wing = (Wing)ai.GetComponentInChildren(typeof(Wing));
		wing.FixedUpdate();
		Assert.Equal(50, wing.lift, 3);
		// Lift is added once a fixed step: a frame between two steps adds none.
		Engine.Frame();
		Engine.frameTime = 0.01f;
		Engine.Frame();
		Assert.Equal(0, ai.rigidbody.force.y);
		Engine.frameTime = 0.02f;

		AntiRollBar bar = ai.GetComponents(typeof(AntiRollBar)).Cast<AntiRollBar>().First();
		// The left wheel lifted off the ground: only the right one is pushed, by half the travel.
		bar.WheelL.transform.localPosition += new Vector3(0, 0.2f, 0);
		// Only this one bar's push is measured, as the change in the force it adds.
		Vector3 before = ai.rigidbody.force;
		bar.FixedUpdate();
		Assert.Equal(0.5f * bar.AntiRoll, (ai.rigidbody.force - before).y, 1);

		// The front left rim hangs at full suspension below its lifted wheel, then rests on the ground.
		WheelAlignment rim = (WheelAlignment)ai.GetComponentInChildren(typeof(WheelAlignment));
		// The rim's collider radius is 0.35, so resting on the ground puts the rim at a height of
		// 0.35.
		Assert.Equal(0.35f, rim.CorrespondingCollider.radius, 3);
		rim.Update();
		Assert.Equal(0.7f - 0.3f, rim.transform.position.y, 3);
		bar.WheelL.transform.localPosition -= new Vector3(0, 0.2f, 0);
		rim.Update();
		Assert.Equal(0.35f, rim.transform.position.y, 3);

		WheelSkid skid = (WheelSkid)ai.GetComponentInChildren(typeof(WheelSkid));
		// In rain a dry tire's forward stiffness drops to 0.6. Fitting a rain tire raises it to
		// 0.925.
		Race.SetTrackCondition(TrackCondition.Rain);
		skid.Update();
		Assert.Equal(0.6f, skid.wheelCollider.forwardFriction.stiffness, 3);
		skid.SetTireType(TireType.Rain);
		skid.Update();
		Assert.Equal(0.925f, skid.wheelCollider.forwardFriction.stiffness, 3);

		// Sliding sideways at 12 units per second for five frames is enough to lay skidmark
		// triangles and emit smoke.
		for (int i = 0; i < 5; i++) {
			ai.rigidbody.velocity = ai.transform.right * 12;
			Engine.Frame();
		}
		Assert.NotEmpty(Get<MeshFilter>("Skidmarks").mesh.triangles);
		Assert.True(Get<ParticleEmitter>("Skidmarks/SkidSmoke").particleCount > 0);
	}

	[Fact]
	public void SkidmarksJoinEachSectionToItsLast()
	{
		Progress(1, 1, 0);
		ToRunning(1);
		Skidmarks skidmarks = Find<Skidmarks>();
		// The first mark has no previous section (-1). The second joins the first, and the third
		// starts alone. Section indices come back consecutive.
		int first = skidmarks.AddSkidMark(new Vector3(0, 0, 0), Vector3.up, 2, -1);
		int second = skidmarks.AddSkidMark(new Vector3(0, 0, 1), Vector3.up, 0.5f, first);
		skidmarks.AddSkidMark(new Vector3(5, 0, 0), Vector3.up, 1, -1);
		Assert.Equal(first + 1, second);
		skidmarks.LateUpdate();
		Mesh mesh = Get<MeshFilter>("Skidmarks").mesh;
		// Only the joined pair forms a strip, giving two triangles and six indices. The lone
		// sections add none.
		Assert.Equal(6, mesh.triangles.Length);
		// The intensity-2 section's edge vertices get alpha 1, and the 0.5 section's get 0.5.
		Assert.Equal(new[] { 1f, 1f, 0.5f, 0.5f }, mesh.colors.Select(c => c.a));
		Assert.Equal(skidmarks.markWidth, (mesh.vertices[0] - mesh.vertices[1]).magnitude, 3);
		// The two edge vertices of a section are markWidth apart, and the second section's edge
		// lies at z 1, where it was placed.
		Assert.Equal(0, mesh.vertices[2].z - 1, 3);
	}

	[Fact]
	public void CrashSoundFollowsTheMaterialName()
	{
		CrashSounds sounds = new GameObject("Car").AddComponent<CrashSounds>();
		sounds.defaultAudioClip = new AudioClip();
		CrashInfo wall = new CrashInfo();
		wall.physicMaterial = new PhysicMaterial("Wall");
		wall.audioClip = new AudioClip();
		sounds.crashInfo = new[] { wall };
		// A material named WallConcrete gets the Wall entry's clip. A material with no matching
		// entry falls back to the default clip.
		Assert.Same(wall.audioClip, sounds.GetAudioClipForMaterial(new PhysicMaterial("WallConcrete")));
		Assert.Same(sounds.defaultAudioClip, sounds.GetAudioClipForMaterial(new PhysicMaterial("Grass")));
	}

	[Fact]
	public void HudShowsPositionLapTimeAndSpeedAndSavesTheBestLap()
	{
		Progress(1, 1, 0);
		RaceControllerBase race = ToRunning(1);
		Play.Frames(50);
		// The player starts fourth of four cars on lap 1 of 2.
		Assert.True(OnScreen("Position: 4th") && OnScreen("Lap 1/2") && OnScreen(" MPH"));
		Car_Player player = Player;
		// Putting the player on the last waypoint completes lap 1. That makes the player first,
		// records the lap as the best, and saves it under the race's BestLapTime key.
		player.SetCurrentWaypoint(Levels.WaypointCount - 1);
		player.transform.position = player.GetCurrentWaypointPosition();
		Play.Frames(2);
		Assert.Equal(2, race.currentLapNumber);
		Assert.Same(player, race.cars[0]);
		Assert.True(OnScreen("Position: 1st") && OnScreen("Lap 2/2") && OnScreen("Best Lap: "));
		Assert.StartsWith("Best Lap Time\n00:0", race.guiText.text);
		Assert.Equal(race.bestLapTime, PlayerPrefs.GetFloat("Race1_BestLapTime"));
		// The best-lap message clears within 160 frames.
		Play.Frames(160);
		Assert.Equal("", race.guiText.text);
	}

	[Fact]
	public void CarsAreOrderedByLapThenWaypointThenDistance()
	{
		Progress(1, 1, 0);
		RaceControllerBase race = ToRunning(1);
		Car_Base[] cars = FindAll<Car_AI>();
		// The car at waypoint 20 ranks behind both cars at 30. Between the two at 30, their
		// distance from the waypoint decides the order.
		cars[0].SetCurrentWaypoint(20);
		cars[1].SetCurrentWaypoint(30);
		cars[2].SetCurrentWaypoint(30);
		cars[1].transform.position = cars[1].GetCurrentWaypointPosition() + new Vector3(0, 0, 5);
		cars[2].transform.position = cars[2].GetCurrentWaypointPosition() + new Vector3(0, 0, 1);
		race.SortCars(cars);
		Assert.Equal(new[] { 30, 30, 20 }, cars.Select(c => c.GetCurrentWaypoint()));
		Assert.True(race.HasHigherPosition(cars[0], cars[1]));
		Car_Base last = cars[2];
		// On the last waypoint a GetInput call moves the car to lap 2 at waypoint 0. It then
		// outranks the car at waypoint 30, because the lap counts first.
		last.SetCurrentWaypoint(Levels.WaypointCount - 1);
		last.transform.position = last.GetCurrentWaypointPosition();
		last.GetInput();
		Assert.Equal(2, last.GetCurrentLap());
		Assert.Equal(0, last.GetCurrentWaypoint());
		Assert.True(race.HasHigherPosition(last, cars[0]));
	}

	[Fact]
	public void TireFrictionFollowsTrackConditionTireTypeAndTireLevel()
	{
		Progress(1, 1, 0);
		PlayerPrefs.SetInt("DryTire", 2);
		PlayerPrefs.SetInt("WetTire", 3);
		RaceControllerBase race = ToRunning(1);
		// Rows are track conditions 0 to 2, and columns are tire types 0 to 2. Each value is the
		// sideways friction modifier with dry tire 2 and wet tire 3 saved.
		float[,] expected = { { 1.05f, 0.95f, 0.8f }, { 0.65f, 1f, 0.7f }, { 0.45f, 0.55f, 0.9f } };
		for (int condition = 0; condition < 3; condition++) {
			race.SetTrackCondition((TrackCondition)condition);
			for (int tire = 0; tire < 3; tire++)
				Assert.Equal(expected[condition, tire], race.GetTrackTireFrictionMod((TireType)tire).sideways, 3);
		}

		// A new race is loaded so that dry tire 4 takes effect. With it, the rain-tire forward
		// modifier on snow is 1.1.
		PlayerPrefs.SetInt("DryTire", 4);
		race = ToRunning(1);
		race.SetTrackCondition(TrackCondition.Snow);
		Assert.Equal(1.1f, race.GetTrackTireFrictionMod(TireType.Rain).forward, 3);
	}
}
