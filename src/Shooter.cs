/*
 * Lets the player aim and fire the held ball. A press must start on this object's collider. While
 * the drag continues, the path from Board.GetShootLines is drawn as rays. On release, onShoot
 * receives the unit direction if it lies inside the allowed angle window. The same ball slot is
 * refilled or swapped from the ShootSpawner with short tweens. Clear must run first, because it
 * computes minAngle from the BoxCollider.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Holoville.HOTween;

public class Shooter : Singleton<Shooter>
{
	public Ball ball;
	public bool drawAimline;
	public Animation idleAnimation;
	public Animation shootAnimation;
	public int maxShootRayLength = 3;
	/// <summary>
	/// Lower bound in radians for the shot angle; the upper bound is PI - minAngle. It stays 0
	/// until Clear runs.
	/// </summary>
	private float minAngle;
	public event Action<Vector3> onShoot;
	public event Action onSwap;
	
	private bool pressed;
	private Vector3 firstPressPos;
	private float shootRayDelay;
	/// <summary>
	/// Index of the idle clip last crossfaded. Setting it to -1 or 0 forces the next
	/// PlayIdleAnimation call to crossfade again.
	/// </summary>
	private int lastDirection;
	
	private ShootRay normalRay;
	private List<ShootRay> aimRays;
	
	
	private Board _board;
	public Board board
	{
		get
		{
			if(_board == null)
			{
				_board = Singleton<Board>.Instance;
			}
			return _board;
		}
	}
	
	private ShootSpawner _shootSpawner;
	public ShootSpawner shootSpawner
	{
		get
		{
			if(_shootSpawner == null)
			{
				_shootSpawner = Singleton<ShootSpawner>.Instance;
			}
			return _shootSpawner;
		}
	}
	
	public GameObject swapButton;
	
	
	/// <summary>
	/// A pointer below the shooter is mirrored so the shot still goes upward. For example, with
	/// minAngle 0.2 rad, a direction (1, 0.1) has an angle of about 0.0997 rad and is rejected.
	/// </summary>
	private void OnRelease()
	{
		Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
		if(v.y<0)
		{
			v = -v;
		}
		v.z = 0;
		v /= v.magnitude;
		
		if(!Mathf.Approximately(v.magnitude, 0)
		   && Mathf.Atan2(v.y, v.x) >= minAngle
		   && Mathf.Atan2(v.y, v.x) <= Mathf.PI - minAngle
		   && onShoot != null
		   && ball != null
		)
		{
			onShoot(v);
			Singleton<BoostManager>.Instance.ClearReplacedBall();
		}
	
		// Aiming ends and the rays hide whether or not a shot was fired.
		pressed = false;
		ClearRays();
	}
	
	private void Update ()
	{
		if(ball == null)
		{
			return;
		}
		
		if(!pressed)
		{
			RaycastHit hit;
			if (Input.GetMouseButton (0)
			    && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)
			    && hit.collider == collider
			) {
				pressed = true;
				// Rays wait 0.5 seconds unless the pointer first moves more than 0.05 world units.
				shootRayDelay = 0.5f;
				
				firstPressPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				PlayIdleAnimation(GetDirection(Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position));
			}
		}
		else 
		{
			if (Input.GetMouseButtonUp (0)) 
			{
				OnRelease();
			} 
			else 
			{
				RaycastHit hit;
				Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit);
			
				var wPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				if(shootRayDelay <= 0
				   || (wPos - firstPressPos).magnitude > 0.05
				) {
					// Setting the delay to -1 keeps this branch true for the rest of the drag, so
					// the rays redraw every frame.
					shootRayDelay = -1;
					
					Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
					if(v.y<0)
					{
						v = -v;
					}
					v.z = 0;
					if(!Mathf.Approximately(v.magnitude, 0)
					   && Mathf.Atan2(v.y, v.x) >= minAngle
					   && Mathf.Atan2(v.y, v.x) <= Mathf.PI - minAngle
					) {
						PlayIdleAnimation(GetDirection(v));
					
						v /= v.magnitude;
			
						List<Vector3> points = board.GetShootLines(ball, v);
					
						DrawShootRay(points);
					} else {
						// Outside the window the rays hide and the idle pose faces straight up
						// (3).
						ClearRays();
						lastDirection = -1;
						PlayIdleAnimation(3);
					}
				} else {
					shootRayDelay -= Time.smoothDeltaTime;
				}
			}
		}
	}
	
	private ShootRay GetNormalShootRay()
	{
		if(normalRay == null)
		{
			normalRay = Instantiate(Resources.Load<ShootRay>("ShootRay")) as ShootRay;
			normalRay.transform.parent = transform;
			normalRay.transform.localPosition = new Vector3(0, 0, 2);
		}
		return normalRay;
	}
	
	/// <summary>
	/// Grows the pool as needed and activates the first n rays. Surplus rays are hidden by
	/// DrawShootRay, not here.
	/// </summary>
	private void PrepareAimRays(int n)
	{
		if(aimRays == null)
		{
			aimRays = new List<ShootRay>();
		}
		while(aimRays.Count < n)
		{
			var sr = Instantiate(Resources.Load<ShootRay>("ShootRayLinear")) as ShootRay;
			sr.transform.parent = transform;
			sr.transform.localPosition = new Vector3(0, 0, 2);
			aimRays.Add(sr);
		}
		for(int i=0; i<n; ++i)
		{
			aimRays[i].gameObject.SetActive(true);
		}
	}
	
	public void ClearRays()
	{
		if(normalRay != null)
		{
			normalRay.gameObject.SetActive(false);
		}
		if(aimRays != null)
		{
			foreach(var sr in aimRays)
			{
				sr.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The points form a polyline and at least two are required. With aim lines on, 3 points give 2
	/// rays, and only the last ray is lengthened by ball.radius. Otherwise only the first segment
	/// is drawn, capped at maxShootRayLength.
	/// </summary>
	private void DrawShootRay(List<Vector3> points)
	{
		if(drawAimline)
		{
			PrepareAimRays(points.Count - 1);
			for(int i=0; i<points.Count - 1; ++i)
			{
				var sr = aimRays[i];
				Vector3 v = points[i+1] - points[i];
				if(i == points.Count - 2)
				{
					sr.UpdateLength(v.magnitude + ball.radius);
				} else {
					sr.UpdateLength(v.magnitude);
				}
				// Converts Atan2 radians to degrees for the z rotation.
				sr.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(v.y, v.x) * 180f / Mathf.PI);
				sr.transform.position = points[i] + new Vector3(0, 0, 2);
			}
			for(int i=points.Count - 1; i<aimRays.Count; ++i)
			{
				aimRays[i].gameObject.SetActive(false);
			}
		} else {
			var sr = GetNormalShootRay();
			sr.gameObject.SetActive(true);
			Vector3 v = points[1] - points[0];
			sr.UpdateLength(Mathf.Min(v.magnitude + ball.radius, maxShootRayLength));
			sr.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(v.y, v.x) * 180f / Mathf.PI);
		}
	}
	
	public void Clear()
	{
		ClearBall();
		ClearRays();
		pressed = false;
		shootAnimation.gameObject.SetActive(false);
		lastDirection = -1;
		PlayIdleAnimation(3);
		
		var bc = GetComponent<BoxCollider>();
		// This is the angle to the collider's lower side corner. For example, center.y 1 and size
		// (2, 1) give atan2(0.5, 1), about 0.46 rad.
		minAngle = Mathf.Atan2(bc.center.y - bc.size.y / 2.0f, bc.size.x / 2.0f);
	}
	
	/// <summary>
	/// Maps the aim angle in degrees to idle/shoot clip bands: below 40 gives 5 and 140 or above
	/// gives 1. For example, (1, 1) is 45 degrees, which gives 4.
	/// </summary>
	public int GetDirection(Vector3 direction)
	{
		float angle = Mathf.Atan2(direction.y, direction.x) * 180f / Mathf.PI;
		if(angle < 40)
		{
			return 5;
		} else if(angle < 80)
		{
			return 4;
		} else if(angle < 100)
		{
			return 3;
		} else if(angle < 140)
		{
			return 2;
		} else
		{
			return 1;
		}
	}
	
	public IEnumerator PlayShoot(Vector3 direction)
	{
		idleAnimation.gameObject.SetActive(false);
		shootAnimation.gameObject.SetActive(true);
		// Builds clip names such as "shoot04".
		shootAnimation.Play("shoot" + GetDirection(direction).ToString("00"));
		while(shootAnimation.isPlaying)
		{
			yield return null;
		}
		shootAnimation.gameObject.SetActive(false);
		// Setting this to 0 guarantees that idle03 is crossfaded after the shot.
		lastDirection = 0;
		PlayIdleAnimation(3);
	}
	
	public void PlayIdleAnimation(int direction)
	{
		// Idle changes are ignored while a shot clip plays.
		if(shootAnimation.isPlaying)
		{
			return;
		}
		
		idleAnimation.gameObject.SetActive(true);
		if(lastDirection != direction)
		{
			idleAnimation.CrossFade("idle"+direction.ToString("00"));
			
			lastDirection = direction;
		}
	}
	
	public void PlayWinAnimation()
	{
		idleAnimation.CrossFade("win");
		lastDirection = -1;
	}
	
	public IEnumerator PlayLoseAnimation()
	{
		// Prevents restarting the death sequence and replaying its sound.
		if(idleAnimation.IsPlaying("dieLoop") || idleAnimation.IsPlaying("die01"))
		{
			yield break;
		}
		MasterAudio.PlaySound("se-dog-sad");
		idleAnimation.CrossFade("die01");
		idleAnimation.CrossFadeQueued("dieLoop");
		lastDirection = -1;
	}
	
	/// <summary>
	/// Hands the ball to the caller and leaves the slot empty.
	/// </summary>
	public Ball DequeuBall()
	{
		var ret = ball;
		ball = null;
		return ret;
	}
	
	/// <summary>
	/// Any different held ball is despawned. The new ball is parented here, its collider is
	/// disabled, and it is centered.
	/// </summary>
	public void ReplaceBall(Ball b)
	{
		if(ball != null && ball != b)
		{
			ClearBall();
		}
		
		b.cachedTransform.parent = transform;
		b.collider.enabled = false;
			
		ball = b;
		ball.cachedTransform.localPosition = Vector3.zero;
	}
	/// <summary>
	/// If the spawner has no ball, nothing changes. Otherwise the two balls tween into each other's
	/// places over 0.3 seconds before ownership is exchanged.
	/// </summary>
	public IEnumerator SwapBalls()
	{
		var otherBall = shootSpawner.DequeueBall();
		if(otherBall == null)
		{
			yield break;
		}
		
		var cachedBall = DequeuBall();
		
		float duration = 0.3f;
		HOTween.To(otherBall.cachedTransform, duration, "position", cachedBall.cachedTransform.position);
		HOTween.To(cachedBall.cachedTransform, duration, "position", otherBall.cachedTransform.position);
		
		yield return new WaitForSeconds(duration);
		
		ReplaceBall(otherBall);
		
		shootSpawner.ReplaceBall(cachedBall);
	}
	
	/// <summary>
	/// Does nothing while a ball is held.
	/// </summary>
	public IEnumerator FillBall()
	{
		if(ball != null)
		{
			yield break;
		}
		var otherBall = shootSpawner.DequeueBall();
		if(otherBall == null)
		{
			yield break;
		}
		
		float duration = 0.3f;
		HOTween.To(otherBall.cachedTransform, duration, "position", transform.position);
		
		yield return new WaitForSeconds(duration);
		
		ReplaceBall(otherBall);
		
	}
	
	public void EnableSwap()
	{
		swapButton.SetActive(true);
	}
	
	public void DisableSwap()
	{
		swapButton.SetActive(false);
	}
	
	public void SendSwap()
	{
		if(onSwap != null)
		{
			onSwap();
		}
	}
	
	public void ClearBall()
	{
		if(ball != null)
		{
			Singleton<GameFactory>.Instance.DespawnBall(ball);
		}
		
		ball = null;
	}
	
	/// <summary>
	/// Discards a normal ball whose type no longer appears on the board. ballCounts is indexed type
	/// - 1, so type 2 reads ballCounts[1].
	/// </summary>
	public void ValidateBall()
	{
		if(ball == null)
		{
			return;
		}
		if(ball.category == BallCategory.NormalBall
		   && board.ballCounts[ball.type - 1] == 0
		)
		{
			ClearBall();
		}
	}
}
