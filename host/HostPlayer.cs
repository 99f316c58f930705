/*
 * Drives the game from text commands. Start loads the first scene and steps one frame. Each line
 * then goes through Execute to Command, which feeds key, touch, click, slider or scene-load input
 * and advances frames through Frames. Any frame loop stops early once the engine reports a quit
 * request, and that same flag ends the command loop. Execute turns parsing failures into a printed
 * message but lets failures raised in game code propagate.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using GAF.Objects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The Unity player's part: the frame loop and the typed commands that feed it input.</summary>
public static class HostPlayer
{
	public const string FirstScene = "Splash";

	public static void Start()
	{
		SceneManager.LoadScene(FirstScene);
		Frames(1);
	}

	public static void Frames(int count)
	{
		// Stops early once a quit is requested; a count of zero or less steps nothing.
		for(int i = 0; i < count && !Engine.QuitRequested; i++)
			Engine.Step();
	}

	public static void Wait(float seconds)
	{
		// Rounds up so a partial frame still runs: with a frame step of 0.02, 0.05 s gives
		// ceil(2.5) = 3 frames; zero or negative seconds step nothing.
		Frames(Mathf.CeilToInt(seconds / Time.frameStep));
	}

	/// <summary>Gives the visible object of that name (shown by its placeholder art) its click: EventTrigger entries, Button.onClick and OnMouseDown.</summary>
	public static bool Click(string name)
	{
		GameObject target = GameObject.Find(name);
		GAFObject art = target == null ? null : target.GetComponentInParent<GAFObject>();
		// An object with no GAFObject on it or a parent counts as visible, because && binds before
		// ||.
		if(target == null || art != null && !art.isVisibleOnCurrentFrame())
		{
			Console.WriteLine("no visible object named " + name);
			return false;
		}
		BaseEventData data = new BaseEventData();
		foreach(EventTrigger trigger in target.GetComponents<EventTrigger>())
			if(trigger.isActiveAndEnabled)
				foreach(EventTriggerType id in new[] { EventTriggerType.PointerDown, EventTriggerType.PointerUp, EventTriggerType.PointerClick })
					trigger.Fire(id, data);
		Button button = target.GetComponent<Button>();
		if(button != null && button.isActiveAndEnabled && button.interactable)
			button.onClick.Invoke();
		target.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
		// Advances one frame so the handlers' effects land; true means only that the object was
		// found, not that anything handled the click.
		Frames(1);
		return true;
	}

	/// <summary>Runs one command line; false once the program should end. A missing or bad argument is reported.</summary>
	public static bool Execute(string line)
	{
		try
		{
			return Command(line);
		}
		catch(Exception e) when((e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is OverflowException) && !FromGame(e))
		{
			// Only parsing-type exceptions that FromGame does not trace to other assemblies end
			// here: "key" with no name fails with IndexOutOfRangeException, and "click" alone
			// fails in Substring(6) with ArgumentOutOfRangeException.
			Console.WriteLine("bad command: " + line.Trim());
			return true;
		}
	}

	/// <summary>True when the exception rose in the game's or the engine's code rather than in reading the command; those go on as before.</summary>
	static bool FromGame(Exception e)
	{
		foreach(StackFrame frame in new StackTrace(e).GetFrames())
		{
			Type type = frame.GetMethod() == null ? null : frame.GetMethod().DeclaringType;
			// A frame whose method belongs to any assembly other than this host's or the core
			// library marks the exception as the game's, and Execute rethrows it.
			if(type != null && type.Assembly != typeof(HostPlayer).Assembly && type.Assembly != typeof(object).Assembly)
				return true;
		}
		return false;
	}

	static bool Command(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0 || words[0].StartsWith("#"))
			return true;
		switch(words[0])
		{
			case "click":
				// Takes everything after the six characters "click ", so names may hold spaces;
				// "click  Play" gives "Play".
				Click(line.Trim().Substring(6).Trim());
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				Frames(1);
				Input.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				break;
			case "touch":
				Input.SetTouch(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
				Frames(1);
				break;
			case "release":
				Input.ReleaseTouch();
				Frames(1);
				break;
			case "slide":
				GameObject slider = GameObject.Find(words[1]);
				if(slider == null || slider.GetComponent<Slider>() == null)
					Console.WriteLine("no visible slider named " + words[1]);
				else
					slider.GetComponent<Slider>().value = float.Parse(words[2], CultureInfo.InvariantCulture);
				Frames(1);
				break;
			case "wait":
				Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "frames":
				Frames(int.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "load":
				SceneManager.LoadScene(words[1]);
				Frames(1);
				break;
			case "scene":
				Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
		// Any command that made the game request a quit also ends the loop.
		return !Engine.QuitRequested;
	}
}
