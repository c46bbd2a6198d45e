/*
 * Settings asset holding tags and vinils2price, reached through a static property that loads it
 * from Resources.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RROSettings", menuName = "RRO Settings", order = 51)]
public class RROSettings : ScriptableObject
{
    private static RROSettings instance;

    public string[] tags;
    public int vinils2price = 5;

    public static RROSettings Instance
    {
        get
        {
            // A failed load leaves this null, so later calls try again.
            if (instance == null)
                
                instance = Resources.Load("RROSettings") as RROSettings;

            return instance;
        }
    }
}
