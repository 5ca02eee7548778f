/// <summary>
/// Where UILogic's modal backdrop sits: hidden (Off, Blocked) or behind dialogs, UI or the machine.
/// </summary>
public enum ModalMode
{
    Off,
    Blocked,
    Dialog,
    UI,
    Machine
}
