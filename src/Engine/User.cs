using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Engine
{
    /// <summary>
    /// The player's profile. Everything public round-trips through the serializer except the
    /// bundle config (reloaded each session) and the level row (looked up from LevelNum).
    /// </summary>
    public class User
    {
        public event Action<double, double> OnCreditsChanged;

        private double credits;
        public double Credits
        {
            get { return credits; }
            set
            {
                double old = credits;
                credits = value;
                if(old != value && OnCreditsChanged != null)
                {
                    OnCreditsChanged(old, value);
                }
            }
        }

        public double Exp { get; set; }
        public int LevelNum { get; set; }
        public string UserID { get; set; }
        public string GameVersion { get; set; }
        public int SaveCycle { get; set; }
        public int CurrentLobby { get; set; } = 1;
        public double BetAmount { get; set; }
        public double DailyBonusMinuteDuration { get; set; }
        public DateTime LastCollection { get; set; }
        public bool IsFBUser { get; set; }
        public bool MuteMusic { get; set; }
        public bool MuteSound { get; set; }

        public Dictionary<string, Resource> Resources = new Dictionary<string, Resource>();
        public List<Incentive> PendingIncentives = new List<Incentive>();
        public Dictionary<string, DateTime> SaleTimestamps = new Dictionary<string, DateTime>();
        public Dictionary<string, int> Experiments = new Dictionary<string, int>();
        public BuffManager BuffManager = new BuffManager();
        public UserStats Stats = new UserStats();

        private BundleConfig lastBundleConfig;
        /// <summary>The machine list; a new one unlocks its machines up to the player's level.</summary>
        [JsonIgnore]
        public BundleConfig LastBundleConfig
        {
            get { return lastBundleConfig; }
            set { lastBundleConfig = value; UnlockMachines(); }
        }

        public Level Level
        {
            get { return GameConfig.Instance.Levels.Find(l => l.LevelNum == LevelNum) ?? GameConfig.Instance.Levels[0]; }
        }

        /// <summary>
        /// Fills anything an older save or an object initializer left empty.
        /// </summary>
        public void EnsureSetup()
        {
            if(Resources == null) Resources = new Dictionary<string, Resource>();
            if(PendingIncentives == null) PendingIncentives = new List<Incentive>();
            if(SaleTimestamps == null) SaleTimestamps = new Dictionary<string, DateTime>();
            if(Experiments == null) Experiments = new Dictionary<string, int>();
            if(BuffManager == null) BuffManager = new BuffManager();
            if(Stats == null) Stats = new UserStats();
            if(DailyBonusMinuteDuration <= 0) DailyBonusMinuteDuration = GameConfig.Instance.DailyBonusMinuteDuration;
        }

        public void SetupNewUser()
        {
            UserID = Guid.NewGuid().ToString();
            LevelNum = GameConfig.Instance.CalculateLevelForExp(Exp).Level.LevelNum;
        }

        public void PrepForSave()
        {
            PendingIncentives.RemoveAll(i => i.Collected);
            BuffManager.RemoveExpired();
        }

        /// <summary>
        /// A detached copy without the credit listeners and the bundle config.
        /// </summary>
        public User ToSerializableCopy()
        {
            User copy = (User)MemberwiseClone();
            copy.OnCreditsChanged = null;
            copy.LastBundleConfig = null;
            return copy;
        }

        /// <summary>
        /// Adds the count; "Credits" goes to Credits.
        /// </summary>
        public void UpdateResource(Resource delta)
        {
            if(delta.Name == "Credits")
            {
                Credits += delta.Count;
                return;
            }
            Resource res;
            if(!Resources.TryGetValue(delta.Name, out res))
            {
                res = new Resource { Name = delta.Name };
                Resources.Add(delta.Name, res);
            }
            res.Count += delta.Count;
        }

        public void UpdateResources(List<Resource> deltas)
        {
            foreach(Resource delta in deltas)
            {
                UpdateResource(delta);
            }
        }

        /// <summary>
        /// A resource the player does not hold answers a zero count (not stored).
        /// </summary>
        public Resource GetResource(string name)
        {
            Resource res;
            return Resources.TryGetValue(name, out res) ? res : new Resource { Name = name };
        }

        /// <summary>
        /// Moves LevelNum up to the level Exp reaches; with grantRewards each level passed gives
        /// its credits and wheel spins; then unlocks the machines. Answers whether the level went up.
        /// </summary>
        public bool CheckLevelUp(bool grantRewards)
        {
            int target = GameConfig.Instance.CalculateLevelForExp(Exp).Level.LevelNum;
            bool levelled = target > LevelNum;
            if(levelled && grantRewards)
            {
                foreach(Level level in GameConfig.Instance.Levels.FindAll(l => l.LevelNum > LevelNum && l.LevelNum <= target))
                {
                    Credits += level.CreditGrant;
                    Stats.TrackInflow("levelUp", level.CreditGrant);
                    UpdateResource(new Resource { Name = Machine.LobbyWheelMachine.SpinAmountKey, Count = level.WheelSpins });
                    Stats.TrackWheelSpinInflow("levelUp", level.WheelSpins);
                }
            }
            if(levelled)
            {
                LevelNum = target;
            }
            UnlockMachines();
            return levelled;
        }

        /// <summary>
        /// Machines of the bundle config up to the player's level that have no XP get 1 (unlocked).
        /// </summary>
        private void UnlockMachines()
        {
            if(LastBundleConfig != null)
            {
                foreach(BundleDescription bundle in LastBundleConfig.Bundles.FindAll(b => b.Level <= LevelNum && GameConfig.GetMachineXP(b, this) == 0))
                {
                    UpdateResource(new Resource { Name = GameConfig.GetMachineXPResourceKey(bundle), Count = 1 });
                }
            }
        }
    }
}
