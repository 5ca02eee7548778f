using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keeps every analytics event it is given; uploading appends the ones not yet written as JSON
/// lines to Stats.log under the persistent data path.
/// </summary>
public class StatsManager
{
    private static StatsManager instance;
    public static StatsManager Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new StatsManager();
            }
            return instance;
        }
    }

    public List<Dictionary<string, object>> Events = new List<Dictionary<string, object>>();
    private int uploaded = 0;

    public void QuickEvent(string name, bool immediate = false)
    {
        LogEvent(name, null, false, 0, immediate);
    }

    /// <summary>
    /// An immediate event is uploaded at once with everything pending.
    /// </summary>
    public void LogEvent(string name, Dictionary<string, object> parameters = null, bool timed = false, long count = 0, bool immediate = false, double revenue = 0, StatTarget target = StatTarget.All)
    {
        Events.Add(new Dictionary<string, object>
        {
            { "Event", name }, { "Params", parameters }, { "Timed", timed }, { "Count", count },
            { "Revenue", revenue }, { "Target", target.ToString() }, { "Time", System.DateTime.UtcNow }
        });
        if(immediate)
        {
            ForceUpload();
        }
    }

    public void ForceUpload()
    {
        using(StreamWriter writer = File.AppendText(Application.persistentDataPath + "/Stats.log"))
        {
            for(; uploaded < Events.Count; uploaded++)
            {
                writer.WriteLine(JsonConvert.SerializeObject(Events[uploaded]));
            }
        }
    }

    /// <summary>
    /// Records the player's experiment variants and uploads.
    /// </summary>
    public void SendExperimentStats()
    {
        Dictionary<string, object> variants = new Dictionary<string, object>();
        foreach(KeyValuePair<string, int> pair in UserManager.Instance.User.Experiments)
        {
            variants.Add(pair.Key, pair.Value);
        }
        LogEvent("Experiments", variants, false, 0, true);
    }
}
