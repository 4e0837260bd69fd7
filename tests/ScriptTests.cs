/*
 * Game tests that start the engine with Boot, step it frame by frame through Play and Engine, and
 * check behaviour against values worked out from the frame time: cameras, timers, the profiler,
 * utility helpers, FPS stats, sound fades, the loading quip and unlocks. Each test boots first,
 * except that the unlock test seeds prefs before booting. Asserts read either object state or the
 * shared log text. The three ticker classes record what the timer calls on them, and Waiter turns
 * a wait enumerator into a done flag.
 */
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ScriptTests : GameTest
{
	/// <summary>
	/// Counts ticks and intervals and records the expiry reason. OnTick reports true on the third
	/// tick, so the tests expect ticking to stop there.
	/// </summary>
	class Ticker : ScriptableUtilityObject
	{
		public int ticks, intervals;
		public string expired;
		public override bool OnTick(float deltaTime) { return ++ticks == 3; }
		public override void OnTickInterval(float deltaTime) { intervals++; }
		public override IEnumerable OnTimeExpired(string reason) { expired = reason; return null; }
	}

	/// <summary>
	/// The same tick counter on the UtilityObject base, so the timer is checked with a
	/// non-scriptable object.
	/// </summary>
	class PlainTicker : UtilityObject
	{
		public int ticks;
		public string expired;
		public override bool OnTick(float deltaTime) { return ++ticks == 3; }
		public override IEnumerable OnTimeExpired(string reason) { expired = reason; return null; }
	}

	/// <summary>
	/// A component target, so RegisterTimer is also checked with a MonoBehaviour.
	/// </summary>
	class BehaviourTicker : UtilityMonoBehaviour
	{
		public string expired;
		public override IEnumerable OnTimeExpired(string reason) { expired = reason; return null; }
	}

	// Runs a wait to its end, then marks it done.
	class Waiter : MonoBehaviour
	{
		public bool done;
		public IEnumerator Run(IEnumerator wait)
		{
			// Each value the inner wait yields is passed on, so the scheduler honours its waits;
			// done is set only after MoveNext returns false.
			while (wait.MoveNext())
				yield return wait.Current;
			done = true;
		}
	}

	[Fact]
	public void CamerasPlaceThemselvesFromTheirTarget()
	{
		Boot();
		Transform target = new GameObject("Target").transform;
		target.position = new Vector3(10, 0, 0);
		target.rotation = Quaternion.Euler(0, 90, 0);
		GameObject go = new GameObject("Cameras");
		SmoothFollow follow = go.AddComponent<SmoothFollow>();
		BumperCam bumper = go.AddComponent<BumperCam>();
		OrbitTarget orbit = go.AddComponent<OrbitTarget>();
		SwitchCamera switcher = go.AddComponent<SwitchCamera>();
		Play.Frame();
		// Only the follow and bumper cameras are given the target; the orbit camera keeps null
		// until SwitchToOrbit.
		switcher.SetCameraTarget(target);
		Assert.Same(target, follow.target);
		Assert.Same(target, bumper.target);
		Assert.Null(orbit.target);

		go.transform.position = new Vector3(0, 5, 0);
		go.transform.rotation = Quaternion.Euler(0, 90, 0);
		follow.LateUpdate();
		Assert.Equal(new Vector3(0, 5, 0), go.transform.position);
		Assert.Equal(90, go.transform.eulerAngles.y, 2);

		// The target sits at x 10 and faces +x at yaw 90, so (13, -0.5, 0) is 3 units ahead of it
		// along its forward and 0.5 below, looking the same way.
		bumper.Update();
		Assert.Equal(new Vector3(13, -0.5f, 0), go.transform.position);
		Assert.Equal(new Vector3(1, 0, 0), go.transform.forward);

		switcher.SwitchToOrbit(target);
		Assert.True(orbit.enabled && !follow.enabled && !bumper.enabled);
		go.transform.rotation = Quaternion.identity;
		orbit.Start();
		Play.Frame();
		// After one frame the orbit has yawed 48 degrees per second times the frame time at a 25
		// degree pitch, and it sits 10 units behind the target along that rotation.
		Quaternion expected = Quaternion.Euler(25, 48 * Engine.frameTime, 0);
		Assert.Equal(expected * new Vector3(0, 0, -10) + target.position, go.transform.position);
	}

	[Fact]
	public void TimersCallBackAtTheirTimesAndPausingHoldsThemBack()
	{
		Boot();
		Timer timer = Timer.Instance();
		Ticker ticker = new Ticker(), intervals = new Ticker(), paused = new Ticker();
		PlainTicker plain = new PlainTicker();
		BehaviourTicker behaviour = new GameObject("Ticker").AddComponent<BehaviourTicker>();
		timer.StartCoroutine(timer.RegisterTick(ticker));
		timer.StartCoroutine(timer.RegisterTick(plain));
		timer.StartCoroutine(timer.RegisterTickInterval(intervals, 0.5f));
		timer.StartCoroutine(timer.RegisterTimer(paused, 2, "paused"));
		timer.StartCoroutine(timer.RegisterTimer(plain, 0.3f, "plain"));
		timer.StartCoroutine(timer.RegisterTimer(behaviour, 1, "behaviour"));
		// Paused for the first second: the short timer takes one wait and is not held back.
		timer.PauseTimers();
		Play.Frames(10);
		// Ticks stop at 3 across ten frames, so returning true from OnTick ends the registration.
		Assert.Equal(3, ticker.ticks);
		Assert.Equal(3, plain.ticks);
		Assert.Null(plain.expired);
		Play.Frames(42);
		timer.UnPauseTimers();
		Assert.Equal("plain", plain.expired);
		Assert.Equal(2, intervals.intervals);
		Play.Frames(43);
		// At 95 frames (1.9 s) the 1 s timer, held about 1.04 s by the pause, has not fired; by
		// 105 frames (2.1 s) it has.
		Assert.Null(behaviour.expired);
		Play.Frames(10);
		Assert.Equal("behaviour", behaviour.expired);
		Assert.Null(paused.expired);
		Play.Frames(50);
		Assert.Equal("paused", paused.expired);
		// The object is checked before each wait, so the wait under way still ends in a call.
		UnityEngine.Object.Destroy(intervals);
		Play.Frames(50);
		// Intervals stood at 6 at 3.1 s. The wait under way ends at 3.5 s for a seventh call, and
		// none follow by 4.1 s.
		Assert.Equal(7, intervals.intervals);

		Waiter waiter = new GameObject("Waiter").AddComponent<Waiter>();
		global::Game game = global::Game.Instance();
		game.paused = true;
		// 25 paused frames (0.5 s) do not count toward the one-second wait. After 70 frames only
		// 0.9 s has counted; after 80 frames it has finished.
		waiter.StartCoroutine(waiter.Run(timer.PausableYield(1)));
		Play.Frames(25);
		game.paused = false;
		Play.Frames(45);
		Assert.False(waiter.done);
		Play.Frames(10);
		Assert.True(waiter.done);
	}

	[Fact]
	public void ProfilerCountsAndTimesNestedBlocksOnce()
	{
		Boot();
		Profiler profiler = Profiler.Instance();
		profiler.Clear();
		profiler.UpdateCount(PerformanceCounterType.Test);
		// UpdateValue also bumps the count, so one call to each leaves count 2 and value 4.
		profiler.UpdateValue(PerformanceCounterType.Test, 4);
		Assert.Equal(2, profiler.counters[(int)PerformanceCounterType.Test].count);
		Assert.Equal(4, profiler.counters[(int)PerformanceCounterType.Test].value);

		profiler.BeginBlock(PerformanceCounterType.FxPlay);
		// The repeated begin on FxPlay is nested, so the block is counted once. Its value spans
		// both frames (40), while FxSound spans one frame (20).
		profiler.BeginBlock(PerformanceCounterType.FxPlay);
		profiler.BeginBlock(PerformanceCounterType.FxSound);
		Engine.Frame();
		profiler.EndBlock(PerformanceCounterType.FxSound);
		Engine.Frame();
		profiler.EndBlock(PerformanceCounterType.FxPlay);
		profiler.EndBlock(PerformanceCounterType.FxPlay);
		PerformanceCounter play = profiler.counters[(int)PerformanceCounterType.FxPlay];
		Assert.Equal(1, play.count);
		Assert.Equal(40, play.value, 1);
		Assert.Equal(20, profiler.counters[(int)PerformanceCounterType.FxSound].value, 1);

		profiler.Dump();
		// The average in the dump is value over count: 4 / 2 = 2.
		Assert.Contains("Test: 2 times @ 4 (2 avg)", log.ToString());
		profiler.Clear();
		Assert.All(profiler.counters, c => Assert.Equal(0, c.count));
	}

	[Fact]
	public void UtilitiesDoWhatTheirCodeSays()
	{
		Boot();
		Assert.Equal(new Vector2(1.5f, 2), MiscUtils.ParseVector2("(1.5, 2)"));
		Assert.Equal(new Vector3(1, -2, 3.5f), MiscUtils.ParseVector3("(1, -2, 3.5)"));
		Quaternion q = MiscUtils.ParseQuaternion("(0.5,0.5,0.5)");
		// Three components parse into x, y and z, and w comes out as 1.
		Assert.Equal(new[] { 0.5f, 0.5f, 0.5f, 1 }, new[] { q.x, q.y, q.z, q.w });
		Assert.Equal(2, MiscUtils.CountChars("a.b.c", "."));
		Assert.Equal(new object[] { 1, 2, 3 }, MiscUtils.BuiltinArrayAdd(new object[] { 1, 2 }, 3));
		Assert.Equal(new object[] { 1, 3 }, MiscUtils.BuiltinArrayRemoveAt(new object[] { 1, 2, 3 }, 1));
		Assert.True(MiscUtils.ArrayFind(new object[] { "a", "b" }, "b"));
		Assert.False(MiscUtils.ArrayFind(new object[] { "a" }, "c"));
		Bounds box = new Bounds(Vector3.zero, Vector3.one * 2);
		// Boxes of size 2 centred at 0 and 2 meet exactly at x = 1, and that counts as
		// intersecting; moving one to 2.1 leaves a 0.1 gap.
		Assert.True(MiscUtils.IntersectBounds(box, new Bounds(new Vector3(2, 0, 0), Vector3.one * 2)));
		Assert.False(MiscUtils.IntersectBounds(box, new Bounds(new Vector3(2.1f, 0, 0), Vector3.one * 2)));
		Assert.True(MiscUtils.IntersetBoundsArray(box, new object[] { new Bounds(Vector3.one * 9, Vector3.one), box }));
		Assert.Throws<System.NullReferenceException>(() => MiscUtils.Assert(false, "broken"));
		Assert.Contains("Assert failed: broken", log.ToString());
		Assert.Equal(new Vector3(2, 0, -3), VectorUtils.Multiply(new Vector3(1, 2, 3), new Vector3(2, 0, -1)));
		// 2.5 rounds down to 2 and 3.5 up to 4, which is round-half-to-even.
		Assert.Equal(new Vector2(2, 4), VectorUtils.Round2(new Vector2(2.5f, 3.5f)));
		Assert.Equal("01:15:500", LapTime.FormatTime(75.5f));
		// Minutes are not wrapped into hours: 3661.25 s is 61 minutes, 1 second and 250 ms.
		Assert.Equal("61:01:250", RaceIntroBase.FormatTime(3661.25f));

		GameObject a = new GameObject("A"), b = new GameObject("B"), child = new GameObject("Child"), grandchild = new GameObject("Grandchild");
		child.transform.parent = a.transform;
		grandchild.transform.parent = child.transform;
		child.AddComponent<MeshRenderer>();
		grandchild.AddComponent<MeshRenderer>();
		MiscUtils.SetMaterialColor(a, Color.red);
		// Only the direct child is tinted; the grandchild keeps white.
		Assert.Equal(Color.red.ToString(), child.GetComponent<MeshRenderer>().material.color.ToString());
		Assert.Equal(Color.white.ToString(), grandchild.GetComponent<MeshRenderer>().material.color.ToString());
		GameObject[] objects = GameObjectUtility.BuiltinArrayAdd(new[] { a }, b);
		Assert.True(GameObjectUtility.BuiltinArrayFind(objects, b));
		Assert.False(GameObjectUtility.BuiltinArrayFind(new[] { a }, b));
		MiscUtils.DestroyComponentsInChildren(a, typeof(MeshRenderer));
		// After a level load the kept object survives and the other is gone. The checks rely on
		// Unity's false for destroyed objects.
		MiscUtils.DontDestroyObjectDeeply(b);
		Play.Frame();
		// The grandchild loses its renderer too, so the destroy goes down every level below the
		// root.
		Assert.Null(grandchild.GetComponent<MeshRenderer>());
		Application.LoadLevel(0);
		Play.Frame();
		Assert.False(a);
		Assert.True(b);

		ScriptableUtilityObject x = new Ticker(), y = new Ticker(), z = new Ticker();
		// Inserting at index 1 places z between x and y, which leaves y at index 2.
		ScriptableUtilityObject[] list = ScriptableUtilityObject.BuiltinArrayInsertAt(new[] { x, y }, z, 1);
		Assert.Equal(new[] { x, z, y }, list);
		Assert.Equal(2, ScriptableUtilityObject.BuiltinArrayFind(list, y));
		// Remove returns a new array and leaves list as x, z, y, as the Add check below shows. An
		// item that is absent gives back the same array.
		Assert.Equal(new[] { x, y }, ScriptableUtilityObject.BuiltinArrayRemove(list, z));
		Assert.Same(list, ScriptableUtilityObject.BuiltinArrayRemove(list, new Ticker()));
		Assert.Equal(new[] { x, z, y, x }, ScriptableUtilityObject.BuiltinArrayAdd(list, x));
		Assert.Equal(list, ScriptableUtilityObject.BuiltinArrayFromCollection(new System.Collections.ArrayList(list)));
		Assert.NotSame(list, ScriptableUtilityObject.BuiltinArrayCopy(list));
		UtilityObject plain = new PlainTicker();
		Assert.Equal(1, UtilityObject.BuiltinArrayFind(UtilityObject.BuiltinArrayAdd(new UtilityObject[] { new PlainTicker() }, plain), plain));
		// A search of an empty array reports -1.
		Assert.Equal(-1, UtilityObject.BuiltinArrayFind(new UtilityObject[0], plain));
	}

	[Fact]
	public void FpsStatsGiveMinMaxAndAverage()
	{
		Boot();
		global::Game game = global::Game.Instance();
		game.ResetMinMaxFPS();
		// Straight after a reset the minimum reads 1000 and the average is NaN.
		Assert.Equal(1000, game.GetMinMaxAvgFPS().x);
		Assert.True(float.IsNaN(game.GetMinMaxAvgFPS().z));
		Engine.frameTime = 1 / 64f;
		// Both phases last 2.1875 s. The time-weighted rate is 210 frames / 4.375 s = 48, and the
		// per-frame mean is (140·64 + 70·32) / 210 ≈ 53.3; either fits 40 to 56.
		Play.Frames(140);
		Engine.frameTime = 1 / 32f;
		Play.Frames(70);
		Vector3 fps = game.GetMinMaxAvgFPS();
		Assert.InRange(fps.x, 31, 33);
		Assert.InRange(fps.y, 63, 66);
		Assert.InRange(fps.z, 40, 56);
	}

	[Fact]
	public void SoundPlaysTheTouchAndFadesOverFiveSeconds()
	{
		Boot();
		SoundController sound = SoundController.Instance();
		sound.PlayButtonTouch();
		Assert.Equal("ButtonTouch", sound.audio.lastPlayed.name);
		AudioSource music = Game.MainMusic;
		sound.StartCoroutine(sound.FadeInAudio(music, 0.8f));
		Play.Frames(125);
		// Half of 0.8 after 125 frames (2.5 s) matches a linear five-second fade at 0.02 s per
		// frame.
		Assert.Equal(0.4f, music.volume, 2);
		Play.Frames(130);
		Assert.Equal(0.8f, music.volume, 3);
		sound.StartCoroutine(sound.FadeOutAudio(music, 0.8f));
		// 251 frames runs just past the five seconds, so the volume has reached 0.
		Play.Frames(251);
		Assert.Equal(0, music.volume, 3);
	}

	[Fact]
	public void QuipIsShownSavedAndShownAgainOnTheContinueScreen()
	{
		Boot();
		Game.ShowLoadingScreen(false);
		Play.Frame();
		string quip = PlayerPrefs.GetString("SelrelioQuip");
		Assert.StartsWith("Selrelio says:", quip);
		Assert.True(OnScreen(quip));
		// With the loading text removed, the single draw counted below must come from the continue
		// screen reading the saved quip back.
		UnityEngine.Object.Destroy(Object("SelrelioText(Clone)"));
		new GameObject("ContinueScreen").AddComponent<ContinueDialogBlurb>();
		Play.Frames(2);
		Assert.Equal(1, GUI.drawn.Count(d => d.Value == quip));
	}

	[Fact]
	public void UnlocksLoadSaveAndFollowThePurchaseRules()
	{
		PlayerPrefs.SetInt("Unlock_Hood2", (int)LockState.AvailableForPurchase);
		PlayerPrefs.SetInt("Unlock_Tire1", (int)LockState.Locked);
		Boot();
		UnlockController unlocks = Find<UnlockController>();
		Assert.Equal(LockState.AvailableForPurchase, unlocks.GetItemState("Hood2"));
		// Tire1 was stored as Locked yet reads Free. An unknown name reads Locked and costs -1.
		Assert.Equal(LockState.Free, unlocks.GetItemState("Tire1"));
		Assert.Equal(LockState.Locked, unlocks.GetItemState("nothing"));
		Assert.Equal(1500, unlocks.GetItemCost("Airfoil2"));
		Assert.Equal(-1, unlocks.GetItemCost("nothing"));
		Assert.Equal(new[] { "Carbon Wing", "Race Wing", "Vented Hood", "Wide Body", "Quavevex XS", "Quavevex LE Sport" }, unlocks.GetUnlocksForRace(1));
		// Unlocking race 1 makes Airfoil2 purchasable and writes that state straight to prefs.
		unlocks.UnlockItems(1);
		Assert.True(unlocks.IsAvailableForPurchase("Airfoil2"));
		Assert.Equal((int)LockState.AvailableForPurchase, PlayerPrefs.GetInt("Unlock_Airfoil2"));
		Assert.False(unlocks.IsUnlocked("Tire4"));
		Assert.True(unlocks.IsUnlocked("Tire1"));

		// The failure cases run in order: unknown item, not unlocked, already owned, then too few
		// credits.
		Assert.Equal(PurchaseResult.Fail_UnknownItem, unlocks.PurchaseItem("nothing"));
		Assert.Equal(PurchaseResult.Fail_ItemNotUnlocked, unlocks.PurchaseItem("Tire4"));
		Assert.Equal(PurchaseResult.Fail_ItemAlreadyUnlocked, unlocks.PurchaseItem("Tire1"));
		Assert.Equal(PurchaseResult.Fail_NotEnoughCredits, unlocks.PurchaseItem("Airfoil2"));
		Game.AddTotalCredits(2000);
		Assert.Equal(PurchaseResult.Success, unlocks.PurchaseItem("Airfoil2"));
		Assert.Equal(LockState.Purchased, unlocks.GetItemState("Airfoil2"));
		// 2000 credits minus the 1500 cost leaves 500.
		Assert.Equal(500, Game.GetAvailableCredits());
		// A restart: the prefs read back from their file, the levels built anew.
		PlayerPrefs.Open(prefsFile);
		Levels.Register();
		Boot();
		Assert.Equal(LockState.Purchased, Find<UnlockController>().GetItemState("Airfoil2"));
		unlocks = Find<UnlockController>();
		// Credits are added before the built-in purchase test runs.
		Game.AddTotalCredits(3000);

		unlocks.Test();
		// Each log line that states an expected result is paired with the next one that states the
		// actual result, and all five pairs must match.
		MatchCollection results = Regex.Matches(log.ToString(), @"Expecting (\w+)\nUnlockableTest - PurchaseItem\(\w+\) returned (\w+)");
		Assert.Equal(5, results.Count);
		Assert.All(results, m => Assert.Equal(m.Groups[1].Value, m.Groups[2].Value));
	}
}
