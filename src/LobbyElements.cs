/*
 * Shows or hides a group of lobby objects together and records the result in Active; showing first
 * has the assigned lobby logic, if one is set, refresh its bonus-game button text.
 */
using System;
using UnityEngine;

[Serializable]
public class LobbyElements
{
	public GameObject[] ElementsToHide;
    public bool Active;
    
    public LobbyElements() {}
    
    public void TransitionIn()
    {
		if(Lobby != null)
		{
			Lobby.RefreshBonusGameButtonText();
		}
		
		foreach(GameObject element in ElementsToHide) { element.SetActive(true); }
        Active = true;
    }
    
    public void TransitionOut()
    {
        foreach(GameObject element in ElementsToHide) { element.SetActive(false); }
        Active = false;
    }
    
    public LobbyFullLogic Lobby { get; set; }
}
