/*
 * Shows queued toasters one at a time. Queue starts a config at once if none is showing. Update,
 * called by its owner each frame, advances once the current toaster's Duration has passed. PopNext
 * slides the outgoing view back to its start position, destroys it, then instantiates, fills and
 * slides in the next view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

namespace Assets.SlotMachineLogic
{
	public class ToasterManager
	{
		private ToasterView ToasterPrefab {get; set;}
		private Queue<ToasterConfig> ConfigQueue {get; set;}
		private ToasterConfig Current {get; set;}
		private DateTime StartTime {get; set;}
		private ToasterView LastToaster {get; set;}

		public ToasterManager (ToasterView toasterPrefab)
		{
			this.ToasterPrefab = toasterPrefab;
			this.ConfigQueue = new Queue<ToasterConfig>();
		}

		public void Queue(ToasterConfig config)
		{
			this.ConfigQueue.Enqueue(config);
			if(this.Current == null)
			{
				this.PopNext();
			}
		}

		public void Update()
		{
			if(this.Current != null)
			{
				if(DateTime.UtcNow - this.StartTime >= Current.Duration)
				{
					this.PopNext();
				}
			}
		}

		private void PopNext()
		{

			//get rid of current toaster
			if(this.LastToaster != null)
			{
				// Current is null here only when the previous toaster already timed out with an
				// empty queue, so its view is removed directly.
				if(this.Current == null)
				{
					UnityEngine.Object.Destroy(this.LastToaster.gameObject);
				}
				else
				{
					ToasterView oldToaster = this.LastToaster;
					// The outgoing view is captured locally because LastToaster is reassigned
					// below before this 0.5 s tween finishes.
					HOTween.To(oldToaster.transform, 0.5f, new TweenParms().Prop("position", this.Current.StartPosition).OnComplete((TweenEvent t) =>{ if(oldToaster != null) UnityEngine.Object.Destroy(oldToaster.gameObject); }));
				}
				// Clearing Current leaves the manager idle when the queue is empty, so the next
				// Queue call starts at once.
				this.Current = null;
			}

			if(this.ConfigQueue.Count == 0)
			{
				return;
			}

			this.StartTime = DateTime.UtcNow;
			this.Current = this.ConfigQueue.Dequeue();

			ToasterView view = null;
			if(this.Current.ToasterPrefabOverride != null)
			{
				view = UnityEngine.Object.Instantiate(this.Current.ToasterPrefabOverride) as ToasterView;
			}
			else
			{
				view = UnityEngine.Object.Instantiate(this.ToasterPrefab) as ToasterView;
			}
			view.Populate(this.Current);
			view.transform.position = this.Current.StartPosition;
			// The slide-in takes 15% of Duration; a 4 s toaster arrives in 0.6 s.
			HOTween.To(view.transform, (float)Current.Duration.TotalSeconds * 0.15f, new TweenParms().Prop("position", this.Current.EndPosition));
			this.LastToaster = view;
		}
	}
}
