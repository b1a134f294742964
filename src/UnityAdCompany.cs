/// <summary>
/// Which edition's game ID UnityAdsAgent starts Unity Ads with.
/// </summary>
public enum UnityAdCompany
{
	CALDENIA_IOS,
	CALDENIA_ANDROID,
	GEO_ANDROID
}
