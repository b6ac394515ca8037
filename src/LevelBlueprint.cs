/*
 * Stores one level's board as a flat tile array addressed by x, y and z, along with the tiles to
 * ask for, the reward tile count, unlock glyph positions and the tutorial. GetChecksum writes part
 * of this data to bytes and hex-encodes it into a string.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

[CreateAssetMenu]
public class LevelBlueprint : ScriptableObject
{
	[SerializeField] private int m_width;
	[SerializeField] private int m_height;
	[SerializeField] private int m_depth;

	[SerializeField] private int m_numberOfRewardTiles;

	[SerializeField] private BoardTileBlueprint[] m_tiles;
	[SerializeField] private BoardTileBlueprint[] m_askForTiles;

	[SerializeField] private TutorialBlueprint m_tutorialData;

	[SerializeField] private List<UnlockGlyphBlueprint> m_unlockGlyphs = new List<UnlockGlyphBlueprint>();

	public BoardTileBlueprint[] AllAskForTiles
	{
		get { return m_askForTiles; }
	}

	public UnlockGlyphBlueprint[] AllGlyphs
	{
		// Returns a new array on each call, so changing it does not alter the stored list.
		get { return m_unlockGlyphs.ToArray(); }
	}

	public string GetIdentifer()
	{
		return name;
	}

	public int GetDepth()
	{
		return m_depth;
	}

	public int GetHeight()
	{
		return m_height;
	}

	public int GetWidth()
	{
		return m_width;
	}

	public TutorialBlueprint GetTutorial()
	{
		return m_tutorialData;
	}

	public int GetNumberOfRewardTiles()
	{
		return m_numberOfRewardTiles;
	}

	/// <summary>
	/// Linear search; with duplicate positions the first glyph in the list wins, and null means
	/// there is no glyph at that spot.
	/// </summary>
	public UnlockGlyphBlueprint GetGlyphAt(int xPosition, int yPosition)
	{
		foreach (UnlockGlyphBlueprint glyph in m_unlockGlyphs)
		{
			if (glyph.x == xPosition && glyph.y == yPosition)
			{
				return glyph;
			}
		}

		return null;
	}

	public BoardTileBlueprint GetTileAt(int x, int y, int z)
	{
		int index = GetIndex(x, y, z);

		return m_tiles[index];
	}

	private int GetIndex(int x, int y, int z)
	{
		// Layers are z-major: with width 4 and height 3, tile (1, 2, 1) is at 1*12 + 2*4 + 1 = 21.
		return z * m_width * m_height + y * m_width + x;
	}

	/// <summary>
	/// Only the dimensions, reward count, ask-for tile types and glyph positions feed the string;
	/// the tile layout, prefilled letters and tutorial do not. Each int becomes four little-endian
	/// bytes and each byte two hex digits, so a width of 5 starts the string with "05000000".
	/// </summary>
	public string GetChecksum()
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);

		writer.Write(m_width);
		writer.Write(m_height);
		writer.Write(m_depth);

		writer.Write(m_numberOfRewardTiles);

		foreach (BoardTileBlueprint tile in m_askForTiles)
		{
			writer.Write((int)tile.GetTileType());
		}

		foreach (UnlockGlyphBlueprint glyph in m_unlockGlyphs)
		{
			writer.Write(glyph.x);
			writer.Write(glyph.y);
		}

		byte[] buffer = stream.ToArray();

		StringBuilder toReturn = new StringBuilder();

		for (int i = 0; i < buffer.Length; i++)
		{
			toReturn.Append(buffer[i].ToString("x2"));
		}

		return toReturn.ToString();
	}
}
