/*
 * Setting Exp stores the value and shows the level number computed from it in the Numbers text
 * mesh.
 */
using UnityEngine;
using Engine;

using Holoville.HOTween;

public class LobbyLevelUI : MonoBehaviour {
	public tk2dTextMesh Numbers;
	
	private double exp;
	public double Exp {
		get {
			return exp;
		}
		set {
			exp = value;
			var levelPercent = GameConfig.Instance.CalculateLevelForExp(value);
			
			Numbers.text = levelPercent.Level.LevelNum.ToString();
			Numbers.Commit();
		}
	}
}
