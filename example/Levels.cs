// The engine's part that the scenes would do: builds each level's objects and the prefabs in code,
// with the names, components and field values that the scripts look up or are handed. Public, so
// that the tests play the same levels.
using System;
using UnityEngine;

/// <summary>
/// Every level builder reads the static prefab fields that BuildPrefabs fills, so Register has to
/// run before any builder; a builder run earlier would hand null prefabs to the components it wires
/// up.
/// </summary>
public static class Levels
{
	/// <summary>
	/// Scene i is registered as level i + 2, so Track1a is level 2 and Track1c is level 6. The main
	/// menu's race list and the garage's race options and descriptions each take one entry per
	/// scene in this same order.
	/// </summary>
	public static readonly string[] RaceScenes = { "Track1a", "Track1b", "Track2a", "Track3a", "Track1c" };
	/// <summary>
	/// Waypoints are spaced evenly along the track. With a TrackLength of about 397.08, they sit
	/// about 2.94 apart.
	/// </summary>
	public const int WaypointCount = 135;
	// A stadium: two straights joined by two tight half circles, driven clockwise.
	public const float StraightLength = 120, CornerRadius = 25;
	/// <summary>
	/// The two half circles together make one full circle, so the length is 2 * 120 + 2 * PI * 25,
	/// which is 240 + 157.08, or about 397.08.
	/// </summary>
	public static readonly float TrackLength = 2 * StraightLength + 2 * Mathf.PI * CornerRadius;

	/// <summary>
	/// The three player cars feed the garage's importPrefabs, and the first one is also the main
	/// menu's tutorial car.
	/// </summary>
	public static GameObject[] playerCars;
	public static GameObject aiCar;
	/// <summary>
	/// Each of these is set once by BuildPrefabs and then shared by every level that the builders
	/// make.
	/// </summary>
	static GameObject startPositions, loadingScreen, selrelioText, intro, timedIntro, outro;
	/// <summary>
	/// There is one controller per race name; Race picks a controller by its index argument.
	/// </summary>
	static GameObject[] raceControllers;
	static AudioClip music, buttonTouch, countdownSound, goSound, finishSound;
	static Texture2D dialogBackground, ashTexture;

	// Registers every level with the engine and builds the prefabs; level 0 is not loaded yet.
	public static void Register()
	{
		Engine.Reset();
		BuildPrefabs();
		// The level indexes are 0 for MainMenu, 1 for Garage, 2 to 6 for the races and 7 for
		// Blank.
		Engine.RegisterLevel(0, "MainMenu", BuildMainMenu);
		Engine.RegisterLevel(1, "Garage", BuildGarage);
		// All race scenes share BuildRace and differ only in their name; laps, AI cars and race
		// type come from the RaceInfo entries built in the main menu.
		for (int i = 0; i < RaceScenes.Length; i++)
			Engine.RegisterLevel(i + 2, RaceScenes[i], BuildRace);
		// Blank sits just after the last race, at index 7, and its builder creates nothing.
		Engine.RegisterLevel(RaceScenes.Length + 2, "Blank", () => {});
	}

	/// <summary>
	/// Creates a named object. When a parent is given, the child's local pose is reset so it sits
	/// exactly at the parent's origin, and callers that need an offset (the wheels, for example)
	/// set localPosition afterwards.
	/// </summary>
	public static GameObject Make(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null) {
			// Assigning a parent keeps the world pose, which is why the local position, rotation
			// and scale are reset right after it.
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
		}
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>
	/// Adds a control of type T on a new child. The control stores the method by name plus the
	/// script to call it on; that script is null for the buttons handed to the Hookup components
	/// and for the lock and description buttons.
	/// </summary>
	static T Button<T>(string name, GameObject parent, string method, MonoBehaviour script) where T : AutoSpriteControlBase
	{
		T button = Add<T>(Make(name, parent));
		button.methodToInvoke = method;
		button.scriptWithMethodToInvoke = script;
		return button;
	}

	/// <summary>
	/// Creates an object of type T with only its name set; the audio clips are made this way and
	/// get no sound data here.
	/// </summary>
	static T Named<T>(string name) where T : UnityEngine.Object, new()
	{
		T obj = new T();
		obj.name = name;
		return obj;
	}

