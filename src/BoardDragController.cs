/*
 * Lets the player pick up tiles and move them between a free plane, the board's empty slots and
 * the inventory, acting as the drag session that decides which controller drives the dragged tile.
 * A mouse press on a tile starts a pickup through OnDraggableSelected, under the tile's own
 * threshold controller. UpdateSession hands the tile to the plane controller once the threshold
 * releases, and back to this controller when the tile slows over a placeable empty slot.
 * UpdateDrag snaps the tile to slots and records the last one, which OnDragFinished uses to place
 * the tile; a tile held by the plane controller instead returns to the inventory.
 */
using UnityEngine;

[RequireComponent (typeof(BoardTilePlacement))]
public class BoardDragController : BaseDragController, IDragSession {
	/// <summary>
	/// Set by OnDragStarted and cleared by OnDragFinished; while it is true, Update starts no new
	/// pickup.
	/// </summary>
	private bool dragSessionActive = false;
	public float planeOffset = 0;
	public Quaternion draggableRotation;
	/// <summary>
	/// Speed limit for snapping: UpdateSession lets a tile dragged on the plane return to the board
	/// only while its velocity magnitude is below this value.
	/// </summary>
	public float maxBoardSnapSpeed = 1f;
	public Vector3 dragPositionOffset = Vector3.zero;

	[SerializeField]
	Transform m_dragTransform;

	BoardTilePlacement boardTilePlacement;
	public PlaneDragController planeDragController;
	/// <summary>
	/// Replaced on every accepted selection by the picked tile's own threshold controller.
	/// </summary>
	public ThresholdDragController tileTresholdController;
	public InventoryController inventoryController;
	public ITileDragListener tileDragListener;

	/// <summary>
	/// Slot the tile was last over while under board control, or null if there was none;
	/// OnDragFinished places the tile here.
	/// </summary>
	BoardTileSlot m_lastBoardTileSlot;

	public bool canPickupTiles = true;

	void Awake() {
		boardTilePlacement = GetComponent<BoardTilePlacement>();

		if (inventoryController) {
			inventoryController.targetDragSession = this;
		}

		// Overrides any value set in the inspector; SetInventory later replaces it with the
		// inventory's plane controller.
		planeDragController = FindObjectOfType<PlaneDragController>();
	}
	// Update is called once per frame
	public void Update () {
		// A press starts a pickup only when no session is running, so a second click cannot grab
		// another tile mid-drag.
		if (canPickupTiles && !dragSessionActive && Input.GetMouseButtonDown(0)) {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			Vector3 pointOnPlane;
			TileController tileController = boardTilePlacement.RaycastForTile(ray, out pointOnPlane);
			if (tileController) {
				OnDraggableSelected(tileController.GetComponent<Draggable>(), 1);
			}
		}
	}

	public void SetInventory(InventoryController inventory) {
		inventoryController = inventory;
		inventoryController.targetDragSession = this;

		planeDragController = inventory.m_planeDragController;
	}


	public override void OnPickup(Vector2 mousePosition, Ray ray, Draggable draggable) {
	}

	public override void OnGainControl(Draggable draggable) {
		// Reparents the tile under the drag transform while keeping its world position, so taking
		// control causes no visible jump.
		draggable.transform.SetParent(m_dragTransform, true);
	}

	public override void OnLoseControl(Draggable draggable) {
		// Stops any running snap animation, so it doesn't keep pulling the tile toward a slot
		// after another controller takes over.
		draggable.GetComponent<TileController>().CancelMoveAnimation();
	}

	public override void OnDrop(Draggable draggable) {

	}

