/*
 * One row in a purchase list. Setup writes the base, bonus-percent, final and cost texts, then
 * stores the ID and selection. A click reports the ID through OnSelected, and Selected swaps the
 * bar, checkbox and cost colour.
 */
using System;
using Engine;
using UnityEngine;

public class PurchaseButton : MonoBehaviour
{
	public tk2dSprite Bar;
	public tk2dSprite Checkbox;
	public tk2dTextMesh Base;
	public tk2dTextMesh Percentage;
	public tk2dTextMesh Final;

	public tk2dTextMesh Cost;

    public event Action<string> OnSelected;
    public string ID;

	void Start () 
	{
		// Needs a tk2dUIItem on the same GameObject.
		GetComponent<tk2dUIItem>().OnClick += PurchaseButton_OnClick;
	}

    /// <summary>
    /// Only reports the ID; the listener decides which row becomes selected.
    /// </summary>
    void PurchaseButton_OnClick()
    {
        if (OnSelected != null)
            OnSelected(ID);
    }

    private bool selected;
	public bool Selected
	{
		get
		{
			return selected;
		}

		set
		{
			selected = value;
			if (selected)
			{
				Bar.SetSprite("buy_bar_select");
				Checkbox.SetSprite("buy_check_yes");
				Cost.color = new Color(0.015f, 0.275f, 0.024f);
			}
			else
			{
				Bar.SetSprite("buy_bar_unselect");
				Checkbox.SetSprite("buy_check_no");
				Cost.color = new Color(0.43f, 0.184f, 0.03f);
			}
		}
	}

    public void Setup(string id, float baseAmount, float percent, float final, float cost, bool startSelected)
    {
        Base.text = Util.CreditFormat(baseAmount);
        Percentage.text = Util.CreditFormat(percent) + "% FREE";
        Final.text = Util.CreditFormat(final);
        // Cost is divided by 100 before formatting, so 499 becomes 4.99.
        Cost.text = "$" + Util.CreditFormat(cost/100d, false, false, Util.DecimalFormat.ShowDecimals);
		Base.Commit();
		Percentage.Commit();
		Final.Commit();
		Cost.Commit();
		this.ID = id;
		// Assigning the property rather than the field also applies the matching sprites and
		// colour.
		this.Selected = startSelected;
    }
}
