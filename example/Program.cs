using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The start. It stands in for the player: it builds in code the assets and scenes that the scripts
/// need (World), boots the engine stand-in and then plays the part of the input and the physics from
/// commands typed one a line on standard input.
/// </summary>
public static class Program
{
	/// <summary>An argument names the platform that the player runs on (Android, IPhonePlayer).</summary>
	public static void Main(string[] args)
	{
		if (args.Length > 0)
			Application.platform = Enum.Parse<RuntimePlatform>(args[0]);
		PlayerPrefs.Open("playerprefs.txt");
		World.Register();
		Engine.Boot(typeof(C).Assembly);
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
			Engine.Call(() => Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)));
	}

	private static void Run(string[] words)
	{
		switch (words.Length == 0 ? "" : words[0])
		{
			case "":
				return;
			case "frames":
				for (int i = int.Parse(words[1]); i > 0 && !Application.quitRequested; i--)
					Engine.Frame();
				return;
			case "press":
			case "release":
				Input.SetButton(words[0] == "press");
				return;
			case "screen":
				Screen.width = int.Parse(words[1]);
				Screen.height = int.Parse(words[2]);
				return;
			case "click":
				var button = Named(words[1]);
				var data = new PointerEventData();
				Engine.Call(() => button.GetComponent<IPointerDownHandler>()?.OnPointerDown(data));
				Engine.Call(() => button.GetComponent<IPointerUpHandler>()?.OnPointerUp(data));
				Engine.Call(() => button.GetComponent<IPointerClickHandler>()?.OnPointerClick(data));
				if (World.Wired.TryGetValue(button, out var pressed))
					Engine.Call(pressed);
				return;
			case "knock":
				Named(words[1] + "Detector").SendMessage("OnTriggerExit2D", Named(words[1]).GetComponent<Collider2D>(), SendMessageOptions.DontRequireReceiver);
				return;
			case "hit":
				var a = Named(words[1]);
				var b = Named(words[2]);
				var contact = new ContactPoint2D(float.Parse(words[3], CultureInfo.InvariantCulture));
				a.SendMessage("OnCollisionEnter2D", new Collision2D(b.GetComponent<Collider2D>(), contact), SendMessageOptions.DontRequireReceiver);
				b.SendMessage("OnCollisionEnter2D", new Collision2D(a.GetComponent<Collider2D>(), contact), SendMessageOptions.DontRequireReceiver);
				return;
			case "show":
				var t = Named(words[1]).transform;
				var camera = t.GetComponent<Camera>();
				var mask = t.GetComponent<SpriteMask>();
				Engine.Log($"{words[1]} position {t.position} scale {t.localScale}" + (camera == null ? "" : $" size {camera.orthographicSize:0.00}")
					+ (mask == null ? "" : $" sorting layers {mask.frontSortingLayerID} {mask.backSortingLayerID}"));
				return;
		}
		Engine.Log($"unknown command: {string.Join(' ', words)}");
	}

	private static GameObject Named(string name) =>
		Engine.Find(name) ?? throw new ArgumentException($"no object named {name}");
}
