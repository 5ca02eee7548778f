using UnityEngine;
 
public class HideIfNotWeb : MonoBehaviour {
 
	void Start () {
        
        // The object is always deactivated on start, whatever the platform.
        gameObject.SetActive(false);
	}
 
	void Update () {
		
	}
}
