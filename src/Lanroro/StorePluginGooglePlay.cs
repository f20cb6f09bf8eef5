using UnityEngine;
using System.Collections.Generic;

namespace Lanroro
{
#if UNITY_4
	#if UNITY_ANDROID && !AMAZON
    public class StorePluginGooglePlay
    {
        public static string target;
        public static Dictionary<string, string> prices;
        public static List<string> restoredProducts;
        
        public static void Register() {
			StoreManager._SetupStore += SetupStore;
			StoreManager._CanMakePayments += CanMakePayments;
			StoreManager._FetchProducts += FetchProducts;
			StoreManager._Purchase += Purchase;
            StoreManager._RestorePurchases += () => RestorePurchases();
			StoreManager._CanRestore += CanRestore;
			StoreManager._IsProductReady = (obj) => true;
			
			StoreFetchProductsTransaction.onStart += NativeUtils.ShowProgressHUD;
            StoreFetchProductsTransaction.onEnd += NativeUtils.HideProgressHUD;
        }
		
		public static void SetupStore() {
			StoreGooglePlay.SetupStore();
			target = StoreManager.Instance.name;
		}
		
		public static bool CanMakePayments() {
			return StoreGooglePlay.CanMakePayments();
		}
		
		public static bool CanRestore() {
			return true;
		}
		
		public static void FetchProducts(string[] ids) {
			StoreGooglePlay.FetchProducts(ids, (string products) => {
				GameObject.Find(target).SendMessage("OnProductsFetched", products);
			}, (string error) => {
				GameObject.Find(target).SendMessage("OnProductsFetchedError", error);
			});
		}
		
		public static void Purchase(string identifier) {
			StoreGooglePlay.Purchase (identifier, (GooglePurchaseResult purchaseResult) => {
				if (purchaseResult == null) {
					GameObject.Find (target).SendMessage ("OnPurchasedError", string.Empty);					
				} else {
					Product product = StoreManager.Instance.GetProductFromIdentifier(identifier);

					if (product.type == EProductType.Consumable) {
						StoreGooglePlay.Consume(purchaseResult.data.purchaseToken, (bool result) => {
							if (result) {
								GameObject.Find(target).SendMessage("OnPurchased");
							} else {
								GameObject.Find(target).SendMessage("OnPurchasedError", string.Empty);					
							}
						});
					} else {
						GameObject.Find(target).SendMessage("OnPurchased");
					}
				}
			});
		}
		
        public static void RestorePurchases(string token = null) {
            if (token == null) restoredProducts = new List<string>();

            StoreGooglePlay.QueryPurchases (token, (GooglePurchases purchases) => {
                if (purchases != null) {
                    for(int i = 0; i < purchases.ids.Length; i++) {
                        string id = purchases.ids[i];
                        Product product = StoreManager.Instance.GetProductFromIdentifier(id);
                        if (product.type == EProductType.Permanent) {
							restoredProducts.Add(id);
						}
					}
					
                    if (purchases.token != null) {
						RestorePurchases(purchases.token);
                    } else {
                        ReconsumePurchases();
                    }
				} else {
					GameObject.Find (target).SendMessage ("OnRestoredError", string.Empty);
				}
			});
		}
		
        public static void ReconsumePurchases(string token = null) {
            StoreGooglePlay.QueryPurchases (token, (GooglePurchases purchases) => {
                if (purchases != null) {
                    for(int i = 0; i < purchases.ids.Length; i++) {
                        string id = purchases.ids[i];
                        Product product = StoreManager.Instance.GetProductFromIdentifier(id);

                        if (product.type == EProductType.Consumable) {
                            if (StoreGooglePlay.Consume(purchases.datas[i].purchaseToken, delegate(bool result ) {
                                if (result) {
									restoredProducts.Add(id);
									ReconsumePurchases();
								} else {
									GameObject.Find (target).SendMessage ("OnRestoredError", string.Empty);
								}
                            })) {
								return ;
							}
						}
					}
					
                    if (purchases.token != null) {
						ReconsumePurchases(purchases.token);
					} else {
						GameObject.Find (target).SendMessage("OnRestored", SerializeUtils.SerializeObjectToJson(restoredProducts));
                        restoredProducts = null;
                    }
				} else {
					GameObject.Find (target).SendMessage ("OnRestoredError", string.Empty);
				}
			});
		}
	}
	#endif
#else
	#if UNITY_ANDROID && !UNITY_EDITOR
    public class StorePluginGooglePlay
    {
        public static string target;
        public static Dictionary<string, string> prices;
        public static List<string> restoredProducts;
        
