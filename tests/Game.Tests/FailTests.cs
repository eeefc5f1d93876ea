using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

/// <summary>
/// Job: a level runs out of moves; the player continues with gems or gives up (a life), and lives come back with time.
/// The gems live on the game server: the tests host its stand-in themselves, so that an account keeps its gems from
/// one run to the next. Time passes as the game itself moves the last life's time (SaveUtils), back, between runs.
/// </summary>
public class FailTests
{
	// From a fresh install: the map's first level, its pre-game dialog, play, and the tutorial skipped.
	internal const string ToLevel = "frames 600\ntap 320 568\nframes 100\ntap 320 568\nframes 100\n"
		+ "click UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\nclick Tutorials/UICanvas/TutorialSkipDialog/Content/Skip\nframes 30\n";
	/// <summary>
	/// This presses the purchase button of the out-of-moves dialog. Each press spends 9 gems if the
	/// account has them.
	/// </summary>
	private const string Continue = "click UI/LevelContinueDialog/Panel/ContinueButton/ButtonArea/PurchaseButtonModule/ButtonBorder\n";

	[Fact]
	public void OutOfMovesTheGemsBuyFiveMoreOnceThenTooFewGemsGiveUpCostsALifeAndTheLevelIsReplayed()
	{
		PlayerRun.WithServer(delegate
		{
			PlayerRun first = new PlayerRun().Run("frames 900\nquit\n");
			GameServer.Account account = GameServer.Server.Accounts.Values.Single();
			// 12 - 9 leaves 3, fewer than a second continue needs, so the second press opens the
			// shop.
			account.Gems = 12;		// one continue (9 gems), not two

			// Reusing first.DataFolder keeps the same device account whose gems were just set on
			// the server.
			PlayerRun run = new PlayerRun(first.DataFolder).Run(ToLevel
				// level 1's 20 moves spent
				+ Sweeps(2) + "frames 300\nscreen\n"
				+ Continue + "frames 200\nscreen\n"
				// the 5 moves bought spent
				+ Sweeps(1) + "frames 300\nscreen\n"
				// 3 gems: refused, the shop offers gems
				+ Continue + "frames 120\nscreen\n"
				+ "click UI/ShopDialog/ExitButton\nframes 60\n"
				+ "click UI/LevelContinueDialog/Panel/GiveUpButton\nframes 200\nscreen\n"
				+ "click UI/LevelFailDialog/Content/Replay\nframes 200\nscreen\n"
				+ "click UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\nscreen\nquit\n");

			string outOfMoves = run.Screen(0);
			Assert.Contains("SimpleTitle \"OUT OF MOVES\"", outOfMoves);
			Assert.Contains("ContinueCost \"9\"", outOfMoves);
			Assert.Contains("CenteredButtonText \"+5 MOVES\"", outOfMoves);
			Assert.Contains("GemsCount \"12\"", outOfMoves);
			Assert.Contains("LivesCount \"5\"", outOfMoves);

			string continued = run.Screen(1);
			Assert.DoesNotContain("LevelContinueDialog", continued);
			Assert.Contains("MovesRemaining \"5\"", continued);

			string again = run.Screen(2);
			Assert.Contains("SimpleTitle \"OUT OF MOVES\"", again);
			Assert.Contains("GemsCount \"3\"", again);

			string refused = run.Screen(3);
			Assert.Contains("Title \"Handful of Gems\"", refused);
			Assert.Contains("LevelContinueDialog", refused);
			Assert.Contains("GemsCount \"3\"", refused);

			string failed = run.Screen(4);
			Assert.Contains("LevelFailDialog", failed);
			Assert.DoesNotContain("LevelContinueDialog", failed);
			Assert.DoesNotContain("GameInfoHUD", failed);

			// Replay leads to level 1's pre-game dialog, not straight into the level.
			Assert.Contains("Title \"LEVEL 1\"", run.Screen(5));
			Assert.DoesNotContain("LevelFailDialog", run.Screen(5));

			string replay = run.Screen(6);
			Assert.DoesNotContain("LevelFailDialog", replay);
			Assert.DoesNotContain("PreGameDialog", replay);
			Assert.Contains("MovesRemaining \"20\"", replay);

			// The gems are read on the server: 12 - 9 = 3, and the refused press spent nothing.
			Assert.Equal(3, account.Gems);
			// 5 lives less the one given up.
			Assert.Equal(4, run.Held("Life"));
		});
	}

