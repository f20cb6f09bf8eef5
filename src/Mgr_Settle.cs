/*
 * Plays the end-of-round results screen from numbers stored by SetData. Each enable puts the coin
 * and exp icons back at positions saved in Awake, hides the result parts, sets the exp bar and
 * counters to pre-round values and starts a chain of coroutines, each starting the next. The chain
 * runs score count-up, bonus, final score, optional high score, evaluation and rewards, then exp
 * and coin icon flights in parallel, and ends with the play-again and close buttons. The
 * double-coin purchase button works only once that chain ends.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Lanroro;

public class Mgr_Settle : MonoBehaviour {
		
		public GameObject mBaseObj;
		public GameObject mMenuRootObj;
		public Transform[] mExpsTrans;
		public Transform[] mCoinsTrans;
		public Transform mExpsTarget;
		public Transform mCoinsTarget;
		

		NumberLabel nl_earnScore;
		NumberLabel nl_earnExp;
		NumberLabel nl_earnCoin;
		NumberLabel nl_coin;
		NumberLabel nl_star;
		tk2dTextMesh tm_scorebonus;
		tk2dTextMesh tm_evaluate;
		tk2dSprite sp_highscore;
		Transform mExpRoot, mCoinRoot;
		Transform expTargetTrans, coinTargetTrans, starTargetTrans;

		GameObject mPlayAgainObj, mRewardObj, mX2ButtonObj, mEvaluateObj, mShareButtonObj, mReviewButtonObj, mCloseButtonObj;

		Vector3[] expDefaultPos, coinDefaultPos;
		
		
		int baseScore;
		int finalScore;
		int rewardCoins;
		int exp;
		int baseCoins;
		int finalCoins;
		int baseLevel;
		int finalLevel;
		int stars;
		float extraBonus;
		
		float baseExpPercentage;
		float finalExpPercentage;
		
		
		bool doubleCoins;
		bool newHighScore;
		bool canPurchase;
		
		/// <summary>
		/// The store is queried on every read, so a purchase made while this screen is open is seen
		/// at once.
		/// </summary>
		bool IsDoubleCoinPurchase {
				get {
						return SingletonAuto<StoreManager>.Instance.IsPurchased("shooter.doublegold");
				}
		}
		
		// Use this for initialization
		void Awake () {
				nl_earnScore = transform.RecursiveFindType<NumberLabel>("TextMesh_settlescore");
				nl_earnExp = transform.RecursiveFindType<NumberLabel>("TextMesh_earnexp");
				nl_earnCoin = transform.RecursiveFindType<NumberLabel>("TextMesh_earncoin");
				nl_coin = transform.RecursiveFindType<NumberLabel>("NL_settlecoin");
				nl_star = transform.RecursiveFindType<NumberLabel>("NL_settlestar");
				tm_scorebonus = transform.RecursiveFindType<tk2dTextMesh>("TextMesh_scorebonus");
				tm_evaluate = transform.RecursiveFindType<tk2dTextMesh>("TextMesh_evaluate");
				sp_highscore = transform.RecursiveFindType<tk2dSprite>("Sprite_settlehighscore");
				
				mExpRoot = transform.RecursiveFindObject("Sprite_earnexp");
				mCoinRoot = transform.RecursiveFindObject("Sprite_earncoin");

				mPlayAgainObj = transform.RecursiveFindObject("Button_playagain").gameObject;
				mX2ButtonObj = transform.RecursiveFindObject("Button_doublecoin").gameObject;
				mRewardObj = transform.RecursiveFindObject("Reward").gameObject;
				mEvaluateObj = transform.RecursiveFindObject("Evaluate").gameObject;
				mShareButtonObj = transform.RecursiveFindObject("Button_share").gameObject;
				mReviewButtonObj = transform.RecursiveFindObject("Button_review").gameObject;
				
				mCloseButtonObj = transform.RecursiveFindObject("Button_close").gameObject;
				
				// Exactly four icons are read from each array. Their scene positions are saved
				// once so that every enable can undo the last fly-in.
				expDefaultPos = new Vector3[4];
				for (int i = 0; i < 4; ++i) {
						expDefaultPos[i] = mExpsTrans[i].localPosition;
				}
				
				coinDefaultPos = new Vector3[4];
				for (int i = 0; i < 4; ++i) {
						coinDefaultPos[i] = mCoinsTrans[i].localPosition;
				}
				
				
				// Keeps the star counter matched to UserData whenever the star count changes, even
				// while the screen animates.
				UserData.onStarsChanged += 
						delegate () {
								nl_star.Number = SingletonAuto<UserData>.Instance.stars;
						};
		}
		
		void OnEnable () {
				
				for (int i = 0; i < 4; ++i) {
						mExpsTrans[i].localPosition = expDefaultPos[i];
				}
				
				for (int i = 0; i < 4; ++i) {
						mCoinsTrans[i].localPosition = coinDefaultPos[i];
				}
				
				
				HideAll();
				
				// Labels show the pre-round level and percentage, and lastLevel becomes baseLevel,
				// so Mgr_ExpBar's UpdateUI later treats a higher current level as a level-up.
				Singleton<Mgr_ExpBar>.Instance.UpdateUIImmediately(baseLevel, baseExpPercentage);
				
				nl_star.Number = stars;
				// Coins show the pre-round total here and jump to finalCoins during the coin
				// flight.
				nl_coin.Number = baseCoins;
				
				StartCoroutine(AnimateBegin());
		}

		IEnumerator AnimateBegin () {
				
				// Keeps OnX2Press inactive until ShowPlayAgain sets this again, so no purchase
				// starts mid-animation.
				canPurchase = false;
				
				nl_earnScore.Number = 0;
				MasterAudio.PlaySound("se-calc-score");
				yield return StartCoroutine( HOTween.To(nl_earnScore, 2f, "Number", baseScore).WaitForCompletion() );
				// Pausing the group stops the counting sound once the two-second tween reaches
				// baseScore.
				MasterAudio.PauseSoundGroup("se-calc-score");
				
				StartCoroutine(ShowScoreBonus());
			
		}
		
		IEnumerator ShowScoreBonus () {
				// extraBonus is a fraction; for example, 0.25 is shown as 25%.
				tm_scorebonus.text = string.Format (LocalizationManager.Localize("Score Bonus : {0}%"), Mathf.RoundToInt(extraBonus*100)) ;
				tm_scorebonus.gameObject.SetActive(true);
				yield return new WaitForSeconds(0.5f);
				
				StartCoroutine(AnimateFinalScore());
		}
		
		IEnumerator AnimateFinalScore () {
				
				yield return StartCoroutine( HOTween.To(nl_earnScore, 0.5f, "Number", finalScore).WaitForCompletion() );
				// It is assigned again after the tween so the label ends exactly on finalScore.
				nl_earnScore.Number = finalScore;

				if (newHighScore) {
						StartCoroutine(ShowNewHighscore());
				}else{
						StartCoroutine(ShowEvaluation());
				}
		}
		
		IEnumerator ShowNewHighscore () {
				sp_highscore.gameObject.SetActive(true);
				yield return new WaitForSeconds(0.5f);
				
				StartCoroutine(ShowEvaluation());
		}
		
		IEnumerator ShowEvaluation () {
				
				// The bands are below 50000, 50000–99999, 100000–199999, and 200000 or more. For
				// example, 120000 gets the third text.
				if (finalScore < 50000) {
						tm_evaluate.text = LocalizationManager.Localize("GOOD JOB!");
				} else if ( finalScore >= 50000  && finalScore < 100000 ) {
						tm_evaluate.text = LocalizationManager.Localize("EXCELLENT!");
				} else if ( finalScore >= 100000  && finalScore < 200000 ) {
						tm_evaluate.text = LocalizationManager.Localize("FANTASTIC!");
				} else if ( finalScore >= 200000 ) {
						tm_evaluate.text = LocalizationManager.Localize("DREAMLIKE!");
				}

				mEvaluateObj.SetActive(true);
				
				// Chinese text sits at x 0; other languages are moved 0.5 to the left.
				tm_evaluate.transform.localPosition = SingletonAuto<LocalizationManager>.Instance.currentLanguage == SystemLanguage.Chinese ? new Vector3(0f, 0f, -0.1f) : new Vector3(-0.5f, 0f, -0.1f) ;
				
				bool showReview = SingletonAuto<UserData>.Instance.ShouldShowReview();
				
				// Exactly one of share and review is visible, chosen by UserData.
				mShareButtonObj.SetActive(!showReview);
				mReviewButtonObj.SetActive(showReview);
				
				yield return new WaitForSeconds(0.5f);
				
				StartCoroutine(ShowReward());
				
		}
		
		IEnumerator ShowReward () {
				nl_earnExp.Number = exp;
				nl_earnCoin.Number = rewardCoins;
				
				// The reward row layout follows the store state, not the doubleCoins value given
				// to SetData.
				SetX2ReginPos(IsDoubleCoinPurchase);
				
				mRewardObj.SetActive(true);
				yield return new WaitForSeconds(0.5f);
				
				// Both flights start together, but only the coin chain leads to the buttons. The
				// buttons appear about 1.3 s from here, while with a level-up the exp bar ends
				// near 1.8 s.
				StartCoroutine(ShowExpIncoming());
				StartCoroutine(ShowCoinIncoming());
				
		}
		
		IEnumerator ShowExpIncoming () {
				for ( int i = 0; i < 4; ++ i ) {
						// Each icon starts at 1.5 scale and tweens only its world position, and
						// the icons are launched 0.2 s apart.
						mExpsTrans[i].transform.localScale = new Vector3(1.5f, 1.5f, 1);
						HOTween.To(mExpsTrans[i], 0.5f, new TweenParms().Prop("position", mExpsTarget.position ).Ease(EaseType.EaseInSine));
						yield return new WaitForSeconds(0.2f);
				}
				
				StartCoroutine(ShowExpProgress());
		}
		
		IEnumerator ShowExpProgress () {
				
				yield return StartCoroutine(Singleton<Mgr_ExpBar>.Instance.UpdateUI());
		}
		
		IEnumerator ShowCoinIncoming () {
				MasterAudio.PlaySound("se-pay");
				Vector3 targetPos = new Vector3( mCoinsTarget.position.x, mCoinsTarget.position.y, -4.1f ); 
				for ( int i = 0; i < 4; ++ i ) {
						mCoinsTrans[i].localScale = new Vector3(1.5f, 1.5f, 1);
						HOTween.To(mCoinsTrans[i], 0.5f, new TweenParms().Prop("position", targetPos ).Ease(EaseType.EaseInSine));
						yield return new WaitForSeconds(0.2f);
				}
				
				// This is set 0.2 s after the last icon starts its 0.5 s flight, so the total
				// changes before that icon arrives.
				nl_coin.Number = finalCoins;
				
				StartCoroutine(ShowPlayAgain());
		}
		
		IEnumerator ShowPlayAgain () {
				yield return new WaitForSeconds(0.5f);
				mPlayAgainObj.SetActive(true);
				mCloseButtonObj.SetActive(true);
				canPurchase = true;
		}
		
		void OnPlayAgainPress () {
				// Both exits close the game and show the menu; Play Again also sends ShowFastPlay
				// to mBaseObj.
				Singleton<GameController>.Instance.CloseGame();
				mMenuRootObj.SetActive(true);
				mBaseObj.SendMessage("ShowFastPlay");
				gameObject.SetActive(false);
		}
		
		void OnClosePress () {
				Singleton<GameController>.Instance.CloseGame();
				mMenuRootObj.SetActive(true);
				gameObject.SetActive(false);
		}
		
		void OnX2Press () {
				if (!canPurchase) return;
				
				StorePurchaseTransaction.NewTransaction("shooter.doublegold", PurchaseComplete, null);
		}
		
		void PurchaseComplete  (string identifier) {
				// Completions for any other product id are ignored.
				if (identifier != "shooter.doublegold") return;
				
				print ("PurchaseComplete : " + IsDoubleCoinPurchase);

				SetX2ReginPos(IsDoubleCoinPurchase);
				
				// With the purchase owned and coins earned, the earn label tweens to double and
				// one more rewardCoins is granted. For example, 120 earned shows 240 and adds 120.
				// The coin counter is then read straight from UserData.
				if (IsDoubleCoinPurchase  && rewardCoins != 0) {
						print(Time.time);
						StartCoroutine(HOTween.To(nl_earnCoin, 0.5f, "Number", rewardCoins * 2).WaitForCompletion());
						print(Time.time);
						SingletonAuto<UserData>.Instance.BonusCoins (rewardCoins);
						
						SingletonAuto<UserData>.Instance.IncEarnedCoins(rewardCoins);
						
						nl_coin.Number = SingletonAuto<UserData>.Instance.coins;
				}
		}
		
		
		void OnSharePress () {
				Debug.Log("Share");
				
				SingletonAuto<ShareManager>.Instance.ShareWithURL( string.Format(LocalizationManager.Localize("Wooow, I've got my score at {0} in Bubble Puppy Shooter!"), finalScore ) );
		}
		
		void OnReviewPress () {
				Debug.Log("review");
				
				SingletonAuto<UserData>.Instance.Review();
				
				mReviewButtonObj.SetActive(false);

		}
		
		void HideAll () {
				tm_scorebonus.gameObject.SetActive(false);
				sp_highscore.gameObject.SetActive(false);
				
				mRewardObj.SetActive(false);
				mEvaluateObj.SetActive(false);
				mPlayAgainObj.SetActive(false);
				mCloseButtonObj.SetActive(false);
				
		}
		
		void SetX2ReginPos (bool doubleCoins) {
				// With doubling owned the button is hidden and both groups shift 0.5 to the right:
				// exp from -1.25 to -0.75 and coins from 0.25 to 0.75.
				mExpRoot.localPosition = doubleCoins ? new Vector3(-0.75f, -0.95f, -0.1f) : new Vector3(-1.25f, -0.95f, -0.1f) ;
				mCoinRoot.localPosition = doubleCoins ? new Vector3(0.75f, -0.95f, -0.1f) : new Vector3(0.25f, -0.95f, -0.1f) ;
				mX2ButtonObj.SetActive(!doubleCoins);
		}
		
		/// <summary>
		/// Call this before enabling the object, because OnEnable and the coroutine chain read
		/// these fields. The values stay until the next call.
		/// </summary>
		public void SetData ( 	int baseScore,
								int finalScore, 
								float extraBonus,
								int rewardCoins,
								bool doubleCoins,
								bool newHighScore, 
								int exp, 
								int baseCoins, 
								int finalCoins,
								int baseLevel,
								float baseExpPercentage,
								int finalLevel,
								float finalExpPercentage,
								int stars ) {
			
				this.baseScore = baseScore;
				this.finalScore = finalScore;
				this.extraBonus = extraBonus;
				this.rewardCoins = rewardCoins;
				this.doubleCoins = doubleCoins;
				this.newHighScore = newHighScore;
				this.exp = exp;
				this.baseCoins = baseCoins;
				this.finalCoins = finalCoins;
				this.baseLevel = baseLevel;
				this.baseExpPercentage = baseExpPercentage;
				
				this.finalLevel = finalLevel;
				this.finalExpPercentage = finalExpPercentage;
				this.stars = stars;
				
				Debug.Log ( baseScore  + ":" + this.finalScore + " bonus: " + this.extraBonus + " rewardCoins:" + this.rewardCoins + ":" + this.doubleCoins + " newHighscore:" + this.newHighScore + " exp:" + this.exp + " :" + this.baseExpPercentage + ":" +this.finalExpPercentage  + " coins: " + this.baseCoins + " :" + this.finalCoins + " level:" + this.baseLevel + ":" + this.finalLevel + " star: " + this.stars);
		}
		
}
