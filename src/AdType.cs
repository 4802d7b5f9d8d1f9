/// <summary>
/// The kinds of ad: banner, interstitial, video and V4C.
/// </summary>
public enum AdType
{
	Banner,
	Interstitial,
	Video,
	V4C
}
