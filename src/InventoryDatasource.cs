/*
 * Holds scene references for inventory effects and provides helpers for tiles: adding them to the
 * saved local inventory with an optional save, ordering them, and checking their grow timestamps.
 * When the application loses focus and tiles are still growing, it schedules a local notification
 * for the time of the latest growing tile.
 */
using UnityEngine;
using Fenlera;
using System;
using Parse;

public class InventoryDatasource : Singleton<InventoryDatasource> {
	public Transform addedTilesTransform;
	public Transform treeButtonTransform;

    [SerializeField]
    private ParticleSystem m_boxHintParticles;

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
        }
        else
        {
            // App has lost focus, this will execute upon exiting the app
            if (Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory.GrowingTileCount() > 0)
            {
                Singleton<NotificationScheduler>.Instance.ScheduleLocalNotification(
                    Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory.GetLatestGrowingTileTime(),
                    "Word Garden",
                    "Come visit your tree. It's full of tiles!");
            }
        }
    }

    public void ShowBoxOpenHint()
    {
        m_boxHintParticles.Play();
    }

    public void HideBoxOpenHint()
    {
        m_boxHintParticles.Stop();
    }

	/// <summary>
	/// Orders tiles by type first and by letter second, so two tiles of the same type sort A before
	/// B.
	/// </summary>
	public static int CompareTiles(TileData t1, TileData t2){
		int typeCompare = t1.Type.CompareTo(t2.Type);
		return typeCompare == 0 ? t1.Letter.CompareTo(t2.Letter) : typeCompare;
	}

	public bool HasPassedTimestamp(TileData tileData){
		// Timestamp is a DateTime binary value. Subtracting DetractedTime in the same units moves
		// the ready time earlier, and the tile counts as ready once UtcNow is strictly past that
		// time.
		DateTime readyTime = DateTime.FromBinary(tileData.Timestamp - tileData.DetractedTime);
		if(DateTime.UtcNow.Subtract(readyTime).Ticks > 0){
			return true;
		}
		return false;
	}

	public TimeSpan GetTimeLeftUntilGrown(TileData tileData){
		// Unlike HasPassedTimestamp, this ignores DetractedTime. The result turns negative once
		// the time has passed.
		DateTime resultTime = DateTime.FromBinary(tileData.Timestamp);
		return resultTime.Subtract(DateTime.UtcNow);
	}
	
	public void AddTileToInvetory(TileData tileData)
	{
		Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory.AddToInventory(tileData);
		Singleton<SaveDataManager>.Instance.Save();
	}
	
	/// <summary>
	/// Passing saveChanges as false lets a caller add several tiles and then save once.
	/// </summary>
	public void AddTileToInventory(TileController tile, bool saveChanges = true){
		Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory.AddToInventory(tile.tileData);
		tile.gameObject.SetActive(true);
		tile.AnimateIn(addedTilesTransform);
		if(saveChanges){
			Singleton<SaveDataManager>.Instance.Save();
		}
	}

    /// <summary>
    /// Works like the overload above but passes a count and an index to the animation, so each tile
    /// in a batch animates in as part of a group.
    /// </summary>
    public void AddTileToInventory(TileController tile, int tileCount, int tileIndex, bool saveChanges = true)
    {
        Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory.AddToInventory(tile.tileData);
        tile.gameObject.SetActive(true);
        tile.AnimateIn(addedTilesTransform, tileCount, tileIndex);
        if (saveChanges)
        {
            Singleton<SaveDataManager>.Instance.Save();
        }
    }
}
