/*
 * Checks how the player record is saved and loaded on the device, how a small two-number file can
 * raise a loaded player, how loading falls back to a backup, and how the record is copied to and
 * from the cloud. A relaunch on the same device is done by copying the old data folder's files
 * into the new one in the setup passed to Play.Start. NewUser builds players to save before the
 * game starts, and Cloud reads the cloud copy back for comparison.
 */
using System;
using System.IO;
using System.Linq;
using Engine;
using Parse;
using Serialization;
using UnityEngine;
using Xunit;

public class PlayerDataTests
{
    /// <summary>
    /// Sets the player up as a new install would, keeping the given XP and credits.
    /// </summary>
    static User NewUser(double exp, double credits = 10000)
    {
        User u = new User { Exp = exp, Credits = credits };
        u.EnsureSetup();
        u.SetupNewUser();
        return u;
    }

    static User Cloud()
    {
        // Finds the user record whose facebookId matches FB.UserId and deserializes its json
        // field; returns null when there is no record or no json.
        ParseUser p = (ParseUser)ParseObject.GetQuery("_User").WhereEqualTo("facebookId", FB.UserId).FirstOrDefaultAsync().Result;
        return p == null || !p.ContainsKey("json") ? null : UnitySerializer.JSONDeserialize<User>(p.Get<string>("json"));
    }

    [Fact]
    public void PlayerRoundTripsThroughTheDeviceSave()
    {
        Play.Lobby();
        User u = Play.User;
        u.Exp = 1500;
        u.CheckLevelUp(true);
        u.Credits = 123456;
        DateTime sale = DateTime.UtcNow.AddHours(-2);
        u.SaleTimestamps["Sale40Off1"] = sale;
        u.BuffManager.Buffs.Add(new StickySymbolBuff { Reel = 2, Row = 1, Symbol = "Wild", ExpireTime = DateTime.UtcNow.AddHours(1) });
        u.UpdateResource(new Resource { Name = "Gems", Count = 3 });
        UserManager.Instance.Save(true);
        string old = Play.Data;
        Play.Start("PreLobby", () => { foreach (string f in Directory.GetFiles(old)) File.Copy(f, Path.Combine(Play.Data, Path.GetFileName(f))); });
        User r = Play.User;
        // The tuple compares all four values in one assertion.
        Assert.Equal((123456.0, 1500.0, sale, 3.0), (r.Credits, r.Exp, r.SaleTimestamps["Sale40Off1"], r.GetResource("Gems").Count));
        Assert.IsType<StickySymbolBuff>(Assert.Single(r.BuffManager.Buffs));
        // Install incentives come from the save; noon is made anew.
        Assert.Equal("RetentionIncentive5,NoonIncentive1", string.Join(",", r.PendingIncentives.GroupBy(i => i.GetType().Name).Select(g => g.Key + g.Count())));
    }

    [Fact]
    public void SavesRotateThroughThreeFilesAndBackUpAfterAHundred()
    {
        Play.Lobby();
        for (int i = 0; i < 3; i++)
        {
            // Saves rotate through three files: from cycle 2, for example, (2 + 1) % 3 = 0, so the
            // next save goes to the first file and records cycle 0.
            int next = (Play.User.SaveCycle + 1) % 3;
            Play.User.Credits = i;
            UserManager.Instance.Save(true);
            User f = UnitySerializer.DeserializeFromFile<User>(LocalFilePersistence.DATA_FILES[next]);
            Assert.Equal((next, next, (double)i), (Play.User.SaveCycle, f.SaveCycle, f.Credits));
        }
        // Mini.dat holds "credits,exp" as plain text.
        Assert.Equal(Play.User.Credits + "," + Play.User.Exp, File.ReadAllText(Path.Combine(Play.Data, "Mini.dat")));
        // More than a hundred further saves must leave a backup file holding the same player.
        for (int i = 0; i < 101; i++) UserManager.Instance.Save(true);
        Assert.Equal(Play.User.UserID, UnitySerializer.DeserializeFromFile<User>("Backup.dat").UserID);
    }

    [Theory]
    [InlineData(100, 10500, 450, true)]
    [InlineData(100, 10500, 500, false)]      // EXP gap not below the level's span
    [InlineData(100, 1010000, 450, false)]    // credit gap too big
    [InlineData(100, 10000, 450, false)]      // no credit gain
    [InlineData(100, 10500, 100, false)]      // no EXP gain
    [InlineData(122500, 10500, 122600, false)] // top level
    public void MiniDataRaisesALoadedPlayerWithinLimits(double exp, double miniCredits, double miniExp, bool raised)
    {
        // The saved player is written before the game starts, so loading it is what the row
        // checks.
        Play.Start("PreLobby", () =>
        {
            UnitySerializer.SerializeToFile(NewUser(exp), "User4.dat");
            File.WriteAllText(Path.Combine(Play.Data, "Mini.dat"), miniCredits + "," + miniExp);
        });
        // Not raised means the saved player's own 10,000 credits and XP.
        Assert.Equal(raised ? miniCredits : 10000, Play.User.Credits);
        Assert.Equal(raised ? miniExp : exp, Play.User.Exp);
    }

