/*
 * Builds the sample scene with scripted mouse events and checks the camera orbit, the scroll
 * clamp, the hover turn and colour, ClampAngle, and the AVI that a recording sample leaves in a
 * temporary Desktop folder.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// One class: the engine's state is static.
public class SceneTests {
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own random folder and cannot
	/// read a movie left by another test.
	/// </summary>
	string desktop = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Desktop")).FullName;

	/// <summary>
	/// HOME is set to the folder that holds Desktop, since Movie looks for the movie in that
	/// Desktop folder.
	/// </summary>
	public SceneTests () { Environment.SetEnvironmentVariable("HOME", Path.GetDirectoryName(desktop)); }

	static Scene Run (string sample, float tone, float seconds, string events) {
		var scene = new Scene(sample, tone);
		scene.Run(seconds, new StringReader(events));
		return scene;
	}

	[Fact]
	public void CameraOrbitsUntilAClickAndRestartsOnTheNext () {
		var scene = Run("SampleScriptSplit", 1, 2, "");
		Vector3 before = scene.camera.transform.position;
		// Player.frame keeps counting across calls, so this plays frames 120 to 180. The click at
		// 2.5 s applies once 150 <= frame + 1, just before frame 150.
		scene.Run(3, new StringReader("2.5 click"));
		Vector3 stopped = scene.camera.transform.position;
		Assert.NotEqual(before, stopped);
		scene.Run(4, new StringReader(""));
		Assert.Equal(stopped, scene.camera.transform.position);
		scene.Run(5, new StringReader("4 click"));
		Assert.NotEqual(stopped, scene.camera.transform.position);
	}

	[Fact]
	public void ScrollFarOutStaysAtTheClamp () {
		var scene = Run("SampleScriptSplit", 1, 3, "1 scroll -50");
		Assert.InRange(Vector3.Distance(scene.camera.transform.position, scene.letter.transform.position), 8.5f, 11.5f);
	}

	[Fact]
	public void HoverTurnsTheLetterOnceAndLightsItUntilExit () {
		var scene = Run("SampleScriptSplit", 1, 4.5f, "1 enter");
		Assert.Equal(360, scene.letter.transform.eulerAngles.y);
		Assert.Equal(1, scene.material.color.r, 0.01f);
		scene.Run(6, new StringReader("4.5 exit"));
		Assert.Equal(0.2f, scene.material.color.r, 0.01f);
	}

	[Fact]
	public void ClampAngleWrapsOnceThenClamps () {
		Assert.Equal(10, CameraAnimation.ClampAngle(370, -60, 60));
		Assert.Equal(-40, CameraAnimation.ClampAngle(-400, -60, 60));
		Assert.Equal(60, CameraAnimation.ClampAngle(200, -60, 60));
	}

	(int frames, double audio) Movie () {
		byte[] avi = File.ReadAllBytes(Path.Combine(desktop, "SampleMovie.avi"));
		string text = Encoding.ASCII.GetString(avi);
		Assert.StartsWith("RIFF", text);
		// The RIFF size field counts everything after its 8-byte header.
		Assert.Equal(avi.Length - 8, BitConverter.ToInt32(avi, 4));
		Assert.Equal("AVI LIST", text.Substring(8, 8));
		// The total frame count is the fifth field of avih: 4 bytes of id, 4 of size and four
		// fields of 4 bytes give an offset of 24.
		int frames = BitConverter.ToInt32(avi, text.IndexOf("avih") + 24);
		Assert.Equal(frames, (text.Length - text.Replace("00dc", "").Length) / 4);
		// The stream length sits 32 bytes after "auds", past handler, flags, priority, initial
		// frames, scale, rate and start. It counts sample frames, so dividing by the rate gives
		// seconds.
		return (frames, BitConverter.ToInt32(avi, text.IndexOf("auds") + 32) / (double)AudioSettings.outputSampleRate);
	}

	[Fact]
	public void SampleScriptRecordsWhileTheClipPlays () {
		Run("SampleScript", 2, 3, "");
		var (frames, audio) = Movie();
		Assert.InRange(frames, 48, 52);
		Assert.InRange(audio, 1.95, 2.05);
	}

	[Fact]
	public void SampleScript1RecordsUntilStopped () {
		Run("SampleScript1", 5, 4, "3 stop");
		var (frames, audio) = Movie();
		Assert.InRange(frames, 73, 77);
		Assert.InRange(audio, 2.95, 3.05);
	}

	[Fact]
	public void SampleScriptSplitRecordsVideoFromSecond11To18 () {
		Run("SampleScriptSplit", 20, 18.5f, "");
		var (frames, audio) = Movie();
		Assert.InRange(frames, 173, 177);
		Assert.InRange(audio, 16.95, 17.05);
	}
}
