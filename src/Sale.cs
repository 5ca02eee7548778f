/*
 * Describes a timed sale: key, experiment name, discount, minimum level, duration, cooldown and
 * its sale packages, all fixed by the constructor through private setters.
 */
using System;
using System.Collections.Generic;

public class Sale
{
    public Sale(string key, string experiment, float percentDiscount, int minLevel, TimeSpan duration, TimeSpan cooldown, List<SalePackage> packages)
    {
        this.Key = key;
        this.Experiment = experiment;
        this.PercentageDiscount = percentDiscount;
        this.MinimumLevel = minLevel;
        this.Duration = duration;
        this.Cooldown = cooldown;
        // The list is stored as passed, so later changes by the caller show through.
        this.Packages = packages;
    }

    public string Key { get; private set; }
    public string Experiment { get; private set; }
    public float PercentageDiscount { get; private set; }
    public int MinimumLevel { get; private set; }
    public TimeSpan Duration { get; private set; }
    public TimeSpan Cooldown { get; private set; }

    public List<SalePackage> Packages { get; private set; }
}
