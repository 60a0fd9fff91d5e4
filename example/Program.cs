// The engine's part for the sample scene: it builds it and runs it at 60 frames a second with the mouse
// events read from standard input. Arguments: the sample script, the seconds to run and of the tone.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

new Scene(args[0], float.Parse(args[2])).Run(float.Parse(args[1]), Console.In);

public class Scene {
	public GameObject letter, camera;
	public Material material;
	public MonoBehaviour sample;

	public Scene (string sampleName, float tone) {
		Player.Reset();
		letter = new GameObject();
		material = letter.AddComponent<MeshRenderer>().materials[0];
		material.color = new Color(0.2f, 0.4f, 1, 1);
		letter.AddComponent<LetterAnimation>();
		camera = new GameObject();
		camera.AddComponent<CameraAnimation>().target = letter.transform;
		camera.AddComponent<CaptureControl>();
		camera.AddComponent<quabeTixCapture>();
		var speaker = new GameObject();
		int rate = AudioSettings.outputSampleRate;
		var source = speaker.AddComponent<AudioSource>();
		source.clip = Enumerable.Range(0, (int)(tone * rate)).Select(i => 0.5f * MathF.Sin(2 * MathF.PI * 440 * i / rate)).ToArray();
		sample = (MonoBehaviour)speaker.AddComponent(Type.GetType(sampleName));
		// SampleScript1 plays nothing: its scene plays the clip on awake.
		if (sample is SampleScript1) source.Play();
	}

	public void Run (float seconds, TextReader events) {
		var queue = events.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(' ')).ToList();
		while (Player.frame < seconds * 60) {
			foreach (var e in queue.Where(e => float.Parse(e[0]) * 60 <= Player.frame + 1).ToList()) {
				queue.Remove(e);
				Apply(e);
			}
			Player.Frame(1 / 60f);
			if (Player.frame % 60 == 0) {
				Vector3 p = camera.transform.position;
				Color c = material.color;
				Console.WriteLine($"{Time.time:0}s camera ({p.x:0.00}, {p.y:0.00}, {p.z:0.00}) distance {Vector3.Distance(p, letter.transform.position):0.00} orbit {CameraAnimation.animating} letter ({c.r:0.00}, {c.g:0.00}, {c.b:0.00}) turn {letter.transform.eulerAngles.y:0}");
			}
		}
	}

	void Apply (string[] e) {
		switch (e[1]) {
			case "click": Input.button = 0; break;
			case "scroll": Input.scroll = float.Parse(e[2]); break;
			case "enter": letter.SendMessage("OnMouseEnter"); break;
			case "exit": letter.SendMessage("OnMouseExit"); break;
			case "stop": ((SampleScript1)sample).isRecording = false; break;
		}
	}
}
