/*
 * Offers hint packs for sale in a popup created on first use from the "Popup_GetHints" scene
 * object. Creation attaches a HintPurchaseButton to each pack button, and its clicks reach
 * OnPurchase. OnPurchase subscribes to the purchaser's outcome events, starts the purchase and
 * hides the popup. Either outcome unsubscribes both handlers.
 */
using UnityEngine;

public class GetHintsPopup : Menu 
{	
	private static GetHintsPopup instance;
	Purchaser purchaser;
		
	public static GetHintsPopup GetInstance() {
		if (instance == null) {
			instance = GetHintsPopup.MakeInstance();
		}
		return instance;
	}
	
	private static GetHintsPopup MakeInstance()
	{
		GameObject menu = GameObject.Find("Popup_GetHints");
		
		if(menu == null)
		{
			Debug.LogError("menu not found!");
			return null;
		}
		
		GetHintsPopup popup = menu.AddComponent<GetHintsPopup>();
		popup.FillList();
		return popup;
		
	}
	
	public override void Show ()
	{
		// Pairs with the removal in Hide so that the in-game back action closes this popup only
		// while it is shown.
		InGameScreen.onBack += this.Hide;
		base.Show();
	}
	
	public override void Hide()
	{
		InGameScreen.onBack -= this.Hide;
		base.Hide();
	}
	
	void Start()
	{
		// OnPurchase relies on this reference, so Start must have run before a pack is clicked.
		purchaser = Purchaser.GetInstance();
	}
	
	private void FillList()
	{
		int i=0;
		// Products whose identifier contains "hintpack4" are skipped without using a slot, so kept
		// products fill Button_HintsPack_01, 02 and so on in order; the "0"+i naming allows at
		// most nine.
		foreach(DorberiaProduct product in ServerData.instance.GetHintPacksForSale())
		{
			if(product.getProductIdentifier().Contains("hintpack4"))
			{
				continue;
			}
			i++;
			HintPurchaseButton purchaseButton = mapper.buttons["Button_HintsPack_0"+i].gameObject.AddComponent<HintPurchaseButton>();
			purchaseButton.LoadProduct(product, i);
			purchaseButton.onClick = this.OnPurchase;
		}
	}
	
	void Button_HintsPack_01Click()
	{	
	}
	
	void Button_HintsPack_02Click()
	{
	}
	
	void Button_HintsPack_03Click()
	{
	}
	
	void Button_HintsPack_04Click()
	{
	}

	void Button_CloseClick()
	{
		Hide();
	}
	
	protected override void OnBack()
	{
		Button_CloseClick();
	}
		

	private void OnPurchase(DorberiaProduct product)
	{
		Debug.LogWarning("Handle Purchase " + product.getProductIdentifier());
		purchaser.onPurchaseSuceeded += OnPurchaseSucceeded;
		purchaser.onPurchaseFailed += OnPurchaseFailed;
        purchaser.PurchaseProduct(product, true);
		Hide();
	}
	
	private void OnPurchaseSucceeded(DorberiaProduct product)
	{
		purchaser.onPurchaseSuceeded -= OnPurchaseSucceeded;
		purchaser.onPurchaseFailed -= OnPurchaseFailed;
		InGameScreen.GetInstance().UpdateVisual();
	}
	
	private void OnPurchaseFailed()
	{
		purchaser.onPurchaseSuceeded -= OnPurchaseSucceeded;
		purchaser.onPurchaseFailed -= OnPurchaseFailed;
	}
}
