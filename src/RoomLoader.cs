/*
 * Sets up one room made of a door and a set of boards on plinths. InitialiseRoom syncs the saved
 * room data with its blueprint and initialises the door. It rebuilds the plinths when their count
 * differs from the blueprint, sets each board up from its data and tutorial, then deactivates the
 * room until WorldLoader activates it. The class also reports the first locked board for focus
 * transitions and supplies hint timings.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class RoomLoader : MonoBehaviour {
	[SerializeField]
	private Focusable m_focusable;
	[SerializeField]
	private float m_plinthPlacementSpacing = 20.0f;
	[SerializeField]
	private float m_plinthPlacementDistance = 5.0f;
	[SerializeField]
	private GameObject m_plinthPrefab;

	[SerializeField]
	private DoorController m_doorController;

	[SerializeField]
	private LoadedBoard[] m_boards;

    private float m_timeInactiveBeforeHint = 0;
    private float m_timeBeforeTreeHint = 0;
    private bool m_hintFirstRoom = false;
    private bool m_showHint = false;

	public LoadedBoard GetIncompleteBoard(){
		// Returns the first board in array order that is not unlocked, or null when all are
		// unlocked. A null result makes FocusableManager move on to the door.
		LoadedBoard resultBoard = null;
		foreach(LoadedBoard board in m_boards){
			if(!board.GetBoardData().Unlocked){
				resultBoard = board;
				break;
			}
		}
		return resultBoard;
	}

	public DoorController GetDoor(){
		return m_doorController;
	}
	
	public Focusable GetFocusable(){
		return m_focusable;
	}

	public void ActivateRoom(){
		m_doorController.gameObject.SetActive(true);

		foreach(LoadedBoard board in m_boards){
            board.gameObject.SetActive(true);
		}
    }

    public void DeactivateRoom(){
		m_doorController.gameObject.SetActive (false);
		
		foreach(LoadedBoard board in m_boards){
            board.gameObject.SetActive(false);
		}
	}

	public void InitialiseRoom(RoomBlueprint rb, RoomData rd){
        m_timeInactiveBeforeHint = rb.GetTimeInactiveBeforeHint();
        m_timeBeforeTreeHint = rb.GetTimeBeforeTreeHint();
        m_hintFirstRoom = rb.ShouldHintFirstRoom();

        rd.SyncWithBlueprint(rb);
		m_doorController.InitialiseDoor(rb, rd);
		SetupRoom(rb);
		// Boards are paired with blueprints by index, which relies on SetupRoom having already
		// matched the length of m_boards.
		for(int i = 0; i < rb.GetNumberOfBlueprints(); i++){
			BoardData bd = rd.GetBoardData(i);
			LevelBlueprint lb = rb.GetBlueprint(i);
			TutorialBlueprint tb = lb.GetTutorial();
			LoadedBoard loadedBoard = m_boards[i];
			loadedBoard.SetupWithBoardData(bd, tb);
		}
		DeactivateRoom();
	}

	private void SetupRoom(RoomBlueprint rb){
		// Existing plinths are kept only when the count already matches. Otherwise every plinth is
		// destroyed immediately and replaced.
		if(m_boards.Length != rb.GetNumberOfBlueprints()){
			for(int i = 0; i < m_boards.Length; i++){
				DestroyImmediate(m_boards[i].gameObject);
			}

			List<LoadedBoard> loadedBoardList = new List<LoadedBoard>();
			Transform parentTransform = GetComponent<Transform>();
			// Plinths fan out around the room's facing in steps of the spacing angle. With 3
			// boards and a spacing of 20, the total spread is 40, giving angles of -20, 0 and 20.
			// Each plinth is placed the set distance out and turned 180 degrees to face the
			// centre.
			float fullRotation = (rb.GetNumberOfBlueprints() - 1)  * m_plinthPlacementSpacing;
			for(int i = 0; i < rb.GetNumberOfBlueprints(); i++){
				GameObject plinthObj = Instantiate(m_plinthPrefab);
				Transform plinthTransform = plinthObj.GetComponent<Transform>();
				plinthTransform.parent = parentTransform;
				plinthTransform.rotation = parentTransform.rotation * Quaternion.Euler(0.0f, i * m_plinthPlacementSpacing  + 180.0f - fullRotation / 2.0f, 0.0f);
                plinthTransform.position = parentTransform.position + parentTransform.rotation * Quaternion.Euler(0.0f, i * m_plinthPlacementSpacing - fullRotation / 2.0f, 0.0f) * Vector3.forward * m_plinthPlacementDistance;
				loadedBoardList.Add(plinthObj.GetComponent<LoadedBoard>());
			}
			m_boards = loadedBoardList.ToArray();
		}
    }

    public float GetTimeInactiveBeforeHint()
    {
        // A blueprint value of zero is treated as unset and becomes 1000 seconds.
        return m_timeInactiveBeforeHint == 0 ? 1000.0f : m_timeInactiveBeforeHint;
    }

    public float GetTimeBeforeTreeHint()
    {
        return m_timeBeforeTreeHint == 0 ? 1000.0f : m_timeBeforeTreeHint;
    }

    public void HintFirstRoom()
    {
        // Hints the first board only when the blueprint asks for it and that board is still
        // locked.
        if(m_hintFirstRoom && !m_boards[0].IsUnlocked())
        {
            m_boards[0].ShowTapHint();
        }
    }
}
