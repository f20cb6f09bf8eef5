/*
 * On scene start, sends NewGame to the assigned GameController.
 */
using UnityEngine;

public class TestGameStart : MonoBehaviour 
{
	public GameController gameController;
	void Start () 
	{
		gameController.SendMessage("NewGame");
	}
	
	void Update () 
	{
	
	}
}
