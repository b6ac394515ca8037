/*
 * Describes one board tile's type and an optional prefilled letter; the letter counts as prefilled
 * only when it is given and is not the "-" placeholder.
 */
using System;
using UnityEngine;

[Serializable]
public class BoardTileBlueprint
{
    [SerializeField] private TileType m_tileType;
    [SerializeField] private bool m_prefilled;
    [SerializeField] private string m_character;
    [SerializeField] private bool m_editMode;

    public BoardTileBlueprint(TileType tileType, string character = "-")
    {
        m_tileType = tileType;
        m_character = character;
        // For example, "A" marks the tile prefilled, while the default "-" or null leaves it
        // unset.
        m_prefilled = character != null && character != "-";
    }

    public TileType GetTileType()
    {
        return m_tileType;
    }

    public char? GetPrefilledCharacter()
    {
        // Only the first character is returned, so "AB" yields 'A'; an empty string yields null
        // even though it was marked prefilled.
        if (m_prefilled && !string.IsNullOrEmpty(m_character))
        {
            return m_character[0];
        }

        return null;
    }
}
