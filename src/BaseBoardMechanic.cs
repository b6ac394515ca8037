/*
 * Abstract base for board mechanics. BoardLogic calls these hooks when a tile is dropped, for each
 * swiped tile, and once per valid word; each hook does nothing unless overridden.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[RequireComponent(typeof(BoardLogic))]
public abstract class BaseBoardMechanic : MonoBehaviour {

    public virtual void TriggerForTile(TileController tile)
    {
    }

    public virtual IEnumerator TriggerForSequence(List<TileController> tiles)
    {
        yield return null;
    }

    public virtual void TriggerForDropTile(TileController tile)
    {
    }
}