	public override void UpdateDrag(Vector2 mousePosition, Ray ray, Draggable draggable) {
		// A draggable with a reference layer supplies its own offset ray, which replaces the
		// camera ray for the slot raycast.
		if (draggable.referenceLayer != null) {
			ray = draggable.OffsetRay();
		}

		TileController tileController = draggable.GetComponent<TileController>();


		Vector3 pointOnPlane;
		BoardTileSlot nearestBoardTileSlot = boardTilePlacement.RaycastForEmptyTileSlot(ray, out pointOnPlane);


		if (nearestBoardTileSlot != null && tileDragListener.CanPlaceTile(nearestBoardTileSlot)) {
			// The animation starts only when the slot changes, so hovering over one slot doesn't
			// restart the snap every frame.
			if (m_lastBoardTileSlot != nearestBoardTileSlot) {
				Vector3 boardPos = boardTilePlacement.BoardToLocalSpace(nearestBoardTileSlot.GetBoardPosition());
				tileController.AnimateToBoardPosition(boardPos,false);
			}
		}
		else {
			// With no placeable slot under the ray, the free-plane controller takes the tile over.
			draggable.ChangeController(planeDragController);
		}

		// Stored even when null, so OnDragFinished places nothing once the tile has left the
		// board.
		m_lastBoardTileSlot = nearestBoardTileSlot;
	}

	public  void UpdateSession(Vector2 mousePosition, Ray ray, Draggable draggable) {
		if (draggable.referenceLayer != null) {
			ray = draggable.OffsetRay();
		}
		// Controller hand-off: a slow tile on the plane over a placeable empty slot returns to
		// board control, and a tile under the threshold controller moves to the plane once the
		// threshold is released.
		if (draggable.IsInControl(planeDragController)) { 
			if (draggable.GetVelocity().magnitude < maxBoardSnapSpeed) {
				Vector3 pointOfPlane;
				BoardTileSlot nearestEmptySlot = boardTilePlacement.RaycastForEmptyTileSlot(ray, out pointOfPlane);
				if (nearestEmptySlot != null && tileDragListener.CanPlaceTile(nearestEmptySlot)) {
					draggable.ChangeController(this);
				}
			}
		}
		else if (draggable.IsInControl(tileTresholdController)) {
			if (tileTresholdController.released) {
				TileController tileController = draggable.GetComponent<TileController>();
				// A tile already on the board is taken off and the listener is told. Otherwise the
				// tile came from the inventory, so the inventory's input is cancelled and its item
				// is flagged as removed.
				if (tileController.inBoard) {
					boardTilePlacement.RemoveTile(tileController);
					tileDragListener.TileRemoved(tileController);
					
					draggable.ChangeController(planeDragController);
				}
				else {
					inventoryController.CancelInput();

					draggable.ChangeController(planeDragController);

					InventoryItem inventoryItem = draggable.GetComponent<InventoryItem>();
					if (inventoryItem != null) {
						inventoryItem.removed = true;
					}
				}
			}
		}
	}

	public void OnDraggableSelected(Draggable draggable, int touchId) {
		ThresholdDragController thresholdDragController = draggable.GetComponent<ThresholdDragController>();
		InventoryItem inventoryItem = draggable.GetComponent<InventoryItem>();
		TileController tileController = draggable.GetComponent<TileController>();
		// Selection needs this component enabled, a threshold controller and a tile controller on
		// the draggable, and the listener's acceptance. A refused tile only plays its rejection
		// animation trigger.
		if (enabled && thresholdDragController != null && tileController!=null && tileDragListener.AcceptsTile(tileController)) {
			tileTresholdController = thresholdDragController;

			draggable.Pickup(tileTresholdController, this, touchId);

			if (inventoryItem != null) {
				inventoryItem.isEasing = true;
			}
		}
		else {
			if (tileController != null) {
				tileController.GetAnimator().SetTrigger("incorrectColor");
			}
		}
	}

	public void OnDragStarted(Draggable draggable) {
		dragSessionActive = true;
		m_lastBoardTileSlot = null;
	}

	public void OnDragFinished(Draggable draggable) {
		dragSessionActive = false;
		// Placement happens only if this controller still holds the tile and the tile ended over a
		// slot. A tile under the plane controller returns to its inventory index, and one still
		// under the threshold controller is left as it is.
		if (draggable.IsInControl(this) && m_lastBoardTileSlot != null) {
			TileController tileController = draggable.GetComponent<TileController>();

			boardTilePlacement.AddTile(draggable.GetComponent<TileController>(), m_lastBoardTileSlot, true);

			tileDragListener.TileAdded(tileController);
		}
		else if(!draggable.IsInControl(tileTresholdController)) {
			InventoryItem inventoryItem = draggable.GetComponent<InventoryItem>();
			inventoryController.AddItem(inventoryItem, inventoryItem.index, true);
		}
	}
}
