/*
 * Fills the help dialog from a SlotConfig: the title is the machine's name, and there is one text
 * line per paytable entry with the counts that pay. When both a sprite collection and SymbolPrefab
 * are set, a symbol sprite is placed beside each line. Closing hides the dialog and raises
 * OnClose.
 */
using System;
using System.Text;
using Engine;
using UnityEngine;

/// <summary>
/// The machine's help page: its paytable and free-spin rule, with a symbol sprite per paying
/// symbol when a sprite collection is given.
/// </summary>
public class HelpDialog : MonoBehaviour
{
    public tk2dTextMesh TitleText;
    public tk2dTextMesh PaytableText;
    public tk2dSprite SymbolPrefab;
    public tk2dUIItem CloseButton;

    public event Action OnClose;

    void Start()
    {
        CloseButton.OnClick += () => {
            gameObject.SetActive(false);
            if (OnClose != null)
            {
                OnClose();
            }
        };
    }

    public void BuildDialog(SlotConfig config, tk2dSpriteCollectionData sprites)
    {
        TitleText.text = config.Name;
        TitleText.Commit();
        var text = new StringBuilder();
        int row = 0;
        foreach (var pay in config.Paytable)
        {
            text.Append(pay.Key);
            // Pay.Value is indexed by count minus one and zero entries are skipped, so values of
            // 0, 0, 5, 20 and 100 give "  3x 5  4x 20  5x 100" after the key.
            for (int count = 1; count <= pay.Value.Length; count++)
            {
                if (pay.Value[count - 1] > 0)
                {
                    text.Append("  " + count + "x " + pay.Value[count - 1]);
                }
            }
            text.AppendLine();
            if (sprites != null && SymbolPrefab != null)
            {
                var sprite = Instantiate(SymbolPrefab) as tk2dSprite;
                sprite.transform.parent = transform;
                // Row advances even when no sprite is made, so each sprite stays level with its
                // own paytable entry: row 2 sits at y -80.
                sprite.transform.localPosition = new Vector3(-150, -40 * row, 0);
                sprite.SetSprite(sprites, pay.Key);
            }
            row++;
        }
        if (config.FreeSpinSymbol != null)
        {
            // With PickTransition set, the line names a pick instead of FreeSpins.
            text.AppendLine(config.FreeSpinCount + " or more " + config.FreeSpinSymbol + " win " + (config.PickTransition ? "a pick of free spins" : config.FreeSpins + " free spins"));
        }
        PaytableText.text = text.ToString();
        PaytableText.Commit();
    }
}