        public static void Register() {
			StoreManager._SetupStore += SetupStore;
			StoreManager._CanMakePayments += CanMakePayments;
			StoreManager._FetchProducts += FetchProducts;
			StoreManager._Purchase += Purchase;
            StoreManager._RestorePurchases += () => RestorePurchases();
			StoreManager._CanRestore += CanRestore;
			StoreManager._IsProductReady = (obj) => true;
			
			StoreFetchProductsTransaction.onStart += NativeUtils.ShowProgressHUD;
            StoreFetchProductsTransaction.onEnd += NativeUtils.HideProgressHUD;
        }
		
		public static void SetupStore() {
			StoreGooglePlay.SetupStore();
			target = StoreManager.Instance.name;
		}
		
		public static bool CanMakePayments() {
			return StoreGooglePlay.CanMakePayments();
		}
		
		public static bool CanRestore() {
			return true;
		}
		
		public static void FetchProducts(string[] ids) {
			StoreGooglePlay.FetchProducts(ids, (string products) => {
				GameObject.Find(target).SendMessage("OnProductsFetched", products);
			}, (string error) => {
				GameObject.Find(target).SendMessage("OnProductsFetchedError", error);
			});
		}
		
		public static void Purchase(string identifier) {
			StoreGooglePlay.Purchase (identifier, (GooglePurchaseResult purchaseResult) => {
				if (purchaseResult == null) {
					GameObject.Find (target).SendMessage ("OnPurchasedError", string.Empty);					
				} else {
					Product product = StoreManager.Instance.GetProductFromIdentifier(identifier);

					if (product.type == EProductType.Consumable) {
						StoreGooglePlay.Consume(purchaseResult.data.purchaseToken, (bool result) => {
							if (result) {
								GameObject.Find(target).SendMessage("OnPurchased");
							} else {
								GameObject.Find(target).SendMessage("OnPurchasedError", string.Empty);					
							}
						});
					} else {
						GameObject.Find(target).SendMessage("OnPurchased");
					}
				}
			});
		}
		
        public static void RestorePurchases(string token = null) {
            if (token == null) restoredProducts = new List<string>();

            StoreGooglePlay.QueryPurchases (token, (GooglePurchases purchases) => {
                if (purchases != null) {
                    for(int i = 0; i < purchases.ids.Length; i++) {
                        string id = purchases.ids[i];
                        Product product = StoreManager.Instance.GetProductFromIdentifier(id);
                        if (product.type == EProductType.Permanent) {
							restoredProducts.Add(id);
						}
					}
					
                    if (purchases.token != null) {
						RestorePurchases(purchases.token);
                    } else {
                        ReconsumePurchases();
                    }
				} else {
					GameObject.Find (target).SendMessage ("OnRestoredError", string.Empty);
				}
			});
		}
		
        public static void ReconsumePurchases(string token = null) {
            StoreGooglePlay.QueryPurchases (token, (GooglePurchases purchases) => {
                if (purchases != null) {
                    for(int i = 0; i < purchases.ids.Length; i++) {
                        string id = purchases.ids[i];
                        Product product = StoreManager.Instance.GetProductFromIdentifier(id);

                        if (product.type == EProductType.Consumable) {
                            if (StoreGooglePlay.Consume(purchases.datas[i].purchaseToken, delegate(bool result ) {
                                if (result) {
									restoredProducts.Add(id);
									ReconsumePurchases();
								} else {
									GameObject.Find (target).SendMessage ("OnRestoredError", string.Empty);
								}
                            })) {
								return ;
							}
						}
					}
					
                    if (purchases.token != null) {
						ReconsumePurchases(purchases.token);
					} else {
						GameObject.Find (target).SendMessage("OnRestored", SerializeUtils.SerializeObjectToJson(restoredProducts));
                        restoredProducts = null;
                    }
				} else {
					GameObject.Find (target).SendMessage ("OnRestoredError", string.Empty);
				}
			});
		}
	}
	#endif
#endif
}
