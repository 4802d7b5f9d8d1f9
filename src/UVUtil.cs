using System;
using System.Globalization;

/// <summary>
/// Small helpers: JSON numbers come as double, so they are converted here.
/// </summary>
public static class UVUtil
{
	public static long ToLong(object value)
	{
		return Convert.ToInt64(value, CultureInfo.InvariantCulture);
	}

	public static double ToDouble(object value)
	{
		return Convert.ToDouble(value, CultureInfo.InvariantCulture);
	}

	public static void ShowAlert(string title, string body, string button)
	{
		AlertPopup.GetInstance().Show(title, body, new string[] { button });
	}

	/// <summary>
	/// Wraps the text in a rich text colour tag.
	/// </summary>
	public static string Colored(this string text, Colors color)
	{
		return "<color=" + color.ToString() + ">" + text + "</color>";
	}
}
