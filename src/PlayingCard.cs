using System;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// A card that flips between its face and its back: it turns edge-on over the first half of the
/// flip, swaps sides, then turns back to full width.
/// </summary>
public class PlayingCard : MonoBehaviour
{
    public GameObject Face;
    public GameObject Back;

    public bool FaceUp { get; private set; }

    private Vector3 size;
    private Sequence flip;

    void Awake()
    {
        size = transform.localScale;
    }

    public void FlipTo(bool faceUp, Action onComplete, bool immediate, float duration)
    {
        if (flip != null)
        {
            flip.Kill();
            flip = null;
        }

        if (immediate)
        {
            transform.localScale = size;
            ShowSide(faceUp);
            onComplete();
            return;
        }

        flip = new Sequence();
        flip.Append(HOTween.To(transform, duration / 2f, new TweenParms().Prop("localScale", new Vector3(0f, size.y, size.z))));
        flip.AppendCallback(() => ShowSide(faceUp));
        flip.Append(HOTween.To(transform, duration / 2f, new TweenParms().Prop("localScale", size)));
        flip.AppendCallback(() => {
            flip = null;
            onComplete();
        });
        flip.Play();
    }

    private void ShowSide(bool faceUp)
    {
        FaceUp = faceUp;
        Face.SetActive(faceUp);
        Back.SetActive(!faceUp);
    }
}
