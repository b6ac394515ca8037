/*
 * Loads a world scene and connects its rooms to save data. LoadWorldAsync refreshes world data,
 * starts the music and loads the blueprint's scene. InitialiseWorld then pairs each room with its
 * data and blueprint by index, registers tile gift requests, and activates and focuses the saved
 * current room. When a door sequence ends, CompleteCurrentRoom saves progress. It then moves the
 * camera to the next room, or blurs the screen and loads the next world, or shows a closing popup
 * after the last world.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using Fenlera;

public class WorldLoader : Fenlera.Singleton<WorldLoader> {
	private bool m_initialised = false;
	private RoomLoader m_currentRoom = null;

	private WorldBlueprint m_worldBlueprint;

	public RoomLoader GetCurrentRoom(){
		return m_currentRoom;
	}

    public void LoadWorld(int worldIndex, Action onWorldLoadedCallback = null)
    {
		StartCoroutine(LoadWorldAsync(worldIndex, onWorldLoadedCallback));
    }

	public void InitialiseWorld(WorldBlueprint wb, WorldData wd){
		m_worldBlueprint = wb;

		// Rooms come from WorldInstance in the newly loaded scene, so this must run after the
		// scene load has finished.
		RoomLoader[] rooms = WorldInstance.Instance.GetRooms();
		for(int i = 0; i < rooms.Length; i++){
			RoomLoader room = rooms[i];
			RoomData rd = wd.GetRoomData(i);
			RoomBlueprint rb = m_worldBlueprint.GetRoomBlueprint(i);

			room.InitialiseRoom(rb, rd);

            //setup tile gifting
		    for (int k = 0; k < rb.GetNumberOfBlueprints(); k++)
		    {
		        LevelBlueprint levelBlueprint = rb.GetBlueprint(k);
		        BoardTileBlueprint[] askForTiles = levelBlueprint.AllAskForTiles;
		        foreach (BoardTileBlueprint ask in askForTiles)
		        {
		            TileGiftManager.Instance.AskForTile(ask);
		        }

		        TutorialBlueprint tutorialBlueprint = levelBlueprint.GetTutorial();

		        if (tutorialBlueprint != null)
		        {
		            List<BoardTileBlueprint> tutorialAskForTiles = tutorialBlueprint.AllAskForTiles (0);
		            foreach (BoardTileBlueprint ask in tutorialAskForTiles)
		            {
		                TileGiftManager.Instance.AskForTile(ask);
		            }
		        }
		    }
		}


		if(rooms.Length > 0){
			int currentIndex = wd.GetCurrentRoomIndex();
			// Clamping keeps a saved index that runs past the end on the last room: index 5 with 4
			// rooms selects room 3.
			currentIndex = Mathf.Clamp(currentIndex, 0, rooms.Length - 1);
			m_currentRoom = rooms[currentIndex];
			
			CameraController.Instance.SetCurrentRoom(m_currentRoom.GetFocusable());
			m_currentRoom.ActivateRoom();

            RoomBlueprint roomBlueprint = m_worldBlueprint.GetRoomBlueprint(currentIndex);
		}

        m_initialised = true;
	}

	public void ActivateNextRoom(){
		WorldData wd = SaveDataManager.Instance.GetSaveData().GetCurrentWorld();
		RoomLoader[] rooms = WorldInstance.Instance.GetRooms();

		// Runs before the save advances, so it shows the room after the current one during the
		// door's path sequence. After the last room it does nothing.
		int currentIndex = wd.GetCurrentRoomIndex() + 1;
		if(currentIndex < rooms.Length){
			rooms[currentIndex].ActivateRoom();
		}
	}

	public void CompleteCurrentRoom(){
		AnalyticsManager.Instance.OnRoomComplete();

		WorldData wd = SaveDataManager.Instance.GetSaveData().GetCurrentWorld();
		// GetCurrentRoomIndex below is used as the next room, which relies on CompletedRoom having
		// advanced the saved index.
		wd.CompletedRoom();
		SaveDataManager.Instance.Save();
		if(wd.IsWorldComplete){
			int worldIndex = SaveDataManager.Instance.GetSaveData().GetCurrentWorldIndex();

            StartCoroutine(TransitionToNewWorldCoroutine());
		}
		else{
			RoomLoader[] rooms = WorldInstance.Instance.GetRooms();
			RoomLoader nextRoom = rooms[wd.GetCurrentRoomIndex()];
			CameraController.Instance.SetCurrentRoom(nextRoom.GetFocusable());
            nextRoom.HintFirstRoom();
            m_currentRoom = nextRoom;
			// This only leaves the door's focus and does not select anything new.
			FocusableManager.Instance.OnFocusableLeft();
		}
	}

    private IEnumerator TransitionToNewWorldCoroutine()
    {

        // Yielding the enumerator lets the blur capture finish before the world is loaded.
        yield return FullScreenBlur.Instance.CaptureAndBlurBackground(true, false);

        int currentWorldIndex = SaveDataManager.Instance.GetSaveData().GetCurrentWorldIndex();

        if (!Singleton<SaveDataManager>.Instance.GetSaveData().HasCompletedLastWorld())
        {
            // Loads the world index the save now reports as current, then fades the blur out over
            // one second.
            yield return LoadWorldAsync(currentWorldIndex);

            yield return FullScreenBlur.Instance.AnimateOutBlur(1.0f);
        }
        else
        {
			Singleton<PopupController>.Instance.ShowPopup("Congratulations, you have reached the end of this game! We are working on more levels, so stay tuned for updates!");
        }
    }

    private IEnumerator LoadWorldAsync(int worldIndex, Action onWorldLoadedCallback = null)
    {
		GameData.Instance.UpdateWorldData();
		WingroveAudio.WingroveRoot.Instance.PostEvent("MAINTHEME");		
		WingroveAudio.WingroveRoot.Instance.PostEvent("AMBIENCE");
		WorldBlueprint worldBlueprint = GameData.Instance.GetWorldBlueprint(worldIndex);
		// Waits until the scene has loaded, so InitialiseWorld can reach the WorldInstance of the
		// new scene.
		yield return SceneManager.LoadSceneAsync(worldBlueprint.GetSceneName());
		WorldData worldData = SaveDataManager.Instance.GetSaveData().GetWorldData(worldIndex);
		InitialiseWorld(worldBlueprint, worldData);
		// The callback runs only after the world is fully initialised.
		if(onWorldLoadedCallback != null){
			onWorldLoadedCallback();
		}
    }
}
