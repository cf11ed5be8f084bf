/*
 * Runs the built example program as a child process under mono, twice against one fresh temporary
 * data folder. It checks the combined log output and the save file the program writes. The working
 * directory is found by walking up from several start points, and the data folder is deleted
 * whatever the outcome.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Example;
using Xunit;

// The start (example/) run as a user runs it: the first run creates and saves a new company, the second lists and loads it.
public class StartTests
{
	// The start runs in the checkout, where the engine stand-in finds CyriTec/Resources.
	static string repoRoot([CallerFilePath] string file = "")
	{
		// Each start point is walked up parent by parent, and the first folder holding the
		// Resources subfolder wins; otherwise the current directory is used.
		foreach (string from in new[] { Path.GetDirectoryName(file), System.AppDomain.CurrentDomain.BaseDirectory, Directory.GetCurrentDirectory() })
			for (var d = new DirectoryInfo(from); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "CyriTec", "Resources"))) return d.FullName;
		return Directory.GetCurrentDirectory();
	}

	static string start(string data, string company)
	{
		// The paths and company name are quoted, so values containing spaces stay one argument
		// each.
		var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "example.exe") + "\" --data \"" + data + "\" --company \"" + company + "\" --frames 1200")
		{
			UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = repoRoot(),
		};
		using (Process p = Process.Start(psi))
		{
			// Standard error is read asynchronously while standard output is read to its end, so
			// neither redirected pipe can fill and stall the child.
			var err = p.StandardError.ReadToEndAsync();
			string log = p.StandardOutput.ReadToEnd() + err.Result;
			p.WaitForExit();
			// On a non-zero exit code the full log becomes the failure message.
			Assert.True(p.ExitCode == 0, log);
			return log;
		}
	}

	[Fact]
	public void firstRunCreatesAndSavesSecondRunListsAndLoads()
	{
		// A random folder name keeps each run from finding an earlier save.
		string data = Path.Combine(Path.GetTempPath(), "StartTests-" + Path.GetRandomFileName());
		try
		{
			string first = start(data, "Test Busses");
			Assert.DoesNotContain("Exception", first);
			Assert.Contains("Player: entering the new company \"Test Busses\"", first);
			Assert.Contains("Host: loading scene " + Scenes.loadingScreen, first);
			Assert.Contains("Loaded Company: Test Busses", first);
			Assert.Contains("GameSessionManager: Company was loaded", first);
			Assert.Contains("Host: game state TutorialController", first);
			Assert.Contains("Host: dialogue open: dlg_tutorial", first);
			Assert.Contains("Host: company \"Test Busses\": money 250000, 1 bus(ses)", first);
			Assert.True(File.Exists(Path.Combine(data, "Saves", "Games", "Test Busses.save")));

			// This run uses the same data folder, so the save written by the first run is present.
			string second = start(data, "Test Busses");
			Assert.DoesNotContain("Exception", second);
			Assert.Contains("Player: the main menu lists company \"Test Busses\"", second);
			Assert.Contains("Player: selecting and loading \"Test Busses\"", second);
			Assert.DoesNotContain("Player: entering the new company", second);
			Assert.Contains("Loaded Company: Test Busses", second);
			Assert.Contains("GameSessionManager: Company was loaded", second);
			Assert.Contains("Host: company \"Test Busses\": money 250000, 1 bus(ses)", second);
		}
		finally
		{
			if (Directory.Exists(data)) Directory.Delete(data, true);
		}
	}
}
