/*
 * While VK is hidden, counts down about an hour from the time stored under "adBinary" and keeps
 * advert hidden meanwhile, then shows advert and deactivates itself.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

public class AdTimer : MonoBehaviour
{
    public GameObject VK;
    private long binDate;
    public GameObject advert;

    private void Update()
    {
        if (VK.activeSelf == false)
        {
            this.binDate = ObscuredPrefs.GetLong("adBinary", 0L);
            // An absent key yields 0, a date in year 1, so the countdown has already run out.
            DateTime time = DateTime.FromBinary(this.binDate).AddMinutes(59.99);
            if (time > DateTime.Now)
            {
                TimeSpan span = time.Subtract(DateTime.Now);
                this.advert.SetActive(false);
                // Seconds are not zero-padded, so 3 min 7 s shows as 3:7.
                GetComponent<UILabel>().text = Localization.Get("AdTimer") + span.Minutes.ToString() + ":" + span.Seconds.ToString();
            }
            else
            {
                GetComponent<UILabel>().text = string.Empty;
                gameObject.SetActive(false);
                this.advert.SetActive(true);
            }
        }
        else
        {
            GetComponent<UILabel>().text = string.Empty;
        }
    }
}
