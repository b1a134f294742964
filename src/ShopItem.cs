/*
 * Holds one shop entry's name, description, price and type. SetItemData picks the sprite from the
 * name plus "Shop", so an item named "Red" shows the sprite "RedShop".
 */
using UnityEngine;

public class ShopItem : MonoBehaviour {

	public string ItemName = string.Empty;
	public string ItemDescription = string.Empty;
	public int ItemPrice;

	public ShopItemType ItemType;

	public void SetItemData(string itemName, string itemDescription, int itemPrice, ShopItemType itemType)
	{
		this.ItemName = itemName;
		this.ItemDescription = itemDescription;
		this.ItemPrice = itemPrice;
		this.ItemType = itemType;

		gameObject.GetComponent<UISprite>().spriteName = itemName + "Shop";
	}
}