	/// <summary>
	/// The texture gets a size and a name; no pixels are written.
	/// </summary>
	static Texture2D Blank(string name, int width, int height)
	{
		Texture2D texture = new Texture2D(width, height);
		texture.name = name;
		return texture;
	}

	/// <summary>
	/// Every level gets its camera from here under the name Main Camera, which Play.RaceButtons
	/// uses to look it up; the Game and Timer components ride on it.
	/// </summary>
	static GameObject MainCamera()
	{
		GameObject camera = Make("Main Camera", null);
		Add<Camera>(camera);
		Add<Game>(camera);
		Add<Timer>(camera);
		return camera;
	}

	/// <summary>
	/// The clips and textures come first because Intro, the outro and RaceController copy them into
	/// component fields; building those earlier would store nulls.
	/// </summary>
	static void BuildPrefabs()
	{
		music = Named<AudioClip>("MainTheme");
		buttonTouch = Named<AudioClip>("ButtonTouch");
		countdownSound = Named<AudioClip>("Countdown");
		goSound = Named<AudioClip>("Go");
		finishSound = Named<AudioClip>("Finish");
		dialogBackground = Blank("DialogBackground", 300, 200);
		ashTexture = Blank("Ash", 64, 64);

		playerCars = new GameObject[] { Car("PlayerCar1", true), Car("PlayerCar2", true), Car("PlayerCar3", true) };
		aiCar = Car("AICar", false);

		startPositions = Make("StartPositions", null);
		// Slot i sits at distance -(6 + 8 * i), so slot 1 is at -14 and slot 6 at -54, 8 apart.
		// TrackPoint(-14) gives s = 46 and x = -14 on the first straight. Car_Base.Awake finds the
		// slots by the names StartPosition1, 2 and so on, stopping at the first missing number.
		for (int i = 1; i <= 6; i++) {
			// Single file behind the first waypoint, facing along the track.
			float distance = -(6 + 8 * i);
			GameObject slot = Make("StartPosition" + i, startPositions);
			slot.transform.position = TrackPoint(distance);
			// Each slot looks at the point one unit further along the track, so its forward axis
			// follows the driving direction.
			slot.transform.LookAt(TrackPoint(distance + 1));
		}
		Engine.Prefab(startPositions);

		loadingScreen = Engine.Prefab(Make("LoadingScreen", null));
		Add<GUIText>(loadingScreen).text = "Loading...";
		selrelioText = Engine.Prefab(Make("SelrelioText", null));
		Add<DialogBlurb>(selrelioText).selrelioDialog = new string[] {
			"Selrelio says: brake before the corner, not in it.",
			"Selrelio says: rain tires for rain, dry tires for the sun.",
			"Selrelio says: every race won opens the store a little more."
		};

		// Race gives timedIntro to Timed races and the plain intro to every other race type.
		intro = Intro("RaceIntro", "Welcome to the track. Tap to read on.", "Finish the laps ahead of the others. Good luck!");
		timedIntro = Intro("TimedRaceIntro", "Beat the clock: finish within {0}.", "The clock starts at GO.");
		outro = Engine.Prefab(Make("RaceOutro", null));
		RaceOutroBase raceOutro = Add<RaceOutroBase>(outro);
		raceOutro.dialogLines = new string[] { "You finished {0}.\nScore: {1}", "See you at the garage." };
		raceOutro.tapPrompt = "Tap to continue";
		raceOutro.dialogBackground = dialogBackground;
		raceOutro.ashTexture = ashTexture;

		// The controller built for name i is the one a Race call with index i receives, so the
		// Track1a entry (index 0) gets the Tutorial controller.
		string[] raceNames = { "Tutorial", "Race1", "Race2", "Race3", "Race4" };
		raceControllers = new GameObject[raceNames.Length];
		for (int i = 0; i < raceNames.Length; i++)
			raceControllers[i] = RaceController(raceNames[i]);
	}

	static GameObject Intro(string name, params string[] lines)
	{
		GameObject go = Engine.Prefab(Make(name, null));
		RaceIntroBase raceIntro = Add<RaceIntroBase>(go);
		raceIntro.dialogLines = lines;
		raceIntro.tapPrompt = "Tap to continue";
		raceIntro.dialogBackground = dialogBackground;
		raceIntro.ashTexture = ashTexture;
		return go;
	}

