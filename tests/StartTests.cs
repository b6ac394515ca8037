/*
 * Boots the game through the harness and checks the start order of systems, board progress across
 * restarts, configuration values reaching the inventory and reward button, and the standalone
 * BoardTest scene. Tests read three sources: the log output, the screen dump from Player.Screen,
 * and ProgressModel.json in the harness data folder. Restarts reuse that folder, so each second
 * boot loads what the first one saved.
 */
using System;
using System.IO;
using Fenlera;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	// The first board of World1's first room (W1L1) seen from the room view, focused by a tap.
	static readonly string[] PlayFirstBoard = {
		"wait 3", "tap 300 1050", "wait 3",
		"drag 540 118 540 300 630 800 694 919 694 919 694 919", "wait 2",
		"drag 386 919 540 919 694 919 694 919", "wait 3" };

	[Fact]
	public void StartLoadsTheSystemsThenTheFirstWorldWithTheCameraAtItsCurrentRoom()
	{
		string output = GameHarness.Boot();
		output += GameHarness.Run("wait 3");
		// IndexOf returns -1 for a missing line, hence the save >= 0 check. The save manager must
		// start before the version catalogue, and the main theme must play after both.
		int save = output.IndexOf("[SystemLoader] Starting SaveDataManager");
		int catalogue = output.IndexOf("[SystemLoader] Starting AssetVersionCatalogue");
		int theme = output.IndexOf("[Audio] MAINTHEME");
		Assert.True(save >= 0 && catalogue > save && theme > catalogue, output);
		Assert.Contains("[Audio] AMBIENCE", output);
		RoomLoader room = WorldLoader.Instance.GetCurrentRoom();
		Assert.Same(WorldInstance.Instance.GetRooms()[0], room);
		// The camera sits exactly at the current room's focus point.
		Assert.Equal(room.GetFocusable().transform.position, Camera.main.transform.position);
		string screen = Player.Screen();
		// Screen lines carry the object path, position values and text, so a layout change alters
		// the expected line.
		Assert.Contains("World/Room1/Plinth(Clone)/Tiles/DefaultTile(Clone)/Text (239, 1018, 19.92) \"C\"", screen);
		Assert.Contains("World/Room1/Path/Door/MessageAbove", screen);
	}

	// Job 13: a swiped word, saved on leaving the board, is there after a restart; a board whose
	// blueprint changed is kept once played and rebuilt when untouched.
	[Fact]
	public void ProgressSurvivesARestartAndChangedBlueprints()
	{
		GameHarness.Boot();
		string output = GameHarness.Run(PlayFirstBoard);
		// Back leaves the board, which saves the swiped word and logs the quit; quit writes the
		// save file.
		output += GameHarness.Run("press BackButton", "wait 3", "quit");
		Assert.Contains("[Audio] WORDCOMPLETE", output);
		Assert.Contains("OnLevelQuit", output);
		string path = Path.Combine(GameHarness.DataDir, "ProgressModel.json");
		JObject model = JObject.Parse(File.ReadAllText(path));
		JArray boards = (JArray)model["m_allWorldData"][0]["m_allRoomData"][0]["m_allBoardData"];
		Assert.Equal(1, (int)boards[0]["WordsSwiped"]);
		foreach (JToken board in boards)
		{
			// A changed checksum marks every board's blueprint as changed. Board 0 has a swiped
			// word, while board 1 gets empty tile data, so it counts as untouched.
			board["m_checksum"] = "changed";
		}
		boards[1]["TileData"] = new JArray();
		File.WriteAllText(path, model.ToString());

		GameHarness.Boot(null, GameHarness.DataDir);
		GameHarness.Run("wait 3");
		RoomData room = Singleton<SaveDataManager>.Instance.GetSaveData().GetWorldData(0).GetRoomData(0);
		Assert.Equal(1, room.GetBoardData(0).WordsSwiped);
		// Board 0 keeps its played six-tile layout instead of being rebuilt.
		Assert.Equal(6, room.GetBoardData(0).TileData.Count);
		// Board 1 is rebuilt, so its tile count matches a fresh BoardData from Levels/W1L2.
		Assert.Equal(new BoardData(Resources.Load<LevelBlueprint>("Levels/W1L2")).TileData.Count, room.GetBoardData(1).TileData.Count);
		string screen = Player.Screen();
		Assert.DoesNotContain("(239, 1018, 19.92) \"C\"", screen);
		Assert.Contains("World/Room1/Plinth(Clone)/Tiles/DefaultTile(Clone)/Text (290, 1057, 20.63) \"P\"", screen);
	}

	// Job 15: the settings file's values reach Inventory (NEXT_REWARD_HOURS 0.01) and the reward
	// button (REWARDED_TILE_AMOUNT 3).
	[Fact]
	public void ConfigurationValuesReachTheirReaders()
	{
		GameHarness.Boot();
		GameHarness.Run("wait 3");
		Inventory inventory = Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory;
		// With NEXT_REWARD_HOURS 0.01 h, a reward taken now leaves 0.01 × 3600 = 36 s, and the
		// lower bound of 30 allows time for the run.
		inventory.LastRewardTimestamp = DateTime.UtcNow.Ticks;
		Assert.InRange(inventory.GetTimeLeftUntilReward().TotalSeconds, 30, 36);
		// A zero timestamp makes the reward claimable at once, so the button press below pays 3
		// tiles.
		inventory.LastRewardTimestamp = 0;
		int tiles = Tiles(inventory);
		GameHarness.Run("press TreeButton", "wait 3", "press RewardButton", "wait 3");
		Assert.Equal(tiles + 3, Tiles(inventory));
	}

	static int Tiles(Inventory inventory)
	{
		// Counts default and shuffle tiles together, so a reward of either kind is counted.
		return inventory.GetTilesWithType(TileType.DefaultTile).Count + inventory.GetTilesWithType(TileType.ShuffleTile).Count;
	}

	// Job 18: the board test scene plays its level on the debug world: focus and a word.
	[Fact]
	public void BoardTestScenePlaysItsLevelOnTheDebugWorld()
	{
		// Cleared before booting BoardTest directly; its level ID then names the debug world with
		// WorldIndex -1.
		InitialSceneLoader.BootedWithInitialScene = false;
		string output = GameHarness.Boot("BoardTest");
		output += GameHarness.Run("wait 3", "tap 540 1050", "wait 2", "drag 300 861 460 861 620 861 620 861", "wait 3");
		Assert.DoesNotContain("Exception", output);
		Assert.Contains("OnLevelEnter {LevelID=DebugWorld_DebugRoom_BoardTest,WorldIndex=-1,RoomIndex=0,BoardIndex=-1", output);
		Assert.Contains("[Audio] WORDCOMPLETE", output);
		// The swiped word SUN shows in the board's word preview.
		Assert.Contains("BoardTest/Plinth/WordPreview (540, 1316, 6.26) \"SUN\"", Player.Screen());
	}
}
