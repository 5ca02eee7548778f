using UnityEngine;

public class LobbyWheelSymbol : MonoBehaviour {

public tk2dSprite Sprite;
public tk2dTextMesh Text;
public tk2dTextMesh TextDark;

/// <summary>
/// OffsetRadians and Index are set externally; this class never reads them.
/// </summary>
public float OffsetRadians{get;set;}

public int Index{get;set;}

// Use this for initialization
void Start () {
	
}

// Update is called once per frame
void Update () {
	
}

}
