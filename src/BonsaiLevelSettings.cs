/*
 * Holds per-level tuning values for tile slots, water, growth speed and simulation steps, and a
 * settings asset that returns the entry for a one-based level number.
 */
using System;
using UnityEngine;


[System.Serializable]
public class BonsaiLevel
{
    [SerializeField] private int m_tileSlotsAdded = 1;
    [SerializeField] private int m_requiredWater = 10;
    [SerializeField] private float m_growthSpeed = 0.1f;
    [SerializeField] private int m_simulationStepsPerWater = 10;

    public int TileSlotsAdded()
    {
        return m_tileSlotsAdded;
    }

    public int RequiredWater()
    {
        return m_requiredWater;
    }

    public float GrowthSpeed()
    {
        return m_growthSpeed;
    }

    public int SimulationStepsPerWater()
    {
        return m_simulationStepsPerWater;
    }
}

[CreateAssetMenu]
public class BonsaiLevelSettings : ScriptableObject
{
    [SerializeField] private BonsaiLevel[] m_levels;

    /// <summary>
    /// Level numbers are one-based: level 1 reads index 0, level 0 or below also reads index 0, and
    /// a level past the end reads the last entry; with an empty array any level throws.
    /// </summary>
    public BonsaiLevel GetLevel(int level)
    {
        //Mathf.Clamp(...) handles before 0 and after max length
        return m_levels[Mathf.Clamp(level - 1, 0, m_levels.Length - 1)];
    }
}
