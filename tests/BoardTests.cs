using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The first room's second board (W1L2, 3x3, two layers, top layer empty) seen from its focus:
// bottom row y0 H(chest) A T, y1 A R(stone 2) E, top row y2 B(glyph) E D(glyph); board x runs left to right.
public class BoardTests
{
	static readonly int[] s_columnX = { 392, 540, 688 };
	static readonly int[] s_rowY = { 930, 1065, 1190 };

	static string At(int x, int y) { return s_columnX[x] + " " + s_rowY[y]; }

	static string Swipe(params int[] xy)
	{
		string path = "drag";
		for(int i = 0; i < xy.Length; i += 2) path += " " + At(xy[i], xy[i + 1]);
		return path;
	}

	static Inventory LocalInventory { get { return SaveDataManager.Instance.GetSaveData().LocalInventory; } }

	// Boots on a fresh data folder, puts the tiles in the saved inventory and focuses W1L2.
	static string FocusSecondBoard(params TileData[] tiles)
	{
		string output = GameHarness.Boot() + GameHarness.Run("wait 3");
		foreach(TileData tile in tiles) LocalInventory.AddToInventory(tile);
		return output + GameHarness.Run("tap 801 1052", "wait 2");
	}

	static TileData Tile(char letter, int color = 0, TileType type = TileType.DefaultTile)
	{
		return new TileData { Letter = letter, ColorID = color, Type = type };
	}

	static LoadedBoard Board(string levelId)
	{
		return Object.FindObjectsOfType<LoadedBoard>().First(b => b.GetBoardData().LevelID == levelId);
	}

	static BoardTilePlacement Placement { get { return Board("W1L2").GetComponent<BoardTilePlacement>(); } }

	// Drags the tray tile showing the letter onto board column (x, y), slowing over it.
	static string DragFromTray(char letter, int x, int y)
	{
		Match m = Regex.Match(Player.Screen(), @"InventorySlot\(Clone\)/\w+\(Clone\)/Text \((-?\d+), (-?\d+),[^)]*\) """ + letter + @"""");
		Assert.True(m.Success, "no " + letter + " in the tray");
		string from = m.Groups[1].Value + " " + m.Groups[2].Value;
		return GameHarness.Run("drag " + from + " " + m.Groups[1].Value + " 600 " + At(x, y) + " " + At(x, y) + " " + At(x, y), "wait 1");
	}

	static JObject SavedBoard(int room, int board)
	{
		JObject save = JObject.Parse(File.ReadAllText(Path.Combine(GameHarness.DataDir, "ProgressModel.json")));
		return (JObject)save["m_allWorldData"][0]["m_allRoomData"][room]["m_allBoardData"][board];
	}

	// Job 2: the tray shows the board's colour only, drag and swipe run; leaving saves and reports.
	[Theory]
	[InlineData("press BackButton")]
	[InlineData("key Escape")]
	public void TappingABoardFocusesItAndLeavingSavesIt(string leave)
	{
		string output = FocusSecondBoard(Tile('S'), Tile('T', 1));
		LoadedBoard board = Board("W1L2");
		Assert.Contains("OnLevelEnter {LevelID=World1_W1Room1_W1L2", output);
		Assert.Equal("S", string.Concat(BaseInventoryLogics.Instance.GetAllTiles().Select(t => t.tileData.Letter)));
		Assert.True(board.GetComponent<TileSwipeController>().enabled && board.GetComponent<BoardDragController>().enabled);
		Assert.True(BoardButtonController.Instance.backButton.interactable);

		output = GameHarness.Run(leave, "wait 2");
		Assert.Contains("OnLevelQuit {LevelID=World1_W1Room1_W1L2", output);
		Assert.False(board.GetComponent<TileSwipeController>().enabled);
		Assert.True((float)SavedBoard(0, 1)["TotalTimeSpentInBoard"] > 1f);
	}

	// Job 3: a tray tile dropped on the board fills the slot under the pointer; undo brings it back.
	[Fact]
	public void DraggedTileIsPlacedAndUndoReturnsIt()
	{
		FocusSecondBoard(Tile('S'));
		DragFromTray('S', 2, 1);
		Assert.Equal('S', Placement.GetTileController(2, 1, 0).tileData.Letter);
		Match shown = Regex.Match(Player.Screen(), @"Plinth\(Clone\)/Tiles/DefaultTile\(Clone\)/Text \((\d+), (\d+),[^)]*\) ""S""");
		Assert.InRange(int.Parse(shown.Groups[1].Value), 685, 705);	// moved onto its slot
		Assert.InRange(int.Parse(shown.Groups[2].Value), 1089, 1109);
		Assert.Equal(0, BaseInventoryLogics.Instance.TileCount());
		Assert.True(BoardButtonController.Instance.undoButton.interactable);
		Assert.False(BoardButtonController.Instance.backButton.interactable);

		GameHarness.Run("press UndoButton", "wait 1");
		Assert.Null(Placement.GetTileController(2, 1, 0));
		Assert.Equal('S', BaseInventoryLogics.Instance.GetAllTiles().Single().tileData.Letter);
		Assert.Single(LocalInventory.GetTilesWithColor(0));
		Assert.True(BoardButtonController.Instance.backButton.interactable);
	}

