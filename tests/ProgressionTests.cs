using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Fenlera;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Jobs 6 to 8: unlocking boards, doors, rooms and worlds, hints and tutorials, played on the first
// world's boards. Screen points are those `screen` lists for the start's camera views.
public class ProgressionTests
{
	// Room 1: the first board's plate and, once focused, its tutorial moves, its glyph word and the
	// unlock tile in the opened plinth.
	const string Board1 = "tap 279 1052", Board2 = "tap 801 1052";
	const string PlaceT = "drag 540 118 540 600 696 933 696 933 696 933";
	const string SwipeCat = "drag 384 933 540 933 696 933", SwipeDog = "drag 396 1193 540 1193 684 1193";
	const string SwipeBed = SwipeDog, TakeUnlockTile = "drag 540 1004 540 700 540 400 540 118";
	const string Sockets = "Plinth(Clone)/Sockets/GlyphSocket(Clone)/Active";

	static LoadedBoard Board(int index) { return WorldInstance.Instance.GetRooms()[0].GetComponentsInChildren<LoadedBoard>()[index]; }

	static SaveDataModel Save() { return Singleton<SaveDataManager>.Instance.GetSaveData(); }

	static JToken Saved() { return JObject.Parse(File.ReadAllText(Path.Combine(GameHarness.DataDir, "ProgressModel.json"))); }

	static int Count(string part) { return Player.Screen().Split('\n').Count(l => l.Contains(part)); }

	// The screen point of the first listed object whose path has `part` and whose text is `text`.
	static string At(string part, string text) {
		string line = Player.Screen().Split('\n').First(l => l.Contains(part) && l.EndsWith(" \"" + text + "\""));
		Match m = Regex.Match(line, @" \((-?\d+), (-?\d+),");
		return m.Groups[1].Value + " " + m.Groups[2].Value;
	}

	static string[] Points(string part) {
		return Player.Screen().Split('\n').Where(l => l.Contains(part)).Select(l => Regex.Match(l, @"\(-?\d+, -?\d+").Value).ToArray();
	}

	// Whether the screen lists an object whose path has `part` within the next two seconds.
	static bool Shows(string part) {
		for(int i = 0; i < 20; i++) {
			if(Player.Screen().Contains(part)) {
				return true;
			}
			GameHarness.Run("wait 0.1");
		}
		return false;
	}

	// A drag that slows over its target, as a tile drop needs.
	static string DragTo(string from, string to) { return "drag " + from + " " + from.Split(' ')[0] + " 600 " + to + " " + to + " " + to; }

	[Fact]
	public void TheTileMeterStartsFromTheSavedWaterAndAddsEachWordsPoints() {
		GameHarness.Boot();
		GameHarness.Run("wait 3", Board1, "wait 3", PlaceT, "wait 2", SwipeCat, "wait 3");
		// A new save's 10 drops plus CAT's one point.
		Assert.Equal(11, Save().BonsaiWaterDrops);
	}

	[Fact]
	public void SwipingTheGlyphWordUnlocksTheBoardWhoseTileIsTakenAndFocusMovesOn() {
		GameHarness.Boot();
		GameHarness.Run("wait 3", Board1, "wait 3", PlaceT, "wait 2");
		LoadedBoard board = Board(0);
		TileMeterController meter = board.GetComponent<TileMeterController>();
		meter.m_points = meter.maxPoints - 1;
		string output = GameHarness.Run(SwipeCat, "wait 3");
		// CAT's points fill the meter, which pays out a tile of the board's colour.
		Assert.Equal(0, meter.m_points);
		Assert.Single(Save().LocalInventory.GetTilesWithColor(0));
		Assert.Equal(0, Count(Sockets));

		output += GameHarness.Run(SwipeDog, "wait 8");
		Assert.Equal(2, Count(Sockets));
		Assert.True(board.IsUnlocked());
		Assert.True((bool)Saved()["m_allWorldData"][0]["m_allRoomData"][0]["m_allBoardData"][0]["Unlocked"]);
		Assert.Contains("[Analytics] OnLevelComplete {LevelID=World1_W1Room1_W1L1", output);
		Assert.Contains("[Adjust] trackEvent firstlevelcomplete", output);
		Assert.Contains("[Audio] STONESECRET", output);
		Assert.True(Quaternion.Angle(board.transform.Find("Plate").localRotation, Quaternion.Euler(225f, 0f, 0f)) < 1f);
		string unlockTile = board.GetBoardData().UnlockTile.Letter.ToString();
		Assert.Contains("UnlockSlot/UnlockTile(Clone)/Text (540, 1024, 8.31) \"" + unlockTile + "\"", Player.Screen());

		output = GameHarness.Run(TakeUnlockTile, "wait 4");
		Assert.DoesNotContain("(540, 1024, 8.31) \"" + unlockTile + "\"", Player.Screen());
		Assert.Contains("[Analytics] OnLevelEnter {LevelID=World1_W1Room1_W1L2", output);
	}

