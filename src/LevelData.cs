/*
 * Holds one level's serializable settings: name, timer, block target, bonus chance.
 */
using UnityEngine;

[System.Serializable]
public class LevelData
{
    public string name;
    public float timer;
    public int targetBlocks;
    public float bonusChance;
}
