/*
 * Runs the glyph-unlock objective. Initialise lays out one socket per glyph in the board data,
 * centred in a row, and marks the board objective complete at once if nothing is left to unlock.
 * After each valid word, TriggerForSequence sends every glyph tile in the word to the first free
 * socket and waits for all those unlocks together. It then re-reads the glyph data and reports
 * completion to BoardLogic once every glyph is highlighted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoardButtonUnlockMechanism : BaseBoardMechanic
{
    [SerializeField]
    private GameObject m_glyphPrefab;
    [SerializeField]
    private GameObject m_glyphSocketPrefab;
    [SerializeField]
    private Transform m_glyphSocketTransform;
    [SerializeField]
    private BoardTilePlacement m_tilePlacement;
    [SerializeField]
    private BoardLogic m_boardLogics;
    [SerializeField]
    private float m_tileSocketPadding;
    [SerializeField]
    private float m_initialWaitTime = 0.4f;

    /// <summary>
    /// Once this is true, TriggerForSequence does nothing, so glyph tiles in later words are not
    /// sent to sockets.
    /// </summary>
    private bool m_allUnlocked = false;
    private BoardData m_boardData;

    private List<GlyphController> m_boardGlyphs = new List<GlyphController>();
    private List<GlyphSocketController> m_glyphSockets = new List<GlyphSocketController>();

    /// <summary>
    /// Must run before any sequence is triggered, because it stores the board data and builds the
    /// sockets that UnlockGlyph searches.
    /// </summary>
    public void Initialise(BoardData boardData)
    {
        m_boardData = boardData;

        bool allUnlocked = true;
        int glyphsLocked = 0;
        for (int i = 0; i < m_boardData.Glyphs.Length; i++)
        {
            GlyphData glyph = m_boardData.Glyphs[i];

            allUnlocked &= glyph.Highlighted;
            if (!glyph.Highlighted)
            {
                glyphsLocked++;
            }
            
            GameObject gsObject = Instantiate(m_glyphSocketPrefab);
            GlyphSocketController gs = gsObject.GetComponent<GlyphSocketController>();
            gs.SetGlyphActive(glyph.Highlighted);
            m_glyphSockets.Add(gs);

            Transform gsTransform = gs.GetComponent<Transform>();
            gsTransform.parent = m_glyphSocketTransform;
            
            // Centres the row on the parent transform: with 3 glyphs and padding 2, i = 0, 1, 2
            // give offsets -2, 0 and 2.
            float offset = i * m_tileSocketPadding - m_tileSocketPadding * (m_boardData.Glyphs.Length - 1) / 2.0f;
            gsTransform.localPosition = new Vector3(offset, 0, 0);
            gsTransform.localRotation = Quaternion.identity;   
        }
        m_allUnlocked = allUnlocked;

        int glyphTiles = 0;
        foreach (TileController tile in m_tilePlacement.GetAllTileControllers())
        {
            if (tile.tileData.Type == TileType.GlyphTile)
            {
                glyphTiles++;
            }
        }

        // If the board holds fewer glyph tiles than there are locked glyphs, the objective is
        // treated as complete. With no glyphs at all, the loop above also leaves allUnlocked true.
        if (glyphTiles < glyphsLocked)
        {
            m_allUnlocked = true;
        }
        
        if (m_allUnlocked)
        {
            m_boardLogics.SetObjectiveCompleted();
        }
	}

    public override IEnumerator TriggerForSequence(List<TileController> tiles)
    {
        if (!m_allUnlocked)
        {
            CoroutineWaiter cw = new CoroutineWaiter();

            foreach (TileController tile in tiles)
            {
                if (tile.tileData.Type == TileType.GlyphTile)
                {
                    // Each glyph tile gets its own coroutine, and all of them start in the same
                    // frame, so their unlocks run side by side.
                    cw.AddCoroutine(StartCoroutine(UnlockGlyph(tile.GetComponent<GlyphController>())));
                }
            }

            yield return StartCoroutine(cw.WaitForCompletion());

            // Completion comes from the Highlighted flags in the board data, not from how many
            // unlocks ran.
            bool allUnlocked = true;
            foreach (GlyphData glyph in m_boardData.Glyphs)
            {
                allUnlocked &= glyph.Highlighted;
            }
            m_allUnlocked = allUnlocked;

            if (m_allUnlocked)
            {
                m_boardLogics.SetObjectiveCompleted();
            }
        }
    }

    private IEnumerator UnlockGlyph(GlyphController gc)
    {
        yield return new WaitForSeconds(m_initialWaitTime);

        GlyphSocketController glyphSocket = null;
        foreach(GlyphSocketController gsc in m_glyphSockets)
        {
            if (gsc.IsGlyphNotActiveAndNotReserved())
            {
                glyphSocket = gsc;
                break;
            }
        }

        // More glyph tiles in the word than free sockets: this glyph has none to go to.
        if (glyphSocket == null)
        {
            yield break;
        }

        // The socket is reserved before the unlock yields. The search above skips reserved
        // sockets, so other unlocks started for the same word cannot pick this one.
        glyphSocket.SetReserved();
        yield return StartCoroutine(gc.DoUnlock(glyphSocket));
    }

    private GlyphController GetGlypthAt(int xBoardPosition, int yBoardPosition)
    {
        foreach (GlyphController g in m_boardGlyphs)
        {
            if (g.MatchesPosition(xBoardPosition, yBoardPosition))
            {
                return g;
            }
        }
        return null;
    }
}
