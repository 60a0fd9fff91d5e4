using UnityEngine;

public class SampleScript1 : MonoBehaviour {
	public bool isRecording = false;

	// Use this for initialization
	public virtual void Start () {
		isRecording = true;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		// Always true after Start, so capture runs until isRecording is cleared.
		CaptureControl.recVideo = isRecording;
		CaptureControl.recAudio = isRecording;
	}
}
