/*
 * Cycles four groups of lens flares so that one group is lit at a time, stepping from group 1 to
 * group 4 as an internal clock advances. The clock alternates between a slow phase and a fast
 * phase, so the blinking speeds up and slows down.
 */
using UnityEngine;

public class TreeBlink : MonoBehaviour {
	
	public LensFlare[] flares1;
	public LensFlare[] flares2;
	public LensFlare[] flares3;
	public LensFlare[] flares4;
	private float time;

	// Update is called once per frame
	void Update () {
		// The integer part of time picks the group: time 6.3 gives 6 % 4 = 2, which lights
		// flares3.
		if ((int) time % 4 == 0) {
			foreach (LensFlare flare in flares1) {
				flare.enabled = true;
			}
			foreach (LensFlare flare in flares2) {
				flare.enabled = false;
			}
			foreach (LensFlare flare in flares3) {
				flare.enabled = false;
			}
			foreach (LensFlare flare in flares4) {
				flare.enabled = false;
			}
		}
		if ((int) time % 4 == 1) {
			foreach (LensFlare flare in flares1) {
				flare.enabled = false;
			}
			foreach (LensFlare flare in flares2) {
				flare.enabled = true;
			}
			foreach (LensFlare flare in flares3) {
				flare.enabled = false;
			}
			foreach (LensFlare flare in flares4) {
				flare.enabled = false;
			}
		}
		if ((int) time % 4 == 2) {
			foreach (LensFlare flare in flares1) {
				flare.enabled = false;
			}
			foreach (LensFlare flare in flares2) {
				flare.enabled = false;
			}
			foreach (LensFlare flare in flares3) {
				flare.enabled = true;
			}
			foreach (LensFlare flare in flares4) {
				flare.enabled = false;
			}
		}
		if ((int) time % 4 == 3) {
			foreach (LensFlare flare in flares1) {
				flare.enabled = false;
			}
			foreach (LensFlare flare in flares2) {
				flare.enabled = false;
			}
			foreach (LensFlare flare in flares3) {
				flare.enabled = false;
			}
			foreach (LensFlare flare in flares4) {
				flare.enabled = true;
			}
		}
		// Ten units at double speed last 5 s, at 0.5 s per group. The next ten units at quadruple
		// speed last 2.5 s.
		if ((int) time % 20 < 10) time += Time.deltaTime * 2f;
		else time += Time.deltaTime * 4f;
	}
}
