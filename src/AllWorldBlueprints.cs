/*
 * Holds an inspector-set list of world blueprints and returns a new shallow copy of it, so callers
 * can change the list without changing the asset's list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[CreateAssetMenu]
public class AllWorldBlueprints : ScriptableObject
{
    [SerializeField]
    private List<WorldBlueprint> m_allWorlds;

    public List<WorldBlueprint> GetAllWorlds()
    {
        return m_allWorlds.GetRange( 0 , m_allWorlds.Count );
    }
}
