/*
 * Plays the EXBall shooting sound when the object receives the Shoot message.
 */
using UnityEngine;

public class EXBall : MonoBehaviour {
	void Shoot()
	{
		MasterAudio.PlaySound("se-exball-shoot");
	}
}
