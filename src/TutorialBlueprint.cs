/*
 * Defines a tutorial as an ordered list of scripted moves, each with a type, board positions, an
 * optional letter and flags. AllAskForTiles turns the letters of moves from a given step onward
 * into default tiles to request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialPosition 
{
    public int posX;
    public int posZ;
}

[Serializable]
public class TutorialMove 
{
    public TutorialMoveType m_moveType;
    public List<TutorialPosition> m_positions;
    public string m_character;
    public bool m_optIn;
    public bool m_enableWordlengthBolt = true;
}

[CreateAssetMenu]
public class TutorialBlueprint : ScriptableObject 
{
    [SerializeField] 
    private List<TutorialMove> m_moves;

    /// <summary>
    /// An index outside the list returns null instead of throwing.
    /// </summary>
    public TutorialMove GetMove(int moveIndex)
    {
        if (moveIndex >= 0 && moveIndex < m_moves.Count)
        {
            return m_moves[moveIndex];
        }
        return null;
    }

    public List<TutorialMove> GetAllTutorialMoves()
    {
        return m_moves;
    }

    /// <summary>
    /// Moves without a letter are skipped, so the result can be shorter than the move count: from
    /// step 1 of moves with letters "A", "" and "B", it gives one tile for "B". A letter of "-"
    /// gives a tile that is not prefilled.
    /// </summary>
    public List<BoardTileBlueprint> AllAskForTiles(int fromStep = 0)
    {
        List<BoardTileBlueprint> requests = new List<BoardTileBlueprint>();
        for (int i = fromStep; i < m_moves.Count; i++)
        {
            TutorialMove move = m_moves[i];
            if (move.m_character != null && move.m_character != string.Empty)
            {
                requests.Add(new BoardTileBlueprint(TileType.DefaultTile, move.m_character));
            }
        }
        return requests;
    }
}
