/*
 * At start, reads the saved rcount value, submits it as a leaderboard score and shows it in the
 * label.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Money : MonoBehaviour {
    ObscuredInt rcount;
    public UILabel rubli;
    void Start() {
        rcount = ObscuredPrefs.GetInt("rcount");
        Social.ReportScore(ObscuredPrefs.GetInt("rcount"), "YOUR_LEADERBOARD_ID", delegate(bool success) {
        });
        // Concatenating with an empty string turns the count into label text.
        rubli.text = "" + rcount;
    }
}