	[Fact]
	public void DoorsOpenWithTheirWordsRoomByRoomAndTheLastWorldEndsTheGame() {
		GameHarness.Boot();
		GameHarness.Run("wait 3", Board1, "wait 3", PlaceT, "wait 2", SwipeCat, "wait 3", SwipeDog, "wait 8", TakeUnlockTile, "wait 4",
			SwipeBed, "wait 8", TakeUnlockTile, "wait 6");
		// The door of "SUN" (U given): its hint asks for S in the first slot, so N is refused.
		string n = At("Inventory/", "N");
		string output = GameHarness.Run("drag " + n + " " + n.Split(' ')[0] + " 1052", "wait 3");
		Assert.Equal(2, Count("Inventory/InventorySlot(Clone)/UnlockTile(Clone)/Text"));
		output += GameHarness.Run(DragTo(At("Inventory/", "S"), "245 1052"), "wait 3");
		Assert.Equal(2, Points("Room1/Path/Door/Tiles/UnlockTile(Clone)/Mesh").Intersect(Points("Room1/Path/Door/Tiles/DoorSlot(Clone)/Sprite")).Count());
		output += GameHarness.Run(DragTo(At("Inventory/", "N"), "835 1052"), "wait 14");
		Assert.Contains("[Audio] GATEOPENMAGIC", output);
		Assert.Contains("[Analytics] OnRoomComplete {RoomID=World1_W1Room1", output);
		Assert.Same(WorldInstance.Instance.GetRooms()[1], WorldLoader.Instance.GetCurrentRoom());

		// Room 2: WIND unlocks its board; its O finishes "GO" and the world.
		output = GameHarness.Run("tap 540 1070", "wait 4", "drag 324 1193 468 1193 612 1193 756 1193", "wait 8", TakeUnlockTile, "wait 6");
		output += GameHarness.Run(DragTo(At("Inventory/", "O"), "688 1052"), "wait 20");
		Assert.Contains("[Analytics] OnRoomComplete {RoomID=World1_W1Room2", output);
		Assert.Contains("[Audio] MAINTHEME", output);
		Assert.Equal(1, Save().GetCurrentWorldIndex());

		// World 2's board: idle with an empty tray the hand points to the tree; MOP and STAR light its
		// three sockets; its P finishes "UP" and the game.
		output = GameHarness.Run("tap 540 1070", "wait 9");
		Assert.True(Shows("Layer/TreeHint/HintHand/Hand"));
		output += GameHarness.Run("drag 300 861 460 861 620 861", "wait 6", "drag 328 1252 469 1252 611 1252 752 1252", "wait 8",
			TakeUnlockTile, "wait 6");
		output += GameHarness.Run(DragTo(At("Inventory/", "P"), "688 1052"), "wait 20");
		Assert.Contains("[Analytics] OnRoomComplete {RoomID=World2_W2Room1", output);
		Assert.DoesNotContain("Exception", output);
		Assert.Contains("PopupText (0, 0, 0) \"Congratulations, you have reached the end of this game!", Player.Screen());
	}

