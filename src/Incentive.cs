using System;
using System.Collections.Generic;
using Engine;

/// <summary>
/// A reward kept in User.PendingIncentives: granted once TargetTime has passed, unless ExpireTime
/// passed first.
/// </summary>
public class Incentive
{
    public Incentive()
    {
    }

    public DateTime CreationTime { get; set; }
    public DateTime TargetTime { get; set; }
    public DateTime ExpireTime { get; set; }
    public bool Collected { get; set; }
    public List<Resource> Reward { get; set; }

    /// <summary>
    /// Brings the incentive up to date with the clock: an expired one is marked collected so the
    /// next collection drops it.
    /// </summary>
    public virtual void Refresh()
    {
        if (ExpireTime < DateTime.UtcNow)
        {
            Collected = true;
        }
    }

    public virtual void Clear()
    {
        UnityEngine.Debug.Log("Incentive cleared: " + GetType() + " Target: " + TargetTime);
    }
}
