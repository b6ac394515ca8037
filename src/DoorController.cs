/*
 * Runs the door puzzle of a room. InitialiseDoor lays out one slot per letter of the room's unlock
 * word in a single-row grid and places any prefilled tiles. While the door is focused, the drag
 * controller calls back into AcceptsTile and TileAdded. Once every slot holds its matching letter,
 * DoPathSequence opens the door, plays the completion camera path and completes the room. An
 * inactivity timer, plus an optional tutorial flag, produces a ghost-tile hint showing where the
 * next needed letter goes. InitialiseDoor must run before the door is selected, because the hint
 * and placement code read m_unlockWord.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;
using Fenlera;

public class DoorController : Focusable, ITileDragListener {
	[SerializeField]
	private Focusable m_doorUnlockFocus;
	[SerializeField]
	private GameObject m_slotPrefab;
	[SerializeField]
	private BoardTilePlacement m_tilePlacement;
	[SerializeField]
	private BoardDragController m_boardDrag;
	[SerializeField]
	private Animation m_animation;
	[SerializeField]
	private Transform m_doorSlotParent;
	[SerializeField]
	private RoomCompletionPath m_completionPath;
	[SerializeField]
	private TapOnFocusable m_tapOnFocusable;
	[SerializeField]
	private DragGhostTile m_ghostTile;
	/// <summary>
	/// Holds the current hint move, or null when no hint is shown. While it is set, it also limits
	/// which inventory tiles AcceptsTile lets in.
	/// </summary>
	private TutorialMove m_tutorialMove;
	[SerializeField]
	private TextMesh m_messageAboveText;
	[SerializeField]
	private TextMesh m_messageBelowText;

	private string m_unlockWord;
	private List<TileData> m_prefilledTiles;
    private bool tutorialEnabled;

	private List<GameObject> m_slotObjects = new List<GameObject>();

	private bool m_playing;
    /// <summary>
    /// Counts the seconds since the door was selected or since the last correct placement.
    /// </summary>
    private float m_timeSpentInactive;
    private float m_timeToWaitBeforeHint = 10.0f;

	 void Awake () {
		// Routes the drag controller's placement callbacks to this door.
		m_boardDrag.tileDragListener = this;
	}
	
	public void DebugUnlock(){
		StartCoroutine(DoPathSequence());
	}

	public void Update(){
		if(m_playing){
            m_timeSpentInactive += Time.deltaTime;
			// The timer is reset to one second below the threshold. While no hint can be found,
			// this retries about once a second instead of every frame; each retry also waits 0.5
			// seconds inside TrySetTutorialStep.
			if(m_tutorialMove == null && m_timeSpentInactive > m_timeToWaitBeforeHint){
                m_timeSpentInactive = m_timeToWaitBeforeHint - 1.0f;
                StartCoroutine(TrySetTutorialStep());
			}
		}
	}

	public void InitialiseDoor(RoomBlueprint rb, RoomData rd){
		m_unlockWord = rb.GetDoorUnlockWord();
        // The grid is as wide as the word and 1 deep and 1 high, so slot (i,0,0) holds the i-th
        // letter of the word.
        m_tilePlacement.InitialiseTileGrid(m_unlockWord.Length, 1, 1);
		for(int i = 0; i < m_unlockWord.Length; i++){
			GameObject slotObject = Instantiate(m_slotPrefab);
			slotObject.transform.parent = m_doorSlotParent;
			slotObject.transform.localScale = Vector3.one;
			// Centres the slots on their parent. For a 4-letter word, x takes the values -1.5,
			// -0.5, 0.5 and 1.5.
			float x = i - m_unlockWord.Length / 2.0f + 0.5f;
			slotObject.transform.localPosition = new Vector3(x, 0.0f, 0.0f);
			slotObject.transform.localRotation = Quaternion.identity;
			m_slotObjects.Add(slotObject);
		}

		m_prefilledTiles = rd.GetPrefilledTiles();
		foreach(TileData tileData in m_prefilledTiles){
			GameObject tileGameObject = Singleton<TileFactory>.Instance.CreateTileWithType(tileData.Type);
			TileController tile = tileGameObject.GetComponent<TileController>();
			tile.Setup(tileData);
			m_tilePlacement.AddTile(tile, tileData.PositionX, tileData.PositionY, tileData.PositionZ);
			tile.transform.localScale = Vector3.one;
		}


        // Set the door message's
        if (!string.IsNullOrEmpty(rb.GetMessageAbove()))
        {
            m_messageAboveText.gameObject.SetActive(true);
            m_messageAboveText.text = rb.GetMessageAbove().ToUpper();
            // Longer messages get a smaller font. A 10-character message, for example, uses size
            // 40.
            m_messageAboveText.fontSize = 50 - rb.GetMessageAbove().Length;
        }
        else
        {
            m_messageAboveText.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(rb.GetMessageBelow()))
        {
            m_messageBelowText.gameObject.SetActive(true);
            m_messageBelowText.text = rb.GetMessageBelow().ToUpper();
            m_messageBelowText.fontSize = 50 - rb.GetMessageBelow().Length;
        }
        else
        {
            m_messageBelowText.gameObject.SetActive(false);
        }

        this.tutorialEnabled = rb.DoorTutorialEnabled();
	}

	/// <summary>
	/// On entering the door, this shows the back button, fills the shared inventory with unlock
	/// tiles and connects the drag controller to it. It also stops taps on the door itself until
	/// the door is left.
	/// </summary>
	public override void FocusableWasSelected(){
		Singleton<BoardButtonController>.Instance.SetBackButtonEnabled(true);
		Singleton<BaseInventoryLogics>.Instance.SetupWithUnlockTiles();
		m_boardDrag.SetInventory(Singleton<BaseInventoryLogics>.Instance.inventoryController);
		m_tapOnFocusable.SetTapEnabled(false);
		m_playing = true;
        m_timeSpentInactive = 0.0f;

		if (this.tutorialEnabled)
		{
			StartCoroutine(TrySetTutorialStep());
		}
	}

	/// <summary>
	/// Reverses the selection setup: hides the hint and the inventory, gives back tiles through
	/// ReturnRemovedTiles, and turns tapping on again.
	/// </summary>
	public override void FocusableWasLeft(){
		Singleton<BoardButtonController>.Instance.SetBackButtonEnabled(false);
		m_ghostTile.HideGhostTile();
		Singleton<BaseInventoryLogics>.Instance.ReturnRemovedTiles();
		Singleton<BaseInventoryLogics>.Instance.HideInventory();
		m_tapOnFocusable.SetTapEnabled(true);
		m_playing = false;
	}

	/// <summary>
	/// Every slot is checked again on each addition. unlockable stays true only if every slot holds
	/// its letter from the word.
	/// </summary>
	public void TileAdded(TileController tile){
		bool unlockable = true;
		for(int i = 0; i < m_unlockWord.Length; i++){
			TileController tileController = m_tilePlacement.GetTileController(i, 0, 0);

            unlockable &= tileController != null && tileController.tileData.Letter == m_unlockWord[i];

			// When the new tile matches its slot, the inactivity timer resets. If that tile filled
			// the hinted slot, the next hint is computed, or the hint is cleared when the tutorial
			// is off.
			if(tileController == tile && tileController.tileData.Letter == m_unlockWord[i]){
                m_timeSpentInactive = 0.0f;
                if (m_tutorialMove != null && m_tutorialMove.m_positions[0].posX == i)
                {
					if (this.tutorialEnabled)
					{
                    	StartCoroutine(TrySetTutorialStep());
					}
					else
					{
						SetTutorialMove(null);
					}
                }
			}
		}
		// Clearing the hint first hides the ghost tile before the unlock sequence starts.
		if(unlockable){
			SetTutorialMove(null);
			StartCoroutine(DoPathSequence());
		}
	}
	
	/// <summary>
	/// Clears the current hint and waits half a second. It then scans the slots left to right and
	/// picks the first one whose letter is missing or wrong and has a matching tile in the
	/// inventory. If no slot qualifies, no hint is set.
	/// </summary>
	private IEnumerator TrySetTutorialStep(){
		SetTutorialMove(null);

		yield return new WaitForSeconds(0.5f);

		for(int i = 0; i < m_unlockWord.Length; i++){
			TileController foundTile = m_tilePlacement.GetTileController(i, 0, 0);
			if(foundTile == null || foundTile.tileData.Letter != m_unlockWord[i]){
				TutorialMove move = new TutorialMove();
				move.m_moveType = TutorialMoveType.Drag;
				move.m_positions = new List<TutorialPosition>();
				move.m_character = m_unlockWord[i].ToString();
				move.m_positions.Add(new TutorialPosition{posX = i, posZ = 0});
					
				TileController tileInInventory = Singleton<BaseInventoryLogics>.Instance.GetFirstTileMatchingMove(move);
				if(tileInInventory){
					SetTutorialMove(move);
					break;
				}
			}
		}
	}

	public bool CanPlaceTile(BoardTileSlot slot){
		return true;
	}

	/// <summary>
	/// The order of steps matters. The next room is activated before the camera moves, and the door
	/// animation must end before the path plays. The room is saved as complete only after the path
	/// finishes, and the back button stays disabled for the whole sequence.
	/// </summary>
	private IEnumerator DoPathSequence(){
		Singleton<BoardButtonController>.Instance.SetBackButtonEnabled(false);
		Singleton<WorldLoader>.Instance.ActivateNextRoom();
		Singleton<BaseInventoryLogics>.Instance.FlushRemovedTiles();
		WingroveAudio.WingroveRoot.Instance.PostEvent("GATEOPENMAGIC");
		yield return StartCoroutine(Singleton<CameraTranslationController>.Instance.InterpolateToFocusableCoroutine(m_doorUnlockFocus));
		m_animation.Play();
		AnimateTilesUnlock(0.5f);
		while(m_animation.isPlaying){
			yield return null;
		}
		yield return StartCoroutine(m_completionPath.PlayPathSequenceCoroutine());
		Singleton<WorldLoader>.Instance.CompleteCurrentRoom();
		Singleton<BoardButtonController>.Instance.SetBackButtonEnabled(true);
	}
	public void TileRemoved(TileController tile){}

	public bool AcceptsTile(TileController tile){
		// While a hint is active, tiles dragged from the inventory are accepted only if their
		// letter is the hinted one. Tiles already on the board skip this check.
		if(m_tutorialMove != null && !tile.inBoard){
			return tile.tileData.Letter.ToString() == m_tutorialMove.m_character;
		}
		else if(tile.tileData.Type == TileType.UnlockTile){
            bool canAccept = true;
            foreach (TileData tileData in m_prefilledTiles)
            {
                canAccept &= tileData != tile.tileData;
            }
            return canAccept;
		}
        return false;
	}

	public void SetTutorialMove(TutorialMove tutorialMove){
		m_tutorialMove = tutorialMove;
		UpdateGhostTile();
	}

	/// <summary>
	/// Shows the ghost tile for a drag hint whose first position maps to an existing slot and that
	/// has a matching inventory tile. A null or non-drag hint hides it.
	/// </summary>
	private void UpdateGhostTile(){
		if(m_tutorialMove != null && m_tutorialMove.m_moveType == TutorialMoveType.Drag && m_tutorialMove.m_positions.Count > 0){
			BoardTileSlot slot = m_tilePlacement.GetTileSlot(m_tutorialMove.m_positions[0].posX, m_tutorialMove.m_positions[0].posZ, 0);
			if(slot != null){
				TileController targetTile = Singleton<BaseInventoryLogics>.Instance.GetFirstTileMatchingMove(m_tutorialMove);
				
				if(targetTile != null){
					m_ghostTile.Setup(targetTile, slot);
					m_ghostTile.ShowGhostTile();
				}
			}
		}
		else{
			m_ghostTile.HideGhostTile();
		}
	}
    
	/// <summary>
	/// Fades each slot sprite to white and plays each placed tile's white out-animation over the
	/// same duration. DoPathSequence calls this with 0.5 seconds while the door animation plays.
	/// </summary>
	public void AnimateTilesUnlock(float duration)
	{
		foreach(GameObject slotObject in m_slotObjects){
			slotObject.GetComponentInChildren<SpriteRenderer>().DOColor(Color.white, duration);
		}
		foreach(TileController tile in m_tilePlacement.GetAllTileControllers())
        {
            tile.AnimateOutWhite(duration);
		}
	}

	public Transform GetDoorUnlockFocusTransform(){
		return m_doorUnlockFocus.transform;
	}
}
