/*
 * Names a world's scene and holds its ordered room blueprints.
 */
using UnityEngine;

[CreateAssetMenu]
public class WorldBlueprint : ScriptableObject
{
	[SerializeField] private string m_sceneName;
	[SerializeField] private RoomBlueprint[] m_roomBlueprints;

	public string GetUniqueIdentifier()
	{
		return name;
	}

	public string GetSceneName()
	{
		return m_sceneName;
	}

	public int GetNumberOfRooms()
	{
		return m_roomBlueprints.Length;
	}

	/// <summary>
	/// Indices wrap around, so index 4 with three rooms returns the second; an empty array throws a
	/// division by zero.
	/// </summary>
	public RoomBlueprint GetRoomBlueprint(int blueprintIndex)
	{
		return m_roomBlueprints[blueprintIndex % m_roomBlueprints.Length];
	}
}
