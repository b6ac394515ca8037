/*
 * Saved position and highlight state for one unlock glyph on a board, copied from its blueprint.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class GlyphData
{
    [JsonProperty] int m_xPosition;
    [JsonProperty] int m_yPosition;
    [JsonProperty] bool m_highlighted;

    public GlyphData() { }

    /// <summary>
    /// Copies only the position; Highlighted starts false.
    /// </summary>
    public GlyphData( UnlockGlyphBlueprint ugb )
    {
        m_xPosition = ugb.x;
        m_yPosition = ugb.y;
    }

    public int x { get { return m_xPosition; } }
    public int y { get { return m_yPosition; } }

    public bool Highlighted
    {
        get { return m_highlighted; }
        set { m_highlighted = value; }
    }
}
