/*
 * xUnit tests of the framework statics that the jobs build on. Each test runs between two calls to
 * Host.reset, and the Host collection keeps these tests from running alongside other classes in
 * that collection. Objects come from new GameObject and AddComponent. Host.step advances one
 * frame, after which a Destroy has taken effect and Time.time has moved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Rules of the in-house framework that the jobs rest on: singletons, Messenger<T>,
// weighted random picks and time scale modifiers.
[Collection("Host")]
public class FrameworkTests : IDisposable
{
	public FrameworkTests() { Host.reset(); }
	public void Dispose() { Host.reset(); }

	// ---- singletons ----

	[Fact]
	public void singletonRegistersOnAwakeKeepsTheFirstOfDuplicatesAndClearsOnDestroy()
	{
		// Compared with == rather than Assert.Null, so that UnityEngine.Object's overloaded
		// equality also counts a destroyed instance as null.
		Assert.True(GARRETRASingleton<QuadaTixListener>.inst == null);
		var first = new GameObject("listener").AddComponent<QuadaTixListener>();
		Assert.Same(first, GARRETRASingleton<QuadaTixListener>.inst);

		var secondObject = new GameObject("listener 2");
		var second = secondObject.AddComponent<QuadaTixListener>();
		// The duplicate goes away only after a step. Only the component is removed: its GameObject
		// survives, and inst keeps the first.
		Host.step();
		Assert.True(second == null);
		Assert.True(secondObject != null);
		Assert.Same(first, QuadaTixListener.inst);

		// Once the destroy has gone through a step, inst is cleared, so a new listener registers
		// as if none had existed.
		UnityEngine.Object.Destroy(first.gameObject);
		Host.step();
		Assert.True(QuadaTixListener.inst == null);

		var third = new GameObject("listener 3").AddComponent<QuadaTixListener>();
		Assert.Same(third, QuadaTixListener.inst);
	}

	// ---- Messenger<T> ----

	[Fact]
	public void messengerDeliversByOriginAnonymouslyGloballyAndToOmniListeners()
	{
		var a = new GameObject("a");
		var b = new GameObject("b");
		var arg = new GameObject("arg");
		var log = new List<string>();
		Action<GameObject> fromA = x => log.Add("fromA " + x.name + " " + ((GameObject)Messenger<GameObject>.getCurrentSender()).name);
		Action<GameObject> anonymous = x => log.Add("anonymous " + x.name + " " + (Messenger<GameObject>.getCurrentSender() == null));
		Action<GameObject> global = x => log.Add("global " + x.name);
		Action<string, GameObject> omni = (e, x) => log.Add("omni " + e);

		Messenger<GameObject>.AddListener(MsgEvent.onHornSounded, a, fromA);
		Messenger<GameObject>.AddAnonymousListener("onHornSounded", anonymous);
		Messenger<GameObject>.AddGlobalListener(MsgEvent.onHornSounded, global);
		Messenger<GameObject>.AddOmniListener(omni);
		try
		{
			// This is sent from b, so the listener tied to a stays silent. The global and omni
			// listeners ignore the sender and fire, in that order.
			Messenger<GameObject>.Invoke(MsgEvent.onHornSounded, b, arg);
			Assert.Equal(new[] { "global arg", "omni onHornSounded" }, log);

			log.Clear();
			// A plain string reaches listeners added under MsgEvent.onHornSounded, so both name
			// the same event. The sender is a during dispatch and is null again afterwards.
			Messenger<GameObject>.Invoke("onHornSounded", a, arg);
			Assert.Equal(new[] { "fromA arg a", "global arg", "omni onHornSounded" }, log);
			Assert.Null(Messenger<GameObject>.getCurrentSender());

			log.Clear();
			// With no sender, the anonymous listener fires and sees null, while the listener tied
			// to a does not fire.
			Messenger<GameObject>.InvokeAnonymously(MsgEvent.onHornSounded, arg);
			Assert.Equal(new[] { "anonymous arg True", "global arg", "omni onHornSounded" }, log);

			log.Clear();
			Messenger<GameObject>.Invoke(MsgEvent.onCoffeeDrink, a, arg);
			Assert.Equal(new[] { "omni onCoffeeDrink" }, log);
		}
		finally
		{
			// Removed in finally so that a failing assert leaves no listener behind. The empty log
			// afterwards shows each Remove undid its Add, even across the string and MsgEvent
			// forms.
			Messenger<GameObject>.RemoveListener(MsgEvent.onHornSounded, a, fromA);
			Messenger<GameObject>.RemoveAnonymousListener(MsgEvent.onHornSounded, anonymous);
			Messenger<GameObject>.RemoveGlobalListener(MsgEvent.onHornSounded, global);
			Messenger<GameObject>.RemoveOmniListener(omni);
		}

		log.Clear();
		Messenger<GameObject>.Invoke(MsgEvent.onHornSounded, a, arg);
		Messenger<GameObject>.InvokeAnonymously(MsgEvent.onHornSounded, arg);
		Assert.Empty(log);
	}

	[Fact]
	public void messengerRemovalDuringDispatchTakesEffectOnTheNextEventAndAThrowingListenerStopsNoOther()
	{
		var sender = new GameObject("sender");
		var calls = new List<string>();
		Action<GameObject> second = x => calls.Add("second");
		Action<GameObject> first = null;
		first = x =>
		{
			calls.Add("first");
			Messenger<GameObject>.RemoveListener(MsgEvent.onBusBuy, sender, first);
			Messenger<GameObject>.RemoveListener(MsgEvent.onBusBuy, sender, second);
			throw new InvalidOperationException("listener failure");
		};
		Messenger<GameObject>.AddListener(MsgEvent.onBusBuy, sender, first);
		Messenger<GameObject>.AddListener(MsgEvent.onBusBuy, sender, second);

		// second still runs: removals made during dispatch wait for the next event, and Invoke
		// catches the exception from first and returns normally.
		Messenger<GameObject>.Invoke(MsgEvent.onBusBuy, sender, sender);
		Assert.Equal(new[] { "first", "second" }, calls);

		calls.Clear();
		Messenger<GameObject>.Invoke(MsgEvent.onBusBuy, sender, sender);
		Assert.Empty(calls);
	}

	// ---- WeightedSet ----

	class Weighted : WeightedSet.BaseType
	{
		public Weighted(float w) { weight = w; }
	}

	[Fact]
	public void weightedSetPicksInProportionToWeightAndNeverAZeroWeight()
	{
		var light = new Weighted(1f);
		var heavy = new Weighted(3f);
		var never = new Weighted(0f);
		var set = new List<WeightedSet.IBaseType> { light, never, heavy };
		Assert.Equal(4f, WeightedSet.getTotalWeight(set));

		// A fixed seed makes the 4000 picks the same on every run, so the range check cannot fail
		// by chance.
		UnityEngine.Random.seed = 1234;
		int heavyCount = 0, lightCount = 0;
		for (int i = 0; i < 4000; i++)
		{
			var pick = WeightedSet.selectRandom(set, i % 2 == 0 ? -1f : WeightedSet.getTotalWeight(set));
			Assert.NotSame(never, pick);
			if (pick == heavy) heavyCount++;
			if (pick == light) lightCount++;
		}
		Assert.Equal(4000, heavyCount + lightCount);
		// heavy holds 3 of the 4 weight units, so about 3000 of the 4000 picks; the range allows
		// 200 either way.
		Assert.InRange(heavyCount, 2800, 3200);

		Assert.Null(WeightedSet.selectRandom(new List<WeightedSet.IBaseType>()));
		Assert.Null(WeightedSet.selectRandom(new List<WeightedSet.IBaseType> { never }));
	}

	// ---- GARRETRATime ----

	[Fact]
	public void timeScaleIsTheProductOfTheModifiersAndEachResetsOnlyItsOwn()
	{
		try
		{
			// 0.5 × 0.1 = 0.05. Setting menu again to 0.25 replaces its 0.5 rather than
			// multiplying with it, giving 0.025.
			GARRETRATime.setTimescaleModifier("menu", 0.5f);
			GARRETRATime.setTimescaleModifier("accident", 0.1f);
			Assert.Equal(0.05f, GARRETRATime.timeScale, 5);
			GARRETRATime.setTimescaleModifier("menu", 0.25f);
			Assert.Equal(0.025f, Time.timeScale, 5);

			GARRETRATime.setTimescaleModifier("accident", 1f);
			Assert.Equal(0.25f, GARRETRATime.timeScale, 5);

			float before = Time.time;
			// One step moves Time.time by frameTime × 0.25, so the modifier reaches the game
			// clock.
			Host.step();
			Assert.Equal(Host.frameTime * 0.25f, Time.time - before, 5);

			GARRETRATime.setTimescaleModifier("menu", 1f);
			Assert.Equal(1f, GARRETRATime.timeScale);
		}
		finally
		{
			GARRETRATime.setTimescaleModifier("menu", 1f);
			GARRETRATime.setTimescaleModifier("accident", 1f);
		}
	}
}
