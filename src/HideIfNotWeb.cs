using UnityEngine;
 
public class HideIfNotWeb : MonoBehaviour {
 
	void Start () {
        
        // The object is deactivated on start unless this is a web build.
        gameObject.SetActive(Application.isWebPlayer);
	}
 
	void Update () {
		
	}
}
