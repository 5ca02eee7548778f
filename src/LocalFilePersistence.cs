using System;
using UnityEngine;
using System.Collections.Generic;
using Engine;

/// <summary>
/// Local save that rotates through three data files, keeps a periodic backup and writes a small
/// credits and EXP check file.
/// </summary>
public class LocalFilePersistence : IPersistence
{
    /// <summary>
    /// Index order matches SaveCycle 0 to 2. Changing the count also needs the modulo in SaveUser
    /// changed.
    /// </summary>
    public static List<string> DATA_FILES = new List<string>
    {
        "User4.dat",
        "User5.dat",
        "User6.dat"
    };

    public static string BACKUP_DATA_FILE = "Backup.dat";
    public static string MINI_DATA_FILE = "Mini.dat";

    //test save
    private int saveCount = 0;

    //Stop spamming sim splain in save errors (which probably are not recoverable)
    private int saveFailReports = 0;

    /// <summary>
    /// Counts failed backups and is reported with each failure event.
    /// </summary>
    private int failCommits = 0;

    /// <summary>
    /// A null user still calls onComplete. Save errors are swallowed and onComplete always runs.
    /// </summary>
    public void SaveUser(User user, Action onComplete)
    {
        if(user == null)
        {
            if(onComplete != null)
            {
                onComplete();
            }

            return;
        }

        user.PrepForSave();

        try
        {
            saveCount++;

            // Find the next cycle number
            user.SaveCycle = (user.SaveCycle + 1) % 3;
            // Grab the next available data file
            string saveFile = GetSaveFile(user);

            Serialization.UnitySerializer.SerializeToFile(user, saveFile);

            // If we've made too many saves, make sure we have a backup of the data
            if(saveCount > 100)
            {
                if(BackupSave(user))
                {
                    saveCount = 0;
                }
                else if(saveCount > 150)
                {
                    saveCount = 0;
                }
            }

            // After any successful user save, do a mini save
            MiniSave(user);
        }
        catch(Exception)
        {
            // At most 3 failure events are sent per instance.
            if(saveFailReports < 3)
            {
                saveFailReports++;
                StatsManager.Instance.QuickEvent("Blob_Save_Failed", true);
            }
        }

        if(onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Tries the rotating files twice, then the backup. Throws if all three fail or the backup is
    /// null.
    /// </summary>
    public void LoadUser(Action<User> onComplete)
    {
        User user = null;

        // Try to load the data the first time
        try
        {
            Serialization.UnitySerializer.Verbose = true;
            user = Serialization.UnitySerializer.DeserializeFromFiles<User>(DATA_FILES);

            // The check file may raise credits and EXP on the loaded user before it is handed
            // back.
            MiniLoad(user);

            onComplete(user);
            return;
        }
        catch(Exception)
        {
            // No data files could be loaded, this shouldn't happen ever, send a message to Flurry
            StatsManager.Instance.QuickEvent("Blob_Load_Failed", true);
        }
        
        // Now for the retry, just in case the file was temporaritly not accessible
        try
        {
            user = Serialization.UnitySerializer.DeserializeFromFiles<User>(DATA_FILES);
            MiniLoad(user);

            onComplete(user);
            return;
        }
        catch(Exception)
        {
            // No data files could be loaded, this shouldn't happen ever, send a message to Flurry
            StatsManager.Instance.QuickEvent("Blob_Load_Retry_Failed", true);
        }

        // Finally, lets try the backup file
        try
        {
            user = Serialization.UnitySerializer.DeserializeFromFile<User>(BACKUP_DATA_FILE);
            if(user != null)
            {
                StatsManager.Instance.QuickEvent("Blob_Load_Backup_Success", true);

                MiniLoad(user);
                onComplete(user);
                return;
            }
        }
        catch(Exception)
        {
            // The backup safe fails aswell, again an issue which need high visiblity
            StatsManager.Instance.QuickEvent("Blob_Load_Backup_Failed", true);
        }

        // Something very bad happened, fail out the load
        throw new Exception("User Load Failed");
    }

    /// <summary>
    /// A null user maps to the first file. Otherwise SaveCycle must be 0 to 2.
    /// </summary>
    private string GetSaveFile(User user)
    {
        if(user == null)
        {
            return DATA_FILES[0];
        }

        return DATA_FILES[user.SaveCycle];
    }

    // Save a small version of the user for detection of totally corrupt save data
    private void MiniSave(User user)
    {
        if(user != null)
        {
            // Stored as "credits,exp" text.
            string data = user.Credits + "," + user.Exp;
            System.IO.File.WriteAllText(Application.persistentDataPath + "/" + MINI_DATA_FILE, data);
        }
    }

    // Make a backup of a save that is deemed valid
    private bool BackupSave(User user)
    {
        // Re-reads the file just written and copies it only if it deserializes to a user, so an
        // unreadable save never replaces the backup.
        string reason = string.Empty;

        try
        {
            // Grab the current save data
            string saveFile = GetSaveFile(user);
            // If we can deserialize it, then lets make a backup
            var data = Serialization.UnitySerializer.DeserializeFromFile<User>(saveFile);
            if(data != null)
            {
                Serialization.UnitySerializer.CopySerializedFile(saveFile, BACKUP_DATA_FILE);
                return true;
                
            }
            else
            {
                // This one is surpised we actually hit
                reason = "NullData";
                StatsManager.Instance.ForceUpload();
            }
        }
        catch(Exception)
        {
            reason = "Exception";
        }

        failCommits++;
        var stats = new Dictionary<string, object>();
        stats.Add("count", failCommits.ToString());
        stats.Add("failType", reason);
        StatsManager.Instance.LogEvent("Blob_Backup_Save_Failed", stats, false, 0, true);

        return false;
    }

    // Verify the save data with the mini save version
    private void MiniLoad(User user)
    {
        try
        {
            if(user != null && System.IO.File.Exists(Application.persistentDataPath + "/" + MINI_DATA_FILE))
            {
                string data = System.IO.File.ReadAllText(Application.persistentDataPath + "/" + MINI_DATA_FILE);
                string[] split = data.Split(',');

                if(split.Length == 2)
                {
                    double miniCredits = System.Convert.ToInt64(split[0]);
                    double miniExp = System.Convert.ToInt64(split[1]);

                    // Applies only when the check file has more EXP than the loaded save and the
                    // player is below the top level.
                    if(miniExp > user.Exp && user.Level.LevelNum < GameConfig.Instance.HighestLevel().LevelNum)
                    {
                        // Is the distance close enough? Is the distance low to possible?
                        Level nextLevel = GameConfig.Instance.Levels.Find(l => l.LevelNum == (user.Level.LevelNum + 1));
                        // The EXP gap must be smaller than the span of the current level. For
                        // example, levels needing 1000 and 1500 EXP allow a gap of up to 499.
                        double expNeeded = nextLevel.RequiredExp - user.Level.RequiredExp;
                        double expDelta = miniExp - user.Exp;
                        if(expDelta < expNeeded)
                        {
                            // Now to verify credits, which defnitely should not be lost, ever
                            // Find the credit distance
                            double creditDelta = miniCredits - user.Credits;
                            // First line of defense, make sure nothing is tooooo big
                            if(creditDelta < 1000000 && 
                               // If it is less than 0, something bad happend
                               creditDelta > 0)
                            {
                                // OKAY, make the swap...
                                user.Credits = miniCredits;
                                user.Exp = miniExp;

                                StatsManager.Instance.LogEvent("LoadFromMiniData",
                                    new Dictionary<string, object>
                                    {
                                        {"CreditDelta", creditDelta.ToString()},
                                        },
                                    false, 0, false);
                            } //else too much delta
                        } // else exp difference is too high
                    } // else we've detected a bad save before
                }
            }
        }
        catch(Exception)
        {
            // Something went wrong with this (the file may not exist)
        }
    }
}
