using System;
using UnityEngine;

/// <summary>
/// Buys products through the billing bridge. A paid purchase grants what was bought (hints, unlimited
/// hints, a level pack, all packs, no ads) and then raises onPurchaseSuceeded; anything else raises
/// onPurchaseFailed and grants nothing.
/// </summary>
public class Purchaser
{
	private static Purchaser instance;

	public Action<DorberiaProduct> onPurchaseSuceeded;
	public Action onPurchaseFailed;

	private DorberiaProduct product;

	public static Purchaser GetInstance()
	{
		if(instance == null) instance = new Purchaser();
		return instance;
	}

	public void PurchaseProduct(DorberiaProduct product, bool log)
	{
		if(product == null)
		{
			Failed("no product");
			return;
		}
		this.product = product;
		if(log) Debug.Log("Purchase " + product.getProductIdentifier());
		InAppPurchasesManagerAndroid.GetInstance().PurchaseProduct(product.getProductIdentifier(), Succeeded, Failed);
	}

	private void Succeeded(string productId)
	{
		Grant(product);
		if(onPurchaseSuceeded != null) onPurchaseSuceeded(product);
	}

	private void Failed(string error)
	{
		if(onPurchaseFailed != null) onPurchaseFailed();
	}

	private void Grant(DorberiaProduct product)
	{
		string id = product.getProductIdentifier();
		ServerData serverData = ServerData.instance;

		if(product.getHints() >= 10000) serverData.SetHintsUnlimited();
		else if(product.getHints() > 0) serverData.SetHints(serverData.GetHints() + product.getHints());

		DorberiaProduct allPacks = serverData.GetAllPacksProduct();
		DorberiaProduct noAds = serverData.GetNoAdsForSale();
		foreach(LevelPack pack in PackManager.GetInstance().levelPacks)
		{
			if(pack.bundleIdentifier == id || (allPacks != null && allPacks.getProductIdentifier() == id)) pack.Unlock();
		}
		if(noAds != null && noAds.getProductIdentifier() == id && AdManager.instance != null) AdManager.instance.noAds = true;
	}
}
