/*
 * At Start, reads a slot config from a Resources text asset and builds the HelpDialog from it with
 * the sprite collection.
 */
using Engine;
using UnityEngine;

public class TestHelpPanel : MonoBehaviour
{
    public HelpDialog help;
    public tk2dSpriteCollectionData sprites;

    void Start()
    {
        TextAsset textAsset = Resources.Load("Machines/Egypt/EgyptConfig") as TextAsset;
        System.IO.Stream memoryStream = new System.IO.MemoryStream(textAsset.bytes);
        SlotConfig config = new SlotConfig(memoryStream);

        help.BuildDialog(config, sprites);
    }

    void Update()
    {

    }
}
