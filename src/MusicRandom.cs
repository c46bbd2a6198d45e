/*
 * Plays a shuffled playlist loaded from Resources and fades it in or out depending on the car's
 * speed. The stored "music" setting picks the mode: 0 mutes all audio and disables the component,
 * 1 only disables it, and 2 loads a random first track. While enabled, tracks advance in order and
 * wrap around, and timeOut drives a linear fade over setTimeOut seconds toward maxVolume.
 */
using UnityEngine;

using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;

using AppodealAds.Unity;

public class MusicRandom : MonoBehaviour {
		public string[] trackNames;
		private AudioSource music;
		private int now;
		public bool playing = false;
		bool pause = false;
		public float timeOut = 0;
		float setTimeOut = 7.0f;
		private float maxVolume = 0.55f;

		void Start () {
			Shuffle (trackNames);
			int t = ObscuredPrefs.GetInt("music",2);
			if(t == 0){
				AudioListener.volume = 0;
				// A disabled component gets no Update calls, so music is never read unset in modes
				// 0 and 1.
				this.enabled = false;
			}
			if(t == 1){
				this.enabled = false;
			}
			if(t==2){ 
				music = GetComponent<AudioSource> ();
  			now = Random.Range(0,trackNames.Length);
  			music.clip = Resources.Load (trackNames[now]) as AudioClip;
  		}
		}

		void Update () {
			CheckSpeed();
				if(!music.isPlaying && playing){
					now++;
					if(now >= trackNames.Length)
						now = 0;
					music.clip = Resources.Load (trackNames[now]) as AudioClip;
					music.Play();
				}
				if(timeOut > 0){
					if(playing){
						// When fading in, volume rises from 0 to maxVolume as timeOut falls from 7
						// to 0; when fading out, it falls along with timeOut, and values above 7
						// clamp to full volume.
						music.volume = (1-timeOut/setTimeOut)*maxVolume;
					} else {
						music.volume = Mathf.Clamp(timeOut*maxVolume/setTimeOut,0,maxVolume);
					}
					timeOut -= Time.deltaTime;
				}
		}
   void Shuffle(string[] ts){
   		// Swaps each slot with a random slot at or after it, shuffling the array in place.
   		for(int i=0;i<ts.Length;i++)
   		{
      		string tmp = ts[i];
      		int t = Random.Range(i,ts.Length);
      		ts[i]=ts[t];
      		ts[t]=tmp;
   		}
  	}

  	void CheckSpeed(){
  		if(CarSpawner.instance){
  			// Music plays only while the spawner's speed, truncated to int, is above 10; without a
  			// spawner it always plays.
  			if((int)CarSpawner.instance.speed > 10){
  				StartPlay();
  			} else {
  				StopPlay();
  			}
  		} else {
  			StartPlay();
  		}
  	}

  	void StartPlay(){
  		if(playing) return;
  		playing = true;
  		// A timeOut above setTimeOut means the hold after stopping is still running and the volume
  		// is still full, so playback resumes without a fade.
  		if(timeOut > setTimeOut){
    		timeOut = 0;
    		return;
  		}
  		if(timeOut <= setTimeOut && timeOut > 0){
    		// Mid fade-out, the remaining time is mirrored so the fade-in starts at the current
    		// volume.
    		timeOut = setTimeOut - timeOut;
  		} else {
    		timeOut = setTimeOut;
  		}
  		if(!music.isPlaying){
    		music.Play();
  		}
  	}

  	void StopPlay(){
  		if(!playing) return;
  		playing = false;
  		if((timeOut) > 0){
    		// Mirroring keeps the volume continuous: stopping at timeOut 5 (volume about 0.157)
    		// gives timeOut 2, the same volume on the fade-out side. Otherwise 17 holds full
    		// volume for 10 seconds before fading.
    		timeOut = setTimeOut - timeOut;
    	} else {
    		timeOut = 10 + setTimeOut;
    	}
    }
}
