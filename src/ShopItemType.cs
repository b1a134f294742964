/// <summary>
/// What a shop item sells.
/// </summary>
public enum ShopItemType
{
	PlayerSkin,
	Stadium
}
