/*
 * Keeps one lazily created component on its own GameObject. Awake starts billing with the key from
 * ServerData.instance and subscribes to the purchase events. PurchaseProduct stores the callbacks,
 * and a second call before any result replaces them.
 */
using System;
using UnityEngine;

/// <summary>
/// The bridge to the store's billing, initialised with the game's public key. One purchase at a time.
/// </summary>
public class InAppPurchasesManagerAndroid : MonoBehaviour
{
	private static InAppPurchasesManagerAndroid instance;

	private Action<string> onSucceeded;
	private Action<string> onFailed;

	public static InAppPurchasesManagerAndroid GetInstance()
	{
		if(instance == null)
		{
			GameObject go = new GameObject("InAppPurchasesManagerAndroid");
			instance = go.AddComponent<InAppPurchasesManagerAndroid>();
		}
		return instance;
	}

	void Awake()
	{
		GoogleIAB.init(ServerData.instance.IN_APP_BILLING_PUBLIC_KEY);
		GoogleIABManager.purchaseSucceededEvent += PurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += PurchaseFailed;
	}

	public void PurchaseProduct(string productId, Action<string> onSucceeded, Action<string> onFailed)
	{
		this.onSucceeded = onSucceeded;
		this.onFailed = onFailed;
		GoogleIAB.purchaseProduct(productId);
	}

	private void PurchaseSucceeded(string productId)
	{
		// Both callbacks are cleared before the chosen one runs, so each fires at most once. A
		// later event with nothing pending is ignored.
		Action<string> done = onSucceeded;
		onSucceeded = null;
		onFailed = null;
		if(done != null) done(productId);
	}

	private void PurchaseFailed(string error)
	{
		Debug.Log("Purchase failed " + error);
		Action<string> done = onFailed;
		onSucceeded = null;
		onFailed = null;
		if(done != null) done(error);
	}
}
