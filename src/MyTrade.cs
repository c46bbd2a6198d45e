/*
 * Holds one trade listing's data and the UI widgets that display it, with no behaviour of its own.
 */
using UnityEngine;

using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;

public class MyTrade : MonoBehaviour {
	/// <summary>
	/// Ids, price and sale flag are ObscuredInt, so their values are kept masked in memory.
	/// </summary>
	public ObscuredInt tradeId, carId, price, isOnSale;
  public string url;
  public string skinName, playfabId;
  public UITexture previewTexture;

  public UISprite titleBG, titleButtonBG;
  public UILabel title, sales, priceLabel;
  public UIButton onSaleButton, priceButton, BuyButton;

  public GameObject pistonIcon, onSaleIcon;
}
