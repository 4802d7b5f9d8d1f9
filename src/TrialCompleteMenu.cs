using System;
using UnityEngine;

/// <summary>
/// Shown past the trial levels of a locked pack: buy the pack, buy all packs, or close.
/// </summary>
public class TrialCompleteMenu : Menu
{
	private static TrialCompleteMenu instance;

	public Action<LevelPack> onBuy;
	public Action onBuyAll;
	public Action onDismiss;

	private LevelPack pack;

	public static TrialCompleteMenu GetInstance()
	{
		if(instance == null) instance = FindMenu<TrialCompleteMenu>("Popup_TrialComplete");
		return instance;
	}

	public void Show(LevelPack pack, string price, string allPacksPrice)
	{
		this.pack = pack;
		mapper.texts["Text_Pack"].Text = pack.name;
		mapper.texts["Text_Price"].Text = price;
		mapper.texts["Text_AllPrice"].Text = allPacksPrice;
		base.Show();
	}

	void Button_BuyClick()
	{
		Hide();
		if(onBuy != null) onBuy(pack);
	}

	void Button_BuyAllClick()
	{
		Hide();
		if(onBuyAll != null) onBuyAll();
	}

	void Button_CloseClick()
	{
		Hide();
		if(onDismiss != null) onDismiss();
	}
}
