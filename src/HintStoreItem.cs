/*
 * Binds one hint pack to a store item, filling its count, description and price texts and routing
 * the item's button click to onClick with the product.
 */
using UnityEngine;
using System;

public class HintStoreItem : MonoBehaviour {
 
	public Action<DorberiaProduct> onClick;
	
	DorberiaProduct product;
	ObjectMapper mapper;
	
	public void LoadProduct(DorberiaProduct product)
	{
		mapper = new ObjectMapper();
		mapper.MapAll(gameObject);
		if(product == null)
		{
			Debug.Log("null product");
		}
		this.product = product;
		UpdateValues();
	}
	
	void Click()
	{
		if(onClick != null)
		{
			onClick(product);
		}
	}
	
	public void UpdateValues()
	{
		// 500 hints reads "500 Hints" in the current language, and 10000 or more reads "Unlimited
		// Hints"; the description shows its raw key when it has no translation.
		mapper.texts["Number_Hints"].Text = (product.getHints() < 10000 ? product.getHints().ToString(): LocalizerDB.GetInstance().GetText("Unlimited"))+ " " + LocalizerDB.GetInstance().GetText("Hints");
		mapper.texts["Text_Description"].Text = LocalizerDB.GetInstance().GetTextOrKey(product.getDescription());
		mapper.texts["Number_Price"].Text = product.formattedPrice;
		mapper.buttons["Button_HintsPack_01"].scriptWithMethodToInvoke = this;
		mapper.buttons["Button_HintsPack_01"].methodToInvoke = "Click";
	}
	
}
