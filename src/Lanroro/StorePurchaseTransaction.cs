/*
 * Runs one purchase as a short-lived component parented under StoreManager. NewTransaction checks
 * CanMakePayments and builds the object. StartTransaction fires the shared onStart hook and
 * subscribes to StoreManager's static purchase events. It first fetches products if the identifier
 * is not yet ready, then calls Purchase. Each outcome calls the caller's handler, then
 * EndTransaction, which fires onEnd, unsubscribes and destroys the object. Only then does it show
 * a localized dialog.
 */
using UnityEngine;

namespace Lanroro {
public class StorePurchaseTransaction : MonoBehaviour {
		private System.Action<string> onSuccess;
		private System.Action<string, string> onFail;
		private string identifier;

		public static System.Action onStart;
		public static System.Action onEnd;
		
		/// <summary>
		/// When payments are unavailable, only a dialog is shown: no object is created, and neither
		/// handler is ever called.
		/// </summary>
		public static void NewTransaction(string identifier, System.Action<string> successHandler, System.Action<string, string> errorHandler) {
			if (StoreManager.Instance.CanMakePayments() == false) {
				NativeUtils.ShowMessage(LocalizationManager.Localize("In-App Purchasing disabled"),
				                  	LocalizationManager.Localize("Check your settings and try again later."),
				                  	LocalizationManager.Localize("Cancel"));
				return;
			}
			
			GameObject go = new GameObject("PurchaseTransaction");
			go.transform.parent = StoreManager.Instance.transform;
			StorePurchaseTransaction transaction = go.AddComponent<StorePurchaseTransaction>();
			
			if (successHandler != null)
				transaction.onSuccess += successHandler;
			if (errorHandler != null)
				transaction.onFail += errorHandler;
			
			transaction.identifier = identifier;
			transaction.StartTransaction();
		}
		
		void StartTransaction()
		{
			if (onStart != null) {
				onStart();
			}
			// StoreManager's events are static and shared by every live transaction, so the
			// handlers below filter by identifier.
			StoreManager.onPurchased += OnPurchased;
			StoreManager.onPurchasedError += OnPurchasedError;

			// A product that is not ready defers the purchase until OnProductsFetched. For
			// example, on the default plugin IsProductReady is always true, so Purchase is called
			// at once.
			if (StoreManager.Instance.IsProductReady(identifier) == false) {
				StoreManager.onProductsFetched += OnProductsFetched;
				StoreManager.onProductsFetchedError += OnProductsFetchedError;
				StoreManager.Instance.FetchProducts();
			} else {
				StartPurchaseTransaction();
			}
		}
		
		void StartPurchaseTransaction() {
			StoreManager.Instance.Purchase(identifier);
		}
		
		void EndTransaction()
		{
			if (onEnd != null) {
				onEnd();
			}
			// Removes all four subscriptions even when the fetch pair was never added; removing an
			// absent delegate does nothing.
			StoreManager.onProductsFetched -= OnProductsFetched;
			StoreManager.onProductsFetchedError -= OnProductsFetchedError;
			StoreManager.onPurchased -= OnPurchased;
			StoreManager.onPurchasedError -= OnPurchasedError;
			Destroy(gameObject);
		}
		
		void OnProductsFetched()
		{
			if (StoreManager.Instance.IsProductReady(identifier) == false) {
				// A successful fetch that still lacks the product goes down the fetch-error path
				// with a localized message.
				OnProductsFetchedError(LocalizationManager.Localize("Product not Available."));
			} else {
				StartPurchaseTransaction();
			}
		}
		
		void OnProductsFetchedError(string error)
		{
			if (onFail != null) {
				onFail(identifier, error);
			}
			EndTransaction();
			NativeUtils.ShowMessage(LocalizationManager.Localize("Products Request Failed"), error, LocalizationManager.Localize("Cancel"));
		}
		
		void OnPurchased(string id)
		{
			// Ignores results for other identifiers, which belong to other concurrent
			// transactions.
			if (identifier != id)
				return;
			
			if (onSuccess != null) {
				onSuccess(this.identifier);
			}
			EndTransaction();
			NativeUtils.ShowMessage(LocalizationManager.Localize("Thank you!"),
			                  	LocalizationManager.Localize("Payment Transaction Succeeded."),
			                  	LocalizationManager.Localize("Okay"));
		}
		
		void OnPurchasedError(string id, string error) {
			if (identifier != id)
				return;
			
			if (onFail != null)
				onFail(this.identifier, error);
			
			EndTransaction();
			// An empty error ends the transaction silently, with no dialog. Only the failure
			// handler hears about it.
			if (!string.IsNullOrEmpty(error))
				NativeUtils.ShowMessage(LocalizationManager.Localize("Payment Transaction Failed"), error, LocalizationManager.Localize("Cancel"));
		}
	}
}
