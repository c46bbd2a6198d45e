/*
 * Loads the car's saved tuning from ObscuredPrefs, tracks which parts were bought and shows the
 * result on the model. Start reads each selection under its key string, refreshes the bought
 * flags, then calls every View method so the scene matches the stored state. Select methods
 * persist the current selection field, while Buy methods mark the selected index as bought,
 * persist the selection and refresh the flags. Clearance and camber are 0..1 floats that
 * ViewClearance and ViewCamber map onto body height and axle camber.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CarTuningLoad : MonoBehaviour
{
    /// <summary>
    /// Body local Y range that selectedClearance interpolates between: a setting of 0 gives
    /// minClearance and 1 gives maxClearance.
    /// </summary>
    public float minClearance;
    public float maxClearance;

    public string obscuredSpoilers;
    public string obscuredRims;
    public string obscuredVozduh;
    public string obscuredGlushak;
    public string obscuredClearance;
    public string obscuredCamberFront;
    public string obscuredCamberRear;

    /// <summary>
    /// Indexed by the selection value, so a selection must lie in 0..Length-1.
    /// </summary>
    public GameObject[] spoilers;
    public GameObject[] rims;
    public GameObject[] vozduh;
    public GameObject[] glushak;

    public GameObject body;

    public ObscuredInt selectedSpoiler;
    public ObscuredInt selectedRims;
    public ObscuredInt selectedVozduh;
    public ObscuredInt selectedGlushak;
    public ObscuredFloat selectedClearance;
    public ObscuredFloat selectedCamberFront;
    public ObscuredFloat selectedCamberRear;

    /// <summary>
    /// Bought flags per part index, filled by the UpdateBuying methods; each must be at least as
    /// long as the loop bound that fills it.
    /// </summary>
    public bool[] buyingRims;
    public bool[] buyingSpoiler;
    public bool[] buyingVozduh;
    public bool[] buyingGlushak;

    /// <summary>
    /// ObscuredPrefs key per part index for its bought flag; the Buy methods index these with the
    /// current selection.
    /// </summary>
    public string[] sendToBuyingRimsPrefs;
    public string[]  sendToBuyingSpoilersPrefs;
    public string[]  sendToBuyingVozduhPrefs;
    public string[]  sendToBuyingGlushakPrefs;

    public int[] rimsCena;
    public int[] spoilerCena;
    public int[] vozduhCena;
    public int[] glushakCena;
    
    public int clearanceCena = 3500;
    public int camberCena = 2000;

    #region Загрузка выбранного тюнинга

    public void Start()
    {
        selectedSpoiler = ObscuredPrefs.GetInt(obscuredSpoilers);
        selectedRims = ObscuredPrefs.GetInt(obscuredRims);
        selectedVozduh = ObscuredPrefs.GetInt(obscuredVozduh);
        selectedGlushak = ObscuredPrefs.GetInt(obscuredGlushak);
        // Absent keys give 0.9 clearance and 0.5 camber, which ViewCamber turns into zero; integer
        // selections fall back to the library default.
        selectedClearance = ObscuredPrefs.GetFloat(obscuredClearance, 0.9f);
        selectedCamberFront = ObscuredPrefs.GetFloat(obscuredCamberFront, 0.5f);
        selectedCamberRear = ObscuredPrefs.GetFloat(obscuredCamberRear, 0.5f);

        UpdateBuyingRims();
        UpdateBuyingSpoilers();
        UpdateBuyingVozduh();
        UpdateBuyingGlushak();

        ViewRims();
        ViewSpoilers();
        ViewVozduh();
        ViewGlushak();
        ViewClearance();
        ViewCamber();
    }

    #endregion

    #region Визуализация установленного тюнинга

    public void ViewRims()
    {
        for (int i = 0; i <= 27; i++)
        {
            rims[i].SetActive(false);
        }

        // Rims hold seven blocks of four objects, and set n uses indices 4n to 4n+3, so
        // selectedRims 2 enables 8..11. A value outside 0..6 matches no case and leaves every rim
        // hidden.
        switch ((int)selectedRims)
        {
            case 0:
                for (int i = 0; i <= 3; i++)
                {
                    rims[i].SetActive(true);
                    Debug.Log("Postavil disk 0");
                }
                break;

            case 1:
                for (int i = 4 ; i <= 7; i++)
                {
                    rims[i].SetActive(true);
                    Debug.Log("Postavil disk 1");
                }
                break;

            case 2:
                for (int i = 8; i <= 11; i++)
                {
                    rims[i].SetActive(true);
                    Debug.Log("Postavil disk 2");
                }
                break;

            case 3:
                for (int i = 12; i <= 15; i++)
                {
                    rims[i].SetActive(true);
                    Debug.Log("Postavil disk 3");
                }
                break;

            case 4:
                for (int i = 16; i <= 19; i++)
                {
                    rims[i].SetActive(true);
                    Debug.Log("Postavil disk 4");
                }
                break;

            case 5:
                for (int i = 20; i <= 23; i++)
                {
                    rims[i].SetActive(true);
                    Debug.Log("Postavil disk 5");
                }
                break;

            case 6:
                for (int i = 24; i <= 27; i++)
                {
                    rims[i].SetActive(true);
                    Debug.Log("Postavil disk 6");
                }
                break;
        }
    }

    public void ViewSpoilers()
    {
        for(int i = 0; i < spoilers.Length; i++)
        {
            spoilers[i].SetActive(false);
        }
        // An out-of-range selectedSpoiler makes this index throw after every spoiler has already
        // been hidden.
        spoilers[selectedSpoiler].SetActive(true);
        Debug.Log("Postavil spoiler");
    }

    public void ViewVozduh()
    {
        for (int i = 0; i < vozduh.Length; i++)
        {
            vozduh[i].SetActive(false);
        }
        vozduh[selectedVozduh].SetActive(true);
        Debug.Log("Postavil vozduhozabornik");
    }

    public void ViewGlushak()
    {
        for (int i = 0; i < glushak.Length; i++)
        {
            glushak[i].SetActive(false);
        }
        glushak[selectedGlushak].SetActive(true);
        Debug.Log("Postavil glushak");
    }

    public void ViewClearance()
    {
        Vector3 pos = body.transform.localPosition;
        Debug.Log(pos);
        // Linear map onto the height range, for example min 0.1, max 0.3 and setting 0.9 give
        // 0.2*0.9+0.1 = 0.28; only Y changes.
        pos.y = (maxClearance - minClearance) * selectedClearance + minClearance;
        body.transform.localPosition = pos;
    }

    public void ViewCamber()
    {
        // Centres the setting on 0.5 and scales it by 20, so 0 gives -10, 0.5 gives 0 and 1 gives
        // 10; needs an Axles component on this object.
        GetComponent<Axles>().rearAxle.camber = (selectedCamberRear - 0.5f) * 20f;
        GetComponent<Axles>().frontAxle.camber = (selectedCamberFront - 0.5f) * 20f;
    }

    #endregion

    #region Выбор тюнинга

    public void SelectRims()
    {
        ObscuredPrefs.SetInt(obscuredRims, selectedRims);
    }

    public void SelectSpoiler()
    {
        ObscuredPrefs.SetInt(obscuredSpoilers, selectedSpoiler);
    }
    public void SelectVozduh()
    {
        ObscuredPrefs.SetInt(obscuredVozduh, selectedVozduh);
    }
    public void SelectGlushak()
    {
        ObscuredPrefs.SetInt(obscuredGlushak, selectedGlushak);
    }

    #endregion

    #region Покупка тюнинга

    public void BuyRims()
    {
        // Marks the selected rim bought, stores it as the current choice, then re-reads the flags
        // so buyingRims shows the purchase.
        ObscuredPrefs.SetBool(sendToBuyingRimsPrefs[selectedRims], true);
        SelectRims();
        UpdateBuyingRims();
    }

    public void BuySpoiler()
    {
        ObscuredPrefs.SetBool(sendToBuyingSpoilersPrefs[selectedSpoiler], true);
        SelectSpoiler();
        UpdateBuyingSpoilers();
    }

    public void BuyVozduh()
    {
        ObscuredPrefs.SetBool(sendToBuyingVozduhPrefs[selectedVozduh], true);
        SelectVozduh();
        UpdateBuyingVozduh();
    }

    public void BuyGlushak()
    {
        ObscuredPrefs.SetBool(sendToBuyingGlushakPrefs[selectedGlushak], true);
        SelectGlushak();
        UpdateBuyingGlushak();
    }

    /// <summary>
    /// Clearance and camber have no bought flags; buying only persists the current float values.
    /// </summary>
    public void BuyClearance()
    {
        ObscuredPrefs.SetFloat(obscuredClearance, selectedClearance);
    }

    public void BuyCamber()
    {
        ObscuredPrefs.SetFloat(obscuredCamberFront, selectedCamberFront);
        ObscuredPrefs.SetFloat(obscuredCamberRear, selectedCamberRear);
    }

    #endregion

    #region Обновление приобретённых деталей тюнинга

    public void UpdateBuyingRims()
    {
        // Reads seven rim flags, matching the seven cases in ViewRims.
        for (int i = 0; i < 7; i++)
        {
            buyingRims[i] = ObscuredPrefs.GetBool(sendToBuyingRimsPrefs[i]);
        }
    }

    public void UpdateBuyingSpoilers()
    {
        for (int i = 0; i < spoilers.Length; i++)
        {
            buyingSpoiler[i] = ObscuredPrefs.GetBool(sendToBuyingSpoilersPrefs[i]);
        }
    }

    public void UpdateBuyingVozduh()
    {
        for (int i = 0; i < vozduh.Length; i++)
        {
            buyingVozduh[i] = ObscuredPrefs.GetBool(sendToBuyingVozduhPrefs[i]);
        }
    }

    public void UpdateBuyingGlushak()
    {
        for (int i = 0; i < glushak.Length; i++)
        {
            buyingGlushak[i] = ObscuredPrefs.GetBool(sendToBuyingGlushakPrefs[i]);
        }
    }

    #endregion
}
