using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CyriTec;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The player's side of the job tests, in this process: the game started from the example's first scene as a new process starts
// it (the game's own statics fresh, the stand-ins' servers kept), frames stepped until something holds, and the player's clicks
// and keys as the event system and the host deliver them. Tests that use it join the "Host" collection.
public static class Play
{
	public static readonly List<string> log = new List<string>();
	public static string data;

	static Play()
	{
		Application.logMessageReceived += (message, trace, type) => log.Add(type == LogType.Log ? message : type + ": " + message);
	}

	/// <summary>A new, empty data folder below the temp folder.</summary>
	public static string newData()
	{
		return Path.Combine(Path.GetTempPath(), "CyriTecTests-" + Path.GetRandomFileName());
	}

	/// <summary>Starts the game on this data folder (a new one when null) and steps it to the main menu's company cards; with a
	/// company name, the menu player loads it (or creates it) and the game is stepped until the company is loaded.</summary>
	public static void start(string dataFolder = null, string company = null)
	{
		// The previous game ends (its objects destroyed) before the new one's statics are fresh.
		Host.reset();
		log.Clear();
		data = dataFolder ?? data ?? newData();
		Program.boot(data);
		// After boot has set the data path, which the game's static initializers read (CustomSettings' file).
		freshStatics();
		var menu = new MenuPlayer(company);
		until(() => { menu.act(); return Object.FindObjectOfType<NewCompanyEntry>() != null; }, "the main menu's cards");
		if (company == null) return;
		menu.act();
		until(() => Object.FindObjectOfType<Company>() != null && Object.FindObjectOfType<Company>().getCompanyData() != null && !Object.FindObjectOfType<Company>().isCurrentlyLoading()
			&& Object.FindObjectOfType<GameSessionManager>().getCurrentState() != null, "company " + company + " loaded");
	}

	/// <summary>Steps frames until the condition holds; fails with the log's end after maxFrames.</summary>
	public static void until(Func<bool> condition, string what, int maxFrames = 5000)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition()) return;
			Host.step();
		}
		Assert.True(condition(), "not reached: " + what + "\n" + string.Join("\n", log.Skip(Math.Max(0, log.Count - 40))));
	}

	/// <summary>Steps the given number of seconds of game time.</summary>
	public static void wait(float seconds) { Host.step(Mathf.CeilToInt(seconds / Host.frameTime)); }

	/// <summary>A left click on the button as the event system delivers it, then one frame.</summary>
	public static void click(UIButton button)
	{
		MenuPlayer.click(button);
		Host.step();
	}

	/// <summary>Holds a key down for one frame and releases it on the next.</summary>
	public static void press(KeyCode key)
	{
		Host.setKey(key, true);
		Host.step();
		Host.setKey(key, false);
		Host.step();
	}

	/// <summary>The open general dialogue with this title key, or null.</summary>
	public static GeneralDialogue dialogue(string title)
	{
		return Object.FindObjectsOfType<GeneralDialogue>().FirstOrDefault(d => Scenes.field<UnityEngine.UI.Text>(d, "title").text == title);
	}

	/// <summary>Answers the open dialogue with this title: "buttonOkYes", "buttonNo" or "buttonCancel".</summary>
	public static void answer(string title, string button)
	{
		until(() => dialogue(title) != null, "dialogue " + title);
		click(Scenes.field<UIButton>(dialogue(title), button));
	}

	public static T state<T>() where T : class { return Object.FindObjectOfType<GameSessionManager>().getCurrentState() as T; }

	/// <summary>Exceptions and errors the game logged since the start.</summary>
	public static string errors()
	{
		return string.Join("\n", log.Where(l => l.StartsWith("Exception") || l.StartsWith("Error")));
	}

	/// <summary>What a new process has: the game's static fields at their initial values (its types' initializers run again).</summary>
	static void freshStatics()
	{
		// Types without an initializer first: another type's initializer may set their statics (BUSLocaKeys sets GARRETRALocaKey's).
		foreach (Type t in typeof(Company).Assembly.GetTypes().OrderBy(t => t.TypeInitializer != null))
		{
			if (t.ContainsGenericParameters) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer != null) t.TypeInitializer.Invoke(null, null);
		}
		// BUSLocaKeys's initializer sets GARRETRALocaKey's key getter, which the loop may have reset after it.
		typeof(BUSLocaKeys).TypeInitializer.Invoke(null, null);
	}

	/// <summary>A left click on a toggle, dropdown or other UI element as the event system delivers it, then one frame.</summary>
	public static void click(Component element)
	{
		foreach (UnityEngine.EventSystems.IPointerClickHandler handler in element.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>())
			handler.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left });
		Host.step();
	}

	/// <summary>The slider dragged to the value (its drag sets the value), then one frame.</summary>
	public static void slide(UISlider slider, float value)
	{
		slider.Element.value = value;
		Host.step();
	}

	/// <summary>Taps a key as a player does: down for a tenth of a second, then up for as long.</summary>
	public static void hold(KeyCode key)
	{
		Host.setKey(key, true);
		wait(0.1f);
		Host.setKey(key, false);
		wait(0.1f);
	}
}
