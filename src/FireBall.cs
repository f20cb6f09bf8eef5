/*
 * After Shoot it tracks the object's movement each frame, swaps the normal and bonus sprites for
 * the preface graphic on the second frame, and turns that graphic to face away from the direction
 * of travel until Explode or OnSpawn stops it.
 */
using UnityEngine;

public class FireBall : MonoBehaviour {
	public BallView targetView
	{
		get
		{
			if(_targetView == null) _targetView = GetComponent<BallView>();
			return _targetView;
		}
	}
	BallView _targetView;
	
	bool started = false;
	Vector3 lastPosition;
	int frames;
	
	void Shoot()
	{
		started = true;
		lastPosition = transform.position;
		frames = 0;
	}
	
	void OnSpawn()
	{
		started = false;
	}
	
	void Update()
	{
		if(!started) return;
		Vector3 position = transform.position;
		Vector3 dir = position - lastPosition;
		float distance = dir.magnitude;
		frames++;
		if(frames == 2)
		{
			targetView.preface.gameObject.SetActive(true);
			targetView.sprite.gameObject.SetActive(false);
			targetView.bonusSprite.SetActive(false);
		}
		
		if(frames >= 2)
		{
			// Skipped when the ball has not moved, since a zero delta has no direction; moving
			// right gives 0° plus 180°.
			if(distance > 0)
			{
				targetView.preface.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg + 180);
			}
		}
		lastPosition = position;
	}
	
	void Explode()
	{
		Debug.Log("Fire Explode");
		started = false;
	}
}
