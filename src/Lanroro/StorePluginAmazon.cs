using UnityEngine;
using System.Collections.Generic;

namespace Lanroro
{
#if UNITY_ANDROID && AMAZON
	public class StorePluginAmazon 
	{
		public static string target = null;
		
		public static void Register() {
			StoreManager._SetupStore += SetupStore;
			StoreManager._CanMakePayments += CanMakePayments;
			StoreManager._FetchProducts += FetchProducts;
			StoreManager._Purchase += Purchase;
			StoreManager._RestorePurchases += RestorePurchases;
			StoreManager._CanRestore += CanRestore;
			StoreManager._IsProductReady += (obj) => true;
			
			StoreFetchProductsTransaction.onStart += NativeUtils.ShowProgressHUD;
            StoreFetchProductsTransaction.onEnd += NativeUtils.HideProgressHUD;
		}
		
		// SetupStore
		public static void SetupStore() {
			target = StoreManager.Instance.name;
			
			AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
			AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
			AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
			AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
			AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
			
			new GameObject("AmazonIAPManager", new System.Type[] { typeof(AmazonIAPManager) });
		}
		
		public static bool CanRestore() {
			return false;
		}
		
		public static bool CanMakePayments() {
			return true;
		}
		
		public static System.Collections.Generic.Dictionary<string, Product> config;
		public static bool canMakPayments;
		public static List<AmazonItem> amazonItems;
		
		public static string GetPricesString() {
			if (amazonItems == null) {
				return null;
			}
			
			Dictionary<string, string> dic = new Dictionary<string, string>();
			foreach (AmazonItem item in amazonItems) {
				dic.Add(item.sku, item.price);
			}
			return SerializeUtils.SerializeObjectToJson(dic);
		}
		
		public static void FetchProducts(string[] items) {
			Debug.Log("Fetching Products");
			AmazonIAP.initiateItemDataRequest(items);
		}
		
		public static void Purchase(string identifier) {
			AmazonIAP.initiatePurchaseRequest(identifier);
		}
		
		public static void RestorePurchases() {
		}
		
		#region Events
		
		private static void itemDataRequestFailedEvent() {
			Debug.Log("itemDataRequestFailedEvent");
			GameObject.Find(target).SendMessage("OnProductsFetchedError", string.Empty);
		}
		
		private static void itemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableItems) {
			Debug.Log("itemDataRequestFinishedEvent. unavailable skus: " + unavailableSkus.Count + ", avaiable items: " + availableItems.Count);
			amazonItems = availableItems;
			GameObject.Find(target).SendMessage("OnProductsFetched", GetPricesString());
		}
		
		private static void purchaseFailedEvent(string reason) {
			Debug.Log("purchaseFailedEvent: " + reason);
			GameObject.Find(target).SendMessage("OnPurchasedError", reason);
		}
		
		private static void purchaseSuccessfulEvent(AmazonReceipt receipt) {
			GameObject.Find(target).SendMessage("OnPurchased",receipt.sku);
		}
		
		private static void purchaseUpdatesRequestFailedEvent() {
			Debug.Log("purchaseUpdatesRequestFailedEvent");
		
		}
		
		private static void purchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkus, List<AmazonReceipt> receipts) {
			Debug.Log("purchaseUpdatesRequestSuccessfulEvent. revoked skus: " + revokedSkus.Count);
			List<string> identifiers = new List<string>();
			
			foreach(AmazonReceipt item in receipts) {
				identifiers.Add(item.sku);
			}
			
			GameObject.Find(target).SendMessage("OnRestored",
				SerializeUtils.SerializeObjectToJson(identifiers));
		}
		
		private static void onSdkAvailableEvent(bool isTestMode) {
			Debug.Log("onSdkAvailableEvent. isTestMode: " + isTestMode);
			
			canMakPayments = true;
		}
		
		private static void onGetUserIdResponseEvent(string userId) {
			
			Debug.Log("onGetUserIdResponseEvent: " + userId);
		}
		#endregion
	}
#endif
}
