/*
 * Holds the settings for one toaster popup: its text, sprite name, display time and slide
 * positions.
 */
using System;
using UnityEngine;

namespace Assets.SlotMachineLogic
{
	public class ToasterConfig
	{
		public ToasterConfig ()
		{
		}

		public string Title {get; set;}
		public string Description {get; set;}
		public string Image {get; set;}
		public TimeSpan Duration {get; set;}
		public Vector3 StartPosition {get; set;}
		public Vector3 EndPosition {get; set;}
		/// <summary>
		/// When set, this prefab is instantiated instead of the manager's default one.
		/// </summary>
		public ToasterView ToasterPrefabOverride {get; set;}
	}
}
