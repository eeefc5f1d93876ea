using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Job: the store, gems and purchases. The gems live on the game server, whose stand-in keeps its accounts from one
/// start to the next.
/// </summary>
public class StoreTests
{
	private const string OpenShop = "click UI/MapHUD/TopContent/TopRight/GemsModule/BuyGems\nframes 60\n";
	private const string Expand = "click UI/ShopDialog/Content/Scroll/ScrollWindow/SHOP_ExpandModule/Expand\nframes 30\n";
	private const string BuyFirstRow = "click UI/ShopDialog/Content/Scroll/ScrollWindow/SHOP_ItemModule/ButtonArea/PurchaseButtonModule/ButtonBorder\nframes 120\n";

	[Fact]
	public void ThePlayerBuysABoosterWithGemsButNotGemsWithMoney()
	{
		// The server stand-in of each start keeps its accounts in the save folder's GameServer.json: the tester gives the
		// first start's account 15 gems there, and the next start logs in to it and fetches them with the profile.
		PlayerRun first = new PlayerRun().Run("frames 900\nquit\n");
		string file = Path.Combine(first.DataFolder, "GameServer.json");
		JObject state = JObject.Parse(File.ReadAllText(file));
		// The first start's account is the only one in the file.
		state["Accounts"][0]["Gems"] = 15;
		File.WriteAllText(file, state.ToString());

		PlayerRun run = new PlayerRun(first.DataFolder).Run("frames 600\nscreen\n"
			// the full list's first row: the drag booster, 10 gems
			+ OpenShop + Expand + BuyFirstRow + "screen\n"
			+ "click UI/PurchaseReviewDialog/Contents/ButtonOK\nframes 60\nscreen\n"
			// again, with 5 gems: refused, the shop offers gems
			+ OpenShop + Expand + BuyFirstRow + "screen\n"
			// the first row is now a gem pack, sold for money
			+ BuyFirstRow + "screen\n"
			// closing the shop brings the map's HUD back
			+ "click UI/PurchaseErrorDialog/Contents/Close\nframes 60\nclick UI/ShopDialog/ExitButton\nframes 60\nscreen\nquit\n");

		Assert.Contains("GemsCount \"15\"", run.Screen(0));
		Assert.Contains("DisplayedItemName \"DRAG A TILE ANYWHERE.\"", run.Screen(1));
		// 15 - 10 = 5 gems after the drag booster.
		Assert.Contains("GemsCount \"5\"", run.Screen(2));
		Assert.Contains("Title \"Handful of Gems\"", run.Screen(3));
		Assert.DoesNotContain("PurchaseWaitDialog", run.Screen(3));
		// The store declines this purchase: billing pays only when a test sets TestPays, and this
		// run does not.
		Assert.Contains("Details \"Your payment was declined.\"", run.Screen(4));
		Assert.Contains("GemsCount \"5\"", run.Screen(5));

		state = JObject.Parse(File.ReadAllText(file));
		// Only the gem purchase reached the server; the declined money purchase left nothing
		// there.
		JToken bought = state["Purchases"].Single();
		Assert.True((bool)bought["Accepted"]);
		Assert.Equal(12, (int)bought["ItemID"]);
		Assert.Equal(5, (int)state["Accounts"].Single()["Gems"]);
		Assert.Equal(5, run.Held("Gem"));
		Assert.Equal(3, run.Held("PowerUpDrag"));
	}

	/// <summary>
	/// Billing pays only when a test's own call says so, and the Player runs in its own process: this test hosts the
	/// engine and the game here, as the Player does, and clicks through the same shop.
	/// </summary>
	[Fact]
	public void AMoneyPurchaseThatTheStorePaysIsValidatedByTheServerBeforeTheGemsAreGranted()
	{
		string folder = Path.Combine(Path.GetTempPath(), "bold-moves-test-" + Guid.NewGuid().ToString("N"));
		// The engine is hosted in this process, so these variables must be set before the spawn;
		// the fresh folder starts it on a new install.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", folder);
		Environment.SetEnvironmentVariable("UNITY_ASSETS", PlayerRun.AssetsFolder());
		PlayerRun.WithServer(delegate
		{
			EngineHost.Spawn("Game/Objects/Main", "Main");
			try
			{
				// The shop is opened only once the map is up and the server login is done, within
				// 1200 frames.
				Assert.True(Until(delegate { return GameObject.Find("UI/MapHUD") != null && ServerManager.Instance.IsLoggedIn; }, 1200));
				// Set only here and cleared in finally, so purchases in every other test are still
				// declined.
				UnityPurchasing.TestPays = true;
				Assert.Null(EngineHost.Click("UI/MapHUD/TopContent/TopRight/GemsModule/BuyGems"));
				EngineHost.Frames(60);
				Assert.Null(EngineHost.Click("UI/ShopDialog/Content/Scroll/ScrollWindow/SHOP_ItemModule/ButtonArea/PurchaseButtonModule/ButtonBorder"));
				Assert.True(Until(delegate { return GameObject.Find("UI/PurchaseReviewDialog") != null; }, 600), EngineHost.Screen());
				Assert.Contains("DisplayedItemName \"HANDFUL OF GEMS\"", EngineHost.Screen());

				PurchaseRecord paid = UnityPurchasing.Purchases.Last();
				Assert.True(paid.Paid && paid.Confirmed);
				GameServer.Purchase validated = GameServer.Server.Purchases.Single();
				Assert.True(validated.Accepted);
				Assert.Equal(paid.TransactionID, validated.TransactionID);
				// The server validated the same store transaction, and its certificate names that
				// transaction.
				Assert.Contains(paid.TransactionID, validated.Certificate);
				// The granted gems must appear both on the server account and in the inventory.
				Assert.Equal(20, GameServer.Server.Accounts.Values.Single().Gems);
				Assert.Equal(20, Inventory.Instance.CountOf(RCRID.Gem));
				Assert.Equal(199, SaveUtils.LifeTimeSpent());
				Assert.Equal(1, SaveUtils.SavedPurchaseTier());
			}
			finally
			{
				UnityPurchasing.TestPays = false;
				EngineHost.Quit();
				Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", null);
			}
		});
	}

	/// <summary>Runs frames here until the condition holds (at most maxFrames), leaving real time between them for the
	/// game's requests, which time out in game time.</summary>
	private static bool Until(Func<bool> condition, int maxFrames)
	{
		// The condition is checked before each frame and once more on return, so a condition met
		// on the last frame still counts.
		for (int i = 0; i < maxFrames && !condition(); i++)
		{
			EngineHost.Frames(1);
			// 3 ms per frame gives 1200 frames at least 3.6 s of real time.
			System.Threading.Thread.Sleep(FrameSleep);
		}
		return condition();
	}

	private const int FrameSleep = 3;
}
