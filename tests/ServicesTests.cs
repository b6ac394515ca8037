/*
 * Drives the booted game through the test harness and checks its log output and screen for
 * downloadable world packs, analytics and install attribution, and local notifications. Pack and
 * DataWithCatalogue build a fresh temporary data folder holding three pack files and a server
 * catalogue entry that points at one of them. The game is then booted on that folder, and
 * ServedRoomMessage reads back which AllWorlds asset is being served. Several tests boot twice on
 * the same folder, so the second start sees the files and save data the first one left.
 */
using System;
using System.IO;
using System.Linq;
using Fenlera;
using UnityEngine;
using Xunit;

// Downloadable content (job 14), analytics and attribution (16), notifications (17).
public class ServicesTests
{
	// A pack in the asset bundle form: its AllWorlds leads to a first room with the given message above
	// the door and a first level whose top row starts with Z.
	static string Pack(string message)
	{
		// Assets are a name-keyed map whose m_Script gives the type; references such as "Room" or
		// "Level" name other entries in the map. The level is 3×3×1 with nine tiles in row order.
		// The message is spliced in without escaping, so it must not contain a quote or backslash.
		return "{\"assets\":{\"Pack\":{\"m_Script\":\"AssetGroup\",\"m_assetList\":[\"AllWorlds\"]},"
			+ "\"AllWorlds\":{\"m_Script\":\"AllWorldBlueprints\",\"m_allWorlds\":[\"World1\",\"Worlds/World2\"]},"
			+ "\"World1\":{\"m_Script\":\"WorldBlueprint\",\"m_sceneName\":\"World1\",\"m_roomBlueprints\":[\"Room\",\"Rooms/W1Room2\"]},"
			+ "\"Room\":{\"m_Script\":\"RoomBlueprint\",\"m_messageAbove\":\"" + message + "\",\"m_doorUnlockWord\":\"SUN\",\"m_levelBlueprints\":[\"Level\",\"Levels/W1L2\"],\"m_prefilledLetters\":[false,true,false]},"
			+ "\"Level\":{\"m_Script\":\"LevelBlueprint\",\"m_width\":3,\"m_height\":3,\"m_depth\":1,\"m_tiles\":[{\"m_tileType\":1,\"m_prefilled\":true,\"m_character\":\"Z\"},"
			+ "{\"m_tileType\":1,\"m_prefilled\":true,\"m_character\":\"E\"},{\"m_tileType\":7},{\"m_tileType\":1},{\"m_tileType\":1},{\"m_tileType\":1},"
			+ "{\"m_tileType\":6,\"m_prefilled\":true,\"m_character\":\"C\"},{\"m_tileType\":1,\"m_prefilled\":true,\"m_character\":\"A\"},{\"m_tileType\":6,\"m_prefilled\":true,\"m_character\":\"T\"}],"
			+ "\"m_askForTiles\":[{\"m_tileType\":1,\"m_prefilled\":true,\"m_character\":\"S\"}],\"m_unlockGlyphs\":[{\"m_xPosition\":0,\"m_yPosition\":2},{\"m_xPosition\":2,\"m_yPosition\":2}]}}}";
	}

	// A data folder whose server catalogue lists one "worldpack" entry; PACKn in its fields is the address
	// of a pack file (message "vn") in the folder.
	static string DataWithCatalogue(string fields)
	{
		// A fresh folder on each call keeps tests from sharing cached downloads or version files.
		string dir = Directory.CreateTempSubdirectory("game-test-").FullName;
		for (int v = 1; v <= 3; v++)
		{
			File.WriteAllText(Path.Combine(dir, "pack" + v + ".json"), Pack("v" + v));
			// Placeholders become file URIs of the written packs. For example, "URL":"PACK2"
			// becomes the absolute URI of pack2.json, whose message is v2. "PACK3.missing" becomes
			// the URI of a nonexistent pack3.json.missing, because only the PACK3 prefix is
			// replaced.
			fields = fields.Replace("PACK" + v, new Uri(Path.Combine(dir, "pack" + v + ".json")).AbsoluteUri);
		}
		// The catalogue reply holds one DownloadableAsset for worldpack. The fields are appended
		// after "IsAssetBundle":true, so they must not begin with a comma.
		File.WriteAllText(Path.Combine(dir, "ParseCloud.json"), "{\"getItemsToDownload\":[{\"__type\":\"Object\",\"className\":\"DownloadableAsset\",\"FileIdentifier\":\"worldpack\",\"IsAssetBundle\":true," + fields + "}]}");
		return dir;
	}

	static string ServedRoomMessage()
	{
		// Follows AllWorlds to the first world's first room and returns its door message, which
		// tells whether the cache, a download or the built-in content is served.
		return AssetArbitrator.Instance.GetAssetFromString<AllWorldBlueprints>("AllWorlds").GetAllWorlds()[0].GetRoomBlueprint(0).GetMessageAbove();
	}

