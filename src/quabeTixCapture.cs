using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class quabeTixCapture : MonoBehaviour {
	public static bool recOutput = false;

	static BinaryWriter audio;
	static int channels = 2;
	static List<byte[]> frames = new List<byte[]>();
	static float first, last;
	static int quality;

	public static void PrepareAudio (){
		audio = new BinaryWriter(new MemoryStream());
	}

	public static void PrepareVideo (int imageQuality){
		frames.Clear();
		quality = imageQuality;
	}

	// Reads the screen at the end of the frame and adds it as the next JPEG frame.
	public static IEnumerator AddFrame (){
		float time = Time.fixedTime;
		yield return new WaitForEndOfFrame();
		Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		frames.Add(tex.EncodeToJPG(quality));
		if (frames.Count == 1) first = time;
		last = time;
	}

	// The camera listens, so the engine hands it the mixed output: kept as 16-bit PCM.
	public virtual void OnAudioFilterRead (float[] data, int channels){
		if (!recOutput) return;
		quabeTixCapture.channels = channels;
		foreach (float f in data) {
			audio.Write((short)(Mathf.Clamp(f, -1, 1) * short.MaxValue));
		}
	}

	// Joins the audio and the frames into a RIFF AVI: MJPEG video and PCM audio.
	public static byte[] GetBinary (){
		byte[] pcm = ((MemoryStream)audio.BaseStream).ToArray();
		int n = frames.Count, rate = AudioSettings.outputSampleRate, align = channels * 2, w = Screen.width, h = Screen.height;
		// Frames are taken on the fixed step, so their spacing comes from the times they were taken.
		float frameTime = n > 1 ? (last - first) / (n - 1) : 0.04f;
		int usec = (int)Math.Round(frameTime * 1000000);
		int step = (int)Math.Round(frameTime * rate) * align;

		var b = new BinaryWriter(new MemoryStream());
		long riff = List(b, "RIFF", "AVI "), hdrl = List(b, "LIST", "hdrl");
		Chunk(b, "avih", usec, 0, 0, 0, n, 0, 2, 0, w, h, 0, 0, 0, 0);
		long strl = List(b, "LIST", "strl");
		Chunk(b, "strh", Fcc("vids"), Fcc("MJPG"), 0, 0, 0, usec, 1000000, 0, n, 0, -1, 0, 0, w | h << 16);
		Chunk(b, "strf", 40, w, h, 1 | 24 << 16, Fcc("MJPG"), w * h * 3, 0, 0, 0, 0);
		Close(b, strl);
		strl = List(b, "LIST", "strl");
		Chunk(b, "strh", Fcc("auds"), 0, 0, 0, 0, align, rate * align, 0, pcm.Length / align, 0, -1, align, 0, 0);
		Chunk(b, "strf", 1 | channels << 16, rate, rate * align, align | 16 << 16);
		Close(b, strl);
		Close(b, hdrl);
		long movi = List(b, "LIST", "movi");
		// Each frame is followed by the audio of its span; the last one takes all that is left.
		for (int i = 0; i < Math.Max(n, 1); i++) {
			if (i < n) Chunk(b, "00dc", frames[i]);
			int from = Math.Min(i * step, pcm.Length), to = i >= n - 1 ? pcm.Length : Math.Min(from + step, pcm.Length);
			if (to > from) Chunk(b, "01wb", pcm[from..to]);
		}
		Close(b, movi);
		Close(b, riff);
		return ((MemoryStream)b.BaseStream).ToArray();
	}

	static int Fcc (string s) => BitConverter.ToInt32(System.Text.Encoding.ASCII.GetBytes(s));

	static long List (BinaryWriter b, string id, string type){
		b.Write(Fcc(id));
		b.Write(0);
		b.Write(Fcc(type));
		return b.BaseStream.Position - 4;
	}

	static void Close (BinaryWriter b, long start){
		long end = b.BaseStream.Position;
		b.BaseStream.Position = start - 4;
		b.Write((int)(end - start));
		b.BaseStream.Position = end;
	}

	static void Chunk (BinaryWriter b, string id, byte[] data){
		b.Write(Fcc(id));
		b.Write(data.Length);
		b.Write(data);
		if (data.Length % 2 == 1) b.Write((byte)0);
	}

	static void Chunk (BinaryWriter b, string id, params int[] values){
		byte[] data = new byte[values.Length * 4];
		Buffer.BlockCopy(values, 0, data, 0, data.Length);
		Chunk(b, id, data);
	}
}
