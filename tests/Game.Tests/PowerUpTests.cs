using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job: power-ups, pre-game boosters and the special tiles that matches make.</summary>
public class PowerUpTests
{
	[Fact]
	public void Explore()
	{
		WithServer(delegate
		{
			PlayerRun first = new PlayerRun().Run("frames 900\nquit\n");
			GameServer.Server.Accounts.Values.Single().Gems = int.Parse(Environment.GetEnvironmentVariable("POWER_GEMS") ?? "15");
			PlayerRun run = new PlayerRun(first.DataFolder).Run(File.ReadAllText("/tmp/power-test.txt"));
			File.WriteAllText("/tmp/power-test.out", run.Output);
			File.WriteAllText("/tmp/power-test.err", run.Log);
		});
	}

	/// <summary>Runs the body with the game server stand-in started here and the Player pointed at it, so that the
	/// account (and its gems) outlives each run.</summary>
	private static void WithServer(Action body)
	{
		string url = GameServer.Server.Start(Path.Combine(PlayerRun.AssetsFolder(), "Resources", "Data"));
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
		Environment.SetEnvironmentVariable("GAME_CDN_URL", url + "/");
		Environment.SetEnvironmentVariable("PLAYER_FRAME_SLEEP_MS", "3");
		try
		{
			body();
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			Environment.SetEnvironmentVariable("GAME_CDN_URL", null);
			Environment.SetEnvironmentVariable("PLAYER_FRAME_SLEEP_MS", null);
			GameServer.Server.Stop();
		}
	}
}