	[Fact]
	public void DownloadedPackIsWhatTheNextStartLoads()
	{
		// The first start downloads version 2 and stores it as worldpack_VER_2. The screen
		// captured before that still shows built-in content, which has no Z tile.
		string dir = DataWithCatalogue("\"FileVersion\":2,\"URL\":\"PACK2\"");
		string output = GameHarness.Boot(null, dir) + GameHarness.Run("wait 3");
		string before = Player.Screen();
		Assert.Contains("Asset downloaded: worldpack version 2", output);
		Assert.True(File.Exists(Path.Combine(dir, "worldpack_VER_2")));

		// The second start on the same folder finds version 2 current, so it downloads nothing. It
		// then builds the room from the pack, showing the message as V2 and a Z tile.
		GameHarness.Boot(null, dir);
		output = GameHarness.Run("wait 3");
		string after = Player.Screen();
		Assert.Contains("Downloading assets: 0", output);
		Assert.Contains("MessageAbove", after);
		Assert.Contains("\"V2\"", after);
		Assert.DoesNotContain("\"Z\"", before);
		// Requires the Z to be a tile's text under the plinth, not some other text.
		Assert.Contains("Plinth(Clone)/Tiles/DefaultTile(Clone)/Text", after.Split('\n').First(l => l.EndsWith("\"Z\"")));
	}

	// A cached copy of version 2 (tag "a", message "cached") meets the server's entry; null: the built-in
	// content is served.
	[Theory]
	[InlineData("\"FileVersion\":3,\"URL\":\"PACK3\"", "", "v3")]
	[InlineData("\"FileVersion\":1,\"URL\":\"PACK1\"", "", "cached")]
	[InlineData("\"FileVersion\":2,\"AbTestTag\":\"a\",\"URL\":\"PACK2\"", "", "cached")]
	[InlineData("\"FileVersion\":2,\"AbTestTag\":\"b\",\"URL\":\"PACK2\"", "", "v2")]
	[InlineData("\"FileVersion\":2,\"Withdrawn\":true,\"URL\":\"PACK2\"", "", null)]
	[InlineData("\"FileVersion\":2,\"MinVersion\":2.0,\"URL\":\"PACK2\"", "", null)]
	[InlineData("\"FileVersion\":3,\"Withdrawn\":true,\"URL\":\"PACK3\"", "", "cached")]
	[InlineData("\"FileVersion\":3,\"EndDate\":{\"__type\":\"Date\",\"iso\":\"2001-01-01T00:00:00Z\"},\"URL\":\"PACK3\"", "", "cached")]
	[InlineData("\"FileVersion\":3,\"URL\":\"PACK3.missing\"", "", "cached")]
	[InlineData("\"FileVersion\":2,\"AbTestTag\":\"a\",\"URL\":\"PACK2\"", ",\"EndDate\":\"2001-01-01T00:00:00Z\"", "v2")]
	public void CatalogueVersionRules(string server, string cachedFields, string served)
	{
		// Each case starts with version 2 cached (tag a, message cached). A newer server version 3
		// replaces it. Server version 1, or version 2 with the same tag, keeps it, while tag b
		// refetches v2. A withdrawn version 2, or one with MinVersion 2.0, drops to built-in
		// content. Version 3 that is withdrawn, past its EndDate or failing to download leaves the
		// cache served. A past EndDate on the cached record lets version 2 be refetched.
		string dir = DataWithCatalogue(server);
		File.WriteAllText(Path.Combine(dir, "worldpack_VER_2"), Pack("cached"));
		File.WriteAllText(Path.Combine(dir, "AssetVersions_1_0.dat"), "[{\"FileIdentifier\":\"worldpack\",\"FileVersion\":2,\"AbTestTag\":\"a\",\"IsAssetBundle\":true" + cachedFields + "}]");
		GameHarness.Boot(null, dir);
		GameHarness.Run("wait 2");
		if (served == null)
		{
			// Built-in content means the very Resources object, with nothing listed as cached.
			Assert.Same(Resources.Load<AllWorldBlueprints>("Worlds/AllWorlds"), AssetArbitrator.Instance.GetAssetFromString<AllWorldBlueprints>("AllWorlds"));
			Assert.Empty(AssetVersionCatalogue.Instance.CachedAssets);
		}
		else
		{
			Assert.Equal(served, ServedRoomMessage());
			// The cache file is kept in every served case, even when another version wins.
			Assert.True(File.Exists(Path.Combine(dir, "worldpack_VER_2")));
		}
	}

