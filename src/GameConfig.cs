using System;
using System.Collections.Generic;
using Engine;
using Engine.Config;
using UnityEngine;

/// <summary>
/// Level, machine level, wheel and experiment tables, read once from Resources/Config/GameConfig.
/// </summary>
public class GameConfig
{
    private static GameConfig instance;
    public static GameConfig Instance
    {
        get
        {
            if(instance == null)
            {
                TextAsset asset = Resources.Load("Config/GameConfig") as TextAsset;
                instance = Serialization.UnitySerializer.JSONDeserialize<GameConfig>(asset.text);
            }
            return instance;
        }
    }

    public double DailyBonusMinuteDuration;
    // Credits for each opened Facebook gift.
    public double GiftCredits;
    public List<Level> Levels;
    public List<MachineLevel> MachineLevels;
    public List<WheelReward> WheelRewards;
    public Dictionary<WheelRewardType, double> WheelRewardPayouts;
    // Experiment name to its number of variants.
    public Dictionary<string, int> Experiments;

    /// <summary>
    /// The highest level whose RequiredExp is reached, and the progress towards the next one
    /// (1 at the top level).
    /// </summary>
    public LevelPercent CalculateLevelForExp(double exp)
    {
        Level level = Levels[0];
        foreach(Level l in Levels)
        {
            if(l.RequiredExp <= exp && l.LevelNum > level.LevelNum)
            {
                level = l;
            }
        }
        Level next = Levels.Find(l => l.LevelNum == level.LevelNum + 1);
        double percent = next == null ? 1 : (exp - level.RequiredExp) / (next.RequiredExp - level.RequiredExp);
        return new LevelPercent { Level = level, Percent = (float)Math.Max(0, Math.Min(1, percent)) };
    }

    public Level HighestLevel()
    {
        Level highest = Levels[0];
        foreach(Level l in Levels)
        {
            if(l.LevelNum > highest.LevelNum)
            {
                highest = l;
            }
        }
        return highest;
    }

    /// <summary>
    /// The highest machine level whose XP for the tier (1 to 4) is reached; the first level below
    /// that.
    /// </summary>
    public MachineLevel GetMachineLevelForXP(double xp, int lobby)
    {
        MachineLevel level = MachineLevels[0];
        foreach(MachineLevel l in MachineLevels)
        {
            if(l.RequiredXP[lobby - 1] <= xp && l.Level > level.Level)
            {
                level = l;
            }
        }
        return level;
    }

    public static string GetMachineXPResourceKey(BundleDescription bundle)
    {
        return bundle.Name + "_XP";
    }

    /// <summary>
    /// Zero means the player has not unlocked the machine.
    /// </summary>
    public static double GetMachineXP(BundleDescription bundle, User user)
    {
        return user.GetResource(GetMachineXPResourceKey(bundle)).Count;
    }
}
