using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// A text that rises from a point and goes away; small mode shows it at half size.
/// </summary>
public class FlyupText : MonoBehaviour
{
    public tk2dTextMesh Text;
    public bool SmallMode;

    public void Fire(string text, Vector3 worldPos)
    {
        Text.text = text;
        Text.Commit();
        if (SmallMode)
        {
            transform.localScale = transform.localScale * 0.5f;
        }
        transform.position = worldPos;
        gameObject.SetActive(true);

        HOTween.To(transform, 1.5f, new TweenParms()
            .Prop("position", worldPos + new Vector3(0f, 40f))
            .Ease(EaseType.EaseOutQuad)
            .OnComplete(() => Destroy(gameObject)));
    }
}
