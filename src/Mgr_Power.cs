/*
 * Counts hits up to a cap of 6. On reaching the cap it spawns an extra ball under exBallRoot,
 * which the player can press to swap into the shooter. Three sprites show progress, one for every
 * two hits, and the half-filled one blinks. Clear resets the count and destroys any ball still
 * held, while DequeueBall hands the ball out first so that Clear leaves it alone.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Mgr_Power : Singleton<Mgr_Power> {
		
		int power;
		int cap;
		
		public Ball exBall;
		
		public tk2dSprite[] mPowerSprite;
		public MeshRenderer[] renderers;
		public Transform exBallRoot;

		void Awake () {
				cap = 6;
		}
		
		void OnEnable () {
				if (power > 0) Clear();
		}
		
		public void Hit () {
				
				// Hits past the cap are ignored, so power stays in 0..6, which the sprite index
				// math below relies on.
				if(power >= cap) return;
				
				++power;
				SetVisibleIfNecessary();
				
				SetTwinkleIfNecessary();
				
				if ( power == cap ) {
						MasterAudio.PlaySound("se-fever");
						exBall = Singleton<GameFactory>.Instance.GenBall(BallCategory.EXBall);
						exBall.transform.parent = exBallRoot;
						exBall.transform.localPosition = Vector3.zero;
						exBall.GetComponent<SphereCollider>().enabled = false;
						exBall.SendMessage("Refresh");
						
						tk2dBaseSprite sprite = exBall.transform.RecursiveFindType<tk2dBaseSprite>("Sprite");
				  	float xLen = sprite.GetBounds().max.x - sprite.GetBounds().min.x;
				  	float yLen = sprite.GetBounds().max.y - sprite.GetBounds().min.y;
				  	print( xLen + ":"+ yLen );
				  	// The press target is a box sized from the ball sprite's X and Y bounds, with
				  	// zero depth.
				  	BoxCollider bc = exBallRoot.gameObject.AddComponent<BoxCollider>();
				  	bc.size = new Vector3 (xLen, yLen, 0);
				  	
						foreach(var renderer in renderers) renderer.enabled = false;
				}
		}
		
		public Ball DequeueBall () {
				Ball ball = exBall;
				exBall = null;
				return ball;
		}
		
		public IEnumerator ReplaceShooterBall () {
				
				if (exBall == null) yield break;//invalid
				
				if (Singleton<Shooter>.Instance.ball == null) yield break;//invalid
				
				Singleton<Game>.Instance.Lock();
				
				// Dequeuing clears exBall first, so the Clear at the end resets the count without
				// destroying the ball just given to the shooter. The game stays locked during the
				// half-second move.
				Ball ball = DequeueBall();
				float duration = 0.5f;
				HOTween.To(ball.cachedTransform, duration, "position", Singleton<Shooter>.Instance.transform.position);
				yield return new WaitForSeconds(duration);
				Singleton<Shooter>.Instance.DisableSwap();
				Singleton<Shooter>.Instance.ReplaceBall(ball);
				Clear();
				
				Singleton<Game>.Instance.Unlock();
		}

		public void Clear () {
				power = 0;
				
				if (exBall != null) Destroy(exBall.gameObject);
				
				SetVisibleIfNecessary();
				SetTwinkleIfNecessary();
				
		}
		
		public void ClearPower () {
				// A full charge is kept; only a partial count is cleared.
				if(power == cap) return;
				Clear();
		}
		
		void OnExBallPress () {
				print("OnExBallPress");
				StartCoroutine(ReplaceShooterBall());
		}
		
		void SetVisibleIfNecessary () {
				
				if (!gameObject.activeInHierarchy)
						gameObject.SetActive(true);
				
				foreach(var renderer in renderers) renderer.enabled = true;
				mPowerSprite[0].gameObject.SetActive(power >= 1);
				mPowerSprite[1].gameObject.SetActive(power >= 3);
				mPowerSprite[2].gameObject.SetActive(power >= 5);
		}
		
		void SetTwinkleIfNecessary () {
				foreach(var item in mPowerSprite) {
						item.color = Color.white;
						item.animation.Stop();						
				}
				
				// Odd counts half-fill a sprite. For example, power 3 gives (3+1)/2-1 = 1, so the
				// second sprite blinks. Even counts leave all sprites steady.
				if (power % 2 != 0) {
						mPowerSprite[(power + 1)/2 - 1].animation.Play();
				}
				
		}
		
		void Update () {
				if (power % 2 != 0) {
						mPowerSprite[(power + 1)/2 - 1].Build();
				}
		}
}
