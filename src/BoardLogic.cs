/*
 * Runs the board's move logic for a word game. The drag controller reports selections and dropped
 * tiles here, and each is first checked against the current tutorial move. A dropped tile is
 * placed and may be undone. A swiped letter sequence that is in the dictionary is animated off,
 * passed to each board mechanic in list order, saved into BoardData, and then checked for a
 * completed objective. Undo relies on the inventory logic's list of removed tiles, which is
 * flushed whenever a move becomes permanent. A depth-first dictionary search over neighbouring
 * tiles counts possible words or finds one sample move.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class BoardLogic : MonoBehaviour, ITileDragListener
{
    [SerializeField]
    private BoardTilePlacement m_tilePlacement;
    [SerializeField]
    private BoardDragController m_boardDrag;
    [SerializeField]
    private LoadedBoard m_loadedboard;
    [SerializeField]
    private BoardTileCreator m_tileCreator;
    [SerializeField]
    private TileTintController m_tileTinter;
    [SerializeField]
    private SwipeWordPreview m_wordPreview;
    [SerializeField]
    private DragGhostTile m_ghostTile;
    [SerializeField]
    private List<BaseBoardMechanic> boardMechanics = new List<BaseBoardMechanic>();
    [SerializeField]
    private SequenceHighlightController m_highlight;

    private int m_totalTilesPlaced = 0;
    private BaseInventoryLogics inventoryLogics;
    private BoardSoundController m_soundController;
    private TutorialMove m_tutorialMove;
    /// <summary>
    /// Set by mechanics through SetObjectiveCompleted. It only takes effect when UpdateObjective
    /// runs at the end of FoundValidWord.
    /// </summary>
    private bool m_boardObjectiveCompleted = false;
    private bool enableUndoDrag = true;
    private bool m_shouldTrackMoveCount = false;
    private int m_possibleMoveThreshold = 1;
    /// <summary>
    /// -1 means no count is held. SetTrackMoveCount computes a count only from -1, and
    /// FoundValidWord either recounts or resets it to -1.
    /// </summary>
    private int m_currentPossibleMoves = -1;
    
    public bool testFindWord = false;

    public void SetObjectiveCompleted()
    {
        m_boardObjectiveCompleted = true;
    }

    public int GetNumberOfTilesPlaced()
    {
        return m_totalTilesPlaced;
    }

    /// <summary>
    /// The first count searches words of up to 6 letters with the given threshold. Each recount
    /// after a valid word uses up to 5 letters and a threshold of 1.
    /// </summary>
    public void SetTrackMoveCount(bool shouldTrack, int threshold = 1)
    {
        m_shouldTrackMoveCount = shouldTrack;
        m_possibleMoveThreshold = threshold;
        if (m_shouldTrackMoveCount && m_currentPossibleMoves == -1)
        {
            m_currentPossibleMoves = PossibleMoveCount(6, threshold);
        }
    }

    public int GetLastMoveCount()
    {
        return m_currentPossibleMoves;
    }

    private void Awake()
    {
        // Registers as the drag controller's listener, so selections and tile drops are reported
        // to this component.
        m_boardDrag.tileDragListener = this;
        m_soundController = FindObjectOfType<BoardSoundController>();
    }

    public void Update()
    {
    }

    public void Initialise(BaseInventoryLogics inventoryLogics)
    {
        m_totalTilesPlaced = 0;
        this.inventoryLogics = inventoryLogics;
    }

    public void OnSelectionAdd(List<TileController> tiles)
    {
        m_loadedboard.ResetTimeSpendInactive();

        // Starting a swipe abandons an opt-in tutorial step that asked for a tile to be added.
        if (m_tutorialMove != null 
            && m_tutorialMove.m_optIn
            && m_tutorialMove.m_moveType == TutorialMoveType.AddTile)
        {
            m_loadedboard.CancelTutorialMove();
        }
			
        m_highlight.Hide ();
    }

    /// <summary>
    /// Handles a tile dropped from the inventory onto the board. It counts and places the tile,
    /// settles any tutorial step, and applies a shuffle tile's effect. It then notifies the
    /// mechanics, and either commits the move or leaves it undoable.
    /// </summary>
    public void TileAdded(TileController tile)
    {
        m_loadedboard.ResetTimeSpendInactive();
        
        m_totalTilesPlaced++;
        tile.Place();

        // An opt-in step is cancelled when the tile lands outside the expected slots or carries
        // the wrong letter. In every other case, including when there is no tutorial move, the
        // tinter's tutorial tint is cleared.
        if (m_tutorialMove != null
            && m_tutorialMove.m_optIn
            && (!CanPlaceTileTutorial(m_tilePlacement.GetTileSlot(tile.PositionX, tile.PositionY))
                || !AcceptsTileTutorial(tile)))
        {
            m_loadedboard.CancelTutorialMove();
        }
        else
        {
            m_tileTinter.SetTutorialMove(null);
        }

        // A shuffle tile leaves the board straight away and reshuffles its neighbours. This cannot
        // be undone, so pending removed tiles are flushed and the undo button is turned off.
        if (tile.tileData.Type == TileType.ShuffleTile)
        {
            m_tilePlacement.RemoveTile(tile);
            ShuffleTilesAtPosition(tile.BoardPosition);

            if (enableUndoDrag && inventoryLogics != null)
            {
                inventoryLogics.FlushRemovedTiles();
                Fenlera.Singleton<BoardButtonController>.Instance.SetUndoEnabled(false);
            }
        }

        foreach (BaseBoardMechanic bm in boardMechanics)
        {
            bm.TriggerForDropTile(tile);
        }

        //If you can undo after adding a single tile OR in a tutorial we shouldn't drop the tiles meaning they can be undone after being removed
        if (!enableUndoDrag || (m_tutorialMove != null 
            && m_tutorialMove.m_moveType == TutorialMoveType.AddTile 
            && !m_tutorialMove.m_optIn))
        {
            if (inventoryLogics != null)
            {
                inventoryLogics.FlushRemovedTiles();
            }

            // With undo off, or during a forced add-tile tutorial step, the placement is committed
            // and saved now. Otherwise the layout is not saved here, and the undo button is
            // enabled instead.
            SaveUpdatedTileLayout();
        }
        else if (tile.tileData.Type != TileType.ShuffleTile)
        {
            Fenlera.Singleton<BoardButtonController>.Instance.SetUndoEnabled(true);
        }

        m_tileTinter.OnTileAdded(tile);

        m_loadedboard.NextTutorialMove();
    }

    public void TileRemoved(TileController tile)
    {
        SaveUpdatedTileLayout();
        
        m_tileTinter.OnTileRemoved(tile);
    }

    /// <summary>
    /// During a forced tutorial step, only the step's letter is accepted. Otherwise unlock tiles
    /// are refused, and so are default tiles whose ColorID differs from the board's; all other tile
    /// types are accepted whatever their colour.
    /// </summary>
    public bool AcceptsTile(TileController tile)
    {
        if (m_tutorialMove != null
            && !m_tutorialMove.m_optIn)
        {
            return AcceptsTileTutorial(tile);
        }

        return tile.tileData.Type != TileType.UnlockTile
            && !(tile.tileData.Type == TileType.DefaultTile
            && tile.tileData.ColorID != m_loadedboard.GetBoardData().ColorID);
    }

    /// <summary>
    /// Callers check that a tutorial move is set before calling. The tile's letter is compared as a
    /// one-character string with the step's character.
    /// </summary>
    public bool AcceptsTileTutorial(TileController tile)
    {
        if (m_tutorialMove.m_moveType != TutorialMoveType.AddTile)
            return false;
        
        return tile.tileData.Letter.ToString() == m_tutorialMove.m_character;
    }

    /// <summary>
    /// Only a forced tutorial step limits where tiles may go; without one, every slot is allowed.
    /// </summary>
    public bool CanPlaceTile(BoardTileSlot slot)
    {
        if (m_tutorialMove != null
            && !m_tutorialMove.m_optIn
            && !CanPlaceTileTutorial(slot))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// For an add-tile step, the slot must match one of the step's positions, whose posZ is
    /// compared with the board's Y coordinate. A null slot never matches. Any other kind of step
    /// allows every slot.
    /// </summary>
    public bool CanPlaceTileTutorial(BoardTileSlot slot)
    {
        if (m_tutorialMove.m_moveType == TutorialMoveType.AddTile)
        {
            foreach (TutorialPosition p in m_tutorialMove.m_positions)
            {
                if (slot != null && slot.MatchesXY(p.posX, p.posZ))
                {
                    return true;
                }
            }
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// A forced non-swipe step blocks all selection. A forced swipe step allows only tiles at its
    /// listed positions, in any order.
    /// </summary>
    public bool CanTileBeSelected(TileController tileController)
    {
        if (m_tutorialMove != null
            && !m_tutorialMove.m_optIn)
        {
            if (m_tutorialMove.m_moveType != TutorialMoveType.Swipe)
            {
                return false;
            }

            foreach (TutorialPosition p in m_tutorialMove.m_positions)
            {
                if (tileController.PositionX == p.posX && tileController.PositionY == p.posZ)
                {
                    return true;
                }
            }
            return false;
        }

        return true;
    }

    public void SetTutorialMove(TutorialMove tutorialMove)
    {
        m_tutorialMove = tutorialMove;

        m_tileTinter.SetTutorialMove(m_tutorialMove);

        UpdateGhostTile();

        if (tutorialMove != null && tutorialMove.m_moveType == TutorialMoveType.Swipe)
        {

            List<TileController> tcs = new List<TileController>();

            // Uses the top tile at each tutorial position and skips positions with no tile, so the
            // highlight can show fewer tiles than the step lists.
            foreach (TutorialPosition p in tutorialMove.m_positions)
            {
                TileController tc = m_tilePlacement.GetTopTileController(p.posX, p.posZ);
                if (tc != null)
                {
                    tcs.Add(tc);
                }
            }
            m_highlight.HighlightTiles(tcs);
        }
        else
        {
            m_highlight.Hide();
        }
    }

    public TutorialMove GetCurrentTutorialMove()
    {
        return m_tutorialMove;
    }

    private void UpdateGhostTile()
    {
        if (m_tutorialMove != null && m_tutorialMove.m_moveType == TutorialMoveType.AddTile && m_tutorialMove.m_positions.Count > 0)
        {
            // Only the step's first position is used for the ghost tile.
            BoardTileSlot slot = m_tilePlacement.GetTileSlot(m_tutorialMove.m_positions[0].posX, m_tutorialMove.m_positions[0].posZ);
            if (slot != null)
            {
                TileController tc = Fenlera.Singleton<BaseInventoryLogics>.Instance.GetFirstTileMatchingMove(m_tutorialMove);
                // A ghost animation that is already playing is left running rather than set up
                // again.
                if (tc != null && !m_ghostTile.IsPlaying())
                {
                    m_ghostTile.Setup(tc, slot);
                    m_ghostTile.ShowGhostTile();
                }
            }
        }
        else
        {
            m_ghostTile.HideGhostTile();
        }
    }

    /// <summary>
    /// When checkOptIn is true, an opt-in step accepts any move. Otherwise the tiles must match the
    /// step's positions in order and be at least as many.
    /// </summary>
    public bool MoveValidForTutorial(List<TileController> tiles, bool checkOptIn = true)
    {
        if (m_tutorialMove == null || (checkOptIn && m_tutorialMove.m_optIn))
        {
            return true;
        }

        if (m_tutorialMove.m_moveType != TutorialMoveType.Swipe)
        {
            return false;
        }

        if (m_tutorialMove.m_positions.Count > tiles.Count)
        {
            return false;
        }

        int index = 0;
        foreach (TileController tc in tiles)
        {
            // Indexes past the last position are clamped to it. With positions (1,1),(2,1) and
            // three tiles, the third tile is compared against (2,1).
            TutorialPosition p = m_tutorialMove.m_positions[Mathf.Clamp(index, 0, m_tutorialMove.m_positions.Count - 1)];
            if (tc.PositionX != p.posX || tc.PositionY != p.posZ)
            {
                return false;
            }
            index++;
        }

        return true;
    }

    public void SetSelection(List<TileController> tiles)
    {
        m_loadedboard.ResetTimeSpendInactive();

        StringBuilder tileText = new StringBuilder();
        foreach (TileController tc in tiles)
        {
            tileText.Append(tc.tileData.Letter);
        }

        // A word needs at least two letters and must be in the dictionary. An opt-in tutorial step
        // cannot block it here.
        if (tileText.Length > 1 
            && Fenlera.Singleton<Board>.Instance.dictionary.LookUpWordDawg(tileText.ToString())
            && MoveValidForTutorial(tiles, true))
        {
            m_loadedboard.GetBoardData().OnWordSwiped();
            StartCoroutine(FoundValidWord(tiles));
            
            // Checks again without the opt-in bypass. A real word that does not follow the opt-in
            // step cancels that step.
            if (!MoveValidForTutorial(tiles, false))
            {
                m_loadedboard.CancelTutorialMove();
            }

            // A swiped word is permanent, so tiles still waiting to be undone are flushed and the
            // undo button is turned off.
            if (enableUndoDrag && inventoryLogics != null)
            {
                inventoryLogics.FlushRemovedTiles();
                Fenlera.Singleton<BoardButtonController>.Instance.SetUndoEnabled(false);
            }

            if (m_soundController != null)
            {
                m_soundController.SelectionDone(tiles);
            }

            m_tileTinter.OnSelectionDone(tiles);
            m_wordPreview.CorrectWord();
        }
        else
        {
            if (m_soundController != null)
            {
                m_soundController.SelectionFailed(tiles);
            }

            m_tileTinter.OnSelectionFailed(tiles);

            m_wordPreview.IncorrectWord();

            // Setting the same move again refreshes the tint, ghost tile and highlight after a
            // failed swipe.
            SetTutorialMove(m_tutorialMove);
        }
    }

    /// <summary>
    /// Coroutine started by SetSelection for an accepted word. Its steps run in order: remove
    /// tiles, notify mechanics, save the layout, destroy tiles once their animations finish, then
    /// check the objective.
    /// </summary>
    IEnumerator FoundValidWord(List<TileController> tiles)
    {
        m_loadedboard.ResetTimeSpendInactive();
        m_loadedboard.ResetTimeSinceMove();
        
        m_highlight.Hide();
        WingroveAudio.WingroveRoot.Instance.PostEvent("WORDCOMPLETE");

        m_tileTinter.SetTutorialMove(null);

        //Animate out tiles
        List<TileController> tilesToDestroy = new List<TileController>();
        foreach (TileController tile in tiles)
        {
            // Stone tiles lose one Value per word instead of leaving at once.
            if (tile.tileData.Type != TileType.StoneTile)
            {
                TileController tc = m_tilePlacement.RemoveTile(tile);

                // An unlock tile leaves the board but is not destroyed; it goes back to the
                // inventory with its fog reset.
                if (tile.tileData.Type == TileType.UnlockTile)
                {
                    tile.ResetFog();
                    Fenlera.Singleton<InventoryDatasource>.Instance.AddTileToInventory(tile, true);
                }
                else if (tile.tileData.Type == TileType.ChestTile)
                {
                    // Each chest tile pauses this loop for 1.5 seconds before the chest hint is
                    // updated and the saved count of boxes to open goes up.
                    tilesToDestroy.Add(tc);
                    tc.AnimateOutToTransform(Fenlera.Singleton<InventoryDatasource>.Instance.addedTilesTransform, Fenlera.Singleton<InventoryDatasource>.Instance.treeButtonTransform);
                    yield return new WaitForSeconds(1.5f);
                    Fenlera.Singleton<BoardButtonController>.Instance.ActivateChestHint(Fenlera.Singleton<WorldLoader>.Instance.GetCurrentRoom().GetTimeBeforeTreeHint() > 0f);
                    Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().BoxesToOpen++;
                }
                else if(tile.tileData.Type != TileType.GlyphTile)
                {
                    // Glyph tiles skip this branch. They are removed from placement but not
                    // animated or destroyed here, so a mechanic such as the glyph unlock can use
                    // them.
                    tilesToDestroy.Add(tc);
                    tc.DoRemoveAnimation();
                }
            }
            else //It is a StoneTile
            {
                tile.tileData.Value--;

                // The stone leaves only when Value drops below zero. A stone with Value 1 falls to
                // 0 after one word and is removed after the second.
                if (tile.tileData.Value < 0)
                {
                    m_tilePlacement.RemoveTile(tile);
                    tilesToDestroy.Add(tile);
                    tile.DoRemoveAnimation();
                }
            }

            // Every tile in the word is marked as swiped, including stones that stay on the board.
            tile.Swipe();
        }

        // Each tile is passed to all mechanics before the next tile, and every tile is handled
        // before any sequence hook runs.
        int moveTileIndex = 0;
        while (moveTileIndex < tiles.Count)
        {
            foreach (BaseBoardMechanic bm in boardMechanics)
            {
                bm.TriggerForTile(tiles[moveTileIndex]);
            }
            moveTileIndex++;
        }

        foreach (BaseBoardMechanic bm in boardMechanics)
        {
            yield return bm.TriggerForSequence(tiles);
        }

        // Saved after the tiles were taken out of placement, so the stored layout no longer holds
        // them even while they are still animating.
        SaveUpdatedTileLayout();
        
        //Wait for tiles to finish animating and be removed
        foreach (TileController tile in tilesToDestroy)
        {
            // Destroying a tile before IsRemoved reports true would cut off its removal animation.
            while (!tile.IsRemoved())
            {
                yield return null;
            }
        }

        //Remove from Board
        foreach (TileController tile in tilesToDestroy)
        {
            Destroy(tile.gameObject);
        }

        m_loadedboard.NextTutorialMove();

        if (m_shouldTrackMoveCount)
        {
            m_currentPossibleMoves = PossibleMoveCount(5, 1);
        }
        else
        {
            m_currentPossibleMoves = -1;
        }

        // Runs last, so an objective that a mechanic completed during TriggerForSequence unlocks
        // the board only after this move has fully finished.
        UpdateObjective();
    }

    public void UpdateObjective()
    {
        if (m_boardObjectiveCompleted)
        {
            m_loadedboard.Unlock();
        }
    }

    private void ShuffleTilesAtPosition(Vector3 boardPosition)
    {
        // Unlock tiles among the neighbours keep their letters.
        List<TileController> neighbours = m_tilePlacement.GetNeighbouringTiles(boardPosition, true, false);
        foreach (TileController tile in neighbours)
        {
            // skip shuffling of unlock tiles
            if (tile.tileData.Type != TileType.UnlockTile)
            {
                tile.tileData.Letter = '-';
            }
        }

        // The '-' letters are set before PopulateWithLetters runs. It returns the tiles that are
        // then animated to their new letters.
        List<TileController> newTiles = m_tileCreator.PopulateWithLetters();

        foreach (TileController tile in newTiles)
        {
            tile.AnimateToLetter(1);
        }
    }

    /// <summary>
    /// Leaving the board makes the pending placements permanent.
    /// </summary>
    public void OnBoardLeft()
    {
        if (enableUndoDrag && inventoryLogics != null)
        {
            inventoryLogics.FlushRemovedTiles();
            Fenlera.Singleton<BoardButtonController>.Instance.SetUndoEnabled(false);
        }
    }

    public void UndoPlacedTiles()
    {
        if (inventoryLogics != null)
        {
            List<TileController> removedTiles = inventoryLogics.GetRemovedTiles();

            // Keeps the placed-tile count in step with the tiles being taken back.
            m_totalTilesPlaced -= removedTiles.Count;
            foreach (TileController tc in removedTiles)
            {
                m_tilePlacement.RemoveTile(tc);
            }

            // Receivers on this GameObject get the removed tiles before ReturnRemovedTiles runs,
            // so they still see the list.
            SendMessage("OnUndoPlacedTiles", inventoryLogics.GetRemovedTiles(), SendMessageOptions.DontRequireReceiver);

            inventoryLogics.ReturnRemovedTiles();

            //Disable Undo Button
            Fenlera.Singleton<BoardButtonController>.Instance.SetUndoEnabled(false);
        }
    }

    /// <summary>
    /// Rebuilds the stored layout from the tiles currently in placement, so tiles already removed
    /// are left out.
    /// </summary>
    private void SaveUpdatedTileLayout()
    {
        List<TileData> tiles = new List<TileData>();
        foreach (TileController tc in m_tilePlacement.GetAllTileControllers())
        {
            tiles.Add(tc.tileData);
        }

        BoardData bd = m_loadedboard.GetBoardData();
        bd.UpdateTileLayout(tiles);
    }

    /// <summary>
    /// Counts dictionary words of three to maxMoveLength letters. Each top tile starts its own
    /// search, and the search extends through neighbouring tiles without using a tile twice.
    /// </summary>
    public int PossibleMoveCount(int maxMoveLength, int countThreshold)
    {
        int count = 0;
        // One extra slot is needed because the recursion writes the next tile at sequenceIndex + 1
        // before it checks the depth.
        TileController[] tileSequence = new TileController[maxMoveLength + 1];

        StringBuilder stringBuilder = new StringBuilder(maxMoveLength);

        foreach (TileController topTile in m_tilePlacement.GetTopTiles())
        {
            tileSequence[0] = topTile;
            // The threshold limits each branch of the search but not this total, so the sum can be
            // larger than countThreshold.
            count += RecursiveMoveCount(ref tileSequence, 0, maxMoveLength, countThreshold, stringBuilder);
        }

        return count;
    }

    /// <summary>
    /// Each call appends its own tile's letter to the shared builder and removes it before
    /// returning. This keeps the builder's text equal to the current path.
    /// </summary>
    int RecursiveMoveCount(ref TileController[] tileSequence, int sequenceIndex, int maxLength, int countThreshold, StringBuilder stringBuilder)
    {
        // Depths 0 to maxLength-1 add letters, so words are at most maxLength long: with 6, depth
        // 6 returns 0.
        if (sequenceIndex >= maxLength)
        {
            return 0;
        }

        int newWords = 0;

        stringBuilder.Append(tileSequence[sequenceIndex].tileData.Letter);
        string tileString = stringBuilder.ToString();

        // sequenceIndex > 1 means at least three letters, so two-letter words are not counted.
        if (sequenceIndex > 1 && Fenlera.Singleton<Board>.Instance.dictionary.LookUpWordDawg(tileString))
        {
            newWords = 1;
        }

        // Neighbours are explored only while the current letters are still a dictionary prefix,
        // which stops dead-end paths early.
        if (Fenlera.Singleton<Board>.Instance.dictionary.ContainsPrefixDawg(tileString))
        {
            foreach (TileController neighbour in m_tilePlacement.GetNeighbouringTiles(tileSequence[sequenceIndex].BoardPosition, false, true))
            {
                // Once this level has found countThreshold words, its remaining neighbours are
                // skipped. With a threshold of 1, a path that is already a word is not extended.
                if (newWords >= countThreshold)
                {
                    break;
                }

                bool previouslyUsed = false;
                for (int i = 0; i < sequenceIndex; i++)
                {
                    if (neighbour == tileSequence[i])
                    {
                        previouslyUsed = true;
                        break;
                    }
                }

                if (!previouslyUsed)
                {
                    tileSequence[sequenceIndex + 1] = neighbour;
                    newWords += RecursiveMoveCount(ref tileSequence, sequenceIndex + 1, maxLength, countThreshold, stringBuilder);
                }

            }
        }
        stringBuilder.Remove(stringBuilder.Length - 1, 1);

        return newWords;
    }

    /// <summary>
    /// Returns a candidate move for one step of a schedule. Even iterations search the board alone,
    /// and odd iterations try the inventory tile at tileIndex, with word lengths of 4–5, then 3–4,
    /// then 2–3. lastTile and lastIteration report whether more tiles or iterations remain for this
    /// step.
    /// </summary>
    public TileController[] PossibleMoveWithInventoryTiles(int iteration, out bool lastIteration, int tileIndex, out bool lastTile)
    {
        // Set before the switch, which can override it.
        if (tileIndex >= Fenlera.Singleton<BaseInventoryLogics>.Instance.GetAllTiles().Count)
        {
            lastTile = true;
        }
        else
        {
            lastTile = false;
        }

        lastIteration = iteration >= 5;
        // Board-only iterations need no inventory tile.
        if (Fenlera.Singleton<BaseInventoryLogics>.Instance.GetAllTiles().Count > tileIndex || iteration % 2 == 0)
        {
            // Board-only steps pass no tile. For odd steps, the inventory count check above keeps
            // tileIndex in range.
            TileController tile = iteration % 2 == 0 ? null : Fenlera.Singleton<BaseInventoryLogics>.Instance.GetAllTiles()[tileIndex];

            switch (iteration)
            {
                case 0:
                    lastTile = true;
                    return PossibleMoveWithTile(null, 4, 5);
                case 1:
                    return PossibleMoveWithTile(tile, 4, 5);
                case 2:
                    lastTile = true;
                    return PossibleMoveWithTile(null, 3, 4);
                case 3:
                    return PossibleMoveWithTile(tile, 3, 4);
                case 4:
                    lastTile = true;
                    return PossibleMoveWithTile(null, 2, 3);
                case 5:
                    lastIteration = true;
                    return PossibleMoveWithTile(tile, 2, 3);
                default:
                    return null;
            }
        }
        else
        {
            // An odd step with tileIndex past the inventory has no tile to try. For example,
            // iteration 3 with tileIndex 2 and two inventory tiles returns null here.
            lastTile = true;
            return null;
        }
    }

    /// <summary>
    /// Returns the first move found as the tiles in word order, or null. With addedTile set, the
    /// move must use that tile at a free slot next to the path, and the tile's tileData position is
    /// overwritten along the way.
    /// </summary>
    public TileController[] PossibleMoveWithTile(TileController addedTile, int minMoveLength, int maxMoveLength)
    {

        int wordLength = 0;
		TileController[] tileSequence = new TileController[maxMoveLength+1];

        StringBuilder stringBuilder = new StringBuilder(maxMoveLength);
		// Start tiles are tried in the order this list gives, and the search stops at the first
		// one that yields a word.
		List<TileController> topTilesGlyphBias = m_tilePlacement.GetTopTilesGlyphBias();
        foreach (TileController topTile in topTilesGlyphBias)
        {
            tileSequence[0] = topTile;
            wordLength = RecursiveFindMoveWithTile(ref tileSequence, addedTile, 0, minMoveLength, maxMoveLength, stringBuilder, false, false);

            if (wordLength > 0)
            {
                // wordLength is the word's tile count, so the array keeps exactly the word's tiles.
                System.Array.Resize(ref tileSequence, wordLength);
                return tileSequence;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Depth-first search that returns the word's length on success, or 0 otherwise. The vowel and
    /// consonant flags are passed by value, so backtracking restores them without extra work.
    /// </summary>
    int RecursiveFindMoveWithTile(ref TileController[] tileSequence, TileController addedTile, int sequenceIndex,
        int minLength, int maxLength, StringBuilder stringBuilder, bool foundVowel, bool foundConsonant)
    {
        // At most maxLength letters: depth maxLength returns 0 before a letter is added.
        if (sequenceIndex >= maxLength)
        {
            return 0;
        }

        int completedWordLength = 0;

        stringBuilder.Append(tileSequence[sequenceIndex].tileData.Letter);
        if (Board.IsVowel(tileSequence[sequenceIndex].tileData.Letter))
        {
            foundVowel = true;
        }
        else
        {
            foundConsonant = true;
        }

        string tileString = stringBuilder.ToString();
        
        // Accepts the shortest word on this path that has at least minLength letters, both a vowel
        // and a consonant, and has already used the inventory tile. With minLength 4, a
        // three-letter word at index 2 does not qualify.
        if (sequenceIndex >= (minLength - 1) 
			&& foundVowel && foundConsonant
            && addedTile == null 
			&& Fenlera.Singleton<Board>.Instance.dictionary.LookUpWordDawg(tileString))
        {
            return sequenceIndex+1;
        }

        if (Fenlera.Singleton<Board>.Instance.dictionary.ContainsPrefixDawg(tileString))
        {
            // First tries putting the inventory tile right after the current tile, then moves on
            // to extending through board neighbours.
            if (addedTile != null)
            {
				tileSequence[sequenceIndex+1] = addedTile;
                // Skips every slot at once when the path plus the inventory tile's letter is not a
                // dictionary prefix.
                if (Fenlera.Singleton<Board>.Instance.dictionary.ContainsPrefixDawg(tileString + addedTile.tileData.Letter))
                {

                    List<BoardTileSlot> positions = m_tilePlacement.ViablePlacementsAroundTile(tileSequence[sequenceIndex]);
                    foreach (BoardTileSlot slot in positions)
                    {
                        Vector3 slotPosition = slot.GetBoardPosition();

                        // A slot already used by a tile in the path is skipped, including the
                        // current tile's own slot.
                        bool taken = false;
                        for (int i = 0; i < sequenceIndex+1; i++)
                        {
                            if (slot.MatchesXY(tileSequence[i].PositionX, tileSequence[i].PositionY))
                            {
                                taken = true;
                                break;
                            }
                        }

                        if (taken)
                        {
                            continue;
                        }

                        // The candidate slot is written into the inventory tile's data so the
                        // position checks further down the search can find it.
                        addedTile.tileData.PositionX = (int)slotPosition.x;
                        addedTile.tileData.PositionY = (int)slotPosition.y;
                        addedTile.tileData.PositionZ = (int)slotPosition.z;

                        // Passing null records that the inventory tile has been used, which the
                        // word check above requires.
                        completedWordLength = RecursiveFindMoveWithTile(ref tileSequence, null, sequenceIndex + 1, minLength, maxLength, stringBuilder, foundVowel, foundConsonant);
                        // Values greater than minLength - 1 are only returned by a found word, so
                        // any such value is passed straight up.
                        if (completedWordLength > (minLength - 1))
                        {
                            return completedWordLength;
                        }
                    }
                }
            }
            
            // Board neighbours are still tried when the inventory tile is unused or none of its
            // slots led to a word.
            List<TileController> neighbours = m_tilePlacement.GetNeighbouringTilesGlyphBias(tileSequence[sequenceIndex].BoardPosition, false, true);
            foreach (TileController neighbour in neighbours)
            {
                bool previouslyUsed = false;
                for (int i = 0; i < sequenceIndex; i++)
                {
                    // The inventory tile is not on the board, so it is matched by position. A
                    // board tile at its candidate slot counts as already used.
                    if (!tileSequence[i].inBoard)
                    {
                        if (neighbour.PositionX == tileSequence[i].PositionX && neighbour.PositionY == tileSequence[i].PositionY)
                        {
                            previouslyUsed = true;
                            break;
                        }
                    }
                    else
                    {
                        if (neighbour == tileSequence[i])
                        {
                            previouslyUsed = true;
                            break;
                        }
                    }
                }

                if (!previouslyUsed)
                {
                    tileSequence[sequenceIndex + 1] = neighbour;
                    completedWordLength = RecursiveFindMoveWithTile(ref tileSequence, addedTile, sequenceIndex + 1, minLength, maxLength, stringBuilder, foundVowel, foundConsonant);
                    if (completedWordLength > (minLength - 1))
                    {
                        return completedWordLength;
                    }
                }
            }
        }


        // Successful returns skip this removal. That is acceptable because they pass straight out
        // of PossibleMoveWithTile, which then drops the builder.
        stringBuilder.Remove(stringBuilder.Length - 1, 1);

        return completedWordLength;
    }
}
