// Stand-in for NGUI (Tasharen's UI toolkit): puts the localized text of its key on the UILabel beside it.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
    public string key;
    bool mStarted;

    public string value
    {
        set
        {
            UILabel label = GetComponent<UILabel>();
            if (label != null) label.text = value;
        }
    }

    // The first localization waits for Start, so a key set right after activation is still used.
    void OnEnable()
    {
        if (mStarted) OnLocalize();
    }

    void Start()
    {
        mStarted = true;
        OnLocalize();
    }

    void OnLocalize()
    {
        if (string.IsNullOrEmpty(key))
        {
            UILabel label = GetComponent<UILabel>();
            if (label != null) key = label.text;
        }
        if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
    }
}
