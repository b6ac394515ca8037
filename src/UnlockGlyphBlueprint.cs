/*
 * Holds a glyph's grid position, set once in the constructor and read through x and y;
 * LevelBlueprint matches glyphs against board coordinates with it.
 */
using System;
using UnityEngine;

[Serializable]
public class UnlockGlyphBlueprint 
{
    [SerializeField] private int m_xPosition;
    [SerializeField] private int m_yPosition;

    public UnlockGlyphBlueprint(int xPosition, int yPosition)
    {
        m_xPosition = xPosition;
        m_yPosition = yPosition;
    }

    public int x
    {
        get { return m_xPosition; }
    }

    public int y
    {
        get { return m_yPosition; }
    }
}