	[Fact]
	public void GameEventsReachAnalyticsAndAttributionIsSentOncePerInstall()
	{
		string output = GameHarness.Boot() + GameHarness.Run("wait 3");
		Assert.Contains("[Adjust] start androidtoken", output);
		Assert.Contains("[Facebook] ActivateApp", output);
		Assert.Contains("[Adjust] trackEvent applaunched", output);

		// The tap is computed from the board's screen position, so it follows the camera framing.
		// Escape then leaves the board, which gives the enter and quit events.
		LoadedBoard board = WorldLoader.Instance.GetCurrentRoom().GetIncompleteBoard();
		Vector3 point = Camera.main.WorldToScreenPoint(board.transform.position);
		output = GameHarness.Run("tap " + (int)point.x + " " + (int)point.y, "wait 2", "key Escape", "wait 2");
		// Capture collects log lines from direct calls: unlocking completes the level, then the
		// room completes, the tree is watered and a slot's tile is picked.
		output += GameHarness.Capture(board.Unlock) + GameHarness.Run("wait 2");
		output += GameHarness.Capture(WorldLoader.Instance.CompleteCurrentRoom);
		output += GameHarness.Run("press TreeButton", "wait 6", "press WaterButton", "wait 8");
		output += GameHarness.Capture(() => UnityEngine.Object.FindObjectOfType<BonsaiTileSlotController>().TilePicked(0));
		// Purchases must succeed for the spend event to fire.
		GoogleIAB.SetPurchasesSucceed(true);
		output += GameHarness.Capture(() => IAPOffers.Instance.PurchaseItem(IAPOffers.Instance.GetAllProducts()[0])) + GameHarness.Run("wait 2");
		// Every game event must reach both analytics log sinks.
		foreach (string e in new[] { "OnLevelEnter", "OnLevelQuit", "OnLevelComplete", "OnRoomComplete", "OnBonsaiWatered", "OnBonsaiPicked", "OnSuccessfulPurchaseMade" })
		{
			Assert.Contains("[Analytics] " + e, output);
			Assert.Contains("[Spitfire] LogCustomEvent " + e, output);
		}
		Assert.Contains("[Adjust] trackEvent firstlevelcomplete", output);
		Assert.Contains("[Adjust] trackEvent onspendevent", output);

		// A restart on the kept data folder still sends analytics, but no attribution event is
		// tracked, not even the launch one.
		output = GameHarness.Boot(null, GameHarness.DataDir) + GameHarness.Run("wait 3");
		output += GameHarness.Capture(WorldLoader.Instance.GetCurrentRoom().GetIncompleteBoard().Unlock) + GameHarness.Run("wait 2");
		Assert.Contains("[Analytics] OnLevelComplete", output);
		Assert.DoesNotContain("[Adjust] trackEvent", output);
	}

	[Fact]
	public void LeavingWithTilesGrowingSchedulesTheNotificationAndComingBackCancelsIt()
	{
		GameHarness.Boot();
		// With nothing growing, losing and regaining focus schedules nothing.
		string output = GameHarness.Run("wait 3", "focus off", "focus on");
		Assert.DoesNotContain("scheduleNotification", output);

		// The test relies on this call leaving a growing tile in the inventory. Losing focus then
		// schedules through the Android bridge, and regaining focus cancels all notifications.
		SaveDataManager.Instance.GetSaveData().LocalInventory.GetGrowingTile(0);
		output = GameHarness.Run("focus off");
		Assert.Contains("[AndroidJava] se.meldenix.wordbrain.notification.LocalNotificationHandler.scheduleNotification(com.unity3d.player.UnityPlayer.currentActivity, ", output);
		output = GameHarness.Run("focus on");
		Assert.Contains("LocalNotificationHandler.cancelAllNotifications(", output);
	}

	// The notification's time is moved out of 22:00-07:00 to the end of the quiet hours.
	[Theory]
	[InlineData(23, 30, 1, 7, 0)]
	[InlineData(3, 15, 0, 7, 0)]
	[InlineData(12, 0, 0, 12, 0)]
	[InlineData(21, 59, 0, 21, 59)]
	public void NotificationIsMovedOutOfTheQuietHours(int hour, int minute, int addDays, int firedHour, int firedMinute)
	{
		GameHarness.Boot();
		// Three days ahead keeps every time in the future. For example, 23:30 becomes 07:00 the
		// next day (addDays 1), 03:15 becomes 07:00 that day, and 12:00 and 21:59 stay unchanged.
		DateTime day = DateTime.Today.AddDays(3);
		DateTime fired = day.AddDays(addDays).AddHours(firedHour).AddMinutes(firedMinute);
		string output = GameHarness.Capture(() => NotificationScheduler.Instance.ScheduleLocalNotification(day.AddHours(hour).AddMinutes(minute), "Title", "Body"));
		// The log uses the current culture's short date and time, and the trailing newline fixes
		// where the time ends.
		Assert.Contains("Schedule notification " + fired.ToShortDateString() + " " + fired.ToShortTimeString() + "\n", output);
		Assert.Contains("LocalNotificationHandler.scheduleNotification(", output);
	}
}
