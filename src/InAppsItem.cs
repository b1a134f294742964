/*
 * Holds one in-app item's name, reward and price, and shows the sprite whose name matches the item
 * name.
 */
using UnityEngine;

public class InAppsItem : MonoBehaviour
{
	public string ItemName = string.Empty;
	public int ItemReward;
	public float ItemPrice;
	public void SetItemData(string itemName,int itemReward,float itemPrice)
	{
		ItemName = itemName;
		ItemReward = itemReward;
		ItemPrice = itemPrice;
		gameObject.GetComponent<UISprite>().spriteName = itemName;
	}




}
