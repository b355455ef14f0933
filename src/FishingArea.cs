using UnityEngine;

public class FishingArea : ScriptableObject
{
    public FishGroup[] FishGroupArray;
    public int FishGroupBaseReward;
    public int FishGroupIncrementReward;
    public int FishGroupIncrementDepth;
    public int MaxRareFishesPerGroup;
    [Range(0f, 1f)] public float RareFishSpawnRate;
    public int MaxShinyFishesPerGroup;
    [Range(0f, 1f)] public float ShinyFishSpawnRate;
}
