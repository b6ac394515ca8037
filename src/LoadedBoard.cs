/*
 * Focusable for one board: loads it from BoardData, switches drag and swipe input, and times play
 * while m_playing is set. FocusableWasSelected and FocusableWasLeft bracket a play session, the
 * first resetting timers, preparing the inventory and resuming any blueprint tutorial step, the
 * second turning input off and, for a locked board, saving time and placed-tile counts. Update
 * turns inactivity into hints: the tree hint when the inventory is empty, otherwise a per-frame
 * search for a playable move that is replayed as a drag and swipe tutorial. Unlock records
 * completion, saves and then plays the plinth's unlock animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fenlera;
using WingroveAudio;

public class LoadedBoard : Focusable {
    [SerializeField]
    private BoardTileCreator m_boardLoader;

    [SerializeField]
    private BoardDragController m_boardDrag;

    [SerializeField]
    private BoardLogic m_boardLogics;

    [SerializeField]
    private TileSwipeController m_tileSwiper;

    [SerializeField]
    private BoardButtonUnlockMechanism m_unlockButtonMechanism;

    [SerializeField]
    private PlinthController m_plinthController;

    [SerializeField]
    private TapOnFocusable m_tapOnFocusable;

    /// <summary>
    /// currentTutorialStep indexes this list; a step equal to Count means no move is active.
    /// </summary>
    private List<TutorialMove> m_tutorialMoves = new List<TutorialMove>();

    /// <summary>
    /// All four timers advance only while m_playing; inactivity is also reset by
    /// ResetTimeSpendInactive and each time a hint search starts.
    /// </summary>
    private float m_timeSpentInactive;
    private float m_timeSinceMove;
    private float m_timeSpentInTutorial;
    private float m_timeSpentInBoard;

    private TutorialBlueprint m_tutorialBlueprint;
    
    private int currentTutorialStep;
    private BoardData m_boardData;

    private bool m_playing;

    /// <summary>
    /// Set on selection from the saved flag, and cleared once the tree hint fires.
    /// </summary>
    private bool m_showBonsaiHintAfterInactivity;

    public BoardData GetBoardData() {
        return m_boardData;
    }

    public BoardLogic GetLocics() {
        return m_boardLogics;
    }

    public PlinthController GetPlinth() {
        return m_plinthController;
    }

    /// <summary>
    /// UnlockCoroutine sets Unlocked before its first yield, so a second call in the same frame
    /// already sees it and starts nothing.
    /// </summary>
    public void Unlock() {
        if(!m_boardData.Unlocked) {
            StartCoroutine(UnlockCoroutine());
        }
    }

    /// <summary>
    /// Input and m_playing go off before the stats are added, so Update and OnApplicationPause stop
    /// counting; Unlocked is set before Save so the saved data records it.
    /// </summary>
    private IEnumerator UnlockCoroutine() {
        m_plinthController.OnBeforeBoardUnlocked();

        SetInteractionEnabled(false);
        m_playing = false;

        m_boardData.IncrementInventoryTilesUsed(m_boardLogics.GetNumberOfTilesPlaced());
        m_boardData.AddTimeSpentInBoard(m_timeSpentInBoard);
        m_boardData.Unlocked = true;

        Fenlera.Singleton<SaveDataManager>.Instance.Save();

        AttributionSender.Instance.OnLevelComplete();
        AnalyticsManager.Instance.OnLevelComplete(m_boardData);

        yield return StartCoroutine(m_plinthController.OnBoardUnlocked());
    }

    /// <summary>
    /// The tutorial blueprint is optional, and tapping is enabled only for a locked board.
    /// </summary>
    public void SetupWithBoardData(BoardData bd, TutorialBlueprint tb = null) {
        m_boardData = bd;
        m_boardLoader.LoadBoard(m_boardData);
        m_tutorialBlueprint = tb;

        if(m_tutorialBlueprint != null) {
            m_tutorialMoves = m_tutorialBlueprint.GetAllTutorialMoves();
        }

        if(!m_boardData.Unlocked) {
            m_tapOnFocusable.SetTapEnabled(true);
        } else {
            m_tapOnFocusable.SetTapEnabled(false);
        }

        if(m_unlockButtonMechanism != null) {
            m_unlockButtonMechanism.Initialise(m_boardData);
        }

        m_plinthController.Setup(bd.UnlockTile);
    }

    public override void FocusableWasLeft() {
        BoardButtonController.Instance.SetBackButtonEnabled(false);
        m_playing = false;

        SetInteractionEnabled(false);
        SendMessage("OnBoardLeft", SendMessageOptions.DontRequireReceiver);

        //So that it looks snappy
        BaseInventoryLogics.Instance.HideInventory();

        if(!m_boardData.Unlocked) {
            m_tapOnFocusable.SetTapEnabled(true);
        }

        m_boardLogics.SetTutorialMove(null);
        BaseInventoryLogics.Instance.SetTutorialMove(null);

        // Only a locked board saves its stats here; an unlocked one was already counted in
        // UnlockCoroutine.
        if(!m_boardData.Unlocked) {
            m_boardData.AddTimeSpentInBoard(m_timeSpentInBoard);
            m_boardData.IncrementInventoryTilesUsed(m_boardLogics.GetNumberOfTilesPlaced());
            Fenlera.Singleton<SaveDataManager>.Instance.Save();

            AnalyticsManager.Instance.OnLevelQuit(m_boardData);
        }
    }

    /// <summary>
    /// Every selection resets the four timers. A locked board gets input and, if the save says the
    /// bonsai hint was never shown, move tracking via SetTrackMoveCount(true, 1). With a blueprint
    /// the saved TutorialStep is resumed and the tiles it asks for are merged into the inventory;
    /// without one, leftover hint moves are cleared.
    /// </summary>
    public override void FocusableWasSelected() {
        AnalyticsManager.Instance.OnLevelEnter(m_boardData);

        BoardButtonController.Instance.SetBackButtonEnabled(true);
        m_playing = true;

        Fenlera.Singleton<TapDetector>.Instance.StartListeningForTap();

        m_timeSpentInactive = 0f;
        m_timeSinceMove = 0f;
        m_timeSpentInBoard = 0f;
        m_timeSpentInTutorial = 0f;

		if (IsUnlocked()) {
			SetInteractionEnabled(false);
		} else {
			SetInteractionEnabled(true);

			m_showBonsaiHintAfterInactivity = !Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().m_uiUnlocks.m_bonsaiHintShown;
			if(m_showBonsaiHintAfterInactivity) {
				m_boardLogics.SetTrackMoveCount(true, 1);
			}
		}

        BaseInventoryLogics.Instance.SetupForLevel(m_boardData);

        m_boardDrag.SetInventory(BaseInventoryLogics.Instance.inventoryController);
        m_boardLogics.Initialise(BaseInventoryLogics.Instance);
        SendMessage("OnBoardEntered", SendMessageOptions.DontRequireReceiver);

        m_tapOnFocusable.SetTapEnabled(false);

        if(m_tutorialBlueprint != null) {
            currentTutorialStep = m_boardData.TutorialStep;
            TutorialMove tm = m_tutorialBlueprint.GetMove(m_boardData.TutorialStep);

            BaseInventoryLogics.Instance.MergeInRequiredTiles(m_tutorialBlueprint.AllAskForTiles(m_boardData.TutorialStep));

            m_boardLogics.SetTutorialMove(tm);
            BaseInventoryLogics.Instance.SetTutorialMove(tm);
        } else {
            m_tutorialMoves.Clear();
        }

		m_boardLogics.UpdateObjective();
    }

    void SetInteractionEnabled(bool enabled) {
        m_boardDrag.enabled = enabled;
        m_tileSwiper.enabled = enabled;

        if(!enabled) {
            m_tileSwiper.CancelSwipe();
        }
    }

    /// <summary>
    /// Input stays off until the board is selected.
    /// </summary>
    private void Start() {
        m_boardDrag.enabled = false;
        m_tileSwiper.enabled = false;

    }

    private void Update() {
        if(m_playing) {
            m_timeSpentInactive += Time.deltaTime;
            m_timeSinceMove     += Time.deltaTime;
            m_timeSpentInBoard  += Time.deltaTime;
            m_timeSpentInTutorial += Time.deltaTime;

            // With an empty inventory, a pending tree hint and no tutorial, the hint fires once
            // inactivity or time since the last move passes the room's threshold, the latter only
            // while no move was counted. The save flag is set but not saved here, and the local
            // flag is cleared so it fires once.
            if(Singleton<BaseInventoryLogics>.Instance.TileCount() == 0 && m_showBonsaiHintAfterInactivity && !TutorialActive()) {
                if(m_timeSpentInactive > WorldLoader.Instance.GetCurrentRoom().GetTimeBeforeTreeHint() ||
                    (m_boardLogics.GetLastMoveCount() == 0 && m_timeSinceMove > WorldLoader.Instance.GetCurrentRoom().GetTimeBeforeTreeHint())) {
                    Singleton<SaveDataManager>.Instance.GetSaveData().m_uiUnlocks.m_bonsaiHintShown = true;

                    m_boardLogics.SetTrackMoveCount(false, 1);
                    BoardButtonController.Instance.ActivateChestHint(true);
                    m_showBonsaiHintAfterInactivity = false;
                }
            } else if(Fenlera.Singleton<BaseInventoryLogics>.Instance.TileCount() > 0 && m_timeSpentInactive > WorldLoader.Instance.GetCurrentRoom().GetTimeInactiveBeforeHint() && !TutorialActive()) {
                // Inactivity is reset as the search starts, so the next search waits another full
                // period.
                StartCoroutine(TryFindMoveToHint());
                m_timeSpentInactive = 0f;
            }
        }
    }

    /// <summary>
    /// Tries one candidate per frame: tileIndex rises each call and, when a call reports lastTile,
    /// resets to 0 while iteration rises; e.g. if the third call reports lastTile, the fourth asks
    /// iteration 1, index 0. The search stops on a found sequence or when both last flags are true.
    /// </summary>
    private IEnumerator TryFindMoveToHint() {
        TileController tileFromInventory = null;

        TileController[] sequence = null;

        bool lastIteration = false;
        bool lastTile = false;

        int iteration = 0;
        int tileIndex = 0;
        while(sequence == null && !(lastIteration && lastTile)) {
            sequence = m_boardLogics.PossibleMoveWithInventoryTiles(iteration, out lastIteration, tileIndex++, out lastTile);

            if (lastTile) {
                tileIndex = 0;
                iteration++;
            }

            yield return null;
        }

        // A board left or unlocked during the search gets no hint.
        if(sequence != null && m_playing) {
            // The last sequence tile not yet in the board is the one to drag; its PositionX and
            // PositionY become posX and posZ.
            foreach(TileController tile in sequence) {
                if(!tile.inBoard) {
                    tileFromInventory = tile;
                }
            }

            List<TutorialMove> moves = new List<TutorialMove>();

            if(tileFromInventory != null) {
                TutorialMove dragMove = new TutorialMove();
                dragMove.m_moveType = TutorialMoveType.Drag;
                dragMove.m_positions = new List<TutorialPosition>();
                dragMove.m_character = tileFromInventory.tileData.Letter.ToString();
                dragMove.m_optIn = true;

                dragMove.m_positions.Add(new TutorialPosition() {
                    posX = tileFromInventory.tileData.PositionX,
                    posZ = tileFromInventory.tileData.PositionY
                });

                moves.Add(dragMove);
            }

            // The swipe lists every sequence tile in order; both hint moves are marked opt-in.
            TutorialMove swipeMove = new TutorialMove();
            swipeMove.m_moveType = TutorialMoveType.Swipe;
            swipeMove.m_positions = new List<TutorialPosition>();
            swipeMove.m_optIn = true;

            foreach(TileController tile in sequence) {
                swipeMove.m_positions.Add(new TutorialPosition() {
                    posX = tile.tileData.PositionX,
                    posZ = tile.tileData.PositionY
                });
            }

            moves.Add(swipeMove);

            SetTutorialMoves(moves);
        }
    }
    
    /// <summary>
    /// Any blueprint counts as active, so boards with a blueprint never get automatic hints.
    /// </summary>
    private bool TutorialActive() {
        return currentTutorialStep < m_tutorialMoves.Count || m_tutorialBlueprint != null;
    }

    /// <summary>
    /// Pausing adds time and placed tiles, reports a quit and zeroes the board timer; resuming
    /// subtracts the count because leaving, unlocking or the next pause adds it again. With 4 tiles
    /// placed: pause +4, resume −4, leave +4, net 4.
    /// </summary>
    private void OnApplicationPause(bool paused) {
		if (m_playing) {
			if (paused) {
				if(m_boardData != null) {
					m_boardData.AddTimeSpentInBoard(m_timeSpentInBoard);
					m_boardData.IncrementInventoryTilesUsed(m_boardLogics.GetNumberOfTilesPlaced());

					AnalyticsManager.Instance.OnLevelQuit(m_boardData);
					m_timeSpentInBoard = 0f;
				}
				Fenlera.Singleton<SaveDataManager>.Instance.Save();
			} else {
				m_boardData.IncrementInventoryTilesUsed(-m_boardLogics.GetNumberOfTilesPlaced()); //So we don't double count
				Fenlera.Singleton<SaveDataManager>.Instance.Save();
			}
		}
	}

    public void ResetTimeSpendInactive() {
        m_timeSpentInactive = 0f;
    }

    public void ResetTimeSinceMove() {
        m_timeSinceMove = 0f;
    }

    public bool IsUnlocked() {
        return m_boardData.Unlocked;
    }

    /// <summary>
    /// Step -1 makes NextTutorialMove land on index 0.
    /// </summary>
    public void SetTutorialMoves(List<TutorialMove> moves) {
        m_tutorialMoves = moves;
        currentTutorialStep = -1;
        NextTutorialMove();
    }

    /// <summary>
    /// With an empty list and step 0, NextTutorialMove takes its end branch and clears the active
    /// move.
    /// </summary>
    public void CancelTutorialMove() {
        m_tutorialMoves.Clear();
        currentTutorialStep = 0;
        NextTutorialMove();
    }

    /// <summary>
    /// With two moves, SetTutorialMoves moves step from -1 to 0 (drag), the next call to 1 (swipe),
    /// and the next sets step to 2 and clears the move. Without a blueprint the saved TutorialStep
    /// is incremented rather than set to the index.
    /// </summary>
    public void NextTutorialMove() {
        if (currentTutorialStep < m_tutorialMoves.Count-1) {
            currentTutorialStep++;
            
            if(m_tutorialBlueprint != null) {
                m_boardData.TutorialStep = currentTutorialStep;
            } else {
                m_boardData.TutorialStep++;
            }

            m_timeSpentInTutorial = 0f;

            TutorialMove tm = m_tutorialMoves[currentTutorialStep];

            m_boardLogics.SetTutorialMove(tm);
            BaseInventoryLogics.Instance.SetTutorialMove(tm);
        } else {
            currentTutorialStep = m_tutorialMoves.Count;

            if (m_tutorialBlueprint != null) {
                m_boardData.TutorialStep = currentTutorialStep;
            }
            m_boardLogics.SetTutorialMove(null);
            BaseInventoryLogics.Instance.SetTutorialMove(null);
        }
    }

    public void ShowTapHint() {
        m_tapOnFocusable.ShowTapHint();
    }
}
