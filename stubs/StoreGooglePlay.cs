// Stand-in for the Google Play billing plug-in: the billing service is there but no Google account is signed in,
// so everything answers unpaid; once a test sets signedIn, purchases are kept as owned until consumed. Callbacks are made at once.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

public class GooglePurchaseData
{
	public string productId;
	public string purchaseToken;
}

public class GooglePurchaseResult
{
	public GooglePurchaseData data;
}

public class GooglePurchases
{
	public string[] ids;
	public GooglePurchaseData[] datas;
	public string token;
}

public class StoreGooglePlay
{
	// Only a test sets this: the phone has no Google account.
	public static bool signedIn;
	static readonly List<GooglePurchaseData> owned = new List<GooglePurchaseData>();

	// The billing service is always there: nothing to set up.
	public static void SetupStore() { }
	public static bool CanMakePayments() { return true; }

	public static void FetchProducts(string[] ids, Action<string> onSuccess, Action<string> onError)
	{
		if (!signedIn) { if (onError != null) onError("No Google account"); return; }
		Dictionary<string, object> prices = new Dictionary<string, object>();
		foreach (string id in ids ?? new string[0]) prices[id] = "$0.99";
		if (onSuccess != null) onSuccess(MiniJSON.Json.Serialize(prices));
	}

	public static void Purchase(string identifier, Action<GooglePurchaseResult> callback)
	{
		GooglePurchaseResult result = null;
		if (signedIn)
		{
			GooglePurchaseData data = new GooglePurchaseData();
			data.productId = identifier;
			data.purchaseToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			owned.Add(data);
			result = new GooglePurchaseResult();
			result.data = data;
		}
		if (callback != null) callback(result);
	}

	public static bool Consume(string purchaseToken, Action<bool> callback)
	{
		bool done = signedIn && owned.RemoveAll(p => p.purchaseToken == purchaseToken) > 0;
		if (callback != null) callback(done);
		return done;
	}

	// Every owned purchase comes in one page, so a continuation token asks for a page that is empty.
	public static void QueryPurchases(string continuationToken, Action<GooglePurchases> callback)
	{
		GooglePurchases result = null;
		if (signedIn)
		{
			List<GooglePurchaseData> page = continuationToken == null ? owned : new List<GooglePurchaseData>();
			result = new GooglePurchases();
			result.datas = page.ToArray();
			result.ids = page.ConvertAll(p => p.productId).ToArray();
		}
		if (callback != null) callback(result);
	}
}
