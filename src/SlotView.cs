using System;
using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// Shows the machine's board with symbol views from SymbolViewPool, spins the reels, runs timed
/// actions and slot animations, and passes the player's spin requests to the game states.
/// </summary>
public class SlotView : MonoBehaviour
{
    const float SymbolHeight = 100f;
    const float ReelWidth = 110f;

    public UILogic UI { get; private set; }
    public bool DragModeEnabled { get; set; }
    public bool Spinning { get; private set; }
    public List<StickySymbolBuff> Stickies { get; private set; }

    public event EventHandler OnSpin;
    public event Action OnCannotAffordSpin;

    SlotMachine Machine;
    SymbolView Prefab;
    SymbolView[,] Symbols;
    Transform[] Reels;
    List<KeyValuePair<float, Action>> Timers = new List<KeyValuePair<float, Action>>();
    List<SlotAnimation> Animations = new List<SlotAnimation>();

    public void Init(UILogic ui, SlotMachine machine, SymbolView prefab)
    {
        UI = ui;
        Machine = machine;
        Prefab = prefab;
        Stickies = new List<StickySymbolBuff>();
        int reels = machine.Config.Reels.Count;
        Symbols = new SymbolView[reels, machine.Config.Rows];
        Reels = new Transform[reels];
        for (int r = 0; r < reels; r++)
        {
            Reels[r] = new GameObject("Reel" + r).transform;
            Reels[r].parent = transform;
            Reels[r].localPosition = new Vector3((r - (reels - 1) / 2f) * ReelWidth, 0, 0);
            ShowReel(r);
        }
    }

    public void RaiseSpin()
    {
        if (OnSpin != null)
        {
            OnSpin(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Tells the listeners when the player has no credits for the bet.
    /// </summary>
    public void RaiseCannotAffordSpin()
    {
        if (OnCannotAffordSpin != null && UserManager.Instance.User.Credits < UserManager.Instance.User.BetAmount)
        {
            OnCannotAffordSpin();
        }
    }

    public void AddTimerEntry(float delay, Action action)
    {
        Timers.Add(new KeyValuePair<float, Action>(Time.time + delay, action));
    }

    void Update()
    {
        var due = Timers.FindAll(t => t.Key <= Time.time);
        Timers.RemoveAll(t => t.Key <= Time.time);
        foreach (var timer in due)
        {
            timer.Value();
        }
    }

    public void DisplayAnimation(SlotAnimation animation)
    {
        Animations.Add(animation);
        animation.Play(this);
    }

    /// <summary>
    /// Stops the running animations; with clearWins the board win display ends too.
    /// </summary>
    public void StopAnimations(bool clearWins)
    {
        foreach (var animation in Animations)
        {
            animation.Stop();
        }
        Animations.Clear();
        if (clearWins)
        {
            UI.StopShowBoardWin();
        }
    }

    /// <summary>
    /// Replaces the sticky symbols; the board shows the change at once when forced or with the
    /// transition, otherwise from the next spin.
    /// </summary>
    public void UpdateStickySymbols(List<StickySymbolBuff> stickySymbols, bool showStickyTransition, bool forceUpdate)
    {
        Stickies = new List<StickySymbolBuff>(stickySymbols);
        if (showStickyTransition || forceUpdate)
        {
            Machine.Fill();
            foreach (var sticky in Stickies)
            {
                Machine.Board[sticky.Reel, sticky.Row] = sticky.Symbol;
            }
            for (int r = 0; r < Reels.Length; r++)
            {
                ShowReel(r);
            }
        }
    }

    /// <summary>
    /// Stops the reels one after another on the machine's board, then calls onStopped.
    /// </summary>
    public void SpinReels(Action onStopped)
    {
        Spinning = true;
        UI.ClearForSpin();
        StopAnimations(false);
        for (int r = 0; r < Reels.Length; r++)
        {
            int reel = r;
            AddTimerEntry(0.5f + 0.2f * r, () => ShowReel(reel));
        }
        AddTimerEntry(0.5f + 0.2f * Reels.Length, () => {
            Spinning = false;
            onStopped();
        });
    }

    void ShowReel(int reel)
    {
        for (int row = 0; row < Symbols.GetLength(1); row++)
        {
            if (Symbols[reel, row] != null)
            {
                SymbolViewPool.Instance.ReleaseSymbolView(Symbols[reel, row]);
            }
            var view = SymbolViewPool.Instance.GetSymbolView(Prefab);
            view.transform.parent = Reels[reel];
            view.transform.localPosition = new Vector3(0, (Symbols.GetLength(1) / 2 - row) * SymbolHeight, 0);
            view.CurrentReelIndex = reel;
            view.CurrentStickyPos = Stickies.Exists(s => s.Reel == reel && s.Row == row) ? reel * Symbols.GetLength(1) + row : -1;
            view.Symbol = Machine.Board[reel, row];
            view.SetParts(0, 1);
            Symbols[reel, row] = view;
        }
    }
}
