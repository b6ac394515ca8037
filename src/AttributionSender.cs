/*
 * Posts one-time attribution events: app launch at Start, a spend event on purchase, and
 * level-completion milestones counted from save data. Each string field names an AttributionEvent
 * that AttributionManager finds by Name and sends only while its stored flag is unset.
 */
using UnityEngine;

public class AttributionSender : Fenlera.Singleton<AttributionSender>
{
	[SerializeField][AdjustEventReference] private string m_onSpendEvent;
	[SerializeField][AdjustEventReference] private string m_firstLevelComplete;
	[SerializeField][AdjustEventReference] private string m_tenthLevelComplete;
	[SerializeField][AdjustEventReference] private string m_twentiethLevelComplete;
	[SerializeField][AdjustEventReference] private string m_appLaunched;

	// Use this for initialization
	private void Start ()
	{
		Fenlera.Singleton<AttributionManager>.Instance.PostUniqueEvent(m_appLaunched);
		// Every purchase calls OnPurchase, but the stored flag lets only the first one send the
		// spend event.
		Fenlera.Singleton<IAPOffers>.Instance.OnSuccessfulPurchaseMade += OnPurchase;
	}

	private void OnPurchase(IAPOfferType offer, IAPReceiptData receipt)
	{
		Fenlera.Singleton<AttributionManager>.Instance.PostUniqueEvent(m_onSpendEvent);
	}

	public void OnLevelComplete()
	{
		// Check how many levels they've completed based on save data.
		int levelsCompleted = 0;

		var saveData = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData();
		// Worlds before the current index count all their rooms; the current world is added after
		// this loop.
		int numWorlds = saveData.GetCurrentWorldIndex();
		for ( int ii = 0; ii < numWorlds; ++ii ) {
			var worldData = saveData.GetWorldData(ii);
			int numRooms = worldData.GetNumberOfRooms();
			for ( int jj = 0; jj < numRooms; ++jj ) {
				var roomData = worldData.GetRoomData(jj);
				levelsCompleted += roomData.GetNumberOfBoardsComplete();
			}
		}

		// Last zone.
		var currentWorld = saveData.GetCurrentWorld();
		var currentRoom = currentWorld.GetCurrentRoomData();
		levelsCompleted += currentRoom.GetNumberOfBoardsComplete();

		Fenlera.Singleton<AttributionManager>.Instance.PostUniqueEvent(m_firstLevelComplete);

		// Example: 12 completed boards post the tenth event now, while the twentieth waits for 20.
		if ( levelsCompleted >= 10 ) {
			Fenlera.Singleton<AttributionManager>.Instance.PostUniqueEvent(m_tenthLevelComplete);
		}

		if ( levelsCompleted >= 20 ) {
			Fenlera.Singleton<AttributionManager>.Instance.PostUniqueEvent(m_twentiethLevelComplete);
		}
	}
}
