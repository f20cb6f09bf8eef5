/*
 * Reflects a direction by scaling x and y; for example, x = -1 reverses horizontal travel.
 */
using UnityEngine;

public class Wall : MonoBehaviour 
{
	public float x = 1.0f;
	public float y = 1.0f;
	public Vector3 GetRelectDirection(Vector3 dir)
	{
		return new Vector3(dir.x * x, dir.y * y, dir.z);
	}
}
