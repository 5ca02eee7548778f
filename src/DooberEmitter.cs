using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Spawns doobers (coins, spins) in an area around the emitter that fly to Target, or rise when
/// there is none, and vanish.
/// </summary>
public class DooberEmitter : MonoBehaviour
{
    public GameObject DooberPrefab;
    public GameObject Target;

    /// <summary>
    /// The doobers leave one after another over durationSec; each flight takes half of it.
    /// </summary>
    public void Emit(int count, float durationSec, Rect spawnArea)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject doober = (GameObject)Instantiate(DooberPrefab);
            doober.transform.parent = transform;
            doober.transform.localPosition = new Vector3(Random.Range(spawnArea.xMin, spawnArea.xMax), Random.Range(spawnArea.yMin, spawnArea.yMax));
            doober.SetActive(true);

            Vector3 end = Target != null ? Target.transform.position : doober.transform.position + new Vector3(0f, 20f);
            HOTween.To(doober.transform, durationSec / 2f, new TweenParms()
                .Prop("position", end)
                .Delay(durationSec / 2f * i / count)
                .Ease(EaseType.EaseInQuad)
                .OnComplete(() => Destroy(doober)));
        }
    }
}
