/*
 * Abstract base holding a target Ball, set by Attach and cleared by Clear; AutoActive defaults
 * false.
 */
using UnityEngine;

public abstract class Attacker : MonoBehaviour
{
	public Ball target;
	public Vector3 firstDirection;

	public void Attach(Ball ball)
	{
		target = ball;
	}

	public abstract void Apply();

	public void Clear()
	{
		target = null;
	}

	public virtual bool AutoActive()
	{
		return false;
	}
}
