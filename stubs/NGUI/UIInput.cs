// Stand-in for NGUI (Tasharen's UI toolkit): text input whose value the host types in; shown on its label.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public UILabel label;
    string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            mValue = value ?? "";
            if (label != null) label.text = mValue;
        }
    }
}
