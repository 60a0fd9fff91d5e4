/*
 * Records the game to a file on the desktop. Update compares the static recVideo flag with its own
 * recording state, starting capture when it turns on and stopping when it turns off, while
 * FixedUpdate hands frames to quabeTixCapture at no more than the set frame rate. Stopping
 * restores the saved vSync count, writes the bytes from quabeTixCapture.GetBinary to filePath and
 * prepares quabeTixCapture again for the next take.
 */
using UnityEngine;
using System.IO;

public class CaptureControl : MonoBehaviour
{
	bool recording = false;
	[System.NonSerializedAttribute]
	public static bool recVideo = false;
	[System.NonSerializedAttribute]
	public static bool recAudio = false;

	[System.NonSerializedAttribute]
	public static string filePath;

	//垂直同期対策(キャプチャフレームレートにかかわらずプレビューを固定のフレームレートにするため)
	int tempVsync = 0;

	float capTime=0f;
	int imageQuality;
	float framerate;

	// Use this for initialization
	public virtual void Start (){
		Debug.Log("CaptureControl"+"#Start");
		//キャプチャのパラメータ指定
		framerate = 30f;
		imageQuality = 75;
		//筐体変数初期化
		recording = false;
		recVideo = false;
		recAudio = false;
		//垂直同期防止
		tempVsync = QualitySettings.vSyncCount;

		if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
			filePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory) + "\\SampleMovie.avi";
		} else {
			filePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory) + "/SampleMovie.avi";
		}

		//キャプチャの準備
		quabeTixCapture.PrepareAudio();
		//Using VideoOut
		quabeTixCapture.PrepareVideo(imageQuality);
	}

	// Update is called once per frame
	public virtual void Update (){

		//recording valiable switch
		if (recVideo) {
			if (!recording) {
				StartCapture();
			}
		} else {
			if (recording) {
				StopCapture();
			}
		}

		quabeTixCapture.recOutput = recAudio;
	}

	public virtual void FixedUpdate (){

		//フレームレートから考えられる周期に改変
		if (recording) {
		// A frame is added only once more than 1/30 s of fixed time has passed; with a 0.02 s
		// fixed step that happens at 0.04, 0.08 and so on, 25 per second.
		if(Time.fixedTime > capTime + (1/framerate)) {
				//更新時刻の記録
				capTime = Time.fixedTime; 
				//画像として出力
				StartCoroutine(quabeTixCapture.AddFrame());
			}
		}
	}

	public virtual void StartCapture (){
		Debug.Log("CaptureControl"+"#StartCapture");
		recording = true; 
		//垂直同期防止
		QualitySettings.vSyncCount = 0;
	}

	public virtual void StopCapture (){
		Debug.Log("CaptureControl"+"#StopCapture");
		recording = false;
		//垂直同期復元
		QualitySettings.vSyncCount = tempVsync;

		//保存処理
		SaveMovie();

		//キャプチャの再準備
		quabeTixCapture.PrepareAudio();
		quabeTixCapture.PrepareVideo(imageQuality);

	}
	public static void SaveMovie (){
		Debug.Log("CaptureControl"+"#SaveMovie");
		
		//音声データ・画像データを結合し、バイナリを取得する
		byte[] data = quabeTixCapture.GetBinary();

		//ファイル名であたえられたパス上にファイルが生成される
		File.WriteAllBytes(filePath,data);
	}
}