	// Of two stacked tiles, the top one put back by undo and dragged out again at once leaves the one below shown in the tray.
	[Fact]
	public void ATileDraggedAgainRightAfterUndoLeavesTheTileBelowShown()
	{
		FocusSecondBoard(Tile('S'), Tile('S'));
		DragFromTray('S', 2, 1);
		GameHarness.Run("press UndoButton");
		DragFromTray('S', 2, 1);
		Assert.Equal(1, BaseInventoryLogics.Instance.TileCount());
		Assert.Matches(@"InventorySlot\(Clone\)/\w+\(Clone\)/Text [^\n]*""S""", Player.Screen());
	}

	// Records what the board's drag session reads on each held frame: the object's place and velocity.
	class RecordingSession : IDragSession
	{
		public List<Vector3> Positions = new List<Vector3>(), Velocities = new List<Vector3>();
		public void OnDraggableSelected(Draggable draggable, int touchId) { }
		public void OnDragStarted(Draggable draggable) { }
		public void OnDragFinished(Draggable draggable) { }
		public void UpdateSession(Vector2 mousePosition, Ray ray, Draggable draggable)
		{
			Positions.Add(draggable.transform.localPosition);
			Velocities.Add(draggable.GetVelocity());
		}
	}

	// An object picked up onto a drag plane facing the camera, as tray tiles are, dragged right at an even speed.
	static Draggable DragOnPlane(float planeOffset, RecordingSession session)
	{
		Player.Reset();
		PlaneDragController plane = null;
		Draggable draggable = null;
		Player.RegisterScene("DragPlane", () => {
			GameObject camera = new GameObject("Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.transform.position = new Vector3(0f, 0f, -10f);
			plane = new GameObject("DragPlane").AddComponent<PlaneDragController>();
			plane.planeOffset = planeOffset;
			draggable = new GameObject("Draggable").AddComponent<Draggable>();
		});
		Player.Boot(Directory.CreateTempSubdirectory("game-test-").FullName, "DragPlane");
		draggable.Pickup(plane, session);
		GameHarness.Run("drag 540 960 640 960 740 960 840 960 940 960");
		return draggable;
	}

	// Dragged at an even speed, the velocity, its moving average included, is the object's own.
	[Fact]
	public void DraggedObjectsVelocityIsItsSpeed()
	{
		var session = new RecordingSession();
		DragOnPlane(0f, session);
		int last = session.Positions.Count - 1;
		Vector3 step = (session.Positions[last] - session.Positions[last - 1]) / Time.deltaTime;
		Assert.Equal(step.x, session.Velocities[last].x, 0.05f * step.x);
	}

	// The plane offset moves the drag plane along its normal, towards the camera.
	[Fact]
	public void DragPlaneOffsetMovesThePlaneTowardsTheCamera()
	{
		Assert.Equal(-1f, DragOnPlane(1f, new RecordingSession()).transform.localPosition.z, 0.05f);
	}

	// A tile of another colour, or an unlock tile, is not picked up and stays in the tray.
	[Theory]
	[InlineData(TileType.DefaultTile, 1)]
	[InlineData(TileType.UnlockTile, 0)]
	public void BoardRefusesTilesItDoesNotAccept(TileType type, int color)
	{
		FocusSecondBoard();
		BaseInventoryLogics.Instance.AddTile(Tile('S', color, type));
		GameHarness.Run("wait 1");
		DragFromTray('S', 2, 1);
		Assert.Null(Placement.GetTileController(2, 1, 0));
		Assert.Equal(1, BaseInventoryLogics.Instance.TileCount());
	}

	// A drop falls to rest on the tile below; a full column takes nothing and the tile goes back.
	[Fact]
	public void DropRestsOnTheTileBelowAndAFullColumnTakesNothing()
	{
		FocusSecondBoard(Tile('S'), Tile('T'), Tile('U'));
		GameHarness.Run(Swipe(0, 1, 1, 1, 2, 1), "wait 3");
		Assert.Null(Placement.GetTileController(2, 1, 1));

		DragFromTray('S', 2, 1);
		DragFromTray('T', 2, 1);
		Assert.Equal('S', Placement.GetTileController(2, 1, 1).tileData.Letter);
		Assert.Equal('T', Placement.GetTileController(2, 1, 0).tileData.Letter);

		DragFromTray('U', 2, 1);
		GameHarness.Run("wait 1");
		Assert.Equal('T', Placement.GetTopTileController(2, 1).tileData.Letter);
		Assert.Equal('U', BaseInventoryLogics.Instance.GetAllTiles().Single().tileData.Letter);
	}

	// Job 4: a word removes its tiles, its chest becomes a gift box, and leaving saves the layout.
	[Fact]
	public void SwipedWordRemovesItsTilesAndTheLayoutIsSaved()
	{
		FocusSecondBoard();
		string output = GameHarness.Run(Swipe(0, 0, 1, 0, 2, 0), "wait 4");
		Assert.Contains("[Audio] WORDCOMPLETE", output);
		Assert.True(new[] { 0, 1, 2 }.All(x => Placement.GetTopTileController(x, 0) == null));
		Assert.Equal(1, SaveDataManager.Instance.GetSaveData().BoxesToOpen);

		GameHarness.Run("press BackButton", "wait 2");
		JObject saved = SavedBoard(0, 1);
		Assert.Equal(1, (int)saved["WordsSwiped"]);
		Assert.Equal(new[] { "AREBED" }, new[] { string.Concat(saved["TileData"].Select(t => (string)t["Letter"])) });
	}

	// The word check: a dictionary word is taken, a non-word is refused and nothing is removed.
	[Theory]
	[InlineData(0, 1, true)]	// A R E
	[InlineData(0, 0, false)]	// H R E
	public void OnlyADictionaryWordRemovesTiles(int firstX, int firstY, bool isWord)
	{
		FocusSecondBoard();
		char first = Placement.GetTopTileController(firstX, firstY).tileData.Letter;
		string output = GameHarness.Run(Swipe(firstX, firstY, 1, 1, 2, 1), "wait 3");
		Assert.Contains(isWord ? "[Audio] WORDCOMPLETE" : "[Audio] SELECTIONFAILED", output);
		Assert.Equal(isWord, Placement.GetTopTileController(firstX, firstY) == null);
		Assert.Equal(isWord, Placement.GetTopTileController(2, 1) == null);
		Assert.Equal(isWord ? 1 : 0, Board("W1L2").GetBoardData().WordsSwiped);
		if(!isWord) Assert.Equal(first, Placement.GetTopTileController(firstX, firstY).tileData.Letter);
	}

	// A stone tile stays and loses one from its value per word, and goes once below zero.
	[Fact]
	public void StoneTileLosesOnePerWordUntilBelowZero()
	{
		FocusSecondBoard();
		TileController stone = Placement.GetTileController(1, 1, 1);
		Assert.Equal(2, stone.tileData.Value);
		GameHarness.Run(Swipe(0, 1, 1, 1, 2, 1), "wait 3");	// ARE
		Assert.Equal(1, stone.tileData.Value);
		GameHarness.Run(Swipe(1, 0, 1, 1, 2, 0), "wait 3");	// ART
		Assert.Equal(0, stone.tileData.Value);
		Assert.Same(stone, Placement.GetTileController(1, 1, 1));
		GameHarness.Run(Swipe(1, 1, 1, 2, 2, 2), "wait 3");	// RED
		Assert.Null(Placement.GetTileController(1, 1, 1));
	}

	// An unlock tile in a word goes to the saved inventory (W1L3, the second room, from a save).
	[Fact]
	public void UnlockTileInAWordGoesToTheInventory()
	{
		GameHarness.Boot();
		GameHarness.Run("wait 3");
		SaveDataManager.Instance.GetSaveData().GetCurrentWorld().CompletedRoom();
		SaveDataManager.Instance.Save();
		GameHarness.Boot(null, GameHarness.DataDir);
		GameHarness.Run("wait 3", "tap 540 1070", "wait 2");
		BoardTilePlacement placement = Board("W1L3").GetComponent<BoardTilePlacement>();
		Assert.Equal(TileType.UnlockTile, placement.GetTileController(0, 0, 1).tileData.Type);

		GameHarness.Run("drag 305 933 462 933 618 933", "wait 4");	// O N E
		Assert.Null(placement.GetTileController(0, 0, 1));
		TileData unlock = LocalInventory.GetTilesWithType(TileType.UnlockTile).Single();
		Assert.Equal('O', unlock.Letter);
	}

	// Board letters are filled from the dictionary: a chain of open tiles gets a common word.
	[Fact]
	public void OpenTilesAreFilledWithADictionaryWord()
	{
		FocusSecondBoard();
		foreach(int i in new[] { 0, 1, 2 }) Placement.GetTileController(i, i, 1).tileData.Letter = '-';
		string word = string.Concat(Board("W1L2").GetComponent<BoardTileCreator>().PopulateWithLetters().Select(t => t.tileData.Letter));
		Assert.Equal(3, word.Length);
		Assert.True(global::Board.Instance.dictionary.LookUpWordDawg(word), word);
	}

	// Job 5: a dropped shuffle tile is used up and re-letters the tiles around it.
	[Fact]
	public void ShuffleTileReLettersItsNeighbours()
	{
		FocusSecondBoard(Tile('S', 0, TileType.ShuffleTile));
		string before = string.Concat(Placement.GetTopTiles().Select(t => t.tileData.Letter));
		DragFromTray('S', 1, 1);
		GameHarness.Run("wait 3");
		string after = string.Concat(Placement.GetTopTiles().Select(t => t.tileData.Letter));
		Assert.Equal(before.Length, after.Length);
		Assert.NotEqual(before, after);
		Assert.True(after.All(char.IsLetter), after);
		Assert.Null(Placement.GetTileController(1, 1, 0));
		Assert.Empty(LocalInventory.GetTilesWithType(TileType.ShuffleTile));
		Assert.True(BoardButtonController.Instance.backButton.interactable);
	}
}
