using UnityEngine;

namespace Lanroro
{
#if UNITY_IPHONE || UNITY_IOS
	public class StorePluginIOS 
	{
		public static string target;

		public static void Register() {
			StoreManager._SetupStore += SetupStore;
			StoreManager._CanMakePayments += iOSWrapper.Store_CanMakePayments;
			StoreManager._IsProductReady += iOSWrapper.Store_IsPaymentReady;
			StoreManager._FetchProducts += FetchProducts;
			StoreManager._CanRestore += CanRestore;
			StoreManager._Purchase += Purchase;
			StoreManager._RestorePurchases += Restore;
			
			StoreFetchProductsTransaction.onStart += NativeUtils.ShowProgressHUD;
            StoreFetchProductsTransaction.onEnd += NativeUtils.HideProgressHUD;
			
			StorePurchaseTransaction.onStart += NativeUtils.ShowProgressHUD;
            StorePurchaseTransaction.onEnd += NativeUtils.HideProgressHUD;
			
			StoreRestoreTransaction.onStart += NativeUtils.ShowProgressHUD;
            StoreRestoreTransaction.onEnd += NativeUtils.HideProgressHUD;
		}
		
		// SetupStore
		public static void SetupStore()
		{
			iOSWrapper.Store_Setup ();
		}
		
		public static bool CanRestore() {
			return true;
		}
		
		public static void FetchProducts(string[] products) {
			iOSWrapper.Store_FetchProducts(products, StoreManager.Instance.name, "OnProductsFetched");
		}
		
		public static void Restore()
		{
			iOSWrapper.Store_RestorePurchases(StoreManager.Instance.name, "OnRestored");
		}

		public static void Purchase(string identifier)
		{
			iOSWrapper.Store_Purchase(identifier, StoreManager.Instance.name, "OnPurchased");
		}
		
		public delegate void UnityCallbackDelegate(System.IntPtr objectName, System.IntPtr commandName, System.IntPtr commandData);
	}
#endif
}
