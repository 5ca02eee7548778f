using System;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// The big-win show: its banner, music and a screen shake at the hit, when the caller's action
/// runs; it hides itself when the time is up.
/// </summary>
public class BigWin : MonoBehaviour
{
    public tk2dTextMesh Text;

    public event Action OnShakeScreen;
    public event Action<float> OnMusicPlayed;

    Sequence Show;

    public void FireBigWin(float time, BigWinType type, Action actionOnHit)
    {
        CancelBigWin();
        gameObject.SetActive(true);
        Text.text = type.ToString().ToUpper() + " WIN!";
        Text.Commit();
        SlotsAudioManager.Instance.PlaySound("BigWin");
        if (OnMusicPlayed != null)
        {
            OnMusicPlayed(time);
        }
        Show = new Sequence();
        Show.AppendInterval(time / 4);
        Show.AppendCallback(() => {
            if (OnShakeScreen != null)
            {
                OnShakeScreen();
            }
            actionOnHit();
        });
        Show.AppendInterval(time * 3 / 4);
        Show.AppendCallback(() => gameObject.SetActive(false));
        Show.Play();
    }

    public void CancelBigWin()
    {
        if (Show != null)
        {
            Show.Kill();
            Show = null;
        }
        gameObject.SetActive(false);
    }
}
