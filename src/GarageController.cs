/*
 * Runs a garage screen where the player browses and prepares a car. It instantiates one frozen car
 * per Import prefab in a row under a parent transform, slides that row to show the active car, and
 * turns the car when a touch is dragged across a collider. Start spawns the cars, finds the
 * GameController and UnlockController, and then fills the scroll lists. Button handlers go through
 * shared helpers (OnCustomizationTapped, ShowSelectionItems, ShowStoreDialog, OnItemBuy) that
 * share activeCarIndex, the current selections object, storeItems and PlayerPrefs keys such as
 * MaxRaceIndex, SelectedCarIndex, DryTire and WetTire. Widgets are mostly hidden by scaling them
 * to zero or parking them at an inactive position.
 */
using UnityEngine;
using UnityScript.Lang;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class GarageController : MonoBehaviour {
	/// <summary>
	/// OnCustomize sets this to Customization, OnFinished sets it to Menu, and OnRace, OnNextRace
	/// and OnBack set it to Inactive before handing control to the GameController.
	/// </summary>
	public GarageState garageState = GarageState.Menu;
	/// <summary>
	/// Slot into storeItems remembered by ShowStoreDialog so that OnItemBuy knows what to buy;
	/// while it stays at -1, OnItemBuy does nothing.
	/// </summary>
	public int storeSelection = -1;
	
	/// <summary>
	/// Indexed by a row's guiSelectionID and filled by ShowSelectionItems and OnCustomizeTires, so
	/// a slot holds the unlockable for that row of whichever list last wrote to it.
	/// </summary>
	public UnlockableItem[] storeItems = null;
	
	public Vector3 selectionButtonCenter = new Vector3(0,-120, 10);
	public float selectionButtonSpacing = 50;
	
	public GameObject[] importPrefabs = null;
	public GameObject[] musclePrefabs = null;
	public GameObject[] exoticPrefabs = null;
	
	/// <summary>
	/// Every spawned car is parented here, so moving this transform along x slides the whole row of
	/// cars.
	/// </summary>
	public Transform spawnedCarParent = null;
	public Vector3 spawnedCarPosition = new Vector3(0, 0.6f, 0.8f);
	/// <summary>
	/// Gap along x between neighbouring cars. With 20, SpawnCars places car n at x =
	/// spawnedCarPosition.x + 20n, and GetPositionForSlot(2) moves the parent to x = -40, which
	/// brings car 2 back to spawnedCarPosition.x.
	/// </summary>
	public float spawnedCarSpacing = 20;
	/// <summary>
	/// Holds the instantiated cars in the same order as the prefab array, so activeCarIndex indexes
	/// both this list and the prefab used when launching a race.
	/// </summary>
	public Array spawnedCars = null;
	public int activeCarIndex = 0;
	/// <summary>
	/// Copied from the active car's Car_Player component by UpdateSelectedCar. ShowSelectionItems
	/// uses it to match unlockables to the car.
	/// </summary>
	public CarType activeCarType = CarType.None;
	
	/// <summary>
	/// The customization category for the active car, replaced whenever a customize button is
	/// tapped. OnSelectItemN, OnSelectionListMove and OnItemBuy forward to it.
	/// </summary>
	protected SelectionBase selections = null;
	
	protected GameController gameController;
	protected UnlockController unlockController;
	
	public GameObject customizePanel;
	public GameObject racePanel;
	public GameObject lastSelected;
	public GameObject lastRaceSelected;
	public GameObject UILeader;
	public GameObject selectAirfoil;
	public GameObject selectHood;
	public GameObject selectBodykit;
	public GameObject selectDecal;
	public GameObject selectPaint;
	public GameObject selectRims;
	public GameObject selectTires;
	/// <summary>
	/// SetupEZGui overwrites the mover fields by looking up "CustomizeScrollList/Mover" and
	/// "RaceScrollList/Mover" by name.
	/// </summary>
	public UIScrollList customizeScrollList = null;
	public GameObject customizeListMover;
	public UIScrollList raceScrollList = null;
	public GameObject raceListMover;
	public GameObject raceDescription;
	/// <summary>
	/// Holds the UIButtons of the last tapped race item; ToggleTrackHighlights walks it, and
	/// OnRaceTapped replaces it.
	/// </summary>
	public Component[] trackButtons;
	
	public UIScrollList optionListShort = null;
	public UIScrollList optionListLong = null;
	public UIListItem[] customizeOptions = null;
	public UIListItem[] raceOptions = null;
	/// <summary>
	/// Prefabs turned into rows of optionListLong. Row i is stored in selectionListItems[i], which
	/// must be at least as long as this array.
	/// </summary>
	public GameObject[] selectionOptions = null;
	/// <summary>
	/// Indexed by race index in OnRaceTapped, so it needs an entry for every raceOptions item.
	/// </summary>
	public string[] raceDescriptionText = null;
	
	public SpriteText scoreTextDescription;
	public SpriteText scoreText;
	public UIListItem[] selectionListItems = null;
	public GameObject carLockButton;
	public GameObject raceLockButton;
	public GameObject customizeLockButton;
	
	public GameObject storeDialog;
	public SpriteText storeText;
	
	/// <summary>
	/// Indexed by the saved MaxRaceIndex. Each value is how many cars, counting from index 0, are
	/// unlocked at that progress; for example, 3 unlocks cars 0, 1 and 2.
	/// </summary>
	public int[] carsUnlockedByRace = null;
	/// <summary>
	/// Index of one car that stays locked in OnCarSelectLeft and OnCarSelectRight while a
	/// particular saved preference string is empty.
	/// </summary>
	public int facebookCarIndex = 0;
	
	public UIScrollList tireList = null;
	public GameObject[] tireOptions = null;
	public GameObject[] tireLogos = null;
	/// <summary>
	/// Filled in SetupEZGui, one container per tireOptions entry. Index equals the tire row's
	/// guiSelectionID.
	/// </summary>
	public UIListItemContainer[] tireListItems = null;
	/// <summary>
	/// Logos used in this class are indexed 0 to 4: per BuyTires, 0 and 1 are dry, 2 and 3 are wet,
	/// and 4 is both.
	/// </summary>
	public SpriteText[] tireText = null;
	public SpriteText raceTimeText;
	/// <summary>
	/// tireNoLock[0] and [1] replace tire rows 2 and 3, and tireNoCost[0] replaces row 4, when the
	/// matching flags are set in SetupEZGui.
	/// </summary>
	public GameObject[] tireNoLock = null;
	public GameObject[] tireNoCost = null;
	
	/// <summary>
	/// Stays -1 until a race is tapped, so OnGoRace ignores the button until then.
	/// </summary>
	protected int currentRaceIdx = -1;
	
	/// <summary>
	/// OnCustomizePanel and OnRacePanel compare only the x of these positions against each panel's
	/// current x to decide whether the panel is open.
	/// </summary>
	public Vector3 customizePanelInactivePos = new Vector3(215, 0, 0);
	public Vector3 customizePanelActivePos = new Vector3(-205, 0, 0);
	public Vector3 racePanelInactivePos = new Vector3(-540, 0, 0);
	public Vector3 racePanelActivePos = new Vector3(-240, 0, 0);
	
	public Vector3 tireListInactivePos = new Vector3(430, -70, 0);
	public Vector3 tireListActivePos = new Vector3(35, -70, 0);
	
	private int NORAYCAST_LAYER = 2;
	private int GUI_LAYER = 8;
	
	/// <summary>
	/// SpawnCars runs first so activeCarIndex and the selections are set before the lists are
	/// built. UnlockController is looked up only when a GameController exists; without one,
	/// SetupEZGui skips the tire-ownership checks and the credits text.
	/// </summary>
	public void Start() {
		SpawnCars();
		
		gameController = (GameController)FindObjectOfType(typeof(GameController));
		if(gameController == null)
			Debug.Log("No GameController. There will be errors...");
		else
			unlockController = (UnlockController)FindObjectOfType(typeof(UnlockController));
		
		SetupEZGui();
	}
	
	/// <summary>
	/// Only logs the name of each unlockable; it needs unlockController to be set.
	/// </summary>
	public virtual void SetupLockables()
	{
		foreach(UnlockableItem item in unlockController.unlockableItems)
		{
			Debug.Log("Lockables: "+item.objectName);
		}
	}
	
	/// <summary>
	/// Does two jobs each frame: it turns the active car while a touch drags across a collider, and
	/// it keeps the child buttons of every race list item in step with that item's clipping,
	/// visibility and touch area.
	/// </summary>
	public void Update()
	{
		// Check cars for button input
		if(spawnedCars[activeCarIndex] != null)
		{
			foreach(Touch myTouch in Input.touches)
	        {
				if(myTouch.phase == TouchPhase.Moved)
				{
					RaycastHit hit;
					GameObject car = (GameObject)spawnedCars[activeCarIndex];
					
					if(Physics.Raycast(Camera.main.ScreenPointToRay(myTouch.position), out hit))
					{
						// The rotation uses mouse-axis deltas rather than the touch itself, on
						// each frame a touch moves over any collider.
						float x = -Input.GetAxis("Mouse X");
						float y = -Input.GetAxis("Mouse Y");
						float vel = 10;
						// Only the horizontal delta is applied, at 10 degrees per axis unit about
						// the car's own up axis. For example, a Mouse X of 0.5 gives x = -0.5 and
						// a turn of -5 degrees.
						car.transform.rotation *= Quaternion.AngleAxis(x*vel,Vector3.up);
					}
				}
			}
		}
		
		foreach(UIListItem item in raceOptions)
		{
			Component[] fields = null;
			// Clipped items pass their clip rectangle to each child button, so the buttons are cut
			// off at the scroll list's edge together with the item.
			if(item.Clipped){
				fields = item.gameObject.GetComponentsInChildren(typeof(UIButton));
				foreach(UIButton field in fields)
				{						
					field.ClippingRect = item.ClippingRect;
				}
			}
			
			// Mirrors the item's own renderer state onto each child button's renderer, so a hidden
			// item also hides its buttons.
			MeshRenderer renderer = (MeshRenderer)item.GetComponent(typeof(MeshRenderer));
			if(renderer != null)
			{
				fields = item.gameObject.GetComponentsInChildren(typeof(UIButton));
				foreach(UIButton field in fields)
				{
					MeshRenderer fieldRenderer = (MeshRenderer)field.GetComponent(typeof(MeshRenderer));
					if(fieldRenderer != null)
						fieldRenderer.enabled = renderer.enabled;
				}
			}
			
			// GetComponentsInChildren includes the item itself. Every box collider whose object
			// name differs from the item's is shrunk to zero size, leaving touches to the item's
			// own collider.
			fields = item.gameObject.GetComponentsInChildren(typeof(BoxCollider));
			foreach(BoxCollider field in fields)
			{
				if(field.name != item.gameObject.name) {
					field.size = Vector3.zero;
				}
			}
		}
	}
	
	public virtual void SetupEZGui()
	{
		
		// Customize options are appended in array order, which sets their order in the scroll
		// list.
		foreach(UIListItem option in customizeOptions)
		{
			customizeScrollList.AddItem(option);
		}
		
		customizeListMover = GameObject.Find("CustomizeScrollList/Mover");
		
		int itemCounter = 0;
		foreach(GameObject option in selectionOptions)
		{
			selectionListItems[itemCounter++] = (UIListItem)optionListLong.CreateItem(option);
		}
		
		// hasDryTires is set when Tire3 or Tire4 sits in tire row 2 and is not Locked. hasWetTires
		// is set only when Tire5 is Purchased.
		bool hasDryTires = false;
		bool hasWetTires = false;
		
		if(unlockController != null)
		{
			foreach(UnlockableItem item in unlockController.unlockableItems)
			{
				if(item.objectName == "Tire3" || item.objectName == "Tire4")
					if(item.guiSelectionID == 2 && item.lockState != LockState.Locked)
						hasDryTires = true;
					
				if(item.objectName == "Tire5" && item.lockState == LockState.Purchased)
					hasWetTires = true;
			}
		}
		
		itemCounter = 0;
		// Rows are built in tireOptions order, with rows 2 and 3 swapped for the tireNoLock
		// prefabs and row 4 for tireNoCost. For example, with hasDryTires true, hasWetTires false
		// and five options, rows 0, 1 and 4 use their own prefab and rows 2 and 3 use
		// tireNoLock[0] and [1].
		foreach(GameObject option in tireOptions)
		{
			if(hasDryTires && itemCounter == 2) {
				tireListItems[itemCounter++] = tireList.CreateItem(tireNoLock[0]) as UIListItemContainer;
			} else if(hasDryTires && itemCounter == 3) {
				tireListItems[itemCounter++] = tireList.CreateItem(tireNoLock[1]) as UIListItemContainer;
			} else if(hasWetTires && itemCounter == 4) {
				tireListItems[itemCounter++] = tireList.CreateItem(tireNoCost[0]) as UIListItemContainer;
			} else {
				tireListItems[itemCounter++] = tireList.CreateItem(option) as UIListItemContainer;
			}
		}
		
		itemCounter = 0;
		// Only races up to MaxRaceIndex, inclusive, join the scroll list. With MaxRaceIndex 2,
		// items 0, 1 and 2 are added. GetInt returns 0 for a missing key, so a fresh profile shows
		// only the first item.
		foreach(UIListItem option in raceOptions)
		{
				
			Debug.Log("adding race:"+itemCounter+" "+option.name + " MaxRaceIndex:"+PlayerPrefs.GetInt("MaxRaceIndex"));
			
			if(itemCounter <= PlayerPrefs.GetInt("MaxRaceIndex"))
				raceScrollList.AddItem(option);
			
			itemCounter++;
		}
		
		raceListMover = GameObject.Find("RaceScrollList/Mover");
		
		scoreTextDescription.Text = "Available Credits";
		if(gameController!=null)
			scoreText.Text = gameController.GetAvailableCredits().ToString();
		
		// Shows the logos of the tires saved in PlayerPrefs once the tire list exists.
		ShowCurrentTires();
		
	}
	
	/// <summary>
	/// Re-applies the enabled and disabled split for the current category's count when the option
	/// list moves. Nothing happens before a category has been chosen.
	/// </summary>
	public virtual void OnSelectionListMove() {
		if(selections != null)
			HideSelectionItems(selections.Num());
	}
	
	/// <summary>
	/// Shrinks the previously chosen option back to normal size and closes the leader and store
	/// dialog, unless the same option is tapped again. It then grows the tapped option to 1.25 and
	/// places UILeader 5 units to its right at a fixed y of -97 and z of 5.
	/// </summary>
	public virtual void OnCustomizationTapped(GameObject option) {
		if(lastSelected != null && lastSelected != option)
		{
			AnimateScale.Do(lastSelected, EZAnimation.ANIM_MODE.To, new Vector3(1, 1, 1), EZAnimation.elasticOut, 1.0f, 0);
			UILeader.transform.localScale = Vector3.zero;
			storeDialog.gameObject.transform.localScale = Vector3.zero;
		}
		AnimateScale.Do(option, EZAnimation.ANIM_MODE.To, new Vector3(1.25f, 1.25f, 1.25f), EZAnimation.elasticOut, 1.0f, 0);
		lastSelected = option;
		
		UILeader.transform.position = new Vector3((option.transform.position.x)+5, -97, 5);
		AnimateScale.Do(UILeader, EZAnimation.ANIM_MODE.To, new Vector3(1, 1, 1), EZAnimation.elasticOut, 1.0f, 0);
	}
	
	public virtual void OnCustomizeListSelect() {
	}
	
	/// <summary>
	/// The local lastSelected is the scroll list's own selection, not the field. Moving the list
	/// deselects it and closes the leader, the option list, the tire list and the store dialog.
	/// </summary>
	public virtual void OnCustomizeListMove() {
		IUIListObject lastSelected = customizeScrollList.SelectedItem;
		if(lastSelected != null )
		{
			lastSelected.selected = false;
			AnimateScale.Do(lastSelected.gameObject, EZAnimation.ANIM_MODE.To, new Vector3(1, 1, 1), EZAnimation.elasticOut, 1.0f, 0);
		}
		
		UILeader.transform.localScale = Vector3.zero;
		optionListLong.gameObject.transform.localScale = Vector3.zero;
		tireList.gameObject.transform.position = tireListInactivePos;
		storeDialog.gameObject.transform.localScale = Vector3.zero;
	}
	
	public virtual void OnRaceListSelect() {
	}
	
	/// <summary>
	/// Same cleanup as OnCustomizeListMove for the race list, and it also turns off the track
	/// highlights and hides the race description.
	/// </summary>
	public virtual void OnRaceListMove() {
		IUIListObject lastSelected = raceScrollList.SelectedItem;
		if(lastSelected != null )
		{
			lastSelected.selected = false;
			AnimateScale.Do(lastSelected.gameObject, EZAnimation.ANIM_MODE.To, new Vector3(1, 1, 1), EZAnimation.elasticOut, 1.0f, 0);
		}
		
		ToggleTrackHighlights(false);
		UILeader.transform.localScale = Vector3.zero;
		raceDescription.transform.localScale = Vector3.zero;
	}
	
	/// <summary>
	/// The old trackButtons must be unhighlighted before they are replaced by the new item's
	/// buttons; otherwise the previous race would stay highlighted. Animations here last 0.25 s,
	/// against 1 s for customize options.
	/// </summary>
	public virtual void OnRaceTapped(GameObject race, int raceIdx) {
		
		ToggleTrackHighlights(false);
		trackButtons = race.GetComponentsInChildren(typeof(UIButton));
		ToggleTrackHighlights(true);
		
		if(lastRaceSelected != null && lastRaceSelected != race)
		{
			AnimateScale.Do(lastRaceSelected, EZAnimation.ANIM_MODE.To, new Vector3(1, 1, 1), EZAnimation.elasticOut, 0.25f, 0);
			UILeader.transform.localScale = Vector3.zero;
			raceDescription.transform.localScale = Vector3.zero;
		}
		AnimateScale.Do(race, EZAnimation.ANIM_MODE.To, new Vector3(1.25f, 1.25f, 1.25f), EZAnimation.elasticOut, 0.25f, 0);
		lastRaceSelected = race;
		
		UILeader.transform.position = new Vector3(race.transform.position.x+5, -97, 5);
		AnimateScale.Do(UILeader, EZAnimation.ANIM_MODE.To, new Vector3(1, 1, 1), EZAnimation.elasticOut, 0.25f, 0);
		
		AnimateScale.Do(raceDescription, EZAnimation.ANIM_MODE.To, new Vector3(1, 1, 1), EZAnimation.elasticOut, 0.25f, 0);
		
		UIButton description = (UIButton)raceDescription.GetComponentInChildren(typeof(UIButton));
		description.Text = raceDescriptionText[raceIdx];
		
		currentRaceIdx = raceIdx;
		
		// Builds the preference key prefix: index 0 gives "Tutorial", and index n gives "Race" +
		// n. For example, 3 reads "Race3_RaceTime" and "Race3_BestLapTime".
		string raceName = null;
		if(raceIdx == 0) {
			raceName = "Tutorial";
		} else {
			raceName = "Race" + raceIdx;
		}
		float raceTime = PlayerPrefs.GetFloat(raceName+"_RaceTime");
		float lapTime = PlayerPrefs.GetFloat(raceName+"_BestLapTime");
		Debug.Log("GarageController - race:"+raceName+" Lap Time:"+lapTime+" Race Time:"+raceTime);
		// GetFloat returns 0 for missing keys, so times appear only when both have been saved.
		// Otherwise the text is cleared.
		if(raceTime != 0 && lapTime != 0)
            raceTimeText.Text = "Best Lap Time: "+Color.blue+LapTime.FormatTime(lapTime)+Color.white+"     Best Race Time: "+Color.blue+LapTime.FormatTime(raceTime);
		else
			raceTimeText.Text = string.Empty;
		
	}
	
	/// <summary>
	/// ACTIVE marks the buttons of the tapped race and NORMAL restores them. It walks whatever
	/// trackButtons currently holds.
	/// </summary>
	public virtual void ToggleTrackHighlights(bool on)
	{
		foreach(UIButton button in trackButtons)
		{
			
			if(on) {
				button.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
			} else {
				button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}
		}
	}
	
	public virtual void OnGoRace() {
		if(currentRaceIdx >= 0)
		{
			// Starts the last race tapped through OnRaceTapped, using its stored index.
			OnRace(currentRaceIdx);
		}
	}
	
	public virtual void OnTutorialRace() { OnRaceNum(0); }
	
	/// <summary>
	/// Selects a race as if its list item were tapped. The index must be valid for both raceOptions
	/// and raceDescriptionText, and each OnRaceN passes its own fixed number.
	/// </summary>
	public virtual void OnRaceNum(int race) { OnRaceTapped(raceOptions[race].gameObject, race); }
	
	public virtual void OnRace1() { OnRaceNum(1);}
	public virtual void OnRace2() { OnRaceNum(2);}
	public virtual void OnRace3() { OnRaceNum(3);}
	public virtual void OnRace4() { OnRaceNum(4);}
	public virtual void OnRace5() { OnRaceNum(5);}
	public virtual void OnRace6() { OnRaceNum(6);}
	public virtual void OnRace7() { OnRaceNum(7);}
	public virtual void OnRace8() { OnRaceNum(8);}
	public virtual void OnRace9() { OnRaceNum(9);}
	public virtual void OnRace10() { OnRaceNum(10);}
	public virtual void OnRace11() { OnRaceNum(11);}
	public virtual void OnRace12() { OnRaceNum(12);}
	public virtual void OnRace13() { OnRaceNum(13);}
	public virtual void OnRace14() { OnRaceNum(14);}
	public virtual void OnRace15() { OnRaceNum(15);}
	
	/// <summary>
	/// Compares a 1-based counter with numItems. With 3, rows 0, 1 and 2 are set NORMAL and every
	/// later row DISABLED.
	/// </summary>
	public virtual void HideSelectionItems(int numItems) {
		
		int idx = 1;
		foreach(UIListItem item in selectionListItems)
		{
			
			if(idx > numItems) {
				item.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			} else {
				item.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}
			
			idx++;
		}
	}
	
	/// <summary>
	/// Opens the option list for one category. It collapses the list, parks the tire list, sets the
	/// row states, selects the active row and grows the list. It then clears every lock and cost
	/// badge and turns them back on only for unlockables that match the active car type and the
	/// tapped option's name.
	/// </summary>
	public virtual void ShowSelectionItems(GameObject option, int numItems, int activeItemIndex) {
		optionListLong.gameObject.transform.localScale = Vector3.zero;
		tireList.gameObject.transform.position = tireListInactivePos;
		
		optionListLong.SetSelectedItem(0);
		
		HideSelectionItems(numItems);
		optionListLong.SetSelectedItem(activeItemIndex);
		
		AnimateScale.Do(optionListLong.gameObject, EZAnimation.ANIM_MODE.To, new Vector3(1, 1, 1), EZAnimation.elasticOut, 0.5f, 0);
		
		// Without the includeInactive flag this finds only active transforms. Turning all badges
		// off first stops badges from an earlier category or car from lingering.
		Array lockClips = (Array)optionListLong.GetComponentsInChildren(typeof(Transform));
		
		foreach(Transform lockClip in lockClips) {
			if(lockClip.name == "LockButton" || lockClip.name == "CostButton") {
				lockClip.gameObject.active = false;
			}
		}
		
		// Make lock appear if needed
		if(unlockController != null) {
			foreach(UnlockableItem unlockable in unlockController.unlockableItems) {
				
				if(unlockable.itemCarType == activeCarType && unlockable.guiName == option.name && unlockable.guiSelectionID >= 0) {
					GameObject itemClip = selectionListItems[unlockable.guiSelectionID].gameObject;
					
					// Passes true for includeInactive because the badges were just deactivated and
					// would otherwise not be found.
					Array buttonClips = (Array)itemClip.GetComponentsInChildren(typeof(UIButton), true);
					foreach(UIButton buttonClip in buttonClips) {
						if(buttonClip.name == "LockButton" && unlockable.lockState == LockState.Locked) {
							buttonClip.gameObject.active = true;
							Debug.Log("active car idx:"+activeCarIndex+ " Showing Lock:"+unlockable.objectName);
						}
						if(buttonClip.name == "CostButton" && unlockable.cost > 0 && unlockable.lockState == LockState.AvailableForPurchase) {
							buttonClip.gameObject.active = true;
							// Records the purchasable unlockable under its row, so the cost
							// badge's OnCostItemN can open the store dialog for it.
							storeItems[unlockable.guiSelectionID] = unlockable;
						}
					}
					
					Debug.Log("Lockables: "+unlockable.objectName + " item.guiName:"+unlockable.guiName + " option.name:"+option.name + " lockstate:"+unlockable.objectName);
				}
			}
		}
		
	}
	
	/// <summary>
	/// Each OnCustomizeX follows the same order. It highlights the button, builds that category for
	/// the active car's name, and then opens the list with the category's item count and its active
	/// selection.
	/// </summary>
	public virtual void OnCustomizeAirfoil() {
		OnCustomizationTapped(selectAirfoil);
		selections = new AirfoilSelections ((spawnedCars[activeCarIndex] as GameObject).name, true);
		ShowSelectionItems(selectAirfoil, selections.Num(), selections.activeSelection);
	}
	public virtual void OnCustomizeHood() {
		OnCustomizationTapped(selectHood);
		selections = new HoodSelections ((spawnedCars[activeCarIndex] as GameObject).name, true);
		ShowSelectionItems(selectHood, selections.Num(), selections.activeSelection); 
	}
	public virtual void OnCustomizeBodykit() {
		OnCustomizationTapped(selectBodykit);
		selections = new BodykitSelections ((spawnedCars[activeCarIndex] as GameObject).name, true);
		ShowSelectionItems(selectBodykit, selections.Num(), selections.activeSelection); 
	}
	public virtual void OnCustomizePaint() {
		OnCustomizationTapped(selectPaint);
		selections = new PaintSelections ((spawnedCars[activeCarIndex] as GameObject).name, true);
		ShowSelectionItems(selectPaint, selections.Num(), selections.activeSelection);
	}
	public virtual void OnCustomizeDecal() {
		OnCustomizationTapped(selectDecal);
		selections = new DecalSelections ((spawnedCars[activeCarIndex] as GameObject).name, true);
		ShowSelectionItems(selectDecal, selections.Num(), selections.activeSelection);
	}
	public virtual void OnCustomizeRims() {
		OnCustomizationTapped(selectRims);
		selections = new RimSelections ((spawnedCars[activeCarIndex] as GameObject).name, true);
		ShowSelectionItems(selectRims, selections.Num(), selections.activeSelection); 
	}
	/// <summary>
	/// Tires use their own list. It is collapsed, moved to its active position and scaled back up,
	/// instead of using optionListLong.
	/// </summary>
	public virtual void OnCustomizeTires() {
		OnCustomizationTapped(selectTires);
		optionListLong.gameObject.transform.localScale = Vector3.zero;
		tireList.gameObject.transform.localScale = Vector3.zero;
		
		tireList.gameObject.transform.position = tireListActivePos;
		AnimateScale.Do(tireList.gameObject, EZAnimation.ANIM_MODE.To, new Vector3(1, 1, 1), EZAnimation.elasticOut, 0.5f, 0);
		
		if(unlockController != null) {
			foreach(UnlockableItem unlockable in unlockController.unlockableItems) {
				
				// A Locked tire is never recorded. An AvailableForPurchase, Free or Purchased tire
				// is stored under its row, as long as that row has at least one UIButton.
				if(unlockable.guiName == "SelectTires" && unlockable.guiSelectionID >= 0) {
					
					GameObject itemClip = tireListItems[unlockable.guiSelectionID].gameObject;
					
					Array buttonClips = (Array)itemClip.GetComponentsInChildren(typeof(UIButton), true);
					foreach(UIButton buttonClip in buttonClips) {
						Debug.Log(buttonClip.name + " lockstate:" + unlockable.lockState);
						if(buttonClip.name == "LockButtonTire" && unlockable.lockState == LockState.Locked) {
						} else if(buttonClip.name == "CostButtonTire" && unlockable.cost > 0 && unlockable.lockState == LockState.AvailableForPurchase) {
							storeItems[unlockable.guiSelectionID] = unlockable;
						} else if(unlockable.lockState == LockState.Free || unlockable.lockState == LockState.AvailableForPurchase || unlockable.lockState == LockState.Purchased) {
							storeItems[unlockable.guiSelectionID] = unlockable;
						}
					}
					
				}
			}
		}
	}
	
	public virtual void OnSelectItem0() {
		// Each OnSelectItemN passes its row number to the current category. A category must have
		// been chosen first.
		selections.UpdateSelected(0);
	}
	public virtual void OnSelectItem1() {
		selections.UpdateSelected(1);
	}
	public virtual void OnSelectItem2() {
		selections.UpdateSelected(2);
	}
	public virtual void OnSelectItem3() {
		selections.UpdateSelected(3);
	}
	public virtual void OnSelectItem4() {
		selections.UpdateSelected(4);
	}
	public virtual void OnSelectItem5() {
		selections.UpdateSelected(5);
	}
	public virtual void OnSelectItem6() {
		selections.UpdateSelected(6);
	}
	
	/// <summary>
	/// Looks up the item's title, description and cost before choosing a message. Cost-0 tire
	/// titles get a dry or wet prompt; the first two titles ask about dry use, the next two about
	/// wet, and other titles leave the text unchanged. Other cost-0 items ask to use the item. One
	/// tire title offers a paid upgrade unless DryTire is already 4, in which case it asks about
	/// dry/wet use. Everything else asks to buy the item for its cost.
	/// </summary>
	public virtual void ShowStoreDialog(int itemIndex) {
		storeSelection = itemIndex;
		string title = storeItems[itemIndex].friendlyName;
		string description = storeItems[itemIndex].friendlyDescription;
		int cost = storeItems[itemIndex].cost;
		
		optionListLong.gameObject.transform.localScale = Vector3.zero;
		tireList.gameObject.transform.position = tireListInactivePos;
		
		Debug.Log("ShowStore: "+title + " itemIndex:"+itemIndex);
		
		// A negative index or cost shows the unavailable text instead of an offer.
		if(itemIndex < 0 || cost < 0) {
			storeText.Text = "The Shopkeeper is out to lunch!";
		} else if(cost == 0 && storeItems[itemIndex].guiName == "SelectTires") {
			
			switch(title) {
			case "Quavevex SPT":
			case "Quavevex XS":
				storeText.Text = title+": "+description+"\n"+"Would you like to use this tire as your DRY racing tire?";
				break;
			case "Quavevex LX Platinum":
			case "Quavevex ASX":
				storeText.Text = title+": "+description+"\n"+"Would you like to use this tire as your WET racing tire?";
				break;
			}
		} else if(cost == 0) {
			storeText.Text = title+": "+description+"\n"+"Would you like to use this item?";
		} else if(title == "Quavevex LE Sport" && PlayerPrefs.GetInt("DryTire") != 4) {
			storeText.Text = title+": "+description+"\n"+"For "+Color.red+cost.ToString()+Color.white+" credits you won't need to switch tires again!";
		} else if(title == "Quavevex LE Sport") {
			storeText.Text = title+": "+description+"\n"+"Would you like to use this tire as your DRY/WET racing tire?";
		} else {
			storeText.Text = title+": "+description+"\n"+"Would you like to buy this item for "+Color.red+cost.ToString()+Color.white+" credits?";
		}
		AnimateScale.Do(storeDialog, EZAnimation.ANIM_MODE.To, new Vector3(1, 1, 1), EZAnimation.elasticOut, 0.5f, 0);
	}
	
	/// <summary>
	/// Each OnCostItemN opens the store for the storeItems slot of the same number.
	/// </summary>
	public virtual void OnCostItem0() {
		ShowStoreDialog(0);
	}
	public virtual void OnCostItem1() {
		ShowStoreDialog(1);
	}
	public virtual void OnCostItem2() {
		ShowStoreDialog(2);
	}
	public virtual void OnCostItem3() {
		ShowStoreDialog(3);
	}
	public virtual void OnCostItem4() {
		ShowStoreDialog(4);
	}
	public virtual void OnCostItem5() {
		ShowStoreDialog(5);
	}
	public virtual void OnCostItem6() {
		ShowStoreDialog(6);
	}
	public virtual void OnCostItem7() {
		ShowStoreDialog(7);
	}
	
	/// <summary>
	/// Started as a coroutine. It shows a red message on this object's GUIText and clears it after
	/// three seconds.
	/// </summary>
	public virtual IEnumerator ShowPopup(string errorMsg)
	{
		this.guiText.material.color = Color.red;
		this.guiText.text = errorMsg;
		yield return new WaitForSeconds(3);
		this.guiText.text = "";
	}
	
	/// <summary>
	/// Buys through UnlockController by objectName. On success, tires are equipped through BuyTires
	/// and other items selected through the current category, using the same slot number, before
	/// the credits are refreshed. A tire that is already unlocked is still equipped. Not having
	/// enough credits shows a popup. Every path closes the leader and the store dialog.
	/// </summary>
	public virtual void OnItemBuy() {
		if(storeSelection >= 0)
		{
			PurchaseResult result = unlockController.PurchaseItem(storeItems[storeSelection].objectName);
			
			if(result == PurchaseResult.Success)
			{
				if(storeItems[storeSelection].guiName == "SelectTires")
					BuyTires(storeItems[storeSelection], storeSelection);
				else				
					selections.UpdateSelected(storeSelection);
				
				scoreText.Text = gameController.GetAvailableCredits().ToString();
				
				UILeader.transform.localScale = Vector3.zero;
				storeDialog.gameObject.transform.localScale = Vector3.zero;
			}
			else if(result == PurchaseResult.Fail_NotEnoughCredits)
			{
				UILeader.transform.localScale = Vector3.zero;
				storeDialog.gameObject.transform.localScale = Vector3.zero;
				StartCoroutine(ShowPopup("You can't afford that item."));
			}
			else if(result == PurchaseResult.Fail_ItemAlreadyUnlocked && storeItems[storeSelection].guiName == "SelectTires") {
				
				UILeader.transform.localScale = Vector3.zero;
				storeDialog.gameObject.transform.localScale = Vector3.zero;
				
				BuyTires(storeItems[storeSelection], storeSelection);
			} else {
				UILeader.transform.localScale = Vector3.zero;
				storeDialog.gameObject.transform.localScale = Vector3.zero;
			}
		}
	}
	
	public virtual void OnItemCancel() {
		UILeader.transform.localScale = Vector3.zero;
		storeDialog.gameObject.transform.localScale = Vector3.zero;
	}
	
	// ********************************
	// CARS
	// ********************************
	public virtual void OnCarSelectLeft() {
		// GetPositionForSlot returns the slot-0 position for an out-of-range slot, and
		// UpdateSelectedCar also falls back to 0. Stepping left from car 0 therefore stays on car
		// 0, and stepping right past the last car wraps to car 0.
		Vector3 pos = GetPositionForSlot(activeCarIndex-1);
		spawnedCarParent.gameObject.transform.position = pos;
		UpdateSelectedCar(activeCarIndex-1);
		
		// When the index is below the array's length, the car is unlocked if its index is below
		// the count for the saved MaxRaceIndex. Otherwise it and both panels are locked. For a
		// higher index, the lock button and panels keep their previous state.
		if(activeCarIndex < carsUnlockedByRace.Length)
		{
			int maxRaceIndex = PlayerPrefs.GetInt("MaxRaceIndex");
			if(activeCarIndex < carsUnlockedByRace[maxRaceIndex]) {
				carLockButton.SetActiveRecursively(false);
				ResetRacePanel(false);
				ResetCustomizePanel(false);
			} else {
				carLockButton.SetActiveRecursively(true);
				ResetRacePanel(true);
				ResetCustomizePanel(true);
			}
		}
		
		// Runs after the race-based check, so it can lock a car that check unlocked.
		if(activeCarIndex == facebookCarIndex && PlayerPrefs.GetString("FaceBookLike").Length == 0)
		{
			carLockButton.SetActiveRecursively(true);
			ResetRacePanel(true);
			ResetCustomizePanel(true);
		}
	}
	/// <summary>
	/// Mirrors OnCarSelectLeft one slot to the right, with the same lock checks.
	/// </summary>
	public virtual void OnCarSelectRight() {
		Vector3 pos = GetPositionForSlot(activeCarIndex+1);
		spawnedCarParent.gameObject.transform.position = pos;
		UpdateSelectedCar(activeCarIndex+1);
		
		if(activeCarIndex < carsUnlockedByRace.Length)
		{
			int maxRaceIndex = PlayerPrefs.GetInt("MaxRaceIndex");
			if(activeCarIndex < carsUnlockedByRace[maxRaceIndex]) {
				carLockButton.SetActiveRecursively(false);
				ResetRacePanel(false);
				ResetCustomizePanel(false);
			} else {
				carLockButton.SetActiveRecursively(true);
				ResetRacePanel(true);
				ResetCustomizePanel(true);
			}
		}
		
		if(activeCarIndex == facebookCarIndex && PlayerPrefs.GetString("FaceBookLike").Length == 0)
		{
			carLockButton.SetActiveRecursively(true);
			ResetRacePanel(true);
			ResetCustomizePanel(true);
		}
	}
	
	/// <summary>
	/// Slides the race panel to its inactive position, clears the highlights, leader and
	/// description, and deactivates the list mover; OnRacePanel reactivates it. locked shows or
	/// hides the race lock overlay.
	/// </summary>
	public virtual void ResetRacePanel(bool locked)
	{
		AnimatePosition.Do(racePanel, EZAnimation.ANIM_MODE.To, racePanelInactivePos, EZAnimation.cubicOut, 0.25f, 0);
		
		ToggleTrackHighlights(false);
		UILeader.transform.localScale = Vector3.zero;
		raceDescription.transform.localScale = Vector3.zero;
		
		if(raceListMover != null)
			raceListMover.SetActiveRecursively(false);
		
		if(locked)
			raceLockButton.SetActiveRecursively(true);
		else
			raceLockButton.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Slides the customize panel away and closes every widget that belongs to it. locked shows or
	/// hides the customize lock overlay.
	/// </summary>
	public virtual void ResetCustomizePanel(bool locked)
	{
		AnimatePosition.Do(customizePanel, EZAnimation.ANIM_MODE.To, customizePanelInactivePos, EZAnimation.cubicOut, 0.25f, 0);
		UILeader.transform.localScale = Vector3.zero;
		optionListLong.gameObject.transform.localScale = Vector3.zero;
		storeDialog.gameObject.transform.localScale = Vector3.zero;
		tireList.gameObject.transform.position = tireListInactivePos;
		
		if(locked)
			customizeLockButton.SetActiveRecursively(true);
		else
			customizeLockButton.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Closes an open race panel, then toggles the customize panel. The check uses exact x
	/// equality, so a panel still sliding matches neither position and is treated as closed.
	/// </summary>
	public virtual void OnCustomizePanel() {
		if(racePanel.transform.position.x == racePanelActivePos.x)
			ResetRacePanel(false);
		
		if(customizePanel.transform.position.x == customizePanelActivePos.x) {
			AnimatePosition.Do(customizePanel, EZAnimation.ANIM_MODE.To, customizePanelInactivePos, EZAnimation.cubicOut, 0.25f, 0);
		} else {
			AnimatePosition.Do(customizePanel, EZAnimation.ANIM_MODE.To, customizePanelActivePos, EZAnimation.cubicOut, 0.25f, 0);
		}
		UILeader.transform.localScale = Vector3.zero;
		optionListLong.gameObject.transform.localScale = Vector3.zero;
		tireList.gameObject.transform.position = tireListInactivePos;
		storeDialog.gameObject.transform.localScale = Vector3.zero;
	}
	public virtual void OnCustomize() {		
		garageState = GarageState.Customization;
		// Respawns the car row from the prefabs and restores the saved selection.
		SpawnCars();
	}
	public virtual void OnFinished() {
		garageState = GarageState.Menu;
	}
	
	/// <summary>
	/// Opening snaps the panel into place without animation and re-enables the mover and scroll
	/// list. Closing starts the slide-out and then calls ResetRacePanel, which starts the same
	/// slide again.
	/// </summary>
	public virtual void OnRacePanel() {
		if(customizePanel.transform.position.x == customizePanelActivePos.x)
			ResetCustomizePanel(false);
		
		if(racePanel.transform.position.x == racePanelActivePos.x){
			AnimatePosition.Do(racePanel, EZAnimation.ANIM_MODE.To, racePanelInactivePos, EZAnimation.cubicOut, 0.25f, 0);
			ResetRacePanel(false);
		}
		else {
			if(raceListMover != null )
				raceListMover.active = true;
			raceScrollList.OnEnable();
			racePanel.transform.position = racePanelActivePos;
		}
	}
	/// <summary>
	/// Launches the race with the Import prefab at activeCarIndex, which is valid because SpawnCars
	/// created the cars in that prefab order. The prefab name and index are saved to PlayerPrefs
	/// before GameController loads the race.
	/// </summary>
	public virtual void OnRace(int index) {
		garageState = GarageState.Inactive;
		
		GameObject[] arrayToCheck = CarTypeToPrefabArray(CarType.Import);
		
		if(arrayToCheck == null || arrayToCheck.Length == 0)
			Debug.Log("No cars in prefab array for car type "+activeCarType);
		else
		{
			PlayerPrefs.SetString("SelectedCarPrefab", arrayToCheck[activeCarIndex].name);
			PlayerPrefs.SetInt("SelectedCarIndex", activeCarIndex);
			gameController.LoadRace(arrayToCheck[activeCarIndex], index);
		}
	}
	
	/// <summary>
	/// Same as OnRace but asks GameController for the next race. It looks the controller up again
	/// first.
	/// </summary>
	public virtual void OnNextRace() {
		garageState = GarageState.Inactive;
		
		GameObject[] arrayToCheck = CarTypeToPrefabArray(CarType.Import);
		
		if(arrayToCheck == null || arrayToCheck.Length == 0)
			Debug.Log("No cars in prefab array for car type "+activeCarType);
		else
		{
			PlayerPrefs.SetString("SelectedCarPrefab", arrayToCheck[activeCarIndex].name);
			PlayerPrefs.SetInt("SelectedCarIndex", activeCarIndex);
			gameController = (GameController)FindObjectOfType(typeof(GameController));
			gameController.LoadNextRace(arrayToCheck[activeCarIndex]);
		}
	}
	
	public virtual void OnBack() {
		
		garageState = GarageState.Inactive;
		gameController = (GameController)FindObjectOfType(typeof(GameController));
		gameController.LoadMainMenu();
	}
	
	public virtual void DisableTireLogos()
	{
		foreach(GameObject tireLogo in tireLogos)
		{
			tireLogo.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Clears every logo, then shows the saved tires. DryTire 4 shows only logo 4. Both keys at 0,
	/// which is also what missing keys read as, shows logos 0 and 1. Otherwise the dry and wet
	/// logos are shown; for example, dry 1 and wet 3 show logos 1 and 3.
	/// </summary>
	public virtual void ShowCurrentTires()
	{
		DisableTireLogos();
		
		int dryTire = PlayerPrefs.GetInt("DryTire");
		int wetTire = PlayerPrefs.GetInt("WetTire");
		if(dryTire >= 0 && dryTire < 5)
		{
			if(dryTire == 4) {
				tireLogos[dryTire].SetActiveRecursively(true);
			} else if(dryTire == 0 && wetTire == 0) {
				tireLogos[0].SetActiveRecursively(true);
				tireLogos[1].SetActiveRecursively(true);
			} else { 
				tireLogos[dryTire].SetActiveRecursively(true);
				tireLogos[wetTire].SetActiveRecursively(true);
			}
		}
	}
	
	/// <summary>
	/// Writes the choice to DryTire or WetTire, and index 4 writes both and clears every logo. The
	/// last step always turns on the chosen logo, so any index outside 0 to 4 changes no
	/// preference.
	/// </summary>
	public virtual void BuyTires(UnlockableItem unlockable, int itemIndex) {
		
		// Tire indices pair up as dry 0 or 1 and wet 2 or 3, plus 4 for both. Choosing one hides
		// the other tire of its kind, and any single choice hides the combined tire's logo.
		tireLogos[4].SetActiveRecursively(false);
		
		if(itemIndex == 0) {
			tireLogos[1].SetActiveRecursively(false);
			PlayerPrefs.SetInt("DryTire", itemIndex);
		} else if(itemIndex == 2) {
			tireLogos[3].SetActiveRecursively(false);
			PlayerPrefs.SetInt("WetTire", itemIndex);
		} else if(itemIndex == 1) {
			tireLogos[0].SetActiveRecursively(false);
			PlayerPrefs.SetInt("DryTire", itemIndex);
		} else if(itemIndex == 3) {
			tireLogos[2].SetActiveRecursively(false);
			PlayerPrefs.SetInt("WetTire", itemIndex);
		} else if(itemIndex == 4) {
			DisableTireLogos();
			PlayerPrefs.SetInt("DryTire", itemIndex);
			PlayerPrefs.SetInt("WetTire", itemIndex);
		}
		
		tireLogos[itemIndex].SetActiveRecursively(true);
	}
	
	// ********************************
	// UTILS
	// ********************************
	public virtual void UpdateSelectedCar(int newSelection) {
		
		Debug.Log("UpdateSelectedCar: "+newSelection + " spawnedCars.length:"+spawnedCars.length);
		if(newSelection < 0 || newSelection >= spawnedCars.length) {
			Debug.Log("UpdateSelectedCar - Invalid index requested ("+newSelection+"), setting to 0");
			newSelection = 0;
		}
		
		activeCarIndex = newSelection;
		
		selections = new AirfoilSelections ((spawnedCars[activeCarIndex] as GameObject).name, true);
		selections = new HoodSelections ((spawnedCars[activeCarIndex] as GameObject).name, true);
		selections = new BodykitSelections ((spawnedCars[activeCarIndex] as GameObject).name, true);
		selections = new PaintSelections ((spawnedCars[activeCarIndex] as GameObject).name, true);
		selections = new DecalSelections ((spawnedCars[activeCarIndex] as GameObject).name, true);
		selections = new RimSelections ((spawnedCars[activeCarIndex] as GameObject).name, true);
		
		GameObject car = (GameObject)spawnedCars[activeCarIndex];
		
		CarType carType;
		Car_Player playerComponent = (Car_Player)car.GetComponent(typeof(Car_Player));
		// A car without Car_Player returns early and leaves activeCarType unchanged.
		if(playerComponent == null)
			return;
		else
			carType = playerComponent.carType;
		
		activeCarType = carType;
	}
	
	/// <summary>
	/// Returns the parent position that centres a slot. For example, slot 3 with spacing 20 gives x
	/// = -60. An out-of-range slot gives zero, the same position as slot 0.
	/// </summary>
	public virtual Vector3 GetPositionForSlot(int slot) {
		
		Vector3 center = Vector3.zero;
		
		if(slot >= 0 && slot < spawnedCars.length)
			center.x -= slot*spawnedCarSpacing;
		
		return center;
	}
	
	/// <summary>
	/// Maps a radio button to a car type by its exact GameObject name. Any other name gives None.
	/// </summary>
	public virtual CarType CarTypeButtonToCarType(UIRadioBtn carTypeButton) {
		CarType carType = CarType.None;
		
		string typeName = carTypeButton.name;
		
		if(typeName == "CarTypeImport")
			carType = CarType.Import;
		else if(typeName == "CarTypeMuscle")
			carType = CarType.Muscle;
		else if(typeName == "CarTypeExotic")
			carType = CarType.Exotic;
		
		return carType;
	}
	
	/// <summary>
	/// Returns the prefab array for a car type, or null for None or an unlisted type. The callers
	/// then log and skip spawning or loading.
	/// </summary>
	public virtual GameObject[] CarTypeToPrefabArray(CarType carType) {
		GameObject[] arrayToCheck = null;
        switch( carType )
        {
        case CarType.Import:
            arrayToCheck = importPrefabs;
            break;
        case CarType.Muscle:
            arrayToCheck = musclePrefabs;
            break;
        case CarType.Exotic:
            arrayToCheck = exoticPrefabs;
            break;
        default:
            break;
		}
		
		return arrayToCheck;
	}
	
	public virtual void DespawnCars()
	{
		if(spawnedCars == null)
			return;
		
		// Destroy takes effect at the end of the frame, so each car keeps existing until then with
		// a blank name. The list is emptied once all cars are queued for destruction.
		foreach(GameObject car in spawnedCars)
		{
			car.name = string.Empty;
			Destroy(car);
		}
		spawnedCars.Clear();
	}
	
	/// <summary>
	/// Clears any existing cars, then rebuilds the row from the Import prefabs.
	/// </summary>
	public virtual void SpawnCars()
	{
		DespawnCars();
		
		if(spawnedCars == null)
			spawnedCars = new Array();
		
		GameObject[] arrayToCheck = CarTypeToPrefabArray(CarType.Import);
		
		if(arrayToCheck == null || arrayToCheck.Length == 0)
			Debug.Log("No cars in prefab array for car type "+activeCarType);
		else
		{
			Vector3 carSpawnPosition = this.spawnedCarPosition;
			
			// Sets the parent's x to 0 before instantiating, so each car's world x equals its
			// offset within the row.
			Vector3 parentPosition = spawnedCarParent.position;
			parentPosition.x = 0;
			spawnedCarParent.position = parentPosition;
			
			foreach(GameObject spawn in arrayToCheck)
			{
				
				// The first car appears at spawnedCarPosition, and each next one spawnedCarSpacing
				// further along +x.
				GameObject temp = (GameObject)Instantiate(spawn, carSpawnPosition, Quaternion.identity);
				carSpawnPosition.x += spawnedCarSpacing;
				
				temp.transform.parent = spawnedCarParent;
				
				spawnedCars.Add(temp);
				
				Car_Base car = (Car_Base)temp.GetComponent("Car_Base");
				
				// Every prefab must carry a Car_Base component. The car is frozen and its script
				// disabled so it stays still in the garage.
				car.FreezeCar();
				car.enabled = false;
				
				Debug.Log("spawning car:"+temp.name);
			}
			
			// SelectedCarIndex reads 0 when unset. An index that is out of range puts the parent
			// at slot 0 and is reset to 0 by UpdateSelectedCar.
			activeCarIndex = PlayerPrefs.GetInt("SelectedCarIndex");
			spawnedCarParent.position = GetPositionForSlot(activeCarIndex);
			UpdateSelectedCar(activeCarIndex);
		}
	}
}
