/*
 * Xunit tests drive the game's scenes and behaviours through the Play helpers and the stubbed
 * engine. Each test starts a scene or the lobby, advances simulated time with Play.Run, and then
 * checks transforms, texts, active flags and values on components. Place puts a component in the
 * lobby and runs 0.1 seconds. Press clicks a tk2dUIItem held in a named public field and then runs
 * another 0.1 seconds. The run lengths are chosen to land just before and just after the moments
 * the behaviours act, so each pair of checks shows one change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.SlotMachineLogic;
using UnityEngine;
using Xunit;

public class BehaviourTests
{
    // A behaviour placed in the lobby as a saved scene holds it; Place also runs its Start.
    static Component Make(Type t)
    {
        Play.Lobby();
        // GetComponent(t) returns the first component of type t on the object that Scenes.Create
        // made.
        return Scenes.Create(t.Name, t).GetComponent(t);
    }

    static T Make<T>() where T : Component { return (T)Make(typeof(T)); }

    static T Place<T>() where T : Component
    {
        T c = Make<T>();
        Play.Run(0.1f);
        return c;
    }

    static void Press(object owner, string button)
    {
        // GetField(string) finds public fields only, so the button must be a public field of the
        // owner. SimulateClick must return true or the test fails.
        Assert.True(((tk2dUIItem)owner.GetType().GetField(button).GetValue(owner)).SimulateClick());
        Play.Run(0.1f);
    }

    /// <summary>
    /// Single throws when no object or more than one object has the name, so each lookup also
    /// asserts that the name is unique.
    /// </summary>
    static GameObject Only(string name) { return EngineHost.AllObjects.Single(g => g.name == name); }

    [Fact]
    public void CardTestFlipButtonTurnsTheCardOverFiveSeconds()
    {
        Play.Start("CardTest");
        PlayingCard card = Play.Find<PlayingCard>();
        Assert.True(Play.Shown("Back") && !Play.Shown("Face"));
        Play.Click("Flip", 2.4f);
        // Partway through the turn the card's x scale is near zero and the back still shows. 0.2
        // seconds later the face has replaced it, and after the full turn the scale is back at
        // one.
        Assert.True(Play.Shown("Back") && card.transform.localScale.x < 0.1f);
        Play.Run(0.2f);
        Assert.True(Play.Shown("Face") && !Play.Shown("Back"));
        Play.Run(2.6f);
        Assert.Equal(Vector3.one, card.transform.localScale);
        // A second flip, run for 5.1 seconds, leaves the card face down again.
        Play.Click("Flip", 5.1f);
        Assert.False(card.FaceUp);
    }

    [Fact]
    public void TestHelpPanelShowsEgyptSymbolsAndPayouts()
    {
        Play.Start("TestHelpPanel");
        Play.Run(0.1f);
        Assert.Equal("Egypt", Play.Text("TitleText"));
        // Each paytable line lists a symbol followed by its count-and-payout pairs, two spaces
        // apart, and ends in a newline.
        Assert.Contains("Wild  2x 2  3x 30  4x 150  5x 750\n", Play.Text("PaytableText"));
        // The test expects every symbol name to appear in angle brackets in the text that
        // Play.Screen returns.
        string screen = Play.Screen();
        foreach (string symbol in new[] { "Ankh", "Scarab", "Eye", "Cat", "Sphinx", "Pharaoh", "Wild" })
            Assert.Contains("<" + symbol + ">", screen);
    }

    // The lobby's own effects and sound, its web-only element and the elements of level 5 (one inverted).
    [Theory]
    [InlineData(4)]
    [InlineData(5)]
    public void LobbyScenePlacesEffectsSoundAndLevelElements(int level)
    {
        Play.Lobby();
        // The level is set before LobbyFull loads, so the scene sees it while it places its level
        // elements.
        Play.User.LevelNum = level;
        Application.LoadLevel("LobbyFull");
        Play.Run(0.1f);
        // The effect's clone must be parented under the LobbyFullLogic object's transform.
        Assert.Same(Play.Find<LobbyFullLogic>().transform, Only("VFX(Clone)").transform.parent);
        Assert.Equal(new Vector3(61, 50, 586), Only("flashVFX(Clone)").transform.position);
        string screen = Play.Screen();
        Assert.Contains("sound Audio", screen);
        Assert.Contains("notification 2 at ", screen);
        // At level 5 only FromLevel5 shows. At level 4 only BelowLevel5 shows, which is the
        // inverted element.
        Assert.Equal(new[] { level == 5, level < 5 }, new[] { Play.Shown("FromLevel5"), Play.Shown("BelowLevel5") });
        // The web-only element exists in the scene but is left inactive.
        Assert.False(Only("WebOnly").activeSelf);
    }

    [Fact]
    public void TextureLoadManagerUnloadsTheCardSpritesOnLeavingTheLobby()
    {
        Play.Lobby();
        // Single asserts that the manager tracks exactly one sprite, the lobby card's.
        tk2dSprite card = Play.Find<TextureLoadManager>().ManagedSprites.Single();
        Assert.Same(Play.Find<LobbyFullLogic>().LobbyCardPrefab.CardSprite, card);
        Assert.True(card.Collection.TexturesLoaded);
        // The 0.1 seconds after leaving the lobby let the unload take place before the check.
        Application.LoadLevel("LobbyLoader");
        Play.Run(0.1f);
        Assert.False(card.Collection.TexturesLoaded);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EffectDestroysItselfOnceItsParticlesAreDone(bool deleteOnFinish)
    {
        Play.Lobby();
        GameObject vfx = Only("VFX(Clone)");
        // The flag is set before any time runs, so the effect reads it when its particles finish
        // within the 3.5 seconds.
        vfx.GetComponent<FXExpirationBehaviour>().shouldDeleteOnFinish = deleteOnFinish;
        Play.Run(3.5f);
        // With the stub's overloaded ==, a destroyed object compares equal to null.
        Assert.Equal(deleteOnFinish, vfx == null);
    }

    [Fact]
    public void CollectCreditBouncesEveryFiveSecondsWhileReady()
    {
        CollectCreditButton b = Place<CollectCreditButton>();
        Transform credit = b.CreditSprite.transform;
        b.IsReady = true;
        foreach (float at in new[] { 5f, 10f })
        {
            // This runs until 0.1 seconds before each mark. For example, if 0.1 seconds have
            // passed since the level loaded, it runs 4.8 seconds to reach 4.9, and the next 0.2
            // seconds reach 5.1.
            Play.Run(at - 0.1f - Time.timeSinceLevelLoad);
            Assert.Equal(Vector3.zero, credit.localPosition);
            Play.Run(0.2f);
            Assert.True(credit.localPosition.y > 0);
        }
    }

    [Fact]
    public void CollectCreditDropsAwayOnClickWhenReady()
    {
        CollectCreditButton b = Place<CollectCreditButton>();
        // While not ready, the credit sprite is inactive and a click does not bring it up.
        b.IsReady = false;
        b.Button.SimulateClick();
        Assert.False(b.CreditSprite.gameObject.activeSelf);
        b.IsReady = true;
        // Press already runs 0.1 seconds, so the checks below fall 0.6 and 0.9 seconds after the
        // click: first mid-drop and still ready, then hidden and no longer ready.
        Press(b, "Button");
        Play.Run(0.5f);
        Assert.True(b.IsReady && b.CreditSprite.transform.localPosition.y < 0);
        Play.Run(0.3f);
        Assert.False(b.IsReady || b.CreditSprite.gameObject.activeSelf);
    }

    [Fact]
    public void CreditViewRollsToEachBalanceAndCatchesUpOnResume()
    {
        CreditView v = Place<CreditView>();
        v.ListenForChanges(Play.User);
        double start = Play.User.Credits;
        // The format groups thousands and keeps two decimals; 12345.5 shows as "12,345.50".
        Assert.Equal(string.Format("{0:#,###0.00}", start), v.CreditText.text);
        Play.User.Credits = start + 3000;
        Play.Run(1.5f);
        // After 1.5 seconds a rise of 3000 has rolled only part of the way, between 1000 and 2000
        // above the start.
        Assert.InRange(v.CreditValue, start + 1000, start + 2000);
        // While paused, the view finishes the roll already under way to start + 3000 but ignores
        // the later balance of start + 5000.
        v.PauseUpdates();
        Play.User.Credits = start + 5000;
        Play.Run(1.6f);
        Assert.Equal(start + 3000, v.CreditValue);
        Play.Run(3.1f);
        Assert.Equal(start + 3000, v.CreditValue);
        v.ResumeUpdates();
        // On resume the view rolls on to the balance it missed.
        Play.Run(3.1f);
        Assert.Equal(start + 5000, v.CreditValue);
    }

    [Theory]
    [InlineData(1299, "2")]
    [InlineData(1300, "3")]
    public void LobbyLevelUIShowsTheLevelOfTheExperience(double exp, string level)
    {
        LobbyLevelUI ui = Place<LobbyLevelUI>();
        // Setting Exp updates the text at once, with no time run. 1299 shows level 2 and 1300
        // shows level 3, so level 3 begins at 1300.
        ui.Exp = exp;
        Assert.Equal(level, ui.Numbers.text);
    }

    [Fact]
    public void SingleButtonDialogHidesBeforeItsCallbackWhenAsked()
    {
        SingleButtonDialog d = Make<SingleButtonDialog>();
        // The flag starts true, so the test also fails if the callback never runs.
        bool shownInCallback = true;
        d.HideOnClick = true;
        d.Show();
        Play.Run(0.1f);
        d.OnClicked = () => shownInCallback = d.gameObject.activeSelf || d.BlackoutBG.activeSelf;
        Press(d, "Button");
        Assert.False(shownInCallback);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void MenuShowsTheSaleStickerOnlyDuringASale(bool sale)
    {
        MenuDialog m = Make<MenuDialog>();
        Play.User.LevelNum = 3;
        // The sale is the Sale40Off1 experiment at level 3. Without it the sticker is hidden and
        // the text reads 0% instead of 40%.
        Play.User.Experiments["Sale40Off1"] = sale ? 1 : 0;
        Play.Run(0.1f);
        Assert.Equal(sale, m.SaleSticker.activeSelf);
        Assert.Equal(sale ? "40%\nOFF" : "0%\nOFF", m.SalePercentageDiscount.text);
    }

    [Fact]
    public void ToasterShowsTheGivenFieldsAndKeepsTheRest()
    {
        ToasterView t = Place<ToasterView>();
        t.DescriptionText.text = "kept";
        // The given title replaces the old one, while the empty description leaves the earlier
        // "kept" text in place.
        t.Populate(new ToasterConfig { Title = "Level Up!", Description = "", Image = ToasterView.DiamondImage });
        Assert.Equal(new[] { "Level Up!", "kept" }, new[] { t.TitleText.text, t.DescriptionText.text });
        Assert.Equal("xp_diamond", t.ImageSprite.CurrentSpriteName);
    }

    [Fact]
    public void SymbolViewPoolResetsAndReusesReleasedViews()
    {
        SymbolView prefab = Place<SymbolView>();
        SymbolViewPool pool = SymbolViewPool.Instance;
        // Emptying the pool first makes the first request clone a new view rather than reuse one
        // left by another test.
        pool.FlushAvailable();
        SymbolView a = pool.GetSymbolView(prefab);
        Assert.NotSame(prefab, a);
        // The view is parented here so the check after the release can show that releasing
        // unparents it.
        a.transform.parent = prefab.transform;
        a.Symbol = "Ankh";
        a.CurrentReelIndex = 2;
        pool.ReleaseSymbolView(a);
        // Release deactivates and unparents the view and resets Symbol to null and
        // CurrentReelIndex to -1.
        Assert.True(!a.gameObject.activeSelf && a.transform.parent == null && a.Symbol == null && a.CurrentReelIndex == -1);
        // The pool hands back the same released instance and activates it again.
        Assert.True(pool.GetSymbolView(prefab) == a && a.gameObject.activeSelf);
        // With the pool empty again, the next request must create a view distinct from both the
        // reused one and the prefab.
        SymbolView b = pool.GetSymbolView(prefab);
        Assert.True(b != a && b != prefab);
    }

    [Theory]
    [InlineData(true, "appKey")]
    [InlineData(false, "")]
    public void DynamicParseInitTakesTheRegisteredKeysElseItsOwn(bool registered, string id)
    {
        // Reflection reaches the private static config list, so the test can register a config for
        // the run alone.
        var configs = (List<object>)typeof(PlatformConstants).GetField("PlatformConfigs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        ParseConfig config = new ParseConfig("appKey", "netKey");
        // The finally removes the config even when the start fails, so it cannot leak into other
        // tests.
        try
        {
            Play.Start("PreLobby", () =>
            {
                Parse.ParseInitializeBehaviour.Initialize("stale", "stale");
                if (registered) configs.Add(config);
            });
        }
        finally
        {
            configs.Remove(config);
        }
        // The stale keys set in the callback must be replaced by the registered keys, or by empty
        // strings when none is registered.
        Assert.Equal(id, Parse.ParseInitializeBehaviour.ApplicationId);
        Assert.Equal(registered ? "netKey" : "", Parse.ParseInitializeBehaviour.DotnetKey);
    }
}
