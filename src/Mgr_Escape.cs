/*
 * Each frame, pressing Escape sends a message to the target object, or to this object when no
 * target is set, using "OnEscape" when no message name is set.
 */
using UnityEngine;

public class Mgr_Escape : MonoBehaviour {

	public string message;
	public GameObject target;

	// Update is called once per frame
	void Update () {

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			GameObject receiver=target;
			if(receiver==null)
				receiver=gameObject;
			receiver.SendMessage(message??"OnEscape");
		}
	}
}
