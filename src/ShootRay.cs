/*
 * Stores the ray length and stretches the object's local x scale to match it.
 */
using UnityEngine;

public class ShootRay : MonoBehaviour
{
	public float length;

	public void UpdateLength(float length)
	{
		this.length = length;
		transform.localScale = new Vector3(length, 1, 1);
	}
}
