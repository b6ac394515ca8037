/*
 * Saved progress for one world: its scene, ID, one RoomData per room blueprint, the current room
 * index and a completion flag. Rooms are built once from the blueprint and advanced in order by
 * CompletedRoom.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject( MemberSerialization.OptIn )]
public class WorldData
{
    public WorldData()
    {
        m_allRoomData = new List<RoomData>();
    }

    public WorldData( WorldBlueprint wb )
    {
        m_sceneName = wb.GetSceneName();
        m_identifier = wb.GetUniqueIdentifier();
        m_currentRoom = 0;
        m_allRoomData = new List<RoomData>();
        for( int i = 0; i < wb.GetNumberOfRooms(); i++ )
        {
            RoomBlueprint rb = wb.GetRoomBlueprint( i );
            m_allRoomData.Add( new RoomData( rb ) );
        }
    }

    public string WorldID { get { return m_identifier; } }
    public string SceneName {get{ return m_sceneName; }}
    public bool IsWorldComplete {get{ return m_worldComplete; }}

    public int GetCurrentRoomIndex()
    {
        return m_currentRoom;
    }

    /// <summary>
    /// Matches by reference and returns -1 when the room is not found.
    /// </summary>
    public int GetRoomDataIndex( RoomData rd )
    {
        return m_allRoomData.IndexOf( rd );
    }

    public int GetNumberOfRooms()
    {
        return m_allRoomData.Count;
    }

    /// <summary>
    /// Throws when the world has no rooms.
    /// </summary>
    public RoomData GetCurrentRoomData()
    {
        return m_allRoomData[ m_currentRoom ];
    }

    /// <summary>
    /// Example with 3 rooms: completing room 2 raises the index to 3, sets the world complete, and
    /// clamps the index back to 2, so GetCurrentRoomData keeps returning the last room.
    /// </summary>
    public void CompletedRoom()
    {
        m_currentRoom++;

        if( m_currentRoom >= m_allRoomData.Count )
        {
            m_worldComplete = true;
        }

        m_currentRoom = Mathf.Min( m_currentRoom , m_allRoomData.Count - 1 );
    }

    /// <summary>
    /// Indices at or past the room count give null; a negative index throws.
    /// </summary>
    public RoomData GetRoomData( int roomIndex )
    {
        if( roomIndex < m_allRoomData.Count )
        {
            return m_allRoomData[ roomIndex ];
        }
        else
        {
            return null;
        }
    }

    [JsonProperty] private List<RoomData> m_allRoomData;

    [JsonProperty] private int m_currentRoom;

    [JsonProperty] private bool m_worldComplete;

    [JsonProperty] private string m_identifier;

    [JsonProperty] private string m_sceneName;
}
