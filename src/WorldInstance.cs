/*
 * Scene singleton that exposes the ordered room loaders of the loaded world.
 */
using UnityEngine;

public class WorldInstance : Fenlera.Singleton<WorldInstance> {
	[SerializeField]
	private RoomLoader[] m_rooms;

	public RoomLoader[] GetRooms(){
		return m_rooms;
	}
}
