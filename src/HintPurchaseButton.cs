/*
 * Binds one hint pack to a numbered pack button: it fills that row's count and price texts and
 * routes the button's click to onClick with the product.
 */
using UnityEngine;
using System;

public class HintPurchaseButton : MonoBehaviour {
 
	public Action<DorberiaProduct> onClick;
	
	DorberiaProduct product;
	ObjectMapper mapper;
	int ord;
	
	public void LoadProduct(DorberiaProduct product, int ord)
	{
		mapper = new ObjectMapper();
		mapper.MapAll(gameObject);
		this.ord = ord;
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
		if (product.getHints() < 10000)
        {
            Debug.Log("Text_Left_0" + ord);
			// ord 2 selects Text_Left_02; counts of 10000 or more show the localized "Unlimited"
			// text instead of a number.
			mapper.texts["Text_Left_0"+ord].Text = product.getHints().ToString() + " " + LocalizerDB.GetInstance().GetText("Hints");
		} else {
			mapper.texts["Text_Left_0"+ord].Text = LocalizerDB.GetInstance().GetText("Unlimited");
		}
		mapper.texts["Text_Right_0"+ord].Text = "$" + product.getPrice();
		mapper.buttons["Button_HintsPack_0"+ord].scriptWithMethodToInvoke = this;
		mapper.buttons["Button_HintsPack_0"+ord].methodToInvoke = "Click";
	}
	
}
