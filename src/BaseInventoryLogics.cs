/*
 * Manages the tile tray that slides up from below the board. It pulls tiles from save data for a
 * colour, a tile type or the room's unlock list, keeps those AcceptsTile lets through, and slides
 * the tray to a popup height. As the InventoryController's listener, it moves tiles dragged out
 * from tiles to removedTiles, and moves them back if they are dropped in again. ReturnRemovedTiles
 * puts them back in the tray, while FlushRemovedTiles deletes them from the saved inventory. Each
 * Setup call sets the filter fields before the show coroutine runs, because AcceptsTile reads them
 * while tiles are added.
 */
using System.Collections;
using System.Collections.Generic;
using Fenlera;
using UnityEngine;

[RequireComponent(typeof(InventoryController))]
public class BaseInventoryLogics : Singleton<BaseInventoryLogics>, IInventoryListener
{
	public InventoryController inventoryController;

	[SerializeField]
	private Animation m_animation;

	public int m_colorId = 0;

	public Color fogColor;

	/// <summary>
	/// Filter for the current contents; TileType.UnlockTile switches AcceptsTile to unlock tiles
	/// only.
	/// </summary>
	private TileType m_tileType;

	private bool m_inventoryVisible = false;

	[SerializeField]
	private AnimationCurve m_slideAnimationCurve;

	protected List<TileController> tiles = new List<TileController>();

	/// <summary>
	/// Tiles dragged out of the tray and not yet returned by ReturnRemovedTiles or committed by
	/// FlushRemovedTiles.
	/// </summary>
	protected List<TileController> removedTiles = new List<TileController>();

	public float fogClamp = 0.5f;

	/// <summary>
	/// Y the tray slides to when shown; AnimateInventoryToHeight overwrites it, so ShowInventory
	/// reuses the last height animated to.
	/// </summary>
	private float m_inventoryPopupHeight = 0.6f;

	/// <summary>
	/// Registering as listener lets ItemAdded and ItemRemoved track drags; RequireComponent makes
	/// sure GetComponent finds a controller here.
	/// </summary>
	private void Awake()
	{ 	this.inventoryController = this.GetComponent<InventoryController>();
		this.inventoryController.inventoryListener = this; 	}

	private void Start()
	{
		// Passing true includes inactive children, so every preplaced tile, hidden or not, gets a
		// random letter from the Board.
		TileController[] componentsInChildren = this.GetComponentsInChildren<TileController>(true);
		foreach (TileController tileController in componentsInChildren)
		{
			char randomLetter = Singleton<Board>.Instance.GetRandomLetter();
			tileController.SetLetter(randomLetter);
		}
	}

