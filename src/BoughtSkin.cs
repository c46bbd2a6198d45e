/*
 * Holds a bought skin's ids, price, name and download path, using obscured ints for the numbers.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class BoughtSkin : MonoBehaviour
{

    public ObscuredInt tradeId;
    public ObscuredInt carId;
    public ObscuredInt price;
    public string url;
    public string skinName;
    public bool downloaded;

    public BoughtSkin(int _tradeId, int _carId, string _skinName, string _url)
    {
        tradeId = _tradeId;
        carId = _carId;
        url = _url;
        skinName = _skinName;
        // The skin counts as downloaded when PaintCanvas.DownloadSkin has already stored its image
        // under this key.
        if (ObscuredPrefs.HasKey("customSkin" + tradeId))
        {
            downloaded = true;
        }
    }

}
