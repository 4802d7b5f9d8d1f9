using System.Collections;
using System.Globalization;

/// <summary>
/// A product of the store, read from an entry of the server's settings.
/// </summary>
public class DorberiaProduct
{
	private Hashtable ht;

	public DorberiaProduct(Hashtable ht)
	{
		this.ht = ht;
	}

	public string getProductIdentifier()
	{
		return ht["productId"].ToString();
	}

	public string getPrice()
	{
		return ht["price"].ToString();
	}

	public float getFloatPrice()
	{
		return float.Parse(getPrice(), CultureInfo.InvariantCulture);
	}

	public int getHints()
	{
		return ht.ContainsKey("hints") ? (int)UVUtil.ToLong(ht["hints"]) : 0;
	}

	public string getDescription()
	{
		return ht.ContainsKey("description") ? ht["description"].ToString() : string.Empty;
	}

	public string formattedPrice
	{
		get { return "$" + getPrice(); }
	}
}
