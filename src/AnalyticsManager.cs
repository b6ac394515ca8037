using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using Spitfire;
/// <summary>
/// A class that issue different unity analytics events
/// </summary>
public class AnalyticsManager : Fenlera.Singleton<AnalyticsManager>
{
    /// <summary>
    /// Sends OnLevelEnter event using current game state. This forward levelID, world index, room index, board index etc information. No player info is sent.
    /// </summary>
    /// <param name="bd">The board data</param>
    public void OnLevelEnter(BoardData bd)
    {
        //sending unity analytics data
        Analytics.CustomEvent("OnLevelEnter",GetLevelParameters(bd));
        // GetLevelParameters runs again here, so this service gets its own dictionary. The tap
        // flag is not cleared by reading it, so both calls see the same value.
        DavinciEvents.LogCustomEvent("OnLevelEnter", GetLevelParameters(bd));
    }

    /// <summary>
    /// Sends OnLevelComplete event using current game state. This forward levelID, world index, room index, board index etc information. No player info is sent.
    /// </summary>
    /// <param name="bd">The board data</param>
    public void OnLevelComplete(BoardData bd)
    {

        //sending unity analytics data
        Analytics.CustomEvent("OnLevelComplete", GetLevelParameters(bd));
        DavinciEvents.LogCustomEvent("OnLevelComplete", GetLevelParameters(bd));
    }
    /// <summary>
    /// Sends OnLevelQuit event using current game state. This forward levelID, world index, room index, board index etc information. No player info is sent.
    /// </summary>
    /// <param name="bd">The board data</param>
    public void OnLevelQuit(BoardData bd)
    {
        //sending unity analytics data
        Analytics.CustomEvent("OnLevelQuit", GetLevelParameters(bd));
        DavinciEvents.LogCustomEvent("OnLevelQuit", GetLevelParameters(bd));
    }
	/// <summary>
	/// Called when the room has been completed.
	/// </summary>
    public void OnRoomComplete(){
        // Fails if there is no current world or room in the save data.
        WorldData wd = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().GetCurrentWorld();
        RoomData rd = wd.GetCurrentRoomData();
        Dictionary<string,object> parameters= new Dictionary<string, object>();
        parameters.Add("RoomID",wd.WorldID+"_"+rd.RoomID);
        int worldIndex = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().GetWorldDataIndex(wd);
        int roomIndex = wd.GetRoomDataIndex(rd);
        // If either index is negative, TotalLevelIndex is left out but RoomID is still sent.
        if(worldIndex >=0 && roomIndex >=0){
            int totalBoards =0;
            for(int w =0; w<worldIndex;w++){
                WorldData wd2 = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().GetWorldData(w);
                int roomCount =  wd2.GetNumberOfRooms();
                for(int r =0;r<roomCount;r++){
                    RoomData rd2 = wd2.GetRoomData(r);
                    totalBoards+=rd2.NumberOfBoards;
                }
            }
            // Counts up to and including the current room, so this is a count of boards up to the
            // end of this room. For example, 12 boards in earlier worlds and rooms 0 and 1 holding
            // 5 and 6 boards gives 23.
            for(int r=0;r<=roomIndex;r++){
                RoomData rd2 = wd.GetRoomData(r);
                totalBoards+=rd2.NumberOfBoards;
            }
            parameters.Add("TotalLevelIndex",totalBoards);
        }
        //sending unity analytics data
        Analytics.CustomEvent("OnRoomComplete", parameters);
        DavinciEvents.LogCustomEvent("OnRoomComplete", parameters);
    }

    /// <summary>
    /// Sends an empty parameter set; the event name carries all the information.
    /// </summary>
    public void OnBonsaiPicked(){
        Dictionary<string,object> parameters= new Dictionary<string, object>();

        //sending unity analytics data
        Analytics.CustomEvent("OnBonsaiPicked", parameters);
        DavinciEvents.LogCustomEvent("OnBonsaiPicked", parameters);
    }

