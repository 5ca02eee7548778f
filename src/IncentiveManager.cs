/*
 * Keeps a user's pending incentives, which are timed rewards with a target time and an expiry,
 * most of them tied to a scheduled local notification. A lazily created singleton has to receive
 * the user through Init before any other method runs, because every method reads
 * User.PendingIncentives. CollectRewards grants the rewards of incentives whose window is open and
 * drops expired ones. The Flush methods remove every incentive of one type, calling Clear, which
 * for a NotifIncentive cancels its Notif. The FlushAndCreate methods then add one new incentive.
 * Each NotifIncentive subclass works out its target time in Init, builds a Notif and calls Fire,
 * which schedules the local notification and later mirrors it to a Parse "FBNotification" record.
 */
using System;
using System.Collections.Generic;
using Engine;
using ParsePushNotificationScripts;
using System.Text;

class IncentiveManager
{
	/// <summary>
	/// The constructor is private, so the Instance getter is the only place an object is made.
	/// </summary>
	private IncentiveManager() {
	}

	#region Public
	/// <summary>
	/// The object is created on first access, and every later access returns that same object.
	/// </summary>
	public static IncentiveManager Instance {
		get {
			if (instance == null) {
				instance = new IncentiveManager();
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Every other member dereferences User, so this must be called first.
	/// </summary>
	public void Init(User user) {
		User = user;
	}
	
	/// <summary>
	/// An incentive is collectable when it is not yet collected, its target time has passed and its
	/// expiry has not. For example, with target 09:00 and expiry 10:00, at 09:30 the reward is
	/// granted; at 10:30 the incentive is marked collected and removed without a reward. Incentives
	/// whose target is still ahead are left as they are.
	/// </summary>
	public List<Incentive> CollectRewards() {
		List<Incentive> collected = new List<Incentive>();
		foreach (Incentive incentive in User.PendingIncentives) {
			// The comparisons are strict, so at exactly the target time the incentive is not yet
			// collectable.
			if(!incentive.Collected && incentive.TargetTime < DateTime.UtcNow && incentive.ExpireTime > DateTime.UtcNow) {
				incentive.Collected = true;
				if(incentive.Reward != null) {
					User.UpdateResources(incentive.Reward);
					foreach(Resource reward in incentive.Reward) {
						if(reward.Name == "Credits") {
							// Only resources named "Credits" are tracked as inflow; the other
							// reward entries are applied but not tracked.
							User.Stats.TrackInflow("Incentive", reward.Count);
						}
					}
				}
				collected.Add(incentive);
			} else if(incentive.ExpireTime < DateTime.UtcNow) {
				incentive.Collected = true;
			}
		}
		// Removal happens after the loop because the list can't be changed while foreach walks it.
		// Expired and collected entries both leave here.
		User.PendingIncentives.RemoveAll(i => i.Collected == true);
		if(collected.Count > 0) {
			// The event is logged only when at least one reward was granted.
			StatsManager.Instance.LogEvent("Incentives_CollectedRewards", 
				new Dictionary<string, object>() {{"Count", collected.Count.ToString()}}, false, 0L, true, 0d, StatTarget.All);	
		}
		
		return collected;
	}
	
	public void RefreshIncentives() {
		// This runs only when the "RefreshNotifs" experiment is 1. Every fired notification is
		// cleared, then each incentive's Refresh schedules its own again. Notif.Fire skips targets
		// already in the past.
		if(UserManager.Instance.GetExperiment("RefreshNotifs") == 1) {
			StatsManager.Instance.LogEvent("Incentives_Refreshing", 
				new Dictionary<string, object>() {{"Count", User.PendingIncentives.Count.ToString()}});
			Notif.ClearAllNotifs();
			foreach(Incentive incentive in User.PendingIncentives) {
				incentive.Refresh();
			}
		}
	}
		
	public void FlushDailyBonusIncentives() {
		// FindAll returns a separate list, so removing entries from PendingIncentives inside the
		// loop is allowed.
		List<Incentive> dailyBonusIncentives = User.PendingIncentives.FindAll(i => i is DailyBonusCollectIncentive);
		foreach(Incentive incentive in dailyBonusIncentives) {
			incentive.Clear();
			User.PendingIncentives.Remove(incentive);
		}
	}
	
	public void FlushAndCreateDailyBonusIncentive() {
		// Flushing first leaves the new daily bonus incentive as the only one of its type in the
		// list.
		FlushDailyBonusIncentives();
		
		DailyBonusCollectIncentive dailyBonusIncentive = new DailyBonusCollectIncentive();
		dailyBonusIncentive.Init();
		
		User.PendingIncentives.Add(dailyBonusIncentive);
	}
		
	public void FlushSaleIncentives() {
		List<Incentive> saleIncentives = User.PendingIncentives.FindAll(i => i is SaleIncentive);
		foreach(Incentive incentive in saleIncentives) {
			incentive.Clear();
			User.PendingIncentives.Remove(incentive);
		}
	}

	public void FlushAndCreateSaleIncentive() {
		FlushSaleIncentives();

		SaleIncentive saleIncentive = new SaleIncentive();
		saleIncentive.Init();

		User.PendingIncentives.Add(saleIncentive);
	}
	
	public void FlushAndCreateNoonIncentive() {
		List<Incentive> noonIncentives = User.PendingIncentives.FindAll(i => i is NoonIncentive);
		foreach(Incentive incentive in noonIncentives) {
			incentive.Clear();
			User.PendingIncentives.Remove(incentive);
		}

		// The shared PlatformConstants object itself is added to the list, and Refresh re-fires
		// its notification. When it is null, this method only removes the old noon incentives.
		if(PlatformConstants.AfterNoonIncentive != null) {
			User.PendingIncentives.Add(PlatformConstants.AfterNoonIncentive);
			PlatformConstants.AfterNoonIncentive.Refresh();
		}
	}

	public void BuildInstallIncentives() {
		// AddRange does not check for entries already present, so each call appends the whole
		// retention list.
		User.PendingIncentives.AddRange(PlatformConstants.RetentionIncentives);
	}

	public void StompInstallIncentives(DateTime time) {
	}
	
	/// <summary>
	/// Moves every notification incentive earlier by the given span, never to less than 60 seconds
	/// from now; expiry (unless never) and cancel range shift by the same amount actually applied.
	/// </summary>
	public void AdminShift(TimeSpan time) {
		foreach(Incentive incentive in User.PendingIncentives) {
			NotifIncentive notifIncentive = incentive as NotifIncentive;
			if(notifIncentive != null) {
				// For example, with the target 2 h ahead and a shift of 3 h, the new target would
				// be in the past, so it is set to now plus 60 s. timediff is then about -1 h 59
				// min, and the expiry moves by that same amount.
				DateTime newTargetTime = notifIncentive.TargetTime - time;
				if(newTargetTime < DateTime.UtcNow) {
					newTargetTime = DateTime.UtcNow + TimeSpan.FromSeconds(60);
				}
				TimeSpan timediff = newTargetTime - notifIncentive.TargetTime;
				// An expiry of DateTime.MaxValue is never reached, and stays so.
				if(notifIncentive.ExpireTime != DateTime.MaxValue) {
					notifIncentive.ExpireTime += timediff;
				}
				notifIncentive.TargetTime = newTargetTime;
				notifIncentive.Notif.TargetTime = newTargetTime;
				if(notifIncentive is RetentionIncentive) {
					(notifIncentive as RetentionIncentive).CancelRangeMin += timediff;
					(notifIncentive as RetentionIncentive).CancelRangeMax += timediff;
				}
				// Refresh calls Notif.Fire, which cancels the previous local notification and
				// schedules it again at the new target.
				notifIncentive.Refresh();
			}
		}
	}
	
	/// <summary>
	/// Writes one line per incentive: its type name, then its target and expiry in default DateTime
	/// format.
	/// </summary>
	public string BuildStateText() {
		StringBuilder sb = new StringBuilder();
		foreach(Incentive incentive in User.PendingIncentives) {
			sb.Append(incentive.GetType() + " Target: " + incentive.TargetTime.ToString() + " Expire: " + incentive.ExpireTime.ToString() + "\r\n");
		}
		return sb.ToString();
	}
	#endregion

	#region Private
	/// <summary>
	/// Set by Init. It stays null until Init is called.
	/// </summary>
	private User User;
	private static IncentiveManager instance;
	#endregion
}

/// <summary>
/// Pairs an incentive with a Notif. ForcedNotifID is copied into the Notif as its ForcedID.
/// </summary>
public class NotifIncentive : Incentive {
	public NotifIncentive() {

	}

	public Notif Notif;
	public int ForcedNotifID = 0;

	public override void Refresh() {
		if(Notif != null)
			Notif.Fire();
		base.Refresh();
	}
	
	public override void Clear() {
		if(Notif != null)
			Notif.Cancel();
		base.Clear();
	}
	
	/// <summary>
	/// Moves a UTC time so that its local clock time falls between 10:00 and 22:00. At local 07:30
	/// it adds 2.5 h, giving 10:00. At local 23:00 it adds 10 + 1 = 11 h, giving 10:00 the next
	/// day. Times from 10:00 to 22:00 are returned unchanged.
	/// </summary>
	public DateTime EnsureGoodTiming(DateTime time) {
		DateTime localTargetTime = Util.ConvertToLocal(time);
		//local target time between 10 am and 10 pm - if outside of that, move time into that range
		if(localTargetTime.TimeOfDay.TotalHours < 10) {
			time = time + TimeSpan.FromHours(10 - localTargetTime.TimeOfDay.TotalHours);
		} else if(localTargetTime.TimeOfDay.TotalHours > 22) {
			time = time + TimeSpan.FromHours(10 + (24 - localTargetTime.TimeOfDay.TotalHours));
		}
		return time;
	}
}

public class DailyBonusCollectIncentive : NotifIncentive {
	public DailyBonusCollectIncentive() {
		
	}
	
	/// <summary>
	/// The target is now plus the user's DailyBonusMinuteDuration minutes, moved into daytime
	/// hours. With an expiry of DateTime.MaxValue, CollectRewards never drops this incentive as
	/// expired. The reward is one marker resource and no credits.
	/// </summary>
	public Incentive Init()	{
		ForcedNotifID = (int)ELANManager.NotificationID.DailyBonusAvailable;
		
		CreationTime = DateTime.UtcNow;
		TargetTime = EnsureGoodTiming(DateTime.UtcNow + TimeSpan.FromMinutes(UserManager.Instance.User.DailyBonusMinuteDuration));
		ExpireTime = DateTime.MaxValue;
		
  		Notif = new Notif() {
			CreationTime = CreationTime,
			TargetTime = TargetTime,
			Title = GameStrings.DailyBonusIncentiveTitle,
			Subtitle = GameStrings.DailyBonusIncentiveSubtitle,
			TitleAndSub = GameStrings.DailyBonusIncentiveTitleAndSub,
			ForcedID = ForcedNotifID,
		};
		
		Reward = new List<Resource>() { new Resource { Name = "DailyBonusNotifCollect", Count = 1 } };
		
		Notif.Fire();
		
		return this;
	}
}

public class RetentionIncentive : NotifIncentive {
	public DateTime CancelRangeMin;
	public DateTime CancelRangeMax;
	
	public RetentionIncentive() {
		
	}
	
	/// <summary>
	/// The target is daysFromNow days ahead, moved into daytime hours. It expires one day after the
	/// target. The reward is rewardAmount credits plus a marker resource whose name carries
	/// daysFromNow; for example, 3 gives "RetentionD3Collect".
	/// </summary>
	public Incentive Init(double daysFromNow, int rewardAmount, int forcedID)	{
		ForcedNotifID = forcedID;
		
		CreationTime = DateTime.UtcNow;
		TargetTime = EnsureGoodTiming(DateTime.UtcNow + TimeSpan.FromDays(daysFromNow));
		DateTime localTargetTime = Util.ConvertToLocal(TargetTime);
		// The cancel range spans the local calendar day of the target. For a target at local
		// 15:00, the min is 15 h earlier (local midnight) and the max is 9 h later (the next local
		// midnight).
		CancelRangeMin = TargetTime - TimeSpan.FromHours(localTargetTime.TimeOfDay.TotalHours);
		CancelRangeMax = TargetTime + TimeSpan.FromHours(24 - localTargetTime.TimeOfDay.TotalHours);
		ExpireTime = TargetTime + TimeSpan.FromDays(1);
		
		Notif = new Notif() {
			CreationTime = CreationTime,
			TargetTime = TargetTime,
			Title = String.Format(GameStrings.RetentionIncentiveTitle, rewardAmount),
			Subtitle = String.Format(GameStrings.RetentionIncentiveSubtitle, rewardAmount),
			TitleAndSub = String.Format(GameStrings.RetentionIncentiveTitleAndSub, rewardAmount),
			ForcedID = ForcedNotifID,
		};
		
		Reward = new List<Resource>() { 
			new Resource { Name = "Credits", Count = rewardAmount }, 
			new Resource { Name = "RetentionD" + daysFromNow + "Collect", Count = 1 } 
		};
		
		Notif.Fire();
		
		return this;
	}
}

public class NoonIncentive : NotifIncentive {
	public NoonIncentive() {
		
	}
	
	public Incentive Init(double rewardCount) {
		ForcedNotifID = (int)ELANManager.NotificationID.MinxAvailable;
		
		CreationTime = DateTime.UtcNow;
		
		double hoursFromNow = 0;
		
		// Both branches work out to 42 minus the current local hour, which is 18:00 local on the
		// next day. For example, 09:00 gives 33 h and 20:00 gives 22 h. Since 18:00 lies inside
		// 10–22, EnsureGoodTiming leaves it unchanged.
		if(DateTime.Now.TimeOfDay.TotalHours < 18) {
			hoursFromNow = (42) - DateTime.Now.TimeOfDay.TotalHours;
		} else {
			hoursFromNow = (24) - (DateTime.Now.TimeOfDay.TotalHours - 18);
		}
		
		TargetTime = EnsureGoodTiming(DateTime.UtcNow + TimeSpan.FromHours(hoursFromNow));
		// The reward window stays open for six hours after the target.
		ExpireTime = TargetTime + TimeSpan.FromHours(6);
		
		Notif = new Notif() {
			CreationTime = CreationTime,
			TargetTime = TargetTime,
			Title = GameStrings.NoonIncentiveTitle,
			Subtitle = GameStrings.NoonIncentiveSubtitle,
			TitleAndSub = GameStrings.NoonIncentiveTitleAndSub,
			ForcedID = ForcedNotifID,
		};
		
		Reward = new List<Resource>() { 
			new Resource { Name = "Credits", Count = rewardCount }, 
			new Resource { Name = "DailyNotifCollect", Count = 1 } 
		};
		
		Notif.Fire();
		
		return this;
	}
}

public class SaleIncentive : NotifIncentive {
	public SaleIncentive() {
		
	}

	/// <summary>
	/// This needs SaleManager's ActiveSale to be non-null and its key to be present in the user's
	/// SaleTimestamps. The target is the sale's start plus its duration and cooldown, moved into
	/// daytime hours. It never expires.
	/// </summary>
	public Incentive Init() {
		ForcedNotifID = (int)ELANManager.NotificationID.SaleAvailable;

		CreationTime = DateTime.UtcNow;

		Sale sale = SaleManager.Instance.ActiveSale;
		DateTime startTime = UserManager.Instance.User.SaleTimestamps[sale.Key];

		TargetTime = EnsureGoodTiming(startTime + sale.Duration + sale.Cooldown);
		ExpireTime = DateTime.MaxValue;

		Notif = new Notif() {
			CreationTime = CreationTime,
			TargetTime = TargetTime,
			Title = String.Format(GameStrings.SaleIncentiveTitle, sale.PercentageDiscount * 100),
			Subtitle = String.Format(GameStrings.SaleIncentiveSubtitle, sale.PercentageDiscount * 100),
			TitleAndSub = String.Format(GameStrings.SaleIncentiveTitleAndSub, sale.PercentageDiscount * 100),
			ForcedID = ForcedNotifID,
		};

		Reward = new List<Resource>() { 
			new Resource { Name = sale.Key + "SaleNotifCollect", Count = 1 } 
		};

		Notif.Fire();
		
		return this;
	}
}

/// <summary>
/// NotifID holds the id returned by SendNotification; -1 means none is held, so the cancel calls
/// fall back to ForcedID.
/// </summary>
public class Notif {
	public Notif() {
		NotifID = -1;
	}
	
    public DateTime CreationTime { get; set; }
    public DateTime TargetTime { get; set; }
    public string Title { get; set; }
    public string Subtitle { get; set; }
    public string TitleAndSub { get; set; }
    public int ForcedID { get; set; }
    
    private int NotifID { get; set; }
    
	/// <summary>
	/// Does nothing when the target is not in the future. Otherwise it cancels any earlier
	/// notification under the held id or ForcedID and schedules a new one. The seconds are rounded
	/// by Convert.ToInt32; for example, 90.6 s becomes 91.
	/// </summary>
	public void Fire() {
		if(TargetTime > DateTime.UtcNow) {			
			int secs = Convert.ToInt32((TargetTime - DateTime.UtcNow).TotalSeconds);
			
			if(NotifID != -1)
				ELANManager.CancelLocalNotification(NotifID);
			else
				ELANManager.CancelLocalNotification(ForcedID);
				
			NotifID = ELANManager.SendNotification(
				Title, Subtitle, secs, ForcedID);
				
			// The Parse mirror is queued to run through AddPostInitAction. It runs only when FB is
			// logged in, the "FBNotifs" experiment is 1 and there is a current Parse user. It
			// looks up a record by user, FBID and ForcedID, and creates one if none exists.
			UserManager.Instance.AddPostInitAction(() => {
				if (FB.IsLoggedIn && UserManager.Instance.GetExperiment("FBNotifs") == 1 &&
					Parse.ParseUser.CurrentUser != null) {
					
					var query = Parse.ParseObject.GetQuery("FBNotification")
							.WhereEqualTo("User", Parse.ParseUser.CurrentUser)
							.WhereEqualTo("FBID", FB.UserId)
							.WhereEqualTo("ForcedID", ForcedID.ToString());
					query.FirstOrDefaultAsync().ContinueWith(t => {
						if (t.IsFaulted) {
							UnityEngine.Debug.Log("Parse Notif Fire Query IsFaulted");
							foreach (var e in t.Exception.InnerExceptions) {
								UnityEngine.Debug.LogError("Parse Notif Fire Query Exception: " + e.Message);
								UnityEngine.Debug.LogError(e.StackTrace);
							}
							
						} else if (t.IsCanceled) {
							UnityEngine.Debug.Log("Parse Notif Fire Query was cancelled");
						} else {		
							Parse.ParseObject obj = t.Result;			
							// The save is queued again through AddPostInitAction rather than done
							// inside the task continuation. TargetTime and TitleAndSub are read
							// when that action runs.
							UserManager.Instance.AddPostInitAction(() => {
								if (obj == null) {
									obj = new Parse.ParseObject("FBNotification");
									obj["User"] = Parse.ParseUser.CurrentUser;										
									obj["FBID"] = FB.UserId;
									obj["ForcedID"] = ForcedID.ToString();
								}
								obj["TargetTime"] = TargetTime;
								obj["Status"] = 1;  //Pending
								obj["Message"] = TitleAndSub;
								obj.SaveAsync();
							});
						}
					});
				}
			});
		}
	}
	
	/// <summary>
	/// Resetting NotifID to -1 means a later cancel targets ForcedID instead. On the Parse side, an
	/// existing record is only marked cancelled (status 3); no record is created.
	/// </summary>
	public void Cancel() {
		if(NotifID != -1) {
			ELANManager.CancelLocalNotification(NotifID);
			NotifID = -1;
		} else {
			ELANManager.CancelLocalNotification(ForcedID);
		}
		
		UserManager.Instance.AddPostInitAction(() => {
			if (FB.IsLoggedIn && UserManager.Instance.GetExperiment("FBNotifs") == 1 &&
				Parse.ParseUser.CurrentUser != null) {
				
				var query = Parse.ParseObject.GetQuery("FBNotification")
					.WhereEqualTo("User", Parse.ParseUser.CurrentUser)
					.WhereEqualTo("FBID", FB.UserId)
					.WhereEqualTo("ForcedID", ForcedID.ToString());
				query.FirstOrDefaultAsync().ContinueWith(t => {
					if (t.IsFaulted) {
						UnityEngine.Debug.Log("Parse Notif Cancel Query IsFaulted");
						foreach (var e in t.Exception.InnerExceptions) {
							UnityEngine.Debug.LogError("Parse Notif Cancel Query Exception: " + e.Message);
							UnityEngine.Debug.LogError(e.StackTrace);
						}
						
					} else if (t.IsCanceled) {
						UnityEngine.Debug.Log("Parse Notif Cancel Query was cancelled");
					} else {		
						Parse.ParseObject obj = t.Result;			
						UserManager.Instance.AddPostInitAction(() => {
							if(obj != null) {
								//This particular type of notif was cancelled i.e. this ForcedID
								obj["Status"] = 3; //Cancelled
								obj.SaveAsync();
							}
						});
					}
				});
			}
		});
	}
	
	/// <summary>
	/// Only the local notifications are cleared; Parse records are left as they are.
	/// </summary>
	public static void ClearAllNotifs() {		
		ELANManager.CancelAllFiredNotifs();
	}
}
