using System;
using UnityEngine;
using Dalmevan;

/// <summary>
/// Keeps the player's times in PlayerPrefs: when the game was last left and when the last loot box
/// was opened.
/// </summary>
public class DataManager : MonoBehaviour
{
    public static DataManager Instance;

    public bool CheatsOn;
    [SerializeField] private int offlineEarningsPerMinute;

    private int offlineEarnings;

    private const string LastPauseKey = "LastPauseTime";
    private const string LastLootBoxKey = "LastLootBoxTime";

    public void CreateInstance()
    {
        if (null == Instance)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Whole seconds since the last loot box was opened, or -1 before the first one.
    /// </summary>
    public int TimeSinceLastLootBox()
    {
        if (!PlayerPrefs.HasKey(LastLootBoxKey)) return -1;
        return (int)TimeSince(LastLootBoxKey).TotalSeconds;
    }

    public void SaveLootBoxTime()
    {
        SaveTime(LastLootBoxKey);
    }

    /// <summary>
    /// Earnings count whole minutes since the game was last left, and the time is stored again so
    /// that they are paid only once.
    /// </summary>
    public void OnResumeGame()
    {
        offlineEarnings = PlayerPrefs.HasKey(LastPauseKey) ? (int)TimeSince(LastPauseKey).TotalMinutes * offlineEarningsPerMinute : 0;
        SaveTime(LastPauseKey);
    }

    public int GetOfflineEarnings()
    {
        return offlineEarnings;
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveTime(LastPauseKey);
        }
    }

    private TimeSpan TimeSince(string key)
    {
        return DateTime.UtcNow - new DateTime(long.Parse(PlayerPrefs.GetString(key)), DateTimeKind.Utc);
    }

    private void SaveTime(string key)
    {
        PlayerPrefs.SetString(key, DateTime.UtcNow.Ticks.ToString());
        mUtility.SaveData();
    }
}