	public void SetPopupHeight(float height)
	{ 	m_inventoryPopupHeight = height; 	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||, so three cases pass: an unlock tray takes unlock tiles;
	/// otherwise a non-unlock tile whose ColorID equals m_colorId; or any non-unlock tile when
	/// m_colorId is -1. Example: after SetupForTileType m_colorId is -1, so every non-unlock tile
	/// passes.
	/// </summary>
	public bool AcceptsTile(TileData tile)
	{ 	return m_tileType == TileType.UnlockTile && tile.Type == TileType.UnlockTile || tile.ColorID == this.m_colorId && tile.Type != TileType.UnlockTile || (m_colorId == -1 && tile.Type != TileType.UnlockTile); 	}

	public virtual void SetupWithUnlockTiles()
	{
		// m_colorId is left unchanged; unlock tiles pass the first case of AcceptsTile whatever
		// its value.
		this.m_tileType = TileType.UnlockTile;
		List<TileData> unlockInventory = Singleton<SaveDataManager>.Instance.GetSaveData().GetCurrentWorld().GetCurrentRoomData().GetUnlockInventory();
		base.StartCoroutine(ShowInventoryWithTiles(unlockInventory));
	}

	public virtual void SetupForTileType(TileType tileType)
	{
		List<TileData> tilesWithType = Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory.GetTilesWithType(tileType);
		// -1 makes AcceptsTile ignore colour, leaving the type filter to GetTilesWithType.
		this.m_colorId = -1;
		this.m_tileType = tileType;
		base.StartCoroutine(ShowInventoryWithTiles(tilesWithType));
	}

	public virtual void SetupForLevel(BoardData boardData)
	{
		this.m_tileType = TileType.None;
		this.m_colorId = boardData.ColorID;
		List<TileData> tilesWithColor = Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory.GetTilesWithColor(boardData.ColorID);
		base.StartCoroutine(ShowInventoryWithTiles(tilesWithColor));
	}

	private IEnumerator ShowInventoryWithTiles(List<TileData> newTiles)
	{
		// The old tray slides fully out before its contents are cleared and replaced.
		if (this.m_inventoryVisible)
		{
			yield return HideInventoryCoroutine();
		}
		this.inventoryController.Clear();
		this.removedTiles.Clear();
		this.tiles.Clear();
		// Set before the slide starts, so a Setup arriving during the slide-up still hides first.
		this.m_inventoryVisible = true;
		foreach (TileData newTile in newTiles)
		{
			if (this.AcceptsTile(newTile))
			{
				AddTile(newTile);
			}
		}
		this.inventoryController.CenterView();
		yield return AnimateInventoryToHeight(m_inventoryPopupHeight, 0.4f);
	}

	public void ShowInventory()
	{
		base.StartCoroutine(AnimateInventoryToHeight(m_inventoryPopupHeight, 0.4f));
	}

	public void MergeInRequiredTiles(List<BoardTileBlueprint> requiredTiles)
	{
		foreach (BoardTileBlueprint item in requiredTiles)
		{
			bool alreadyShown = false;
			// A tile counts as shown when type and letter both match; since AddTile appends to
			// tiles, a repeated blueprint adds only one tile.
			foreach (TileController current in this.tiles)
			{
				if (current.tileData.Type == item.GetTileType() && current.tileData.Letter == item.GetPrefilledCharacter())
				{
					alreadyShown = true;
					break;
				}
			}
			if (!alreadyShown)
			{
				// Every blueprint reaching here needs a prefilled character, as Value throws when
				// it has none.
				TileData tile = new TileData
				{
					Type = item.GetTileType(),
					Letter = item.GetPrefilledCharacter().Value
				};
				this.AddTile(tile);
			}
		}
	}

	public TileController GetFirstTileMatchingMove(TutorialMove move)
	{
		TileController result = null;
		// The loop has no break, so the last matching tile in list order is returned; null when
		// none match.
		foreach (TileController item in this.tiles)
		{
			if (move.m_character == item.tileData.Letter.ToString())
			{
				result = item;
			}
		}
		return result;
	}

	public List<TileController> GetAllTiles()
	{ 	return tiles; 	}

	public void SetTutorialMove(TutorialMove move)
	{
		foreach (TileController item in tiles)
		{
			// A null move clears fog on all tiles; otherwise only tiles whose letter differs from
			// the move's character are fogged.
			if (move != null && !(move.m_character == item.tileData.Letter.ToString()))
			{
				item.AnimateToFog(fogColor, fogClamp, 0.3f);
			}
			else
			{
				item.ResetFog();
			}
		}
	}

	public virtual void HideInventory()
	{ 	base.StartCoroutine(HideInventoryCoroutine()); 	}

	public IEnumerator AnimateInventoryToHeight(float height, float duration)
	{
		float t;
		this.m_inventoryPopupHeight = height;
		t = 0f;

		// t grows by frame time over duration; at 0.4 s and 60 fps that is about 24 frames. The
		// curve maps t to a blend from y = -1, below view, up to the popup height.
		while (t < 1f)
		{
			t = t + Time.deltaTime / duration;
			base.transform.localPosition = new Vector3(0f, Mathf.Lerp(-1f, this.m_inventoryPopupHeight, this.m_slideAnimationCurve.Evaluate(t)), 0f);
			yield return null;
		}
		this.m_inventoryVisible = true;
	}

	public int TileCount()
	{
		return this.tiles.Count;
	}

	public void ClearInventory()
	{
		this.inventoryController.Clear();
		this.removedTiles.Clear();
		this.tiles.Clear();
	}

	private IEnumerator HideInventoryCoroutine()
	{
		float duration = 0.4f;
		float t = 0f;

		while (t < 1f)
		{
			t = t + Time.deltaTime / duration;
			// Lerps from the current y each frame rather than a fixed start, so the tray eases
			// toward -1.
			base.transform.localPosition = new Vector3(0f, Mathf.Lerp(base.transform.localPosition.y, -1f, this.m_slideAnimationCurve.Evaluate(t)), 0f);
			yield return null;
		}
		this.m_inventoryVisible = false;
	}

	public List<TileController> GetRemovedTiles()
	{ 	return removedTiles; 	}

	public virtual void ReturnRemovedTiles()
	{
		// Iterates a copy so the loop stays valid if AddItem calls back into ItemAdded, which
		// edits removedTiles.
		List<TileController> tilesToReturn = new List<TileController>(removedTiles);
		foreach (TileController item in tilesToReturn)
		{
			InventoryItem inventoryItem = item.GetComponent<InventoryItem>();
			this.inventoryController.AddItem(inventoryItem, this.GetIndexForTile(item.tileData), true);
			item.GetComponent<InventoryItem>().enabled = true;
			item.GetComponent<InventoryItem>().controlRotation = true;
		}
		this.removedTiles.Clear();
	}

	public virtual void FlushRemovedTiles()
	{
		Inventory localInventory = Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory;
		// Each dragged-out tile is deleted from the saved inventory by GlobalID, and the list is
		// emptied so nothing is removed twice.
		foreach (TileController removedTile in this.removedTiles)
		{
			localInventory.RemoveFromInventory(removedTile.tileData.GlobalID);
		}
		this.removedTiles.Clear();
	}

	public virtual void ItemAdded(InventoryItem item)
	{
		TileController tile = item.GetComponent<TileController>();
		// Only tiles that were dragged out move back; tiles added through AddTile already sit in
		// tiles.
		if (this.removedTiles.Contains(tile))
		{
			this.removedTiles.Remove(tile);
			this.tiles.Add(tile);
		}
	}

	public virtual void ItemRemoved(InventoryItem item)
	{
		TileController tile = item.GetComponent<TileController>();
		this.tiles.Remove(tile);
		this.removedTiles.Add(tile);
	}

	public virtual void AddTile(TileController tile)
	{
		InventoryItem inventoryItem = tile.GetComponent<InventoryItem>();
		int indexForTile = GetIndexForTile(tile.tileData);
		this.inventoryController.AddItem(inventoryItem, indexForTile, true);
		tiles.Add(tile);
	}

	public virtual void AddTile(TileData tileData)
	{
		GameObject tileObject = Singleton<TileFactory>.Instance.CreateTileFromTileData(tileData);
		InventoryItem inventoryItem = tileObject.GetComponent<InventoryItem>();
		int indexForTile = GetIndexForTile(tileData);
		this.inventoryController.AddItem(inventoryItem, indexForTile, false);
		tiles.Add(tileObject.GetComponent<TileController>());
	}

	/// <summary>
	/// Sort key grouping tiles by type, then by letter code: a type value of 2 with letter 'A' (65)
	/// gives 265.
	/// </summary>
	protected virtual int GetIndexForTile(TileData tileData)
	{ 	return (int)tileData.Type * 100 + tileData.Letter; 	}
}