	[Fact]
	public void TutorialGuidesTheFirstBoardAnIdlePlayerGetsAHintAndAnEmptyTrayPointsToTheTree() {
		GameHarness.Boot();
		GameHarness.Run("wait 3", Board1, "wait 3");
		Assert.Matches("Plinth\\(Clone\\)/Tiles/GhostTile/GhostText .*\"T\"", Player.Screen());
		GameHarness.Run(PlaceT, "wait 2");
		Assert.Equal(TutorialMoveType.Swipe, Board(0).GetLocics().GetCurrentTutorialMove().m_moveType);

		// The second board has no tutorial: with an empty tray the hand points to the tree button.
		GameHarness.Run("press BackButton", "wait 3", Board2, "wait 9");
		Assert.True(Save().m_uiUnlocks.m_bonsaiHintShown);
		Assert.True(Shows("Layer/TreeHint/HintHand/Hand"));

		// With a tile in the tray, idling brings a move hint: the hand traces a word on the board.
		BaseInventoryLogics.Instance.AddTile(new TileData { Letter = 'S', ColorID = 0, Type = TileType.DefaultTile });
		GameHarness.Run("wait 12");
		Assert.Equal(TutorialMoveType.Swipe, Board(1).GetLocics().GetCurrentTutorialMove().m_moveType);
		Assert.True(Shows("Room1/Plinth(Clone)/Tiles/HintHand/Hand"));
	}

	// A forced tutorial step allows only its own move: a swipe of another word is refused.
	[Theory]
	[InlineData(false, SwipeCat, 0)]
	[InlineData(true, SwipeDog, 1)]
	public void TutorialStepRefusesMovesOutsideIt(bool placeT, string swipe, int step) {
		GameHarness.Boot();
		GameHarness.Run("wait 3", Board1, "wait 3");
		if(placeT) {
			GameHarness.Run(PlaceT, "wait 2");
		}
		string output = GameHarness.Run(swipe, "wait 3");
		Assert.DoesNotContain("WORDCOMPLETE", output);
		Assert.Equal(step, Board(0).GetBoardData().TutorialStep);
		Assert.Equal(0, Board(0).GetBoardData().WordsSwiped);
	}

	[Fact]
	public void OneOfTwoGlyphsLightsOneSocketAndTheBoardStaysLockedAcrossARestart() {
		GameHarness.Boot();
		// RED on the second board holds its D glyph, not its B.
		string output = GameHarness.Run("wait 3", Board2, "wait 3", "drag 540 1052 540 1193 684 1193", "wait 5");
		Assert.Contains("WORDCOMPLETE", output);
		Assert.Equal(1, Count(Sockets));
		Assert.False(Board(1).IsUnlocked());
		Assert.DoesNotContain("OnLevelComplete", output);

		GameHarness.Run("press BackButton", "wait 2");
		GameHarness.Boot(null, GameHarness.DataDir);
		GameHarness.Run("wait 3");
		Assert.Equal(1, Count(Sockets));
		Assert.False(Board(1).IsUnlocked());
	}

	// BED holds both glyphs of the second board, but one of its two sockets is already lit: the glyph
	// left without a socket is skipped, and the other still lights the free one.
	[Fact]
	public void AGlyphWithNoSocketLeftIsSkipped() {
		GameHarness.Boot();
		GameHarness.Run("wait 3", Board2, "wait 3");
		Board(1).GetPlinth().GetComponentsInChildren<GlyphSocketController>()[0].SetGlyphActive(true);
		string output = GameHarness.Run(SwipeBed, "wait 5");
		Assert.Contains("WORDCOMPLETE", output);
		Assert.DoesNotContain("Exception", output);
		Assert.Equal(2, Count(Sockets));
	}

	// The first room's door (hint on) opens only for its word in order: a letter out of order is
	// refused, one in another slot leaves the door shut.
	[Theory]
	[InlineData("S 245,N 835", true)]
	[InlineData("N 835,S 245", false)]
	[InlineData("S 835,N 245", false)]
	public void DoorOpensOnlyForItsWordInOrder(string moves, bool opens) {
		GameHarness.Boot();
		GameHarness.Run("wait 3");
		Board(0).Unlock();
		Board(1).Unlock();
		FocusableManager.Instance.StartCoroutine(FocusableManager.Instance.TransitionToNextFocusable());
		GameHarness.Run("wait 6");
		string output = "";
		foreach(string move in moves.Split(',')) {
			string[] parts = move.Split(' ');
			output += GameHarness.Run(DragTo(At("Inventory/", parts[0]), parts[1] + " 1052"), "wait 3");
		}
		output += GameHarness.Run("wait 12");
		Assert.Equal(opens, output.Contains("[Audio] GATEOPENMAGIC"));
		Assert.Equal(opens ? 1 : 0, Save().GetCurrentWorld().GetCurrentRoomIndex());
	}

