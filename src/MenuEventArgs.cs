/*
 * Carries which menu button was pressed to MenuDialog.OnClick listeners.
 */
using System;

public class MenuEventArgs : EventArgs
{
    public ClickAction ClickAction { get; set; }
}
