/*
 * A store backend that contacts no store. Register hooks its methods into the same StoreManager
 * delegates the platform plugins use; every capability check returns true, and fetch, purchase and
 * restore each answer at once by sending a message to the GameObject named after
 * StoreManager.Instance.
 */
using UnityEngine;

namespace Lanroro
{
	public class StorePluginDefault {
		/// <summary>
		/// Adds with +=, so calling this more than once makes each StoreManager call run these
		/// handlers more than once.
		/// </summary>
		public static void Register() {
			StoreManager._SetupStore += SetupStore;
			StoreManager._CanMakePayments += CanMakePayments;
			StoreManager._IsProductReady += IsProductReady;
			StoreManager._FetchProducts += FetchProducts;
			StoreManager._Purchase += Purchase;
            StoreManager._RestorePurchases += RestorePurchases;
            StoreManager._CanRestore += CanRestore;
		}
		
		// SetupStore
		public static void SetupStore()
		{
		}
		
		public static bool CanRestore() {
			return true;
		}
		
		public static bool CanMakePayments()
		{
			return true;
		}
		
		public static bool IsPaymentReady()
		{
			return true;
		}
		
		public static bool IsPurchased(string identifier)
		{
			return false;
		}
		
		public static void FetchProducts(string[] identifiers) {
			// Replies synchronously with an empty payload, so any listener must already be
			// subscribed before FetchProducts runs.
			GameObject.Find(StoreManager.Instance.name).SendMessage("OnProductsFetched", string.Empty);
		}
		
		public static void Purchase(string identifier)
        {
			// Each purchase succeeds, echoing the requested identifier back as the message
			// argument.
			GameObject.Find(StoreManager.Instance.name).SendMessage("OnPurchased", identifier);
		}
		
        public static void RestorePurchases()
        {
        	GameObject.Find(StoreManager.Instance.name).SendMessage("OnRestored", string.Empty);
        }
		
		/// <summary>
		/// These query helpers return fixed values and Register hooks none of them into
		/// StoreManager.
		/// </summary>
		public static void ClearPurchases()
		{
			
		}
		
		public static int GetProductCount(string identifier)
		{
			return 0;
		}
		
		public static int ConsumeProduct(string identifer)
		{
			return 0;
		}
		
		public static string[] GetPurchasedIdentifiers()
		{
			return null;
		}

		public static bool IsProductReady(string identifier)
		{
			return true;
		}
	}
}
