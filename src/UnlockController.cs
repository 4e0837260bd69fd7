/*
 * Tracks unlockable items whose LockState is compared by enum order, and persists each item's
 * state as an int in PlayerPrefs under Unlock_ plus its objectName. UnlockItems makes items
 * matching a finished race index available, and PurchaseItem checks state and credits with the
 * GameController before marking an item Purchased. Start must run first: it keeps the object
 * across scene loads, loads saved states and finds the GameController that purchases use. Name
 * lookups scan the array and stop at the first match.
 */
using UnityEngine;
using System;

[Serializable]
public class UnlockableItem
{
	public String objectName;
	public String friendlyName;
	public String friendlyDescription;
	/// <summary>
	/// An item left at this default unlocks only for race numbers of 5000 or more.
	/// </summary>
	public int raceNumberUnlocked = 5000;
	public LockState lockState = LockState.Locked;
	public int cost = 0;
	public String guiName;
	public int guiSelectionID = -1;
	public CarType itemCarType = CarType.None;
}

[Serializable]
public class UnlockController : MonoBehaviour
{
	public UnlockableItem[] unlockableItems;
	
	protected GameController gameController;
	
	public virtual
	bool IsAvailableForPurchase (String itemName) {
		return GetItemState(itemName) == LockState.AvailableForPurchase;
	}
	
	public virtual
	PurchaseResult PurchaseItem (String itemName) {
		PurchaseResult pr = PurchaseResult.Fail_UnknownItem;
		// Credits are read once before the search; on success the state is saved before the
		// credits are spent.
		int credits = gameController.GetAvailableCredits();
		
		foreach (UnlockableItem item in unlockableItems) {
			if (item.objectName == itemName) {
				// States are compared by enum order: below AvailableForPurchase fails as not
				// unlocked, above it as already unlocked, and an unknown name keeps
				// Fail_UnknownItem.
				if (item.lockState < LockState.AvailableForPurchase)
					pr = PurchaseResult.Fail_ItemNotUnlocked;
				else if (item.lockState > LockState.AvailableForPurchase)
					pr = PurchaseResult.Fail_ItemAlreadyUnlocked;
				else if (item.cost > credits)
					pr = PurchaseResult.Fail_NotEnoughCredits;
				else {
					pr = PurchaseResult.Success;
					item.lockState = LockState.Purchased;
					SaveUnlockableState(item);
					gameController.SpendCredits(item.cost);
				}
				break;
			}
		}
		
		return pr;
	}
	
	public virtual
	bool IsUnlocked (String itemName) {
		// Any state ordered at or after Unlocked counts.
		return (GetItemState(itemName) >= LockState.Unlocked);
	}
	
	public virtual
	LockState GetItemState (String itemName) {
		// Unknown names fall back to Locked.
		LockState state = LockState.Locked;
		
		foreach (UnlockableItem item in unlockableItems) {
			if (item.objectName == itemName) {
				state = item.lockState;
				break;
			}
		}
		
		return state;
	}
	
	public virtual
	int GetItemCost (String itemName) {
		// -1 means no item has that name.
		int cost = -1;
		foreach (UnlockableItem item in unlockableItems) {
			if (item.objectName == itemName) {
				cost = item.cost;
				break;
			}
		}
		return cost;
	}
	
	/// <summary>
	/// Lists friendly names of items still Locked whose raceNumberUnlocked is at most raceNumber,
	/// without changing state. An item with threshold 2 is listed by GetUnlocksForRace(2) and (3),
	/// but not after UnlockItems(2), since it is then no longer Locked.
	/// </summary>
	public virtual
	String[] GetUnlocksForRace (int raceNumber) {
		UnityScript.Lang.Array unlocks = new UnityScript.Lang.Array();
		
		foreach (UnlockableItem item in unlockableItems) {
			Debug.Log("GetUnlocksForRace item.lockstate=" + item.lockState + " item.raceNumber=" + item.raceNumberUnlocked + " raceNumber=" + raceNumber);
			if (item.lockState == LockState.Locked && item.raceNumberUnlocked <= raceNumber) {
				Debug.Log("Adding unlock to unlock list:" + item.friendlyName);
				unlocks.Add(item.friendlyName);
			}
		}
		
		return (String[])unlocks.ToBuiltin(typeof(String));
	}

	/// <summary>
	/// Same test as GetUnlocksForRace, but moves matches to AvailableForPurchase and saves each
	/// one.
	/// </summary>
	public virtual
	void UnlockItems (int raceNumber) {
		foreach (UnlockableItem item in unlockableItems) {
			if (item.lockState == LockState.Locked && item.raceNumberUnlocked <= raceNumber) {
				item.lockState = LockState.AvailableForPurchase;
				SaveUnlockableState(item);
			}
		}
	}

	public virtual
	void LoadItemStates () {
		for (int i = 0; i < unlockableItems.Length; i++) {
			// With no saved key the inspector state is kept.
			if (unlockableItems[i].lockState < LockState.Unlocked)
				unlockableItems[i].lockState = (LockState)PlayerPrefs.GetInt("Unlock_" + unlockableItems[i].objectName, (int)unlockableItems[i].lockState);
		}
	}

