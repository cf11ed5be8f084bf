// The start (example/): plays the host's part for the game, as Unity would: sets the data folder, builds each scene the
// game loads (Scenes.cs), hands it the player's input (MenuPlayer.cs) and steps frames until the game quits or the frame count
// is reached, printing the log.
// Usage: example [--data DIR] [--company NAME] [--frames N] [+connect_lobby ID]
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Path.Combine(Directory.GetCurrentDirectory(), "rundata"), company = null;
			int frames = 1200;
			for (int i = 0; i < args.Length; i += 2)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				if (args[i] == "--data" && value != null) data = Path.GetFullPath(value);
				else if (args[i] == "--company" && value != null) company = value;
				else if (args[i] == "--frames" && int.TryParse(value, out frames)) { }
				// Steam starts the game so for an invite accepted before launch; the game reads it from the command line itself.
				else if (args[i] == "+connect_lobby" && value != null) { }
				else
				{
					Console.Error.WriteLine("usage: example [--data DIR] [--company NAME] [--frames N] [+connect_lobby ID]");
					return 2;
				}
			}
			run(data, company, frames);
			return 0;
		}

		/// <summary>Boots the game on the engine stand-in and steps it.</summary>
		public static void run(string data, string company, int frames)
		{
			var player = new MenuPlayer(company);
			boot(data);
			int n = 0;
			while (n < frames && !Host.quitRequested)
			{
				Host.step();
				n++;
				player.act();
			}
			Debug.Log(Host.quitRequested ? "Host: the game quit after " + n + " frames" : "Host: stopped after " + n + " frames");
			report();
		}

		/// <summary>Sets the data folder and loads the first scene, as Unity does when the game starts; frames are stepped by the caller.</summary>
		public static void boot(string data)
		{
			Host.reset();
			// The game keeps CustomSettings, InputSetup and Saves/ one level above Application.dataPath.
			Host.dataPath = Path.Combine(data, "Game_Data");
			Host.persistentDataPath = Path.Combine(data, "Persistent");
			Directory.CreateDirectory(Host.dataPath);
			Debug.Log("Host: data folder " + data);
			Host.onLoadLevel = Scenes.load;
			Application.LoadLevel(Scenes.first);
		}

		/// <summary>What a player would see at the end: the game's state, the company in play and the saves in the data folder.</summary>
		static void report()
		{
			GameSessionManager session = Object.FindObjectOfType<GameSessionManager>();
			if (session != null)
				Debug.Log("Host: game state " + (session.getCurrentState() != null ? session.getCurrentState().GetType().Name : "none"));
			foreach (GeneralDialogue dialogue in Object.FindObjectsOfType<GeneralDialogue>())
				Debug.Log("Host: dialogue open: " + Scenes.field<UnityEngine.UI.Text>(dialogue, "title").text);
			Company company = Object.FindObjectOfType<Company>();
			Company.CompanyData data = company != null ? company.getCompanyData() : null;
			if (data != null)
				Debug.Log("Host: company \"" + data.name + "\": money " + data.money + ", " + data.ownedBusses.Count + " bus(ses), " + data.driverPool.Count + " driver applicant(s), tutorial done " + data.tutorialDone);
			string saves = BUSSaveGamesManager.getSavesPath();
			if (Directory.Exists(saves))
				foreach (string file in Directory.GetFiles(saves, "*.save"))
					Debug.Log("Host: save " + Path.GetFileName(file) + " (" + new FileInfo(file).Length + " bytes)");
		}
	}
}
