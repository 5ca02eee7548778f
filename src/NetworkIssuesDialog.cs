/*
 * The OK button raises OnClose; the dialog never hides itself, so listeners must.
 */
using System;
using UnityEngine;

public class NetworkIssuesDialog : MonoBehaviour
{
	public tk2dUIItem OKButton;
    public event Action OnClose;

	void Start ()
	{
		OKButton.OnClick += OKButton_OnClick;
	}

	void OKButton_OnClick ()
	{
        if (OnClose != null) OnClose();
	}
}
