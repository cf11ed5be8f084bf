using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Rules of the in-house framework that the jobs rest on: singletons and friends, Messenger<T>,
// weighted random picks, time scale modifiers, localization keys and layer masks.
[Collection("Host")]
public class FrameworkTests : IDisposable
{
	public FrameworkTests() { Host.reset(); }
	public void Dispose() { Host.reset(); }

	// A Friend of UISoundController, reaching it by each of the friend call shapes.
	public class SoundFriend : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<UISoundController>.Friend
	{
		public UISoundController byClass() { return GARRETRAFriendSingleton<UISoundController>.instance(this); }
		public UISoundController byInstance() { return instance<UISoundController>(this); }
		public UISoundController byGet() { return get<UISoundController>(); }
		public UISoundController bySelf() { return this.instance<SoundFriend>(); }
	}

	public class NoFriend : GARRETRAMonoBehaviour
	{
		public UISoundController byGet() { return get<UISoundController>(); }
	}

	// ---- singletons ----

	[Fact]
	public void singletonRegistersOnAwakeKeepsTheFirstOfDuplicatesAndClearsOnDestroy()
	{
		Assert.True(GARRETRASingleton<QuadaTixListener>.inst == null);
		var first = new GameObject("listener").AddComponent<QuadaTixListener>();
		Assert.Same(first, GARRETRASingleton<QuadaTixListener>.inst);

		var secondObject = new GameObject("listener 2");
		var second = secondObject.AddComponent<QuadaTixListener>();
		Host.step();
		Assert.True(second == null);
		Assert.True(secondObject != null);
		Assert.Same(first, QuadaTixListener.inst);

		UnityEngine.Object.Destroy(first.gameObject);
		Host.step();
		Assert.True(QuadaTixListener.inst == null);

		var third = new GameObject("listener 3").AddComponent<QuadaTixListener>();
		Assert.Same(third, QuadaTixListener.inst);
	}

	[Fact]
	public void friendsReachTheFriendSingletonByEveryCallShapeAndOthersCannot()
	{
		var sound = new GameObject("sound").AddComponent<UISoundController>();
		var friend = new GameObject("friend").AddComponent<SoundFriend>();
		Assert.Same(sound, friend.byClass());
		Assert.Same(sound, friend.byInstance());
		Assert.Same(sound, friend.byGet());
		Assert.Same(sound, friend.bySelf());
		Assert.Throws<InvalidCastException>(() => new GameObject("stranger").AddComponent<NoFriend>().byGet());

		UnityEngine.Object.Destroy(sound.gameObject);
		Host.step();
		Assert.True(friend.byGet() == null);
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
			Messenger<GameObject>.Invoke(MsgEvent.onHornSounded, b, arg);
			Assert.Equal(new[] { "global arg", "omni onHornSounded" }, log);

			log.Clear();
			Messenger<GameObject>.Invoke("onHornSounded", a, arg);
			Assert.Equal(new[] { "fromA arg a", "global arg", "omni onHornSounded" }, log);
			Assert.Null(Messenger<GameObject>.getCurrentSender());

			log.Clear();
			Messenger<GameObject>.InvokeAnonymously(MsgEvent.onHornSounded, arg);
			Assert.Equal(new[] { "anonymous arg True", "global arg", "omni onHornSounded" }, log);

			log.Clear();
			Messenger<GameObject>.Invoke(MsgEvent.onCoffeeDrink, a, arg);
			Assert.Equal(new[] { "omni onCoffeeDrink" }, log);
		}
		finally
		{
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
			GARRETRATime.setTimescaleModifier("menu", 0.5f);
			GARRETRATime.setTimescaleModifier("accident", 0.1f);
			Assert.Equal(0.05f, GARRETRATime.timeScale, 5);
			GARRETRATime.setTimescaleModifier("menu", 0.25f);
			Assert.Equal(0.025f, Time.timeScale, 5);

			GARRETRATime.setTimescaleModifier("accident", 1f);
			Assert.Equal(0.25f, GARRETRATime.timeScale, 5);

			float before = Time.time;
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

	// ---- GARRETRALocaKey ----

	[Fact]
	public void locaKeysCompareByKeyWithNotSetAsDefaultAndListByPrefix()
	{
		Assert.True(new GARRETRALocaKey("ui_level") == BUSLocaKeys.ui_level);
		Assert.True(new GARRETRALocaKey("ui_level").equals(BUSLocaKeys.ui_level));
		Assert.True(BUSLocaKeys.ui_level != BUSLocaKeys.ui_lastTick);
		Assert.True(default(GARRETRALocaKey) == GARRETRALocaKey.Consts.NotSet);
		Assert.True(new GARRETRALocaKey("") == GARRETRALocaKey.Consts.NotSet);
		Assert.True(GARRETRALocaKey.Consts.None != GARRETRALocaKey.Consts.NotSet);
		Assert.Contains(BUSLocaKeys.ui_level, new List<GARRETRALocaKey> { BUSLocaKeys.ui_lastTick, new GARRETRALocaKey("ui_level") });

		var changelog = GARRETRALocaKey.getKeysStartingWith("changelog_");
		Assert.NotEmpty(changelog);
		Assert.All(changelog, k => Assert.StartsWith("changelog_", k.getKey()));
		Assert.Equal(BUSLocaKeys._allKeys.FindAll(k => k.StartsWith("changelog_")).Count, changelog.Count);
		Assert.Empty(GARRETRALocaKey.getKeysStartingWith("no such prefix"));
	}

	[Fact]
	public void locaKeysSurviveTheSaveDataRoundTrip()
	{
		var save = new Company.CompanyData.MissionSave { mission = BUSLocaKeys.ui_level };
		save.state.doneGoals.Add(BUSLocaKeys.ui_lastTick);
		var back = GARRETRASerializer.Deserialize<Company.CompanyData.MissionSave>(GARRETRASerializer.Serialize(save));
		Assert.True(back.mission == BUSLocaKeys.ui_level);
		Assert.Equal(new[] { BUSLocaKeys.ui_lastTick }, back.state.doneGoals);
	}

	// ---- Layers and masks ----

	[Fact]
	public void layerMasksContainTheNamedLayersOnly()
	{
		int statics = Layers.Start().AddAllStatics();
		Assert.Equal(LayerMask.GetMask("Static", "WalkableSurface", "Ground"), statics);
		Assert.True(Layers.Start().AddVehicles().contains(LayerMask.NameToLayer("Vehicle")));
		Assert.False(Layers.Start().AddVehicles().contains(LayerMask.NameToLayer("CharProxy")));
		Assert.Equal(0, (int)Layers.Start().Add("no such layer"));

		int walk = MaskHelper.getMaskFromIndex(3);
		int both = MaskHelper.maskUnion(walk, MaskHelper.getMaskFromIndex(5));
		Assert.True(MaskHelper.maskContainsIndex(both, 5));
		Assert.Equal(walk, MaskHelper.maskDifference(both, MaskHelper.getMaskFromIndex(5)));
		Assert.Equal(0, MaskHelper.getMaskFromIndex(-1));
		Assert.False(MaskHelper.maskContainsIndex(both, -1));
	}
}