    [Fact]
    public void LoadFallsBackToTheBackupThenFails()
    {
        User saved = NewUser(0);
        Play.Start("PreLobby", () =>
        {
            // All three rotating files are unreadable, so loading must fall back to the backup and
            // log Blob_Load_Backup_Success.
            foreach (string f in LocalFilePersistence.DATA_FILES) File.WriteAllText(Path.Combine(Play.Data, f), "{broken");
            UnitySerializer.SerializeToFile(saved, "Backup.dat");
        });
        Assert.Equal(saved.UserID, Play.User.UserID);
        Assert.Contains("Blob_Load_Backup_Success", File.ReadAllText(Path.Combine(Play.Data, "Stats.log")));
        File.Delete(Path.Combine(Play.Data, "Backup.dat"));
        // With the backup deleted as well, loading throws "User Load Failed".
        Exception e = Assert.Throws<Exception>(() => new LocalFilePersistence().LoadUser(u => { }));
        Assert.Equal("User Load Failed", e.Message);
        Play.Start();
        // A fresh start creates a new player with a different id.
        Assert.NotEqual(saved.UserID, Play.User.UserID);
        UserManager.Instance.Save(true); // a throwing start runs once
        int starts = 0;
        // The start callback's exception propagates out of Load, and the callback runs just once.
        Assert.Throws<InvalidOperationException>(() => UserManager.Instance.Load(() => { starts++; throw new InvalidOperationException(); }));
        Assert.Equal(1, starts);
    }

    [Fact]
    public void FacebookButtonSavesThePlayerToTheCloud()
    {
        Play.Lobby(() =>
        {
            User u = NewUser(500, 40000);
            u.Experiments["FacebookLogin"] = 1;
            UnitySerializer.SerializeToFile(u, "User4.dat");
        });
        // After login, credits rise from 40,000 to 42,500, and the cloud copy keeps the saved
        // player's 500 XP.
        Play.Click("FacebookButton");
        Play.Click("LoginButton");
        Play.Until(() => Play.Shown("GenericTextDialog"));
        Assert.Equal(42500, Play.User.Credits);
        Assert.True(Play.User.IsFBUser);
        Assert.Equal(500, Cloud().Exp);
        Assert.Equal(27000, Cloud().Credits); // a new cloud player, levelled to 2
        Play.User.Exp = 2000;
        UserManager.Instance.Save(true);
        // A later save reaches the cloud off the main thread, so the case polls until the cloud
        // shows 2000.
        Play.Until(() => Cloud().Exp == 2000);
        Assert.Equal(2000, Cloud().Exp);
    }

    [Fact]
    public void CloudWithoutLoginLoadsNullAndWritesNothing()
    {
        Play.Lobby();
        bool loaded = false, saved = false;
        ParsePersistence parse = new ParsePersistence();
        // Without a login, loading hands null to the callback, saving still calls its callback,
        // and no user record is written.
        parse.LoadUser(u => loaded = u == null);
        parse.SaveUser(Play.User, () => saved = true);
        Play.Run(0.5f);
        Assert.True(loaded && saved);
        Assert.Null(ParseObject.GetQuery("_User").FirstOrDefaultAsync().Result);
    }

    [Fact]
    public void CloudSyncRaisesLocalExpAndNeverSavesALowerOne()
    {
        Play.Lobby();
        FB.Login("user_friends", null);
        ParseUser p = ParseFacebookUtils.LogInAsync(FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt).Result;
        // The cloud copy holds a player at 1300 XP, more than the local one.
        p["json"] = UnitySerializer.JSONSerialize(NewUser(1300), true);
        p.SaveAsync().Wait();
        double credits = Play.User.Credits;
        Play.Find<LobbyFullLogic>().StartCoroutine(UserManager.Instance.TryFacebookPersistenceSync());
        // The sync must raise the local player to level 3 and grant 5000 credits and 2 lobby wheel
        // spins.
        Play.Until(() => Play.User.Exp == 1300);
        Assert.Equal(1300, Play.User.Exp);
        Assert.Equal(3, Play.User.Level.LevelNum);
        Assert.Equal(credits + 5000, Play.User.Credits);
        Assert.Equal(2, Play.User.GetResource("LobbyWheelSpins").Count);
        // Saving a lower XP must leave the cloud at 1300.
        Play.User.Exp = 1000;
        UserManager.Instance.Save(true);
        Play.Run(0.5f);
        Assert.Equal(1300, Cloud().Exp);
    }

    [Theory]
    [InlineData(1500, "3", "1,500", "Next: 2.6K")]
    [InlineData(200000, "30", "200,000", "MAX LEVEL!")]
    public void SlotShowsThePlayerLevel(double exp, string level, string shown, string next)
    {
        Play.Lobby();
        Play.User.Exp = exp;
        Play.User.CheckLevelUp(false);
        // Three seconds is long enough for the slot to load after clicking a card.
        Play.Click("LobbyCardPrefab(Clone)", 3);
        Assert.Equal(level, Play.Text("LevelText"));
        Assert.Equal(shown, Play.Text("LevelDisplay"));
        Assert.Equal(next, Play.Text("NextLevel"));
    }

    [Fact]
    public void SaveWaitsForTheNextFrameUnlessImmediate()
    {
        Play.Lobby();
        string mini = Path.Combine(Play.Data, "Mini.dat");
        UserManager.Instance.Save(true);
        Play.User.Credits = 777;
        // Without true the save is deferred: Mini.dat is unchanged until a frame has run.
        UserManager.Instance.Save();
        Assert.NotEqual("777,0", File.ReadAllText(mini));
        Play.Run(0.1f);
        // The fresh player's XP is 0, hence "777,0".
        Assert.Equal("777,0", File.ReadAllText(mini));
    }
}
