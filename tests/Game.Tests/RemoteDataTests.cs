using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Job: remote data updates and A/B cohorts. At start DataManager reads the manifest from the data CDN (the game
/// server stand-in's file folder); the data types whose path there differs from the save's DataVersions are downloaded
/// into GameData/, which later runs read when the CDN is out of reach. Each test serves its own folder: the shipped
/// data with a newer quote list.
/// </summary>
public class RemoteDataTests
{
	// Level 1 (1001), whose quote is the first of the list, up to its board: the quote's letters stand above it.
	private const string ToLevel1 = "frames 600\ntap 546 596\nframes 60\nscreen\nclick UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\nscreen\nquit\n";
	/// <summary>
	/// Quotes as Quote reads them: spaces and ^ left out, the period kept, so "Love^is kind." gives
	/// "Loveiskind.".
	/// </summary>
	private const string Shipped = "Loveiskind.";
	private const string Newer = "Beboldandkind.";
	private const string Cohort = "Dareto.";

	[Fact]
	public void ANewerQuoteListOnTheCdnShowsInALevelAndStaysWhenTheCdnIsOutOfReach()
	{
		// A new file name for Phrases differs from the save's DataVersions, which makes the game
		// download it.
		string cdn = Cdn(delegate(string manifest) { return manifest.Replace("\"PhrasesData.bytes\"", "\"PhrasesData_1.1.2.bytes\""); });
		PlayerRun first = WithCdn(cdn, delegate { return new PlayerRun().Run(ToLevel1); });
		Assert.Contains("AuthorText \"A newer quote\"", first.Screen(0));
		Assert.Equal(Newer, Quote(first.Screen(1)));
		Assert.Equal("PhrasesData_1.1.2.bytes", first.SaveField("DataVersions", "Phrases").String);
		// The download is stored under the plain name, which later runs read.
		Assert.True(File.Exists(Path.Combine(first.DataFolder, "GameData", "PhrasesData.bytes")));

		// The run cannot reach this address, so the CDN is out of reach and the saved copy is
		// read.
		PlayerRun second = WithCdn(cdn, delegate { return new PlayerRun(first.DataFolder).Run(ToLevel1); }, "http://127.0.0.1:9");
		Assert.Contains("Unable to download lastest manifest data, using local", second.Log);
		Assert.Equal(Newer, Quote(second.Screen(1)));
	}

	[Fact]
	public void AManifestOfAnotherGameVersionIsIgnored()
	{
		string cdn = Cdn(delegate(string manifest)
		{
			// The manifest names game version 1.15 instead of 1.14 and is dropped as a whole, the
			// new Phrases path with it.
			return manifest.Replace("\"PhrasesData.bytes\"", "\"PhrasesData_1.1.2.bytes\"").Replace("\"1.14\"", "\"1.15\"");
		});
		PlayerRun run = WithCdn(cdn, delegate { return new PlayerRun().Run(ToLevel1); });
		Assert.Contains("Manifest out of date from Cloud", run.Log);
		Assert.Equal(Shipped, Quote(run.Screen(1)));
		Assert.NotEqual("PhrasesData_1.1.2.bytes", run.SaveField("DataVersions", "Phrases").String);
	}

	/// <summary>The game server puts new accounts in test "abtest", cohort "b"; the profile brings the tag to the save,
	/// and from the next start the redirect file of that test gives cohort b its own quote list (cohort a keeps the
	/// manifest's).</summary>
	[Fact]
	public void ASaveInAnABTestCohortTakesTheCohortsFile()
	{
		string cdn = Cdn(delegate(string manifest) { return manifest.Replace("\"PhrasesData.bytes\"", "\"PhrasesData_1.1.2.bytes\""); });
		File.WriteAllText(Path.Combine(cdn, "RedirectData_abtest.txt"),
			"{\"GameVersion\": \"1.14\", \"Types\": {\"Phrases\": {\"Cohorts\": {\"a\": \"global\", \"b\": \"PhrasesData_1.b.2.bytes\"}}}}");
		// Serves cdn and returns the URL used for both server and CDN.
		string url = GameServer.Server.Start(cdn);
		GameServer.Server.TestTag = "abtest-b";
		try
		{
			// the first start makes the account; the second fetches its profile, after the data was read (a profile
			// with no level scores would clear the save, the tag with it: the player has won level 1)
			PlayerRun first = WithCdn(cdn, delegate { return new PlayerRun().Run("frames 600\nquit\n"); }, url);
			// The tag arrives only with the profile, at the second start.
			Assert.Null(first.SaveField("ABTesting", "LocalName"));
			GameServer.Server.Accounts.Values.Single().LevelScores["1001"] = 1000;
			PlayerRun second = WithCdn(cdn, delegate { return new PlayerRun(first.DataFolder).Run(ToLevel1); }, url);
			Assert.Equal("abtest-b", second.SaveField("ABTesting", "LocalName").String);
			// The second start reads the data before the profile sets the tag, so it still gets
			// the manifest's quote.
			Assert.Equal(Newer, Quote(second.Screen(1)));

			PlayerRun third = WithCdn(cdn, delegate { return new PlayerRun(first.DataFolder).Run(ToLevel1); }, url);
			Assert.Equal(Cohort, Quote(third.Screen(1)));
			Assert.Equal("PhrasesData_1.b.2.bytes", third.SaveField("DataVersions", "Phrases").String);
		}
		finally
		{
			// Reset even on failure, so later tests get untagged accounts and a stopped server.
			GameServer.Server.TestTag = null;
			GameServer.Server.Stop();
		}
	}

	/// <summary>Chapter 2's map is not built in: it comes in the asset bundle that AssetsData names for it, which the
	/// game downloads from the CDN when the chapter picker goes there; without the CDN the chapter cannot open.</summary>
	[Fact]
	public void AChapterWhoseMapIsOnlyInABundleLoadsThroughTheBundle()
	{
		const string ToChapter2 = "frames 600\nclick UI/MapHUD/BottomContent/Chapters\nframes 60\n"
			+ "click UI/ChapterNavigationDialog/Scroll/ScrollContent/ChapterThumb/Content/Background\nframes 300\nscreen\nquit\n";
		string url = GameServer.Server.Start(Path.Combine(PlayerRun.AssetsFolder(), "Resources", "Data"));
		try
		{
			// No folder of its own, only the server URL, which serves the shipped data with the
			// bundle.
			PlayerRun run = WithCdn(null, delegate { return new PlayerRun().Run(ToChapter2); }, url);
			Assert.Contains("AreaName \"Map_2\"", run.Screen());
			Assert.Contains("  Map_2 @", run.Screen());
			Assert.Contains("LevelNumber \"7\"", run.Screen());
			Assert.Contains("GET /android_maps.unity3d 200", GameServer.Server.Requests);
		}
		finally
		{
			GameServer.Server.Stop();
		}

		// The same run against an address the test does not serve.
		PlayerRun offline = WithCdn(null, delegate { return new PlayerRun().Run(ToChapter2); }, "http://127.0.0.1:9");
		Assert.Contains("MessageText \"Connect to network for next chapter.\"", offline.Screen());
		Assert.Contains("  Map_1 @", offline.Screen());
		Assert.DoesNotContain("Map_2", offline.Screen());
	}

	/// <summary>A copy of the shipped data with two newer quote lists (the first quote changed; version 2 for all
	/// players, and one for cohort b), and the manifest as the edit makes it.</summary>
	private static string Cdn(Func<string, string> editManifest)
	{
		string shipped = Path.Combine(PlayerRun.AssetsFolder(), "Resources", "Data");
		// A fresh folder per call, so tests never see each other's edits.
		string cdn = Path.Combine(Path.GetTempPath(), "bold-moves-cdn-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(cdn);
		foreach (string file in Directory.GetFiles(shipped))
		{
			File.Copy(file, Path.Combine(cdn, Path.GetFileName(file)));
		}
		WritePhrases(shipped, Path.Combine(cdn, "PhrasesData_1.1.2.bytes"), "Be bold^and kind.", "A newer quote");
		WritePhrases(shipped, Path.Combine(cdn, "PhrasesData_1.b.2.bytes"), "Dare^to.", "Cohort b");
		string manifest = Path.Combine(cdn, "ManifestData.txt");
		// Replace leaves the manifest as shipped when the quoted name is not found, and the test
		// then sees no update.
		File.WriteAllText(manifest, editManifest(File.ReadAllText(manifest)));
		return cdn;
	}

	/// <summary>The shipped quote list with its first quote replaced, made binary as the game's data tools make it.</summary>
	private static void WritePhrases(string shipped, string file, string phrase, string source)
	{
		PhrasesData phrases = DataManager.Instance.DecompressObject<PhrasesData>(File.ReadAllBytes(Path.Combine(shipped, "PhrasesData.bytes")));
		phrases.Phrases[0].Phrase = phrase;
		phrases.Phrases[0].Full = phrase;
		phrases.Phrases[0].DisplayText = phrase.Replace('^', ' ');
		phrases.Phrases[0].Source = source;
		// The version goes up by one.
		phrases.Version++;
		File.WriteAllBytes(file, DataManager.Instance.CompressObject(phrases));
	}

	/// <summary>Runs the Player with its data CDN serving the folder, or with the game server and CDN at the given URL.</summary>
	private static PlayerRun WithCdn(string cdn, Func<PlayerRun> run, string url = null)
	{
		// Set only around the run and cleared in finally, so one test's CDN never reaches the
		// next. The CDN URL takes a trailing slash; with url null, all three stay null.
		Environment.SetEnvironmentVariable("GAME_SERVER_DATA", cdn);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
		Environment.SetEnvironmentVariable("GAME_CDN_URL", url == null ? null : url + "/");
		try
		{
			return run();
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_DATA", null);
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			Environment.SetEnvironmentVariable("GAME_CDN_URL", null);
		}
	}

	/// <summary>The letters of the quote above the board, in order ("Letter_L", "Letter_o", ...).</summary>
	private static string Quote(string screen)
	{
		// Four spaces of indentation select the quote above the board, one character per node.
		return string.Concat(Regex.Matches(screen, @"\n    Letter_(\S) @").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value));
	}
}
