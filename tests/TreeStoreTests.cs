using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Fenlera;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Jobs 9-12: the bonsai tree, gift boxes, the reward button and the store, played on the started game.
public class TreeStoreTests
{
	static SaveDataModel Save { get { return Singleton<SaveDataManager>.Instance.GetSaveData(); } }

	static int UsableTiles() { return JObject.FromObject(Save.LocalInventory)["UsableTiles"].Count(); }

	static JObject Saved() { return JObject.Parse(File.ReadAllText(Path.Combine(GameHarness.DataDir, "ProgressModel.json"))); }

	static string Tap(Component c)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(c.transform.position);
		return string.Format(CultureInfo.InvariantCulture, "tap {0:0} {1:0}", p.x, p.y);
	}

	static string Line(string name) { return UnityEngine.Player.Screen().Split('\n').FirstOrDefault(l => l.Contains("/" + name + " ")); }

	static BonsaiTileSlotController[] Slots() { return UnityEngine.Object.FindObjectsOfType<BonsaiTileSlotController>(); }

	// A new game: the intro plays, the first watering levels the tree up; both first tiles are picked, which ends the tutorial.
	static string GrowFirstLevelAndPick()
	{
		string output = GameHarness.Boot();
		output += GameHarness.Run("wait 8", "press TreeButton", "wait 10", "press WaterButton", "wait 6");
		Assert.Equal(1, Save.BonsaiTreeData.currentLevel);
		foreach (BonsaiTileSlotController slot in Slots())
		{
			Assert.False(slot.IsTileGrowing());
			output += GameHarness.Run(Tap(slot.GetDragSession()), "wait 1");
		}
		return output + GameHarness.Run("wait 8");
	}

	[Fact]
	public void Job9_TreeViewWateringLevelsUpAndGrownTilesGoToTheInventory()
	{
		string output = GrowFirstLevelAndPick();
		Assert.Contains("[Analytics] OnBonsaiWatered", output);
		Assert.Equal(7, Save.BonsaiWaterDrops);
		Assert.Equal(2, output.Split("[Analytics] OnBonsaiPicked").Length - 1);
		Assert.Equal(2, UsableTiles());
		Assert.EndsWith("[button]", Line("TreeButton"));
		Assert.Contains("InventorySlot(Clone)/Badge", UnityEngine.Player.Screen());

		GameHarness.Run("press TreeButton", "wait 3");
		Assert.Contains("BonsaiCamera/Tree", UnityEngine.Player.Screen());
		GameHarness.Run("press BackButton", "wait 3");
		Assert.DoesNotContain("BonsaiCamera/Tree", UnityEngine.Player.Screen());
		Assert.EndsWith("[button]", Line("TreeButton"));

		// Closing the tree saved it: a restart keeps its level, the water and the picked tiles.
		GameHarness.Run("quit");
		GameHarness.Boot(null, GameHarness.DataDir);
		GameHarness.Run("wait 3");
		Assert.Equal(1, Save.BonsaiTreeData.currentLevel);
		Assert.Equal(7, Save.BonsaiWaterDrops);
		Assert.Equal(2, UsableTiles());
	}

	// A grown branch's mesh joins the same points as a mesh made afresh from its data.
	[Fact]
	public void GrownBranchMeshesMatchTheirBranches()
	{
		GrowFirstLevelAndPick();
		GameHarness.Run("press TreeButton", "wait 3");
		BranchInstanceController[] branches = UnityEngine.Object.FindObjectsOfType<BranchInstanceController>();
		Assert.NotEmpty(branches);
		foreach (BranchInstanceController branch in branches)
		{
			Mesh grown = branch.GetComponent<MeshFilter>().sharedMesh;
			var fresh = new GameObject("Fresh").AddComponent<BranchMeshGenerator>();
			fresh.Generate(branch.GetBranchData());
			Mesh made = fresh.GetComponent<MeshFilter>().sharedMesh;
			Assert.Equal(made.triangles.Select(i => made.vertices[i]), grown.triangles.Select(i => grown.vertices[i]));
		}
	}

	// Each drop takes TIME_PERCENT_PER_WATER of NEXT_REWARD_HOURS (0.25 x 36 s) off every growing tile; level 2 needs 4 drops
	// and finishes all tiles; with no drops the water button cannot be pressed.
	[Theory]
	[InlineData(0, 1, 2)]
	[InlineData(2, 1, 2)]
	[InlineData(4, 2, 3)]
	public void WateringSpendsDropsShortensGrowthAndLevelsUpAtTheRequiredWater(int drops, int level, int slots)
	{
		GrowFirstLevelAndPick();
		Save.BonsaiWaterDrops = drops;
		GameHarness.Run("press TreeButton", "wait 3");
		Assert.All(Slots(), s => Assert.True(s.IsTileGrowing()));
		string output = GameHarness.Run("press WaterButton", "wait 8");

		Assert.Equal(drops == 0, output.Contains("press: WaterButton is not interactable"));
		Assert.Equal(0, Save.BonsaiWaterDrops);
		Assert.Equal(level, Save.BonsaiTreeData.currentLevel);
		Assert.Equal(level == 1 ? drops : 0, Save.BonsaiTreeData.currentWater);
		Assert.Equal(slots, Slots().Length);
		for (int i = 0; i < 2; i++)
			Assert.Equal(drops * TimeSpan.FromSeconds(9).Ticks, Save.LocalInventory.GetGrowingTile(i).DetractedTime, TimeSpan.FromMilliseconds(1).Ticks);
		Assert.All(Slots(), s => Assert.Equal(level == 1, s.IsTileGrowing()));
	}

	// With four simulation steps a drop, each drop is used up in exactly four steps and the next one follows: the
	// first level's three drops level the tree up.
	[Fact]
	public void WateringWithFourStepsADropSpendsEveryDrop()
	{
		GameHarness.Boot();
		typeof(BonsaiLevel).GetField("m_simulationStepsPerWater", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(Resources.Load<BonsaiLevelSettings>("Bonsai/BonsaiLevelSettings").GetLevel(1), 4);
		GameHarness.Run("wait 8", "press TreeButton", "wait 10", "press WaterButton", "wait 6");
		Assert.Equal(1, Save.BonsaiTreeData.currentLevel);
		Assert.Equal(7, Save.BonsaiWaterDrops);
	}

	[Fact]
	public void Job10_ABoxFromAChestStacksInTheTreeAndOpensIntoTilesAndWater()
	{
		GameHarness.Boot();
		GameHarness.Run("wait 8");
		Save.BoxesToOpen += 2;
		GameHarness.Run("press TreeButton", "wait 5");
		string screen = UnityEngine.Player.Screen();
		Assert.Equal(2, screen.Split("BoxStack/Box(Clone) ").Length - 1);
		Assert.Equal(new[] { 0f, 0.6f }, UnityEngine.Object.FindObjectsOfType<OpenBoxController>().Select(b => (float)Math.Round(b.transform.localPosition.y, 2)).OrderBy(y => y));
		Assert.EndsWith("\"2\"", Line("BoxCount"));
		int tiles = UsableTiles();

		GameHarness.Run(Tap(UnityEngine.Object.FindObjectOfType<BoxStackController>()), "wait 12");
		screen = UnityEngine.Player.Screen();
		Assert.Equal(1, screen.Split("BoxStack/Box(Clone) ").Length - 1);
		Assert.EndsWith("\"1\"", Line("BoxCount"));
		Assert.DoesNotContain("AddedTiles/", screen);
		Assert.Equal(tiles + 6, UsableTiles());
		Assert.Equal("60", Line("WaterCounter").Split('"')[1]);

		GameHarness.Run("quit");
		JObject saved = Saved();
		Assert.Equal(1, (int)saved["BoxesToOpen"]);
		Assert.Equal(60, (int)saved["BonsaiWaterDrops"]);
	}

	// Quitting while an opened box still moves out of the stack saves its tiles and not the box, so it cannot be opened again.
	[Fact]
	public void ABoxOpenedAsTheGameQuitsIsNotKeptToOpenAgain()
	{
		GameHarness.Boot();
		GameHarness.Run("wait 8");
		Save.BoxesToOpen += 1;
		GameHarness.Run("press TreeButton", "wait 5");
		int tiles = UsableTiles();

		GameHarness.Run(Tap(UnityEngine.Object.FindObjectOfType<BoxStackController>()), "wait 0.2", "quit");
		JObject saved = Saved();
		Assert.Equal(tiles + 6, saved["LocalInventory"]["UsableTiles"].Count());
		Assert.Equal(0, (int)saved["BoxesToOpen"]);
	}

	// Tiles the boards and tutorials ask for are given first (World 1: S, T, a shuffle tile, E, S); a box ends with its boosters.
	[Fact]
	public void BoxTilesServeTheBoardsAsksFirstAndEndWithTheBoosters()
	{
		GameHarness.Boot();
		GameHarness.Run("wait 3");
		List<TileData> first = Singleton<TileGiftManager>.Instance.RewardBoxTiles(6, 1);
		List<TileData> second = Singleton<TileGiftManager>.Instance.RewardBoxTiles(5, 2);

		Assert.Equal("ST*ES", new string(first.Take(5).Select(t => t.Type == TileType.ShuffleTile ? '*' : t.Letter).ToArray()));
		Assert.Equal(TileType.ShuffleTile, first[5].Type);
		Assert.Equal(5, second.Count);
		Assert.All(second.Skip(3), t => Assert.Equal(TileType.ShuffleTile, t.Type));
		Assert.All(first.Concat(second), t => Assert.Equal(0, t.ColorID));
	}

	[Fact]
	public void Job11_RewardButtonGivesTilesOnceItsTimeHasPassed()
	{
		GameHarness.Boot();
		GameHarness.Run("wait 3", "press TreeButton", "wait 3");
		Assert.Contains("\"CLAIM\"", Line("RewardText"));
		int tiles = UsableTiles();

		string output = GameHarness.Run("press RewardButton", "wait 2", "press RewardButton", "wait 1");
		Assert.Equal(tiles + 3, UsableTiles());
		// The claimed tiles join the tree view's tray they fly to.
		GameHarness.Run("wait 2");
		Assert.Equal(3, BaseInventoryLogics.Instance.TileCount());
		Assert.Contains("press: RewardButton is not interactable", output);
		Assert.Matches("\"00:3[0-5]\"", Line("RewardText"));
		Assert.EndsWith("[button, not interactable]", Line("RewardButton"));

		Save.LocalInventory.LastRewardTimestamp -= TimeSpan.FromSeconds(37).Ticks;
		GameHarness.Run("wait 1.1");
		Assert.Contains("\"CLAIM\"", Line("RewardText"));
		GameHarness.Run("press RewardButton", "wait 1");
		Assert.Equal(tiles + 6, UsableTiles());

		// On a board every claimed tile is offered.
		GameHarness.Run("wait 3", "press BackButton", "wait 3", "tap 801 1052", "wait 3");
		Assert.Equal(tiles + 6, BaseInventoryLogics.Instance.TileCount());
	}

	// NEXT_REWARD_HOURS is 0.01 h (36 s): a countdown in minutes and seconds, in hours and minutes above an hour.
	[Theory]
	[InlineData(30.5, "00:05", false)]
	[InlineData(36.5, "CLAIM", true)]
	[InlineData(-7200, "2h 0m", false)]
	public void RewardButtonCountsDownToTheNextReward(double secondsAgo, string text, bool claimable)
	{
		GameHarness.Boot();
		GameHarness.Run("wait 3", "press TreeButton", "wait 2");
		RewardButtonController reward = UnityEngine.Object.FindObjectOfType<RewardButtonController>();
		Save.LocalInventory.LastRewardTimestamp = DateTime.UtcNow.Ticks - TimeSpan.FromSeconds(secondsAgo).Ticks;
		reward.RefreshState();
		Assert.Contains("\"" + text + "\"", Line("RewardText"));
		Assert.Equal(claimable, reward.GetComponent<UnityEngine.UI.Button>().interactable);
	}

	// The store button shows once the player has had a box.
	static void OpenStore(bool waitForOffers)
	{
		GameHarness.Boot();
		GameHarness.Run(waitForOffers ? "wait 8" : "wait 0.5");
		Save.BoxesToOpen = 1;
		GameHarness.Run("press TreeButton", "wait 1", "press StoreButton", "wait 0.5");
	}

	static StoreButton Product(string description)
	{
		return UnityEngine.Object.FindObjectsOfType<StoreButton>().First(b => b.GetComponentsInChildren<TextMesh>().Any(t => t.text == description));
	}

	static string Prices() { return string.Join(",", UnityEngine.Player.Screen().Split('\n').Where(l => l.Contains("/Price ")).Select(l => l.Split('"')[1])); }

	// The prices are the store's price list in the data folder; the tree is opened from a focused board, whose room
	// stands in front of the tree view.
	[Fact]
	public void Job12_StoreListsTheOffersPricesAndAnUnpaidPurchaseGrantsNothing()
	{
		GameHarness.Boot();
		File.WriteAllText(Path.Combine(GameHarness.DataDir, "GoogleIAB.json"), "{\"box_pack_small\": {\"price\": \"$0.99\", \"priceAmountMicros\": 990000, \"priceCurrencyCode\": \"USD\"},"
			+ " \"box_pack_large\": {\"price\": \"$2.99\", \"priceAmountMicros\": 2990000, \"priceCurrencyCode\": \"USD\"}}");
		string output = GameHarness.Run("wait 8");
		Assert.Contains("[GoogleIAB] queryInventory box_pack_small, box_pack_large", output);
		Save.BoxesToOpen = 1;
		GameHarness.Run("tap 801 1052", "wait 2", "press TreeButton", "wait 1", "press StoreButton", "wait 0.5");
		Assert.Contains("\"3 GIFT BOXES\"", UnityEngine.Player.Screen());
		Assert.Contains("\"10 GIFT BOXES\"", UnityEngine.Player.Screen());
		Assert.Equal("$0.99,$2.99", Prices());

		output = GameHarness.Run(Tap(Product("3 GIFT BOXES")), "wait 1", "press PopupCloseButton", "wait 1", Tap(Product("10 GIFT BOXES")), "wait 1");
		Assert.Contains("[GoogleIAB] purchaseProduct box_pack_small -> Purchase failed", output);
		Assert.Contains("[GoogleIAB] purchaseProduct box_pack_large -> Purchase failed", output);
		Assert.Contains("\"COULT NOT COMPLETE PURCHASE\"", Line("PopupText"));
		Assert.Equal(1, Save.BoxesToOpen);
		GameHarness.Run("quit");
		Assert.Equal(1, (int)Saved()["BoxesToOpen"]);
	}

	[Fact]
	public void PaidPurchaseGrantsTheProductsBoxesAndReturnsToTheStack()
	{
		OpenStore(true);
		GoogleIAB.SetPurchasesSucceed(true);
		string output = GameHarness.Run(Tap(Product("10 GIFT BOXES")), "wait 1");
		Assert.Contains("[GoogleIAB] consumeProduct box_pack_large -> consumed", output);
		Assert.Contains("\"YOUR PURCHASE WAS SUCCESSFUL\"", Line("PopupText"));
		Assert.Equal(11, Save.BoxesToOpen);
		Assert.Equal(11, (int)Saved()["BoxesToOpen"]);

		GameHarness.Run("press PopupCloseButton", "wait 6");
		Assert.Contains("TreeButtons/StoreButton", UnityEngine.Player.Screen());
		Assert.EndsWith("\"11\"", Line("BoxCount"));
	}

	// Opened before the store has answered the offers' query, the products have no price and cannot be bought.
	[Fact]
	public void ProductsBeforeTheOffersAreAnsweredShowNoPriceAndCannotBeBought()
	{
		OpenStore(false);
		Assert.Equal("N/A,N/A", Prices());
		string output = GameHarness.Run(Tap(Product("3 GIFT BOXES")), "wait 1");
		Assert.DoesNotContain("purchaseProduct", output);
		Assert.Contains("\"PURCHASE NOT AVAILABLE\"", Line("PopupText"));
		Assert.Equal(1, Save.BoxesToOpen);
	}

	// Back is ignored while the store's camera clip runs or a popup is open; afterwards it leaves the store.
	[Fact]
	public void BackWaitsForTheStoresCameraAndItsPopup()
	{
		GameHarness.Boot();
		GameHarness.Run("wait 0.5");
		Save.BoxesToOpen = 1;
		GameHarness.Run("press TreeButton", "wait 1", "press StoreButton", "press BackButton", "wait 1");
		Assert.DoesNotContain("TreeButtons/StoreButton", UnityEngine.Player.Screen());
		GameHarness.Run(Tap(Product("3 GIFT BOXES")), "wait 1", "press BackButton", "wait 1");
		Assert.Contains("\"PURCHASE NOT AVAILABLE\"", Line("PopupText"));
		Assert.DoesNotContain("TreeButtons/StoreButton", UnityEngine.Player.Screen());
		GameHarness.Run("press PopupCloseButton", "wait 1", "press BackButton", "wait 2");
		Assert.Contains("TreeButtons/StoreButton", UnityEngine.Player.Screen());
	}
}
