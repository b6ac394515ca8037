/*
 * Holds one tile and serves as the drag session for it. SetupWithTileData creates the tile, or a
 * hidden growing tile, under the slot; a click picks up the current Draggable with dragController.
 * UpdateSession hands a grown tile on or drops it, and when the drag ends the slot empties itself,
 * reports ids and moves the tile into the inventory.
 */
using UnityEngine;
using Fenlera;

public class TileSlotDragSession : MonoBehaviour, IDragSession {
    public delegate void TilePickedListener(long tileId);
    public delegate void PickedTileDropListener(long tileId);

    [SerializeField]
    private Draggable dummyDraggable;
    private Draggable draggable;

	public ThresholdDragController dragController;
	private PlaneDragController planeDragController;

    public bool usePlaneDragController = true;
    public bool useTimestamp = false;
    public bool sendBackSlotID = true;

    private TileController tile;
    private TileData tileData;
    private TextMesh countDown;
    private bool tileGrown;

    public TilePickedListener OnTilePicked;
    public TilePickedListener OnPickedTileDrop; 

    void Awake() {
        draggable = dummyDraggable;
    }

    void Start() {
		planeDragController = Singleton<BaseInventoryLogics>.Instance.inventoryController.m_planeDragController;
    }

    /// <summary>
    /// The unbraced outer if owns the whole if/else below; countdown text is written only for a
    /// tile not yet grown and still before its timestamp.
    /// </summary>
    void Update() {
        if(tileData != null && tile != null)
        if (Singleton<InventoryDatasource>.Instance.HasPassedTimestamp(tileData) && !tileGrown) {
        }
        else {
            if (!tileGrown) {
                var timeLeft = Singleton<InventoryDatasource>.Instance.GetTimeLeftUntilGrown(tileData);
                // Over an hour shows hours and minutes, e.g. 2.5 hours as "2h 30m"; below that the
                // ticks become a DateTime so 5 min 7 s shows "05:07".
                if (timeLeft.TotalHours > 1) {
                    tile.textMesh.text = (int)timeLeft.TotalHours + "h " + timeLeft.Minutes + "m";
                }
                else {
                    tile.textMesh.text = new System.DateTime(timeLeft.Ticks).ToString("mm:ss");
                }
            }
        }
    }

    void OnMouseDown() {
        Pickup();
    }

    public void Pickup() {
        if (draggable == null) {
            draggable = dummyDraggable;
        }

        OnDraggableSelected(draggable, -1);
    }

    public bool IsDragging() {
        if (draggable == null) {
            draggable = dummyDraggable;
        }
        return draggable.IsDragging();
    }


    public void OnDraggableSelected(Draggable draggable, int touchId) {
        if (draggable != null) {
            // Passing this as the session makes the Draggable call UpdateSession while dragging
            // and OnDragFinished on drop.
            draggable.Pickup(dragController, this, touchId);
        }
    }

    public void OnDragStarted(Draggable draggable) {}

    public void OnDragFinished(Draggable draggable) {
        if (this.draggable != null && this.draggable != dummyDraggable) {
            // Kept because PickTile resets this.draggable; OnTilePicked fires before the tile
            // joins the inventory, OnPickedTileDrop after.
            var oldDraggable = this.draggable;

            PickTile();

            
            var otherTile = oldDraggable.GetComponent<TileController>();
            MoveTileToInventory(otherTile);

            if (OnPickedTileDrop != null) {
                if (sendBackSlotID) {
                    OnPickedTileDrop(otherTile.tileData.SlotID);
                }
                else {
                    OnPickedTileDrop(otherTile.tileData.GlobalID);
                }                
            }
        }
    }

    void PickTile() {
        // Copied before the fields are cleared so the listener still gets this tile's id.
        var oldTileData = tileData;

        tileData = null;
        tile = null;
        tileGrown = false;
        draggable = dummyDraggable;

        if (OnTilePicked != null) {
            if (sendBackSlotID) {
                OnTilePicked(oldTileData.SlotID);
            }
            else {
                OnTilePicked(oldTileData.GlobalID);
            }
        }
    }

    void MoveTileToInventory(TileController tile) {
        Singleton<BaseInventoryLogics>.Instance.AddTile(tile);
    }

    /// <summary>
    /// Called each frame while the button is held. Once dragController is released, a grown tile
    /// under it moves to planeDragController, or drops if usePlaneDragController is false; a tile
    /// not yet grown drops; under any other controller nothing happens.
    /// </summary>
    public void UpdateSession(Vector2 mousePosition, Ray ray, Draggable draggable) {
        if (dragController.released) {
            if (draggable.IsInControl(dragController) && tileGrown) {
                if (!usePlaneDragController) {
                    draggable.Drop();
                }
                else {
                    draggable.ChangeController(planeDragController);
                }
            }
            else if (draggable.IsInControl(dragController)) {
                draggable.Drop();
            }
        }
    }

    public void SetupWithTileData(TileData tileData) {
        if (tileData != null) {
            this.tileData = tileData;

            GameObject go;
            // Grown when timestamps are off or the timestamp has passed; otherwise a growing tile
            // is made and hidden.
            if (!useTimestamp 
                || Singleton<InventoryDatasource>.Instance.HasPassedTimestamp(tileData)) {
                go = Singleton<TileFactory>.Instance.CreateTileWithType(tileData.Type);
                tileGrown = true;
            }
            else {
                go = Singleton<TileFactory>.Instance.CreateGrowingTile();
                tileGrown = false;

                go.SetActive(false);
            }
            tile = go.GetComponent<TileController>();
            draggable = go.GetComponent<Draggable>();

            tile.Setup(tileData);
            // worldPositionStays false plus zeroed local position and rotation seat the tile
            // exactly on the slot.
            go.transform.SetParent(transform, false);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Swaps the growing tile for one of tileData.Type; tile and tileData must already be set.
    /// </summary>
    public void TilePassedTimestamp() {
        Destroy(tile.gameObject);
        var go = Singleton<TileFactory>.Instance.CreateTileWithType(tileData.Type);
        tile = go.GetComponent<TileController>();
        draggable = go.GetComponent<Draggable>();
        tile.Setup(tileData);
        go.transform.SetParent(transform, false);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        tileGrown = true;
    }

    public bool IsPopulated() {
        return tileData != null && tile != null;
    }
}
