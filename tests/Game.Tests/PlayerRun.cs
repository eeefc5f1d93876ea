using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program as a user runs it: the Player, with a script of input, in its own process with its own save
/// folder. Holds what it printed (the screens) and its log.
/// </summary>
public class PlayerRun
{
	public string DataFolder { get; private set; }
	public string Output { get; private set; }
	public string Log { get; private set; }

	public PlayerRun(string dataFolder = null)
	{
		// A new folder per run means a fresh install. Passing a previous run's DataFolder
		// continues from its save.
		DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "bold-moves-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataFolder);
	}

	/// <summary>Runs the Player on the script (commands separated by newlines) and waits for it to quit; offline, in a
	/// network namespace of its own with no network (unshare -rn).</summary>
	public PlayerRun Run(string script, int timeoutSeconds = 240, bool offline = false)
	{
		string scriptFile = Path.Combine(DataFolder, "script.txt");
		File.WriteAllText(scriptFile, script);
		string player = "dotnet \"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" \"" + scriptFile + "\"";
		// unshare -rn runs dotnet in new user and network namespaces. The non-offline branch
		// strips "dotnet " so that only the quoted dll and script remain as arguments.
		ProcessStartInfo info = offline ? new ProcessStartInfo("unshare", "-rn " + player) : new ProcessStartInfo("dotnet", player.Substring("dotnet ".Length));
		info.RedirectStandardOutput = true;
		info.RedirectStandardError = true;
		info.UseShellExecute = false;
		info.WorkingDirectory = AppContext.BaseDirectory;
		info.Environment["UNITY_PERSISTENT_DATA"] = DataFolder;
		info.Environment["UNITY_LOG"] = "all";
		info.Environment["UNITY_ASSETS"] = AssetsFolder();
		using (Process p = Process.Start(info))
		{
			// stderr is drained asynchronously while stdout is read. Reading them one after the
			// other could stall once the child fills the unread pipe.
			System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
			Output = p.StandardOutput.ReadToEnd();
			Assert.True(p.WaitForExit(timeoutSeconds * 1000), "the Player did not quit in time");
			Log = err.Result;
		}
		return this;
	}

	/// <summary>The project's src/Assets, found from this source file's place (the tests may be built elsewhere).</summary>
	public static string AssetsFolder([System.Runtime.CompilerServices.CallerFilePath] string source = "")
	{
		// UNITY_ASSETS takes precedence. Otherwise the path climbs two folders from the
		// compile-time path of this file to src/Assets.
		return Environment.GetEnvironmentVariable("UNITY_ASSETS") ?? Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "..", "src", "Assets"));
	}

	/// <summary>Runs the body with the game server stand-in started here, so that the accounts outlive each run, and the
	/// Player pointed at it (with a little more real time a frame than the default, for the server's answers); then
	/// clears the settings that the tests set.</summary>
	public static void WithServer(Action body)
	{
		string url = GameServer.Server.Start(Path.Combine(AssetsFolder(), "Resources", "Data"));
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
		Environment.SetEnvironmentVariable("GAME_CDN_URL", url + "/");
		// The sleep gives each frame 3 ms of real time for the server's answers.
		Environment.SetEnvironmentVariable("PLAYER_FRAME_SLEEP_MS", "3");
		try
		{
			body();
		}
		finally
		{
			// This also clears what the body or SaveField set, so the next test starts without
			// them.
			foreach (string setting in new[] { "GAME_SERVER_URL", "GAME_CDN_URL", "PLAYER_FRAME_SLEEP_MS", "UNITY_PERSISTENT_DATA", "FACEBOOK_STANDIN_USER_NAME", "FACEBOOK_STANDIN_PICTURE_URL", "FACEBOOK_STANDIN_FRIENDS" })
			{
				Environment.SetEnvironmentVariable(setting, null);
			}
			GameServer.Server.Stop();
		}
	}

	/// <summary>The game server calls answered (but the leaderboards), in order.</summary>
	public static string[] Api()
	{
		return GameServer.Server.Requests.Where(delegate(string r) { return r.Contains(" /api/") && !r.Contains("/leaderboard/"); }).ToArray();
	}

	/// <summary>An address on this machine where nothing listens.</summary>
	public static string DeadAddress()
	{
		// Port 0 lets the system pick a free port. It is released at once, so nothing listens
		// there when the address is returned.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return "http://127.0.0.1:" + port;
	}

	/// <summary>How many times a part stands in a text (a screen, a file).</summary>
	public static int Count(string text, string part)
	{
		int n = 0;
		// Searching again from i + 1 counts overlaps: "aa" stands twice in "aaa".
		for (int i = text.IndexOf(part, StringComparison.Ordinal); i >= 0; i = text.IndexOf(part, i + 1, StringComparison.Ordinal))
		{
			n++;
		}
		return n;
	}

	/// <summary>A field of the save the run left (GameSave/Save01.rbd), read with the game's own SaveLoadManager; null
	/// when the record or the field is not there.</summary>
	public SaveLoadManager.SaveLoadField SaveField(string record, string field)
	{
		// SaveLoadManager finds the save through this variable, and its single instance is re-read
		// from this run's folder on each call.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", DataFolder);
		SaveLoadManager.Instance.Initialize();
		SaveLoadManager.Instance.Parse();
		SaveLoadManager.SaveLoadRecord r = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(record, false);
		return r == null ? null : r.GetSaveLoadField(field, false);
	}

	/// <summary>The count of an inventory item in the run's save, where the game keeps it (the "Player" record of the
	/// static save once the inventory moved there).</summary>
	public int Held(string item)
	{
		SaveLoadManager.SaveLoadField field = SaveField("Player", item);
		// After the inventory conversion, the count lives in the static save's "Player" record
		// instead.
		if (SaveUtils.GetHasConvertedInventorySave())
		{
			field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Player", false).GetSaveLoadField(item, false);
		}
		return field.Integer;
	}

	/// <summary>Changes the save that the run left (GameSave/Save01.rbd) with the game's own save code and writes it
	/// back as the game writes it, before the next run.</summary>
	public void EditSave(Action edit)
	{
		// The save must be loaded before the edit so that the edit changes this run's records.
		SaveField("Player", "FirstLaunchDate");		// reads the run's save
		edit();
		// File.Create truncates, so the whole file is replaced by what Save writes.
		using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(DataFolder, "GameSave", "Save01.rbd"))))
		{
			SaveLoadManager.Instance.GetSaveLoadFile().Save(writer);
		}
	}

	/// <summary>The screen printed by the n-th `screen` command (0-based), or the last one.</summary>
	public string Screen(int n = -1)
	{
		string[] parts = Output.Split(new[] { "> screen\n" }, StringSplitOptions.None);
		// parts[0] is the output before the first screen, so the n-th screen is parts[n + 1]. A
		// negative n gives the last one.
		int i = n < 0 ? parts.Length - 1 : n + 1;
		string s = parts[i];
		// The screen ends where the next echoed command begins, keeping its final newline.
		int next = s.IndexOf("\n> ", StringComparison.Ordinal);
		return next < 0 ? s : s.Substring(0, next + 1);
	}
}