	// Saves all item states to PlayerPrefs
	public virtual
	void SaveAllUnlockableStates () {
		foreach (UnlockableItem item in unlockableItems)
			SaveUnlockableState(item);
	}
	
	public virtual
	void SaveUnlockableState(UnlockableItem item) {
		// Purchased is written too, so a purchase outlives a restart; LoadItemStates reads it back
		// for the items that start below Unlocked.
		PlayerPrefs.SetInt("Unlock_" + item.objectName, (int)item.lockState);
	}
	
	public virtual void Start () {
		Debug.Log ("UnlockController - Start");
		// Keeps this component's object alive across scene loads.
		DontDestroyOnLoad(this);
		LoadItemStates ();

		// Found after loading; PurchaseItem and Test call it without null checks.
		gameController = (GameController)FindObjectOfType(typeof(GameController));
	}
	
	/// <summary>
	/// Logs a scripted run of the unlock and purchase paths, printing each result after the
	/// expected one. It writes to PlayerPrefs through UnlockItems and a successful purchase, and it
	/// spends credits.
	/// </summary>
	public virtual
	void Test () {
		
		Debug.Log("UnlockableTest - After Initial Load");
		foreach (UnlockableItem item in unlockableItems) {
			Debug.Log(item.objectName + ", " + item.lockState);
		}
		
		Debug.Log ("UnlockableTest - GetUnlocksForRace(2)");
		String[] newUnlocks = GetUnlocksForRace(2);
		foreach (String name in newUnlocks)
			Debug.Log ("Unlock: " + name);
		
		Debug.Log ("UnlockableTest - Calling UnlockItems(2)");
		UnlockItems (2);

		Debug.Log("UnlockableTest - After UnlockItems(2)");
		foreach (UnlockableItem item in unlockableItems) {
			Debug.Log(item.objectName + ", " + item.lockState);
		}
		
		String itemToPurchase;
		PurchaseResult result = default(PurchaseResult);
		
		// Buy something that doesn't exist
		Debug.Log ("UnlockableTest - Testing purchase  - Expecting Fail_UnknownItem");
		itemToPurchase = "zxcvbnm";
		result = PurchaseItem(itemToPurchase);
		Debug.Log ("UnlockableTest - PurchaseItem(" + itemToPurchase + ") returned " + result);
		
		// Buy something that isn't unlocked
		itemToPurchase = "ERROR";
		// When no item fits the case, the log shows ERROR with this Fail_UnknownItem.
		result = PurchaseResult.Fail_UnknownItem;
		Debug.Log ("UnlockableTest - Testing purchase  - Expecting Fail_ItemNotUnlocked");
		foreach (UnlockableItem item in unlockableItems) {
			if (item.lockState == LockState.Locked) {
				itemToPurchase = item.objectName;
				result = PurchaseItem(itemToPurchase);
				break;
			}
		}
		Debug.Log ("UnlockableTest - PurchaseItem(" + itemToPurchase + ") returned " + result);
		
		// Buy something that was already purchased
		itemToPurchase = "ERROR";
		result = PurchaseResult.Fail_UnknownItem;
		Debug.Log ("UnlockableTest - Testing purchase  - Expecting Fail_ItemAlreadyUnlocked");
		foreach (UnlockableItem item in unlockableItems) {
			if (item.lockState > LockState.AvailableForPurchase) {
				itemToPurchase = item.objectName;
				result = PurchaseItem(itemToPurchase);
				break;
			}
		}
		Debug.Log ("UnlockableTest - PurchaseItem(" + itemToPurchase + ") returned " + result);
		
		// Buy something that costs too much - note, this will clear all available credits for the test to work correctly!
		int availableCredits = gameController.GetAvailableCredits();
		if (availableCredits > 0)
			gameController.SpendCredits(availableCredits);
		availableCredits = gameController.GetAvailableCredits();
		
		itemToPurchase = "ERROR";
		result = PurchaseResult.Fail_UnknownItem;
		Debug.Log ("UnlockableTest - Testing purchase  - Expecting Fail_NotEnoughCredits");
		foreach (UnlockableItem item in unlockableItems) {
			if (item.lockState == LockState.AvailableForPurchase && item.cost > availableCredits) {
				itemToPurchase = item.objectName;
				result = PurchaseItem(itemToPurchase);
				break;
			}
		}
		Debug.Log ("UnlockableTest - PurchaseItem(" + itemToPurchase + ") returned " + result);
		
		// Buy something that should work
		gameController.AddTotalCredits(1000);
		// Read after the 1000 credits just added, so any available item costing that much or less
		// qualifies.
		availableCredits = gameController.GetAvailableCredits();
		
		itemToPurchase = "ERROR";
		result = PurchaseResult.Fail_UnknownItem;
		Debug.Log ("UnlockableTest - Testing purchase  - Expecting Success");
		foreach (UnlockableItem item in unlockableItems) {
			if (item.lockState == LockState.AvailableForPurchase && item.cost <= availableCredits) {
				itemToPurchase = item.objectName;
				result = PurchaseItem(itemToPurchase);
				break;
			}
		}
		Debug.Log ("UnlockableTest - PurchaseItem(" + itemToPurchase + ") returned " + result);
	}
}
