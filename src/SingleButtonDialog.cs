using System;
using UnityEngine;

/// <summary>
/// Single-button dialog whose OnClicked callback fires at most once per assignment.
/// </summary>
public class SingleButtonDialog : MonoBehaviour
{
    public GameObject BlackoutBG;
    public tk2dUIItem Button;
    public bool HideOnClick;
    
    public Action OnClicked { get; set; }

    void Start()
    {
        if(Button != null)
        {
            if(HideOnClick)
            {
                // Registered before the callback handler, so the dialog is already hidden when
                // OnClicked runs.
                Button.OnClick += ()=>Show(false);
            }
            
            Button.OnClick += ()=>{
                if(OnClicked != null)
                {
                    // Cleared before invoking, so a later click does nothing until a caller (this
                    // callback too) assigns a new callback.
                    Action onClicked = OnClicked;
                    OnClicked = null;
                    onClicked();
                }
            };
        }
    }

    public void Show(bool visible = true)
    {
        if(BlackoutBG != null)
        {
            this.BlackoutBG.SetActive(visible);
        }
    
        this.gameObject.SetActive(visible);
    }
}