	[Fact]
	public void ALevelLeftMidPlayCostsALifeAtTheNextStartAndALifeComesBackAfterTheRegenerationTime()
	{
		// Quitting mid-level only marks the save. The life is taken at the next start.
		PlayerRun killed = new PlayerRun().Run(ToLevel + "quit\n");
		Assert.True(killed.SaveField("Player", "DoomedToLoseLife").Boolean);

		PlayerRun doomed = new PlayerRun(killed.DataFolder).Run("frames 600\nscreen\nquit\n");
		Assert.Contains("LivesCount \"4\"", doomed.Screen());
		// Losing the life starts the 30-minute regeneration, so the timer reads 29 minutes and
		// some seconds.
		Assert.Contains("Timer \"29:", doomed.Screen());
		Assert.False(doomed.SaveField("Player", "DoomedToLoseLife").Boolean);

		// A minute short of the regeneration time (Tuning's 30 minutes): no life yet.
		MoveLastLife(killed, -29);
		PlayerRun early = new PlayerRun(killed.DataFolder).Run("frames 600\nscreen\nquit\n");
		Assert.Contains("LivesCount \"4\"", early.Screen());

		// 29 + 2 = 31 minutes have passed, past 30, so one life returns and the lives are full
		// again.
		MoveLastLife(killed, -2);
		PlayerRun later = new PlayerRun(killed.DataFolder).Run("frames 600\nscreen\nquit\n");
		Assert.Contains("LivesCount \"5\"", later.Screen());
		Assert.Contains("Timer \"FULL\"", later.Screen());
		Assert.Equal(5, later.Held("Life"));
	}

	[Fact]
	public void TheLivesPillSellsARefillOfLivesForGems()
	{
		PlayerRun.WithServer(delegate
		{
			PlayerRun killed = new PlayerRun().Run(ToLevel + "quit\n");
			GameServer.Account account = GameServer.Server.Accounts.Values.Single();
			// With 12 gems the refill leaves 0 (see GemsCount below).
			account.Gems = 12;

			PlayerRun run = new PlayerRun(killed.DataFolder).Run("frames 600\nscreen\n"
				+ "click UI/MapHUD/TopContent/TopLeft/LivesModule/BuyLives\nframes 120\nscreen\n"
				+ "click UI/MoreLivesDialog/Content/ButtonArea/PurchaseButtonModule/ButtonBorder\nframes 120\nscreen\nquit\n");

			Assert.Contains("LivesCount \"4\"", run.Screen(0));
			Assert.Contains("Title \"BUY MORE LIVES\"", run.Screen(1));
			Assert.Contains("RightSideText \"12\"", run.Screen(1));
			Assert.DoesNotContain("MapHUD", run.Screen(1));
			string bought = run.Screen(2);
			Assert.DoesNotContain("MoreLivesDialog", bought);
			Assert.Contains("LivesCount \"5\"", bought);
			Assert.Contains("GemsCount \"0\"", bought);
			Assert.Equal(0, account.Gems);
			Assert.Equal(5, run.Held("Life"));
		});
	}

	/// <summary>Swipes every pair of neighbouring tiles of the 7x7 board, columns then rows, n times: each swap that
	/// matches costs a move, the others swap back. (Collecting every letter of the quote wins the level; in this order
	/// level 1's 25 moves leave some uncollected.)</summary>
	internal static string Sweeps(int n)
	{
		// Pixel centres of the 7 columns left to right and the 7 rows bottom to top, about 66 px
		// apart.
		int[] xs = { 121, 187, 254, 320, 386, 453, 519 };
		int[] ys = { 617, 551, 485, 418, 352, 286, 220 };
		StringBuilder s = new StringBuilder();
		for (int k = 0; k < n; k++)
		{
			// 7 columns × 6 vertical pairs, then 7 rows × 6 horizontal pairs: 84 swipes per pass,
			// 40 frames each.
			for (int c = 0; c < 7; c++)
			{
				for (int r = 0; r < 6; r++)
				{
					s.Append("swipe " + xs[c] + " " + ys[r] + " " + xs[c] + " " + ys[r + 1] + "\nframes 40\n");
				}
			}
			for (int r = 0; r < 7; r++)
			{
				for (int c = 0; c < 6; c++)
				{
					s.Append("swipe " + xs[c] + " " + ys[r] + " " + xs[c + 1] + " " + ys[r] + "\nframes 40\n");
				}
			}
		}
		return s.ToString();
	}

	/// <summary>Moves the time the last life was earned (GameSave/LastLife.txt) by some minutes, with the game's own
	/// SaveUtils.</summary>
	private static void MoveLastLife(PlayerRun run, int minutes)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", run.DataFolder);
		SaveUtils.SetLastTimeLifeEarned(SaveUtils.GetLastTimeLifeEarned().AddMinutes(minutes));
		// Cleared so that later game code does not read this run's folder.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", null);
	}
}
