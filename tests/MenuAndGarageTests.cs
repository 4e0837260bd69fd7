/*
 * These tests drive the menu and garage much as a player would. Each one seeds progress in
 * PlayerPrefs, boots level 0 or opens the garage through the GameTest helpers, taps named buttons,
 * and then checks the garage's fields, the saved prefs and which level is loaded. Every test
 * starts from an empty prefs file, so each key read was written by the test or by the game during
 * it. Store, tire and race-panel checks go through the garage's selection lists and store dialog.
 * Credit and progress rules are checked by calling GameController directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuAndGarageTests : GameTest
{
	[Fact]
	public void BootKeepsOneGameControllerAndStartsTheMusicASecondLater()
	{
		// The saved index 3 is written without TutorialFinished. The currentRaceIndex of 0 checked
		// below shows that booting ignores the saved index until the tutorial is marked done.
		PlayerPrefs.SetInt("CurrentRaceIndex", 3);
		Engine.LoadLevel(0);
		// At 0.02 s a frame, 45 frames are 0.9 s and 60 are 1.2 s. The main theme must therefore
		// start between those two points, about a second after the load.
		Play.Frames(45);
		GameController game = Game;
		Assert.Null(game.MainMusic.lastPlayed);
		Play.Frames(15);
		Assert.Equal("MainTheme", game.MainMusic.lastPlayed.name);
		Assert.Equal(0, game.currentRaceIndex);
		Assert.Equal(new Vector2(480, 320), new Vector2(Screen.width, Screen.height));
		Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
		Assert.Same(game, Get<UIButton>("PlayButton").scriptWithMethodToInvoke);
		Assert.Same(game, Get<UIButton>("LikeButton").scriptWithMethodToInvoke);

		// Reloading level 0 must not add a second GameController or UnlockController. The same
		// GameController instance is the one still found afterwards.
		Application.LoadLevel(0);
		Play.Frames(3);
		Assert.Same(game, FindAll<GameController>().Single());
		Assert.Single(FindAll<UnlockController>());
	}

	[Fact]
	public void GarageShowsTheSavedCarAndLocksCarsByRaceAndLikePage()
	{
		// Race index 2 gives three cars in the showroom, and SelectedCarIndex 1 makes the second
		// of them active when the garage opens.
		Progress(2, 2, 700);
		PlayerPrefs.SetInt("SelectedCarIndex", 1);
		GarageController garage = ToGarage();
		Assert.Equal("Garage", Application.loadedLevelName);
		Assert.Equal(3, garage.spawnedCars.length);
		Assert.Equal(1, garage.activeCarIndex);
		// Cars are spaced 20 units along x, so the parent sits at -20 times the active index: -20
		// for car 1, and 0 once the selection wraps to car 0.
		Assert.Equal(-20, garage.spawnedCarParent.position.x);
		Assert.Equal("700", garage.scoreText.Text);
		// Showroom cars are only for display. Their rigidbody is kinematic and their car script is
		// disabled, so they neither fall nor drive.
		Car_Base showroomCar = (Car_Base)((GameObject)garage.spawnedCars[0]).GetComponent("Car_Base");
		Assert.True(showroomCar.rigidbody.isKinematic);
		Assert.False(showroomCar.enabled);
		// The car beside the selected one shows one option a part; no lock shows over an open car.
		foreach (string part in new[] { "Airfoil", "Hood", "Bodykit" })
			Assert.Single(showroomCar.transform.Find("Customizations").Find(part).GetComponentsInChildren(typeof(MeshRenderer)).Cast<MeshRenderer>(), r => r.enabled);
		Assert.False(garage.carLockButton.active || garage.raceLockButton.active || garage.customizeLockButton.active);

		// Car 2 is beyond what race index 2 opens without the like page, so its lock shows. After
		// SetFaceBookLike the lock only clears once the selection changes, which is why the test
		// steps left and back right. One more step right wraps from car 2 to car 0.
		Play.Tap("CarSelectRightButton");
		Assert.Equal(2, garage.activeCarIndex);
		Assert.True(garage.carLockButton.active);
		Game.SetFaceBookLike();
		Play.Tap("CarSelectLeftButton");
		Play.Tap("CarSelectRightButton");
		Assert.False(garage.carLockButton.active);
		Play.Tap("CarSelectRightButton");
		Assert.Equal(0, garage.activeCarIndex);
		Assert.Equal(0, garage.spawnedCarParent.position.x);

		// The lock is worked out from MaxRaceIndex on each selection. Dropping it to 0 locks both
		// car 1 and its race the next time car 1 is selected.
		PlayerPrefs.SetInt("MaxRaceIndex", 0);
		Play.Tap("CarSelectRightButton");
		Assert.True(garage.carLockButton.active);
		Assert.True(garage.raceLockButton.active);

		// A finger dragged across the showroom turns the car by the drag.
		GameObject floor = new GameObject("Showroom");
		// The collider gives the touch's ray something to hit. The Began frame uses a Mouse X of
		// 0, so only the Moved frame's -2 turns the car, leaving it at a y angle of 20 degrees.
		floor.transform.position = new Vector3(0, 0, 5);
		floor.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		Transform car = ((GameObject)garage.spawnedCars[garage.activeCarIndex]).transform;
		foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Moved }) {
			Input.touches = new[] { new Touch { position = new Vector2(240, 160), phase = phase } };
			Input.SetAxis("Mouse X", phase == TouchPhase.Began ? 0 : -2);
			Play.Frame();
		}
		// The touch list is emptied so that later frames see no finger down.
		Input.touches = new Touch[0];
		Assert.Equal(20, car.eulerAngles.y, 2);
	}

	[Fact]
	public void CustomizedLookIsShownSavedAndRaced()
	{
		// Only Hood1 is offered for purchase. Item 1 therefore shows a cost button, item 2 shows a
		// lock, and item 3 is disabled.
		Progress(1, 1, 0);
		PlayerPrefs.SetInt("Unlock_Hood1", (int)LockState.AvailableForPurchase);
		GarageController garage = ToGarage();
		Play.Tap("SelectHood");
		Assert.True(garage.selectionListItems[2].transform.Find("LockButton").gameObject.active);
		Assert.True(garage.selectionListItems[1].transform.Find("CostButton").gameObject.active);
		Assert.False(garage.selectionListItems[1].transform.Find("LockButton").gameObject.active);
		Assert.Equal(UIButton.CONTROL_STATE.DISABLED, garage.selectionListItems[3].controlState);
		// The choice is saved under a key built from the car's clone name and the part, and only
		// the chosen hood mesh stays rendered.
		Play.Tap(garage.selectionListItems[2].gameObject);
		Assert.Equal("Hood2", PlayerPrefs.GetString("PlayerCar1(Clone)_Hood"));
		Assert.True(Get<MeshRenderer>("PlayerCar1(Clone)/Customizations/Hood/Hood2").enabled);
		Assert.False(Get<MeshRenderer>("PlayerCar1(Clone)/Customizations/Hood/Hood0").enabled);

		// Paint item 2 is blue, decal item 1 is DecalFlames and rim item 2 is RimGold. All three
		// are checked again on the raced car.
		Play.Tap("SelectPaint");
		Play.Tap(garage.selectionListItems[2].gameObject);
		Play.Tap("SelectDecal");
		Play.Tap(garage.selectionListItems[1].gameObject);
		Play.Tap("SelectRims");
		Play.Tap(garage.selectionListItems[2].gameObject);
		Assert.Equal(Color.blue.ToString(), PlayerPrefs.GetString("PlayerCar1(Clone)_Paint"));
		// An index past the last colour or texture keeps the choice.
		new PaintSelections("PlayerCar1(Clone)", true).UpdateSelected(4);
		new RimSelections("PlayerCar1(Clone)", true).UpdateSelected(3);
		Assert.Equal(Color.blue.ToString(), PlayerPrefs.GetString("PlayerCar1(Clone)_Paint"));
		Assert.Equal("RimGold", PlayerPrefs.GetString("PlayerCar1(Clone)_Rim"));

		// Choosing race 1 loads Track1b. The player's body material, rim texture and hood come
		// from the saved choices, and each AI car shows exactly one airfoil.
		Play.Tap("RacePanelButton");
		Play.Tap("RaceOption1");
		Play.Tap("GoRaceButton");
		Play.Frames(3);
		Assert.Equal("Track1b", Application.loadedLevelName);
		Material body = Get<MeshRenderer>("PlayerCar1(Clone)/Customizations/Body").material;
		Assert.Equal(Color.blue.ToString(), body.color.ToString());
		Assert.Equal("DecalFlames", body.GetTexture("_DecalTex").name);
		Assert.Equal("RimGold", Get<MeshRenderer>("PlayerCar1(Clone)/Wheels/RimFL").material.GetTexture("_MainTex").name);
		Assert.True(Get<MeshRenderer>("PlayerCar1(Clone)/Customizations/Hood/Hood2").enabled);
		foreach (Car_AI ai in FindAll<Car_AI>())
			Assert.Single(ai.transform.Find("Customizations").Find("Airfoil").GetComponentsInChildren(typeof(MeshRenderer)).Cast<MeshRenderer>(), r => r.enabled);
	}

	[Fact]
	public void StoreSpendsCreditsOnlyWhenTheyAreEnough()
	{
		// With 300 credits the 500-credit Carbon Wing can't be bought, and nothing is spent.
		Progress(1, 1, 300);
		PlayerPrefs.SetInt("Unlock_Airfoil1", (int)LockState.AvailableForPurchase);
		GarageController garage = ToGarage();
		Play.Tap("SelectAirfoil");
		GameObject cost = garage.selectionListItems[1].transform.Find("CostButton").gameObject;
		Play.Tap(cost);
		Assert.Equal("Carbon Wing: A fine Carbon Wing.\nWould you like to buy this item for " + Color.red + "500" + Color.white + " credits?", garage.storeText.Text);
		Play.Tap("BuyButton");
		Assert.Equal("You can't afford that item.", garage.guiText.text);
		Assert.Equal(300, Game.GetAvailableCredits());

		// Adding 500 brings the total to 800. Buying spends 500, leaving 300 available, and the
		// score text shows that available amount.
		Game.AddTotalCredits(500);
		Play.Tap(cost);
		Play.Tap("BuyButton");
		Assert.Equal(300, Game.GetAvailableCredits());
		Assert.Equal("300", garage.scoreText.Text);
		Assert.Equal(LockState.Purchased, Find<UnlockController>().GetItemState("Airfoil1"));
		Assert.Equal("Airfoil1", PlayerPrefs.GetString("PlayerCar1(Clone)_Airfoil"));
		// The store dialog is hidden by scaling it to zero and shown at scale one. Buying closes
		// it, tapping a cost button reopens it, and Cancel closes it again.
		Assert.Equal(Vector3.zero, garage.storeDialog.transform.localScale);

		Play.Tap(cost);
		Assert.Equal(Vector3.one, garage.storeDialog.transform.localScale);
		Play.Tap("CancelButton");
		Assert.Equal(Vector3.zero, garage.storeDialog.transform.localScale);
	}

	[Fact]
	public void StoreDialogTextForEachKindOfItem()
	{
		// A hand-made item replaces store slot 0, so each ShowStoreDialog call builds its text
		// from that item's guiName, friendlyName and cost alone.
		Progress(1, 1, 0);
		GarageController garage = ToGarage();
		UnlockableItem item = new UnlockableItem();
		item.friendlyName = "Quavevex XS";
		item.friendlyDescription = "Grip.";
		item.guiName = "SelectTires";
		garage.storeItems[0] = item;
		garage.ShowStoreDialog(0);
		Assert.Equal("Quavevex XS: Grip.\nWould you like to use this tire as your DRY racing tire?", garage.storeText.Text);
		item.friendlyName = "Quavevex ASX";
		garage.ShowStoreDialog(0);
		Assert.EndsWith("your WET racing tire?", garage.storeText.Text);
		// An all-weather tire that costs credits gets the buy text. Once DryTire is 4 it is
		// treated as owned, and the dialog asks whether to use it as both tires.
		item.friendlyName = "Quavevex LE Sport";
		item.cost = 2000;
		garage.ShowStoreDialog(0);
		Assert.EndsWith("credits you won't need to switch tires again!", garage.storeText.Text);
		PlayerPrefs.SetInt("DryTire", 4);
		garage.ShowStoreDialog(0);
		Assert.EndsWith("your DRY/WET racing tire?", garage.storeText.Text);
		// A non-tire item with cost 0 is offered for use. A cost of -1 gives the closed-shop text
		// instead of any item text.
		item.guiName = "SelectHood";
		item.cost = 0;
		garage.ShowStoreDialog(0);
		Assert.EndsWith("Would you like to use this item?", garage.storeText.Text);
		item.cost = -1;
		garage.ShowStoreDialog(0);
		Assert.Equal("The Shopkeeper is out to lunch!", garage.storeText.Text);
	}

	[Fact]
	public void ChosenTireIsSavedShownAndRaced()
	{
		// There are five tire logos indexed by tire number. The logos for the saved dry tire 1 and
		// wet tire 3 show.
		Progress(1, 1, 0);
		PlayerPrefs.SetInt("DryTire", 1);
		PlayerPrefs.SetInt("WetTire", 3);
		GarageController garage = ToGarage();
		Assert.Equal(new[] { false, true, false, true, false }, garage.tireLogos.Select(l => l.active));
		Play.Tap("SelectTires");
		// The test confirms each choice with BuyButton. Tire 2 becomes the wet tire and tire 0 the
		// dry tire, and the logos update straight away as well as after ShowCurrentTires.
		Play.Tap(garage.tireListItems[2].transform.Find("TireButton").gameObject);
		Assert.EndsWith("Would you like to use this tire as your WET racing tire?", garage.storeText.Text);
		Play.Tap("BuyButton");
		Assert.Equal(2, PlayerPrefs.GetInt("WetTire"));
		Play.Tap(garage.tireListItems[0].transform.Find("TireButton").gameObject);
		Play.Tap("BuyButton");
		Assert.Equal(0, PlayerPrefs.GetInt("DryTire"));
		Assert.Equal(new[] { true, false, true, false, false }, garage.tireLogos.Select(l => l.active));
		garage.ShowCurrentTires();
		Assert.Equal(new[] { true, false, true, false, false }, garage.tireLogos.Select(l => l.active));

		// BuyTires with index 4 sets both DryTire and WetTire to 4, so only the fifth logo stays
		// on.
		garage.BuyTires(null, 4);
		Assert.Equal(new[] { false, false, false, false, true }, garage.tireLogos.Select(l => l.active));
		Assert.Equal(4, PlayerPrefs.GetInt("DryTire"));
		Assert.Equal(4, PlayerPrefs.GetInt("WetTire"));
	}

	[Fact]
	public void RacePanelListsRacesUpToTheMaxAndLoadsTheChosenOne()
	{
		Progress(1, 1, 0);
		// Race times are shown as minutes, seconds and milliseconds: 20 s gives 00:20:000 and 50 s
		// gives 00:50:000.
		PlayerPrefs.SetFloat("Race1_RaceTime", 50);
		PlayerPrefs.SetFloat("Race1_BestLapTime", 20);
		ToGarage();
		// BackButton leaves the garage for level 0. The garage is then opened again for the panel
		// checks.
		Play.Tap("BackButton");
		Assert.Equal(0, Application.loadedLevel);
		GarageController garage = ToGarage();
		Play.Tap("RacePanelButton");
		Assert.Equal(garage.racePanelActivePos, garage.racePanel.transform.position);
		// With MaxRaceIndex 1 the scroll list holds exactly races 0 and 1. No option is created
		// for race 2.
		Assert.Equal(new[] { "RaceOption0", "RaceOption1" }, Object("RaceScrollList/Mover").transform.Cast<Transform>().Select(t => t.name));
		Assert.False(Object("RaceOption2"));
		Play.Tap("RaceOption1");
		Assert.Equal("Race 1 on Track1b.", Get<UIButton>("RaceDescription/DescriptionText").Text);
		Assert.Equal("Best Lap Time: " + Color.blue + "00:20:000" + Color.white + "     Best Race Time: " + Color.blue + "00:50:000", garage.raceTimeText.Text);
		// Switching cars before Go Race makes the race load the second player car and saves
		// SelectedCarIndex 1.
		Play.Tap("CarSelectRightButton");
		Play.Tap("RacePanelButton");
		Play.Tap("RaceOption1");
		Play.Tap("GoRaceButton");
		Play.Frames(3);
		Assert.Equal("Track1b", Application.loadedLevelName);
		Assert.Equal("PlayerCar2(Clone)", Player.name);
		Assert.Equal(1, PlayerPrefs.GetInt("SelectedCarIndex"));
	}

	[Fact]
	public void SwipePastATenthOfTheWidthShiftsTheCars()
	{
		Progress(1, 1, 0);
		ToGarage();
		Transform cars = Object("CarParent").transform;
		// Pressed at 300, dragged through the given points, released at the last: a swipe is
		// measured from its first drag event, and a plain tap shifts nothing.
		float[][] gestures = { new float[] { 301, 305 }, new float[] { 301, 340 }, new float[0], new float[] { 301, 260 } };
		// A drag to the right moves the cars by -15 and a drag to the left by +15. The short drag
		// and the empty tap move nothing.
		float[] shifts = { 0, -15, 0, 15 };
		for (int i = 0; i < gestures.Length; i++) {
			float x = cars.localPosition.x;
			Input.SetMouse(0, true, new Vector3(300, 100, 0));
			Play.Frame();
			foreach (float dragTo in gestures[i]) {
				Input.SetMouse(0, true, new Vector3(dragTo, 100, 0));
				Play.Frame();
			}
			// The button is released where the last drag left the pointer, so the release adds no
			// movement of its own.
			Input.SetMouse(0, false, Input.mousePosition);
			Play.Frame();
			Assert.Equal(x + shifts[i], cars.localPosition.x);
		}
	}

	[Fact]
	public void CreditsAndProgressFollowTheirRules()
	{
		Boot();
		GameController game = Game;
		// With no credits, nothing can be spent. With 100, spending 0 or 101 fails, and spending
		// 40 succeeds.
		Assert.False(game.SpendCredits(10));
		game.AddTotalCredits(100);
		Assert.False(game.SpendCredits(0));
		Assert.False(game.SpendCredits(101));
		Assert.True(game.SpendCredits(40));
		// Spending does not lower the total: total credits stay 100 and only the available amount
		// drops, to 60.
		Assert.Equal(100, game.GetTotalCredits());
		Assert.Equal(60, game.GetAvailableCredits());
		// The score is 1000 plus 1000 for each place ahead of fourth: first place gives 4000, and
		// fifth place gives 1000 + 0.
		Assert.Equal(1000 + 3000, game.GetRaceScore(1, 30));
		Assert.Equal(1000, game.GetRaceScore(5, 30));

		game.currentRaceIndex = 3;
		// SaveRaceProgress keeps the highest index it has seen, so saving 3 and then 2 leaves
		// MaxRaceIndex at 3.
		game.SaveRaceProgress();
		game.currentRaceIndex = 2;
		game.SaveRaceProgress();
		Assert.Equal(3, PlayerPrefs.GetInt("MaxRaceIndex"));
		Assert.Equal(new object[] { 2, 1 }, game.GetAvailableTracks().Cast<object>());
		// LoadRaceProgress returns 0 until the tutorial is finished and then the saved index, 2. A
		// saved 9 comes back as 1 here.
		game.LoadRaceProgress();
		Assert.Equal(0, game.currentRaceIndex);
		game.SetTutorialFinished(true);
		game.LoadRaceProgress();
		Assert.Equal(2, game.currentRaceIndex);
		PlayerPrefs.SetInt("CurrentRaceIndex", 9);
		game.LoadRaceProgress();
		Assert.Equal(1, game.currentRaceIndex);

		// Liking writes a fixed string to the FaceBookLike pref and opens a web page, which is
		// recorded in Application.openedURL.
		game.SetFaceBookLike();
		Assert.Equal("I like Selrelio", PlayerPrefs.GetString("FaceBookLike"));
		Assert.StartsWith("http://www.facebook.com/", Application.openedURL);
	}
}
