using UnityEngine;

public class SampleScript : MonoBehaviour {
	// Use this for initialization
	public virtual void Start () {
		this.GetComponent<AudioSource>().Play();
	}
	
	// Update is called once per frame
	public virtual void Update () {
		// Recording follows playback, so it stops and saves once the clip ends.
		CaptureControl.recVideo = this.GetComponent<AudioSource>().isPlaying;
		CaptureControl.recAudio = this.GetComponent<AudioSource>().isPlaying;
	}
}
