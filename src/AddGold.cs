/*
 * Draws three on-screen buttons that add 1000 gold, 1000 silver or 200 experience to the player
 * singleton.
 */
using UnityEngine;

public class AddGold : MonoBehaviour {
	void OnGUI()
	{
		if(GUI.Button(new Rect(0, 0, 50, 20), "+Gold"))
		{
			Player.Instance.AddGold(1000);
		}
		
		if(GUI.Button(new Rect(60, 0, 50, 20), "+Silver"))
		{
			Player.Instance.AddSilver(1000);
		}
		
		if(GUI.Button(new Rect(120, 0, 50, 20), "+Exp"))
		{
			Player.Instance.AddExp(200);
		}
	}
}
