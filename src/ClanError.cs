/*
 * Shows a localized error message in a menu for two seconds, then Update hides it again.
 */
using UnityEngine;

public class ClanError : MonoBehaviour
{
    public GameObject errorMenu;
    public UILabel errorMsg;
    private float timeOut;
    private bool show;

    // Update is called once per frame
    void Update()
    {
        if (show)
        {
            // Counts the timeout down by frame time; a new ShowError call restarts it at two
            // seconds.
            if (timeOut > 0f)
            {
                timeOut -= Time.deltaTime;
            }
            else
            {
                errorMenu.SetActive(false);
                show = false;
            }
        }
    }

    public void ShowError(string e)
    {
        timeOut = 2.0f;
        show = true;
        errorMenu.SetActive(true);
        errorMsg.text = Localization.Get(e);
    }
}