    /// <summary>
    /// Uses the same parameters and board count as OnRoomComplete, counting through the end of the
    /// current room.
    /// </summary>
    public void OnBonsaiWatered(){
        WorldData wd = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().GetCurrentWorld();
        RoomData rd = wd.GetCurrentRoomData();
        Dictionary<string,object> parameters= new Dictionary<string, object>();
        parameters.Add("RoomID",wd.WorldID+"_"+rd.RoomID);
        int worldIndex = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().GetWorldDataIndex(wd);
        int roomIndex = wd.GetRoomDataIndex(rd);
        if(worldIndex >=0 && roomIndex >=0){
            int totalBoards =0;
            for(int w =0; w<worldIndex;w++){
                WorldData wd2 = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().GetWorldData(w);
                int roomCount =  wd2.GetNumberOfRooms();
                for(int r =0;r<roomCount;r++){
                    RoomData rd2 = wd2.GetRoomData(r);
                    totalBoards+=rd2.NumberOfBoards;
                }
            }
            for(int r=0;r<=roomIndex;r++){
                RoomData rd2 = wd.GetRoomData(r);
                totalBoards+=rd2.NumberOfBoards;
            }
            parameters.Add("TotalLevelIndex",totalBoards);
        }
        //sending unity analytics data
        Analytics.CustomEvent("OnBonsaiWatered", parameters);
        DavinciEvents.LogCustomEvent("OnBonsaiWatered", parameters);
    }

    private Dictionary<string,object> GetLevelParameters(BoardData bd){
        SaveDataModel sdm = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData();
        WorldData wd = sdm.GetCurrentWorld();
        RoomData rd = wd.GetCurrentRoomData();
        Dictionary<string,object> parameters= new Dictionary<string, object>();
        parameters.Add("LevelID",wd.WorldID+"_"+rd.RoomID+"_"+bd.LevelID);
        int worldIndex = sdm.GetWorldDataIndex(wd);
        int roomIndex = wd.GetRoomDataIndex(rd);
        int boardIndex = rd.GetBoardDataIndex(bd);
        // These indices are sent as they are, even when negative; only TotalLevelIndex depends on
        // all three being non-negative.
        parameters.Add("WorldIndex", worldIndex);
        parameters.Add("RoomIndex", roomIndex);
        parameters.Add("BoardIndex", boardIndex);
        if(worldIndex >=0 && roomIndex >=0 && boardIndex >=0){
            int totalBoards =0;
            for(int w =0; w<worldIndex;w++){
                WorldData wd2 = sdm.GetWorldData(w);
                int roomCount =  wd2.GetNumberOfRooms();
                for(int r =0;r<roomCount;r++){
                    RoomData rd2 = wd2.GetRoomData(r);
                    totalBoards+=rd2.NumberOfBoards;
                }
            }
            // Counts only the rooms before the current one, then adds the board's own index, so
            // this is a zero-based position. For example, 12 earlier boards, 5 boards in room 0,
            // and board index 3 in room 1 gives 20.
            for(int r=0;r<roomIndex;r++){
                RoomData rd2 = wd.GetRoomData(r);
                totalBoards+=rd2.NumberOfBoards;
            }
            totalBoards += boardIndex;
            parameters.Add("TotalLevelIndex",totalBoards);
        }
        // Number of inventory tiles that match this board's colour.
        parameters.Add("TileInInventory",sdm.LocalInventory.GetTilesWithColor(bd.ColorID).Count);
        parameters.Add("TimeSpentInBoard",bd.TotalTimeSpentInBoard);
        parameters.Add("NumberOfInventoryTilesUsed",bd.NumberOfInventoryTilesUsed);
        parameters.Add("WordsSwiped",bd.WordsSwiped);
        // Reports whether a tap was seen since the last StartListeningForTap call.
        parameters.Add("TriedToTap",Fenlera.Singleton<TapDetector>.Instance.FoundTap());
         return parameters;
    }
    void Awake(){
        // Unity Analytics events are keyed to this device's identifier.
        Analytics.SetUserId(SystemInfo.deviceUniqueIdentifier);
        Fenlera.Singleton<IAPOffers>.Instance.OnSuccessfulPurchaseMade += OnSuccessfulPurchaseMade;
    }
    void OnSuccessfulPurchaseMade(IAPOfferType offer, IAPReceiptData receipt)
    {
       Dictionary<string,object> parameters = new Dictionary<string, object>();
        // The Android product ID is reported on every platform.
        parameters.Add("productId",offer.AndroidProductID);
        // Holds the currency symbol of the main currency, not a price amount.
        parameters.Add("localPrice",Fenlera.Singleton<IAPOffers>.Instance.GetCurrencySymbol(Fenlera.Singleton<IAPOffers>.Instance.MainCurrencyType));
        //sending unity analytics data
        Analytics.CustomEvent("OnSuccessfulPurchaseMade", parameters);
        DavinciEvents.LogCustomEvent("OnSuccessfulPurchaseMade", parameters);
    }
}