	[Fact]
	public void CompletingTheLastRoomSavesTheWorldAndLoadsTheNextOneAlsoAfterARestart() {
		GameHarness.Boot();
		string output = GameHarness.Run("wait 3");
		WorldLoader.Instance.CompleteCurrentRoom();
		Assert.False(Save().GetWorldData(0).IsWorldComplete);
		Assert.Same(WorldInstance.Instance.GetRooms()[1], WorldLoader.Instance.GetCurrentRoom());
		output += GameHarness.Capture(() => WorldLoader.Instance.CompleteCurrentRoom()) + GameHarness.Run("wait 4");
		Assert.Equal(2, Regex.Matches(output, "OnRoomComplete").Count);
		Assert.True((bool)Saved()["m_allWorldData"][0]["m_worldComplete"]);
		Assert.Contains("[Audio] MAINTHEME", output);
		Assert.Single(WorldInstance.Instance.GetRooms());

		GameHarness.Boot(null, GameHarness.DataDir);
		GameHarness.Run("wait 3");
		Assert.Equal(1, Save().GetCurrentWorldIndex());
		Assert.Single(WorldInstance.Instance.GetRooms());
		Assert.Equal("World2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	// A world asked for ahead of the saved ones, then one that it skipped: each is built from its blueprint.
	[Fact]
	public void ASkippedWorldIsBuiltWhenAskedFor() {
		GameHarness.Boot();
		GameHarness.Run("wait 3");
		SaveDataModel save = new SaveDataModel();
		WorldData second = save.GetWorldData(1);
		Assert.Equal(Save().GetWorldData(0).WorldID, save.GetWorldData(0).WorldID);
		Assert.Same(second, save.GetWorldData(1));
		Assert.Equal(0, save.GetCurrentWorldIndex());
	}

	// Both boards unlocked, the game quits before the door: after a restart the door is tapped and takes
	// its letters; the next room, saved as the door opens, is current after another restart.
	[Fact]
	public void ARestartKeepsTheDoorTappableAndTheRoomItOpened() {
		GameHarness.Boot();
		GameHarness.Run("wait 3");
		Board(0).Unlock();
		Board(1).Unlock();
		GameHarness.Run("wait 6", "quit");

		GameHarness.Boot(null, GameHarness.DataDir);
		GameHarness.Run("wait 3", "tap 540 1207", "wait 4");
		GameHarness.Run(DragTo(At("Inventory/", "S"), "245 1052"), "wait 3", DragTo(At("Inventory/", "N"), "835 1052"), "wait 14", "quit");
		Assert.Equal(1, (int)Saved()["m_allWorldData"][0]["m_currentRoom"]);

		GameHarness.Boot(null, GameHarness.DataDir);
		GameHarness.Run("wait 3");
		Assert.Same(WorldInstance.Instance.GetRooms()[1], WorldLoader.Instance.GetCurrentRoom());
	}

	// The idle hint searches the board and tray one step a frame and ends whether or not a move
	// exists; with none, no hint is set.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void HintSearchEnds(bool moveExists) {
		GameHarness.Boot();
		GameHarness.Run("wait 3", Board2, "wait 3");
		LoadedBoard board = Board(1);
		BaseInventoryLogics.Instance.AddTile(new TileData { Letter = 'Q', ColorID = 0, Type = TileType.DefaultTile });
		if(!moveExists) {
			foreach(TileController tile in board.GetComponent<BoardTilePlacement>().GetAllTileControllers()) {
				tile.tileData.Letter = 'Q';
			}
		}
		IEnumerator search = (IEnumerator)typeof(LoadedBoard).GetMethod("TryFindMoveToHint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(board, null);
		int steps = 0;
		while(steps < 1000 && search.MoveNext()) {
			steps++;
		}
		Assert.True(steps < 1000);
		Assert.Equal(moveExists, board.GetLocics().GetCurrentTutorialMove() != null);
	}
}