	/// <summary>
	/// Builds three entries in the order of the arguments, each with equal forward and sideways
	/// values. For example, Friction(1.0f, 0.6f, 0.4f) yields 1.0, 0.6 and 0.4 at indexes 0, 1 and
	/// 2.
	/// </summary>
	static TireFrictionMod[] Friction(float normal, float rain, float snow)
	{
		float[] values = { normal, rain, snow };
		TireFrictionMod[] table = new TireFrictionMod[3];
		for (int i = 0; i < 3; i++) {
			table[i] = new TireFrictionMod();
			table[i].forward = table[i].sideways = values[i];
		}
		return table;
	}

	static GameObject RaceController(string raceName)
	{
		GameObject go = Engine.Prefab(Make("RaceController", null));
		RaceControllerBase controller = Add<RaceControllerBase>(go);
		// All five controllers get identical tables, sounds and position names; only raceName
		// differs between them.
		controller.raceName = raceName;
		controller.positionNames = new string[] { "1st", "2nd", "3rd", "4th", "5th", "6th" };
		controller.TireFrictionNormal = Friction(1.0f, 0.6f, 0.4f);
		controller.TireFrictionRain = Friction(0.9f, 0.95f, 0.5f);
		controller.TireFrictionSnow = Friction(0.8f, 0.7f, 0.9f);
		controller.countdownSound = countdownSound;
		controller.goSound = goSound;
		controller.finishSound = finishSound;
		Add<GUIText>(go);
		Add<AudioSource>(go);
		// LapTime gets the controller on its own object through this field.
		Add<LapTime>(go).raceController = controller;
		return go;
	}

	// A car: body, four wheels (collider with skid on one child, mesh with alignment on another),
	// customization options and the rims, wing and anti-roll bars.
	static GameObject Car(string name, bool player)
	{
		GameObject car = Make(name, null);
		// The height of 0.5 matches the height at which TrackPoint puts start slots and waypoints.
		car.transform.position = new Vector3(0, 0.5f, 0);
		Rigidbody body = Add<Rigidbody>(car);
		body.mass = 1000;
		// The cast lets both branches share the Car_Base type. A player car gets Car_Player, while
		// the AI prefab gets Car_AI and no Speed component.
		Car_Base carBase = player ? (Car_Base)Add<Car_Player>(car) : Add<Car_AI>(car);
		// Enabled by the race controller's countdown.
		carBase.enabled = false;
		if (player)
			Add<Speed>(car).car = carBase;

		GameObject colliders = Make("WheelColliders", car);
		GameObject wheels = Make("Wheels", car);
		string[] wheelNames = { "FL", "FR", "RL", "RR" };
		WheelCollider[] wheelColliders = new WheelCollider[4];
		for (int i = 0; i < 4; i++) {
			// Even i goes left (x = -0.8) and odd i goes right. The first two are front wheels (z
			// = 1.3), the rest are rear (z = -1.3), so FL is at (-0.8, 0, 1.3) and RR at (0.8, 0,
			// -1.3). Car_Base.Start sorts wheels into steering and driving sets by the sign of
			// this z.
			Vector3 place = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0, i < 2 ? 1.3f : -1.3f);
			GameObject wheel = Make("Wheel" + wheelNames[i], colliders);
			wheel.transform.localPosition = place;
			WheelCollider wheelCollider = wheelColliders[i] = Add<WheelCollider>(wheel);
			wheelCollider.radius = 0.35f;
			wheelCollider.suspensionDistance = 0.3f;
			WheelSkid skid = Add<WheelSkid>(wheel);
			skid.wheelCollider = wheelCollider;
			skid.carRigidBody = body;

			// The visible rim is placed under Wheels at the same spot as its collider and is tied
			// to it through WheelAlignment.
			GameObject mesh = Make("Rim" + wheelNames[i], wheels);
			mesh.transform.localPosition = place;
			mesh.transform.localScale = new Vector3(0.25f, 0.7f, 0.7f);
			Add<MeshRenderer>(mesh);
			Add<WheelAlignment>(mesh).CorrespondingCollider = wheelCollider;
		}
		// Axle 0 joins colliders 0 and 1 (FL, FR) and axle 1 joins 2 and 3 (RL, RR); this depends
		// on the order of wheelNames.
		for (int axle = 0; axle < 2; axle++) {
			AntiRollBar bar = Add<AntiRollBar>(car);
			bar.WheelL = wheelColliders[axle * 2];
			bar.WheelR = wheelColliders[axle * 2 + 1];
		}
		Add<Wing>(Make("Wing", car)).liftCoefficient = 0.5f;

