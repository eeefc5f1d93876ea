// The start: a short console program that does Unity's part and no more. It loads the scene's Main object (the prefab
// "Game/Objects/Main", with GameControl on it), runs the engine stand-in's frame loop, and feeds it input from a script
// (a file, or standard input), one command a line:
//   frames N            run N frames
//   down X Y / move X Y / up X Y    a finger down, moving, up at a screen point (one frame each)
//   down PATH           a finger down on the UI object at that path (its EventTrigger gets pointer down, and up at `up`)
//   tap X Y             down and up
//   swipe X1 Y1 X2 Y2   down, four moves, up
//   fingers N X Y       N fingers down together from a screen point (a four- or five-finger touch), then up
//   click PATH          press the Button (or Toggle, or EventTrigger) of the object at that path
//   type PATH TEXT      type into the InputField at that path
//   key NAME            press a key (a UnityEngine.KeyCode name, e.g. Escape)
//   pause / resume      the app goes to the background and comes back
//   screen              print the screen as text
//   quit                quit
// With `--convert TYPE CLASS JSON OUT` it makes a binary data file from its JSON instead, with the game's own converter
// (DataManager.ConvertJSONFileToBinary), e.g. `--convert Levels LevelsData src/Assets/DataSource/LevelsData.json
// src/Assets/Resources/Data/LevelsData.bytes`.
// It starts the game server and data CDN stand-in (stubs/GameServer) with the files of GAME_SERVER_DATA (default: the
// shipped data, src/Assets/Resources/Data), and points the game at it unless GAME_SERVER_URL / GAME_CDN_URL are set.
// The stand-in keeps its accounts in GAME_SERVER_STATE (default: GameServer.json in the save folder) between starts.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length == 5 && args[0] == "--convert")
		{
			return Convert(args[1], args[2], args[3], args[4]);
		}
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		int sleep = int.Parse(Environment.GetEnvironmentVariable("PLAYER_FRAME_SLEEP_MS") ?? "1");
		Environment.SetEnvironmentVariable("GAME_SERVER_STATE", Environment.GetEnvironmentVariable("GAME_SERVER_STATE") ?? Path.Combine(Application.persistentDataPath, "GameServer.json"));
		string server = GameServer.Server.Start(Environment.GetEnvironmentVariable("GAME_SERVER_DATA") ?? Path.Combine(Application.dataPath, "Resources", "Data"));
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? server);
		Environment.SetEnvironmentVariable("GAME_CDN_URL", Environment.GetEnvironmentVariable("GAME_CDN_URL") ?? server + "/");

		EngineHost.Spawn("Game/Objects/Main", "Main");

		string line;
		while ((line = input.ReadLine()) != null && !Application.QuitRequested)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			Console.WriteLine("> " + line);
			string[] p = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string error = null;
			switch (p[0])
			{
				case "frames":
					for (int i = int.Parse(p[1]); i > 0 && !Application.QuitRequested; i--)
					{
						EngineHost.Frames(1);
						Thread.Sleep(sleep);
					}
					break;
				case "down":
					if (p.Length == 2)
					{
						error = EngineHost.TouchDown(p[1]);
						break;
					}
					EngineHost.TouchDown(F(p[1]), F(p[2]));
					break;
				case "move":
					EngineHost.TouchMove(F(p[1]), F(p[2]));
					break;
				case "up":
					EngineHost.TouchUp(F(p[1]), F(p[2]));
					break;
				case "tap":
					EngineHost.TouchDown(F(p[1]), F(p[2]));
					EngineHost.TouchUp(F(p[1]), F(p[2]));
					break;
				case "swipe":
					EngineHost.TouchDown(F(p[1]), F(p[2]));
					for (int i = 1; i <= 4; i++)
					{
						EngineHost.TouchMove(F(p[1]) + (F(p[3]) - F(p[1])) * i / 4f, F(p[2]) + (F(p[4]) - F(p[2])) * i / 4f);
					}
					EngineHost.TouchUp(F(p[3]), F(p[4]));
					break;
				case "fingers":
					EngineHost.Fingers(int.Parse(p[1]), F(p[2]), F(p[3]));
					break;
				case "click":
					error = EngineHost.Click(line.Substring(5).Trim());
					break;
				case "type":
					string rest = line.Substring(4).Trim();
					int space = rest.IndexOf(' ');
					error = EngineHost.Type(space < 0 ? rest : rest.Substring(0, space), space < 0 ? "" : rest.Substring(space + 1));
					break;
				case "key":
					EngineHost.Key((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true));
					break;
				case "pause":
					EngineHost.Pause(true);
					break;
				case "resume":
					EngineHost.Pause(false);
					break;
				case "screen":
					Console.Write(EngineHost.Screen());
					break;
				case "quit":
					EngineHost.Quit();
					GameServer.Server.Stop();
					return 0;
				default:
					error = "unknown command " + p[0];
					break;
			}
			if (error != null)
			{
				Console.WriteLine("! " + error);
			}
		}
		EngineHost.Quit();
		GameServer.Server.Stop();
		return 0;
	}

	private static int Convert(string type, string className, string json, string output)
	{
		DataManager.Instance.Init();
		string folder = DataManager.Instance.PATH;
		Directory.CreateDirectory(folder);
		foreach (string old in Directory.GetFiles(folder, "*_BIN.bytes"))
		{
			File.Delete(old);
		}
		File.Copy(json, folder + Path.GetFileName(json), true);
		typeof(DataManager).GetMethod("ConvertJSONFileToBinary").MakeGenericMethod(typeof(DataManager).Assembly.GetType(className))
			.Invoke(DataManager.Instance, new object[] { Enum.Parse(typeof(DataType), type), Path.GetFileName(json) });
		string made = Directory.GetFiles(folder, "*_BIN.bytes").FirstOrDefault();
		if (made == null)
		{
			Console.Error.WriteLine("The converter made nothing: see the log above.");
			return 1;
		}
		File.Copy(made, output, true);
		Console.WriteLine(output);
		return 0;
	}

	private static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
