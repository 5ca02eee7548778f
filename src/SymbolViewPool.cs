/*
 * Recycles SymbolView objects by resetting, deactivating and queueing released views, then handing
 * queued views back out before instantiating new ones from the given prefab. A single lazily
 * created shared instance holds the queue and an ExpValue that ChangeExpValue sets before raising
 * ExpValueChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SymbolViewPool
{
	static SymbolViewPool instance;
	Queue<SymbolView> Available;
	private SymbolViewPool()
	{
		Available = new Queue<SymbolView>();
	}
	
	public static SymbolViewPool Instance
	{
		get 
		{
			if (instance == null)
			{
				instance = new SymbolViewPool();
			}
			return instance;
		}
	}
	
	public SymbolView GetSymbolView(SymbolView SymbolViewPrefab)
	{
		// A queued view is returned whatever prefab is passed; the prefab is only used when the
		// queue is empty.
		if (Available.Count > 0)
		{
			SymbolView instance = Available.Dequeue();
            instance.gameObject.SetActive(true);
			return instance;
		}
		
		var obj = UnityEngine.Object.Instantiate(SymbolViewPrefab.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
		return obj.GetComponent<SymbolView>();
	}

	public event Action ExpValueChanged;
	public double ExpValue;

	
	public void FlushAvailable()
	{
		if (Available != null)
			Available.Clear();
	}
	
	public void ReleaseSymbolView(SymbolView view)
	{
		// Detaching and zeroing the transform means a reused view starts at the origin with no
		// leftover parent.
		view.transform.parent = null;
		view.transform.position = Vector3.zero;
		view.transform.rotation = Quaternion.identity;
        view.transform.localPosition = Vector3.zero;
        view.transform.localRotation = Quaternion.identity;
		view.CurrentReelIndex = -1;
		view.CurrentStickyPos = -1;
        view.gameObject.SetActive(false);
		view.SetParts(0, 0);
	    view.SetSwappedParts(0, 0);
		view.SwappedSymbol = null;
        view.Symbol = null;
        view.SymbolBGName = null;
		Available.Enqueue(view);
	}
	
	
	public void ChangeExpValue(double value)
	{
		ExpValue = value;
		if (ExpValueChanged != null)
			ExpValueChanged();
	}
}