		GameObject customizations = Make("Customizations", car);
		CustomizationData data = Add<CustomizationData>(customizations);
		// Three decals, three rims and four paint colors are available to the customization code.
		data.decalTextures = new Texture2D[] { Blank("DecalNone", 64, 64), Blank("DecalFlames", 64, 64), Blank("DecalStripes", 64, 64) };
		data.rimTextures = new Texture2D[] { Blank("RimSteel", 64, 64), Blank("RimChrome", 64, 64), Blank("RimGold", 64, 64) };
		data.paintColors = new Color[] { Color.white, Color.red, Color.blue, Color.black };
		Add<MeshRenderer>(Make("Body", customizations));
		// The option children are named part plus index, such as Airfoil1 or Hood2, the same
		// strings used as objectName by the main menu's unlockable items.
		foreach (string part in new string[] { "Airfoil", "Hood", "Bodykit" }) {
			GameObject options = Make(part, customizations);
			// Only the first option of each part shows.
			for (int i = 0; i < 3; i++)
				Add<MeshRenderer>(Make(part + i, options)).enabled = i == 0;
		}
		return Engine.Prefab(car);
	}

	// The point that far along the track from the middle of its first straight, at the height a car
	// body sits.
	public static Vector3 TrackPoint(float distance)
	{
		// Repeat wraps any distance, negative ones included, into the range from 0 to TrackLength.
		// Adding half a straight measures s from the start of the first straight, so distance 0
		// gives s = 60, the straight's middle at (0, 0.5, 25).
		float s = Mathf.Repeat(distance + StraightLength / 2, TrackLength), half = Mathf.PI * CornerRadius;
		float x, z;
		// The first straight runs along z = 25 from x = -60 to x = 60.
		if (s < StraightLength) {
			x = s - StraightLength / 2;
			z = CornerRadius;
		} else if (s < StraightLength + half) {
			// The angle is arc length over the radius and goes from 0 to PI around the centre at
			// (60, 0). Halfway through, at s of about 99.27, the angle is PI / 2 and the point is
			// (85, 0.5, 0).
			float angle = (s - StraightLength) / CornerRadius;
			x = StraightLength / 2 + CornerRadius * (float)Math.Sin(angle);
			z = CornerRadius * (float)Math.Cos(angle);
		} else if (s < 2 * StraightLength + half) {
			// The back straight runs along z = -25 with x falling from 60 to -60.
			x = StraightLength / 2 - (s - StraightLength - half);
			z = -CornerRadius;
		} else {
			// The second bend turns around the centre at (-60, 0), going from z = -25 through x =
			// -85 back to z = 25.
			float angle = (s - 2 * StraightLength - half) / CornerRadius;
			x = -StraightLength / 2 - CornerRadius * (float)Math.Sin(angle);
			z = -CornerRadius * (float)Math.Cos(angle);
		}
		return new Vector3(x, 0.5f, z);
	}

	static RaceInfo Race(string scene, RaceType type, StartType start, int aiCars, int laps, float timeLimit, int index)
	{
		RaceInfo info = new RaceInfo();
		info.sceneName = scene;
		info.raceType = type;
		info.startType = start;
		info.carType = CarType.Import;
		info.numberOfAICars = aiCars;
		info.numberOfLaps = laps;
		info.timeLimit = timeLimit;
		// The intro is chosen by race type, and the component is read from that prefab.
		info.raceIntro = (RaceIntroBase)(type == RaceType.Timed ? timedIntro : intro).GetComponent(typeof(RaceIntroBase));
		info.raceOutro = (RaceOutroBase)outro.GetComponent(typeof(RaceOutroBase));
		info.raceController = (RaceControllerBase)raceControllers[index].GetComponent(typeof(RaceControllerBase));
		info.startPositionPrefab = startPositions;
		info.aiPrefabs = new GameObject[] { aiCar };
		// Every race uses the single AI prefab and gets an empty AI properties array; the player
		// car's top speed is set to 90.
		info.aiCarProperties = new AdjustableCarProperties[0];
		info.playerCarProperties = new AdjustableCarProperties();
		info.playerCarProperties.TopSpeedMPH = 90;
		return info;
	}

	static UnlockableItem Item(string objectName, string friendlyName, string guiName, int id, int cost, int race, LockState state)
	{
		UnlockableItem item = new UnlockableItem();
		item.objectName = objectName;
		item.friendlyName = friendlyName;
		// The description is built from the friendly name, giving "A fine Carbon Wing." for the
		// carbon wing.
		item.friendlyDescription = "A fine " + friendlyName + ".";
		item.guiName = guiName;
		item.guiSelectionID = id;
		item.cost = cost;
		item.raceNumberUnlocked = race;
		item.lockState = state;
		item.itemCarType = CarType.Import;
		return item;
	}

	public static void BuildMainMenu()
	{
		GameObject camera = MainCamera();
		Add<CameraController>(camera);
		Add<AudioSource>(camera);
		Add<SoundController>(camera).buttonTouch = buttonTouch;

		GameObject go = Make("GameController", null);
		GameController gameController = Add<GameController>(go);
		// The entries follow RaceScenes order, and each entry's last argument is its own position,
		// which selects the matching controller. At most 3 AI cars are used, so with the player's
		// car a race never needs more than the six start slots.
		gameController.circuitRaceInfo = new RaceInfo[] {
			Race("Track1a", RaceType.Normal, StartType.Normal, 2, 1, 0, 0),
			Race("Track1b", RaceType.Normal, StartType.Normal, 3, 2, 0, 1),
			Race("Track2a", RaceType.Timed, StartType.Normal, 0, 1, 25, 2),
			Race("Track3a", RaceType.PassThemAll, StartType.Rolling, 3, 1, 0, 3),
			Race("Track1c", RaceType.WeatherChallenge, StartType.Normal, 3, 2, 0, 4)
		};
		gameController.tutorialCar = playerCars[0];
		gameController.loadingScreen = loadingScreen;
		gameController.SelrelioText = selrelioText;
		// The music source sits on the GameController object with the theme clip assigned and is
		// handed to the controller as MainMusic.
		AudioSource musicSource = Add<AudioSource>(go);
		musicSource.clip = music;
		gameController.MainMusic = musicSource;
		// The tire items use selection IDs 0 to 4, matching the five tire templates the garage
		// builds. Only Tire1 and Tire3 start Free.
		Add<UnlockController>(go).unlockableItems = new UnlockableItem[] {
			Item("Airfoil1", "Carbon Wing", "SelectAirfoil", 1, 500, 0, LockState.Locked),
			Item("Airfoil2", "Race Wing", "SelectAirfoil", 2, 1500, 1, LockState.Locked),
			Item("Hood1", "Vented Hood", "SelectHood", 1, 400, 0, LockState.Locked),
			Item("Hood2", "Scoop Hood", "SelectHood", 2, 1200, 2, LockState.Locked),
			Item("Bodykit1", "Wide Body", "SelectBodykit", 1, 800, 1, LockState.Locked),
			Item("Bodykit2", "Race Body", "SelectBodykit", 2, 2500, 3, LockState.Locked),
			Item("Tire1", "Quavevex SPT", "SelectTires", 0, 0, 0, LockState.Free),
			Item("Tire2", "Quavevex XS", "SelectTires", 1, 0, 1, LockState.Locked),
			Item("Tire3", "Quavevex LX Platinum", "SelectTires", 2, 0, 0, LockState.Free),
			Item("Tire4", "Quavevex ASX", "SelectTires", 3, 0, 2, LockState.Locked),
			Item("Tire5", "Quavevex LE Sport", "SelectTires", 4, 2000, 0, LockState.Locked)
		};

		HookupGameController hookup = Add<HookupGameController>(Make("HookupGameController", null));
		GameObject menu = Make("Menu", null);
		// These buttons carry method names only; their script is null here.
		hookup.ButtonsToHookUp = new AutoSpriteControlBase[] {
			Button<UIButton>("PlayButton", menu, "LoadGarage", null),
			Button<UIButton>("LikeButton", menu, "SetFaceBookLike", null)
		};
	}

	public static void BuildGarage()
	{
		MainCamera();
		GameObject go = Make("GarageController", null);
		GarageController garage = Add<GarageController>(go);
		Add<GUIText>(go);
		garage.importPrefabs = playerCars;
		garage.carsUnlockedByRace = new int[] { 1, 2, 3, 3, 3, 3 };
		garage.facebookCarIndex = 2;
		GameObject carParent = Make("CarParent", null);
		Add<CarSwipe>(carParent);
		garage.spawnedCarParent = carParent.transform;
		garage.trackButtons = new Component[0];
		// These arrays are sized but filled with null entries. The 7 and 5 slots match the seven
		// option templates and five tire templates built below.
		garage.storeItems = new UnlockableItem[8];
		garage.selectionListItems = new UIListItem[7];
		garage.tireListItems = new UIListItemContainer[5];
		garage.UILeader = Make("UILeader", null);
		// The lock markers start hidden; the car select buttons show them.
		garage.carLockButton = Make("CarLockButton", null);
		garage.carLockButton.active = false;
		garage.raceTimeText = Add<SpriteText>(Make("RaceTimeText", null));
		garage.scoreTextDescription = Add<SpriteText>(Make("ScoreTextDescription", null));
		garage.scoreText = Add<SpriteText>(Make("ScoreText", null));

		GameObject bar = Make("ButtonBar", null);
		// Substring(2) removes the On prefix, so OnCustomizePanel becomes CustomizePanelButton and
		// OnGoRace becomes GoRaceButton, which are the names Program taps.
		foreach (string method in new string[] { "OnCarSelectLeft", "OnCarSelectRight", "OnCustomizePanel", "OnRacePanel", "OnGoRace", "OnNextRace", "OnBack" })
			Button<UIButton>(method.Substring(2) + "Button", bar, method, garage);
		UIButton continueButton = Button<UIButton>("ContinueButton", bar, "OnContinuePressed", null);
		// The continue button starts with a null script and is then given a
		// GarageContinueButtonScript on its own object as the target of OnContinuePressed.
		continueButton.scriptWithMethodToInvoke = Add<GarageContinueButtonScript>(continueButton.gameObject);

		// Customize panel: the part buttons in a scroll list, the long option list and the tires.
		garage.customizePanel = Make("CustomizePanel", null);
		// The panel starts at the controller's inactive position, read from the component added
		// just above.
		garage.customizePanel.transform.position = garage.customizePanelInactivePos;
		garage.customizeLockButton = Make("CustomizeLockButton", garage.customizePanel);
		garage.customizeLockButton.active = false;
		garage.customizeScrollList = Add<UIScrollList>(Make("CustomizeScrollList", garage.customizePanel));
		Make("Mover", garage.customizeScrollList.gameObject);
		// The buttons are named Select plus the part, such as SelectAirfoil, matching the guiName
		// of the unlockable items and the names Program taps. Each calls OnCustomize plus the
		// part.
		string[] parts = { "Airfoil", "Hood", "Bodykit", "Decal", "Paint", "Rims", "Tires" };
		garage.customizeOptions = new UIListItem[parts.Length];
		GameObject[] selects = new GameObject[parts.Length];
		for (int i = 0; i < parts.Length; i++) {
			garage.customizeOptions[i] = Button<UIListItem>("Select" + parts[i], garage.customizePanel, "OnCustomize" + parts[i], garage);
			selects[i] = garage.customizeOptions[i].gameObject;
		}
		// Indexes here follow the order of parts.
		garage.selectAirfoil = selects[0];
		garage.selectHood = selects[1];
		garage.selectBodykit = selects[2];
		garage.selectDecal = selects[3];
		garage.selectPaint = selects[4];
		garage.selectRims = selects[5];
		garage.selectTires = selects[6];

		garage.optionListLong = Add<UIScrollList>(Make("OptionList", null));
		Make("Mover", garage.optionListLong.gameObject);
		garage.tireList = Add<UIScrollList>(Make("TireList", null));
		Make("Mover", garage.tireList.gameObject);

		// The templates that the lists copy sit under an inactive holder, out of play.
		GameObject templates = Make("Templates", null);
		templates.active = false;
		garage.selectionOptions = new GameObject[7];
		// Option i calls OnSelectItem i, and its CostButton calls OnCostItem i. Program finds the
		// CostButton under a list item by that child name.
		for (int i = 0; i < 7; i++) {
			UIListItem option = Button<UIListItem>("Option" + i, templates, "OnSelectItem" + i, garage);
			Button<UIButton>("LockButton", option.gameObject, "", null);
			Button<UIButton>("CostButton", option.gameObject, "OnCostItem" + i, garage);
			garage.selectionOptions[i] = option.gameObject;
		}
		garage.tireOptions = new GameObject[5];
		for (int i = 0; i < 5; i++)
			garage.tireOptions[i] = TireOption("TireOption" + i, templates, i, true, true, garage);
		// The variants drop the lock button (indexes 2 and 3) or the cost button (index 4); their
		// TireButton still calls OnCostItem with the same index.
		garage.tireNoLock = new GameObject[] { TireOption("TireNoLock2", templates, 2, false, true, garage), TireOption("TireNoLock3", templates, 3, false, true, garage) };
		garage.tireNoCost = new GameObject[] { TireOption("TireNoCost4", templates, 4, true, false, garage) };
		garage.tireLogos = new GameObject[5];
		for (int i = 0; i < 5; i++)
			garage.tireLogos[i] = Make("TireLogo" + i, null);

		garage.storeDialog = Make("StoreDialog", null);
		garage.storeText = Add<SpriteText>(Make("StoreText", garage.storeDialog));
		Button<UIButton>("BuyButton", garage.storeDialog, "OnItemBuy", garage);
		Button<UIButton>("CancelButton", garage.storeDialog, "OnItemCancel", garage);

		// Race panel: one list item a race, the description and its lock. The items start hidden;
		// the race list shows those that it holds.
		garage.racePanel = Make("RacePanel", null);
		garage.racePanel.transform.position = garage.racePanelInactivePos;
		garage.raceLockButton = Make("RaceLockButton", garage.racePanel);
		garage.raceLockButton.active = false;
		garage.raceScrollList = Add<UIScrollList>(Make("RaceScrollList", garage.racePanel));
		Make("Mover", garage.raceScrollList.gameObject);
		garage.raceOptions = new UIListItem[RaceScenes.Length];
		garage.raceDescriptionText = new string[RaceScenes.Length];
		for (int i = 0; i < RaceScenes.Length; i++) {
			// Option 0 calls OnTutorialRace and the rest call OnRace1 to OnRace4, so RaceOption1
			// runs OnRace1.
			garage.raceOptions[i] = Button<UIListItem>("RaceOption" + i, garage.racePanel, i == 0 ? "OnTutorialRace" : "OnRace" + i, garage);
			garage.raceOptions[i].gameObject.active = false;
			// For example, i = 2 gives "Race 2 on Track2a.".
			garage.raceDescriptionText[i] = i == 0 ? "Tutorial: learn the track." : "Race " + i + " on " + RaceScenes[i] + ".";
		}
		garage.raceDescription = Make("RaceDescription", garage.racePanel);
		Button<UIButton>("DescriptionText", garage.raceDescription, "", null);
	}

	/// <summary>
	/// Both the tire button and the cost button call OnCostItem plus index; the lock button has no
	/// method.
	/// </summary>
	static GameObject TireOption(string name, GameObject parent, int index, bool withLock, bool withCost, MonoBehaviour garage)
	{
		GameObject go = Make(name, parent);
		Add<UIListItemContainer>(go);
		Button<UIButton>("TireButton", go, "OnCostItem" + index, garage);
		if (withLock)
			Button<UIButton>("LockButtonTire", go, "", null);
		if (withCost)
			Button<UIButton>("CostButtonTire", go, "OnCostItem" + index, garage);
		return go;
	}

	public static void BuildRace()
	{
		GameObject camera = MainCamera();
		Add<SmoothFollow>(camera);
		Add<BumperCam>(camera);
		Add<OrbitTarget>(camera);
		Add<SwitchCamera>(camera);

		GameObject ground = Make("Ground", null);
		// A unit box scaled to height 1 and centred at y = -0.5 has its top at y = 0. Its 400
		// width covers the track, which spans x from -85 to 85 and z from -50 to 50.
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.transform.localScale = new Vector3(400, 1, 400);
		PhysicMaterial asphalt = new PhysicMaterial("Asphalt");
		asphalt.dynamicFriction = asphalt.staticFriction = 1;
		Add<BoxCollider>(ground).material = asphalt;

		GameObject waypoints = Make("Waypoints", null);
		// Waypoint i sits at distance TrackLength * i / 135, so waypoint 0 is the middle of the
		// first straight. Car_Base.Start collects them in child order, which is the order they are
		// made here.
		for (int i = 0; i < WaypointCount; i++)
			Make("Waypoint" + i, waypoints).transform.position = TrackPoint(TrackLength * i / WaypointCount);

		GameObject skidmarks = Make("Skidmarks", null);
		Add<MeshFilter>(skidmarks);
		Add<MeshRenderer>(skidmarks);
		Add<Skidmarks>(skidmarks);
		// Program reads the mesh of the object named Skidmarks to count the skid sections drawn.
		Add<ParticleEmitter>(Make("SkidSmoke", skidmarks));
		foreach (string fx in new string[] { "FX_RainLightDrops", "FX_RainLightWindshield", "FX_Countdown01", "FX_Countdown02", "FX_Countdown03", "FX_CountdownGO" })
			Add<ParticleEmitter>(Make(fx, null));

		GameObject hud = Make("HUD", null);
		UIPedal gas = Button<UIPedal>("GasPedal", hud, "OnGasButton", null);
		// Each pedal calls one method on press and another on release.
		gas.releaseMethodToInvoke = "OnGasRelease";
		UIPedal brake = Button<UIPedal>("BrakePedal", hud, "OnBrakeButton", null);
		brake.releaseMethodToInvoke = "OnBrakeRelease";
		UIStateToggleBtn trackState = Button<UIStateToggleBtn>("TrackStateButton", hud, "OnTrackStateButton", null);
		// The two toggles list their state names in opposite order.
		trackState.stateNames = new string[] { "Normal", "Rain" };
		UIStateToggleBtn tireState = Button<UIStateToggleBtn>("TireStateButton", hud, "OnTireStateButton", null);
		tireState.stateNames = new string[] { "Rain", "Normal" };
		Make("StatBar", hud);
		GameObject pauseScreen = Make("PauseScreen", null);
		HookupRaceController hookupRace = Add<HookupRaceController>(Make("HookupRaceController", null));
		hookupRace.PauseScreen = pauseScreen;
		hookupRace.ButtonsToHookUp = new AutoSpriteControlBase[] {
			gas, brake, trackState, tireState,
			Button<UIStateToggleBtn>("PauseButton", hud, "OnPauseButton", null),
			Button<UIStateToggleBtn>("CameraButton", hud, "OnCameraButton", null),
			Button<UIButton>("PitStopButton", hud, "BeginPitStop", null),
			Button<UIButton>("GarageButton", pauseScreen, "OnGarageButton", null),
			Button<UIButton>("RestartButton", pauseScreen, "OnRestartButton", null)
		};
		// This happens after the hookup is given the pause screen and its buttons. Once inactive,
		// GameObject.Find no longer returns PauseScreen, which is what Play.RaceButtons checks.
		pauseScreen.SetActiveRecursively(false);

		GameObject continueScreen = Make("ContinueScreen", null);
		Add<ContinueDialogBlurb>(continueScreen);
		HookupGameController hookupGame = Add<HookupGameController>(Make("HookupGameController", null));
		hookupGame.ContinueScreen = continueScreen;
		// Play.Race waits for an object named ContinueButton whose text is "Tap to continue" and
		// then taps it.
		hookupGame.ButtonsToHookUp = new AutoSpriteControlBase[] { Button<UIButton>("ContinueButton", continueScreen, "OnContinue", null) };
	}
}
