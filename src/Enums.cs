/// <summary>
/// Declares the shared enumerations: stage sequences for intro, outro and race screens, car, tire
/// and track categories, unlock and purchase outcomes, race and start kinds, and performance
/// counter slots. Members take implicit values counting up from zero in declared order.
/// </summary>
public enum IntroState
{
	Startup,
	ShowDialog,
	WaitForTap,
	Exit,
	Inactive,
}

public enum ItemCarType
{
    AnyCar,
	Import,
	Muscle,
	Exotic,
}

public enum LockState
{
	Locked,
	AvailableForPurchase,
	Unlocked,
	Purchased,
	Free,
}

public enum OutroState 
{
	Startup,
	ShowScoreDialog,
	ShowDialog,
	WaitForTap,
	Exit,
	Inactive,
}

public enum PerformanceCounterType
{
	CheckSpriteCount,
	InitializeSpriteCount,
	InitializeSpriteCount_CreateClient,
	InitializeSpriteCount_CreateSprite,
	InitializeSpriteCount_AddBackpointer,
	InitializeSpriteCount_UpdateDepth,
	UpdateSpriteCount,
	UpdateSpriteTime,
	ProcessPendingUpdates,
	LayoutTime,
	GUIBagInventoryPanel,
	GUICash,
	GUICashInventoryPanel,
	GUIItemContainer,
	GUIItemIcon,
	GUIItemMouseover,
	GUIShopInventoryPanel,
	GUIWideItemIcon,
	GUIShopWindow,
	BlockTime,
	UpdateSpritePosition,
	UpdateSpriteColor,
	OnUpdateSprite,
	UpdateSpriteDepth,

	FxPlay,
	FxClone,
	FxStart,
	FxInstantiate,
	FxAssetInstance,
	FxAnimation,
	FxSound,

	Test,
    /// <summary>
    /// As the last member, Count takes the value 32, the number of members declared before it.
    /// </summary>
    Count
}

public enum PurchaseResult
{
	Fail_UnknownItem,
	Fail_ItemNotUnlocked,
	Fail_ItemAlreadyUnlocked,
	Fail_NotEnoughCredits,
	Success,
}

public enum RaceState
{
	Countdown,
	Running,
	PitStopStart,
	PitStopRunning,
	PitStopEnd,
	Finish,
	Exit,

	Inactive,
}

public enum RaceType
{
	Normal,
	Timed,
	PassThemAll,
	WeatherChallenge
}

public enum StartType
{
	Normal,
	Rolling
}

public enum TireType
{
	Normal,
	Rain,
	Snow
}

/// <summary>
/// Same names in the same order as TireType, so Normal, Rain and Snow are 0, 1 and 2 in both.
/// </summary>
public enum TrackCondition
{
    Normal,
    Rain,
    Snow
}
