/*
 * Configures one room: its messages, the door unlock word with one prefilled flag per letter, the
 * ordered level blueprints played in it, and the hint timings.
 */
using UnityEngine;

[CreateAssetMenu]
public class RoomBlueprint : ScriptableObject
{
	[SerializeField] private string m_messageAbove;
	[SerializeField] private string m_messageBelow;
	[SerializeField] private string m_doorUnlockWord;
	[SerializeField] private LevelBlueprint[] m_levelBlueprints;

	[SerializeField] private bool[] m_prefilledLetters;

	[SerializeField] private bool m_doorTutorialEnabled;

	[SerializeField] private float m_timeInactiveBeforeHint;
    [SerializeField] private float m_timeBeforeTreeHint;

    [SerializeField] private bool m_hintFirstRoom = false;

    public bool ShouldHintFirstRoom()
    {
        return m_hintFirstRoom;
    }

	/// <summary>
	/// Keeps one flag per letter of the unlock word: if the stored array is missing or its length
	/// differs, it is replaced by an all-false array of the word's length, discarding the old
	/// flags. A null unlock word throws here.
	/// </summary>
	public bool[] GetPrefilledLetters()
	{
		if (m_prefilledLetters == null || m_prefilledLetters.Length != m_doorUnlockWord.Length)
		{
			m_prefilledLetters = new bool[m_doorUnlockWord.Length];
		}
		return m_prefilledLetters;
	}

	public bool DoorTutorialEnabled()
	{
		return m_doorTutorialEnabled;
	}

	public string GetUniqueIdentifier()
	{
		return name;
	}

	public string GetMessageAbove()
	{
		return m_messageAbove;
	}

	public string GetMessageBelow()
	{
		return m_messageBelow;
	}

	public string GetDoorUnlockWord()
	{
		return m_doorUnlockWord;
	}

	public int GetNumberOfBlueprints()
	{
		return m_levelBlueprints.Length;
	}

	public LevelBlueprint GetBlueprint(int boardIndex)
	{
		// Out-of-range indices clamp to the first or last level, so index 7 with three levels
		// returns the third; an empty array throws.
		boardIndex = Mathf.Clamp(boardIndex, 0, m_levelBlueprints.Length - 1);
		return m_levelBlueprints[boardIndex];
	}

	public float GetTimeInactiveBeforeHint()
	{
		return m_timeInactiveBeforeHint;
	}

    public float GetTimeBeforeTreeHint()
    {
        return m_timeBeforeTreeHint;
    }
}
