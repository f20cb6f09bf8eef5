using UnityEngine;

namespace Lanroro {
/// <summary>
/// Short-lived object for one restore request. It listens to static StoreManager events and
/// destroys itself on either outcome.
/// </summary>
public class StoreRestoreTransaction : MonoBehaviour {
		private System.Action onSuccess;
		private System.Action<string> onFail;

		public static System.Action onStart;
		public static System.Action onEnd;
		
		/// <summary>
		/// Start new Transaction. If In-App Purchase is not available, error dialog is popped up.
		/// </summary>
		/// <param name="successHandler">Success handler, it will be called on successful Transaction.
		/// It can be NULL.</param>
		/// <param name="errorHandler">Error handler. It will be called on failed Transaction. It can be NULL.</param>
		public static void NewTransaction(System.Action successHandler, System.Action<string> errorHandler) {
			// When payments are unavailable, only a dialog is shown and neither handler is called.
			if (!StoreManager.Instance.CanMakePayments()) {
				NativeUtils.ShowMessage(LocalizationManager.Localize("In-App Purchasing disabled"),
				                  	LocalizationManager.Localize("Check your settings and try again later"),
				                  	LocalizationManager.Localize("Cancel"));
				
				return ;
			}
			
			GameObject go = new GameObject("RestoreTransaction");
			go.transform.parent = StoreManager.Instance.transform;
			StoreRestoreTransaction transaction = go.AddComponent<StoreRestoreTransaction>();

			if (successHandler != null) {
				transaction.onSuccess += successHandler;
			}

			if (errorHandler != null) {
				transaction.onFail += errorHandler;
			}

			transaction.StartTransaction();
		}
		
		void StartTransaction()
		{
			if (onStart != null) {
				onStart();
			}
			// Subscribed before RestorePurchases so that a result reported during that call is
			// still caught.
			StoreManager.onRestored += OnRestored;
			StoreManager.onRestoredError += OnRestoredError;
			StoreManager.Instance.RestorePurchases();
		}
		
		void EndTransaction()
		{
			if (onEnd != null) {
				onEnd();
			}
			
			StoreManager.onRestored -= OnRestored;
			StoreManager.onRestoredError -= OnRestoredError;
			Destroy(gameObject);
		}
		
		/// <summary>
		/// There is no per-request matching, so every open restore transaction finishes on the
		/// first restored event.
		/// </summary>
		void OnRestored() {
			if (onSuccess != null) {
				onSuccess();
			};
			EndTransaction();
			NativeUtils.ShowMessage(LocalizationManager.Localize("Restore Transactions Succeeded"),
			                  	string.Empty,
			                  	LocalizationManager.Localize("Okay"));
		}
		
		void OnRestoredError(string error) {
			if (onFail != null)
				onFail(error);
			
			EndTransaction();
			NativeUtils.ShowMessage(LocalizationManager.Localize("Restore Transactions Failed"), error, LocalizationManager.Localize("Cancel"));
		}
	}
}
