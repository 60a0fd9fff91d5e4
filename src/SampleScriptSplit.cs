using UnityEngine;
using System.Collections;

public class SampleScriptSplit : MonoBehaviour {
	// Use this for initialization
	public virtual void Start () {
		StartCoroutine(DelayedPlay());
	}
	
	// Update is called once per frame
	public virtual void Update () {
		CaptureControl.recAudio = this.GetComponent<AudioSource>().isPlaying;
	}

	public virtual IEnumerator DelayedPlay (){
		yield return new WaitForSeconds(1f);
		//Play Audio
		this.GetComponent<AudioSource>().Play();
		// Audio playback runs the whole time, while video is captured only from second 11 to
		// second 18.
		yield return new WaitForSeconds(10f);
		//Start Video capture
		CaptureControl.recVideo = true;
		yield return new WaitForSeconds(7f);
		//Stop Video capture
		CaptureControl.recVideo = false;
	}
}
