/*
 * Inspector-set audio clips for the lobby, wheel, bonus game and card sounds.
 */
using System;
using UnityEngine;

[Serializable]
public class LobbyMusic
{
	public AudioClip Lobby;
	public AudioClip Wheel;
    public AudioClip BonusGame;
    
    public AudioClip CardSlide;
    public AudioClip CollectBonus;
}
