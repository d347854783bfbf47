/*
 * Drives the game from text commands in place of a player. Main boots the levels and feeds each
 * input line to Run. Run turns key, click and frames commands into Input presses and releases
 * around Engine.Frame calls, and show prints the current state. Input state persists between
 * lines, so a hold lasts until a matching release.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. Loads level 0, then reads one command a line from the file
/// named as the argument, or from standard input.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Levels.Boot();
		TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null)
		{
			Run(line);
		}
	}
	
	/// <summary>
	/// key K, hold K, release K, click X Y [BUTTON] and frames N run frames (one each but frames N);
	/// show prints the state.
	/// </summary>
	public static void Run(string line)
	{
		// Blank lines and lines starting with # are ignored.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return;
		
		KeyCode key = KeyCode.None;
		int count = 0;
		bool keyCommand = words[0] == "key" || words[0] == "hold" || words[0] == "release";
		// TryParse ignores case. IsDefined rejects numbers with no matching key, such as 99. The
		// digit check rejects numeric names such as 1, which would otherwise parse to Space.
		if (keyCommand && (words.Length != 2 || !Enum.TryParse(words[1], true, out key) || !Enum.IsDefined(key) || char.IsDigit(words[1][0])))
		{
			Console.WriteLine("unknown key: " + line);
			return;
		}
		
		// A key is released after its frame, so GetKeyDown is seen in this frame and GetKeyUp in
		// the next frame that runs.
		if (words[0] == "key" || words[0] == "hold")
			Input.Press(key);
		if (words[0] == "release")
			Input.Release(key);
		
		if (keyCommand)
			Engine.Frame();
		else if (words[0] == "click" && (words.Length == 3 || words.Length == 4))
		{
			// Button defaults to 0. The release is recorded after the frame has cleared input, so
			// GetMouseButtonUp shows up in the next frame. The mouse position stays set for later
			// frames.
			int button = words.Length == 4 ? int.Parse(words[3]) : 0;
			Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f);
			Input.PressMouse(button);
			Engine.Frame();
			Input.ReleaseMouse(button);
		}
		else if (words[0] == "frames" && words.Length == 2 && int.TryParse(words[1], out count))
		{
			// A zero or negative count runs no frame.
			for (int i = 0; i < count; i++)
				Engine.Frame();
		}
		else if (words[0] == "show")
			Show();
		else
			Console.WriteLine("unknown command: " + line);
		
		if (words[0] == "key")
			Input.Release(key);
	}
	
	static void Show()
	{
		Level level = Level.singleton;
		Console.WriteLine("level " + Application.loadedLevel + ": " + level.currentMode + (level.levelCompleted ? (level.completionIsFailure ? ", failed" : ", completed") : string.Empty));
		Console.WriteLine("program: " + string.Join(", ", PlayerFairy.program.Select(instruction => instruction.type + " " + instruction.parameter)));
		Console.WriteLine("fairy " + PlayerFairy.singleton.Position + " " + PlayerFairy.singleton.currentForm);
		PlayerMechanic mechanic = PlayerMechanic.singleton;
		Console.WriteLine("mechanic " + mechanic.Position + " alive " + mechanic.alive + ", grounded " + mechanic.grounded + ", grabbing " + mechanic.grabbing
			+ ", clip " + mechanic.GetComponent<tk2dSpriteAnimator>().CurrentClip);
		foreach (Enemy enemy in UnityEngine.Object.FindObjectsOfType<Enemy>())
			Console.WriteLine(enemy.gameObject.name + " " + enemy.Position + " alive " + enemy.alive + ", health " + enemy.health);
		Console.WriteLine("projectiles: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<Projectile>().Where(projectile => projectile.alive).Select(projectile => projectile.Position)));
		Console.WriteLine("buttons: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<PlanningButton>().Where(button => button.enabled).Select(button => button.gameObject.name)));
		foreach (tk2dTextMesh textMesh in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>())
		{
			Renderer renderer = textMesh.GetComponent<Renderer>();
			// Only non-empty texts whose renderer is missing or enabled are printed.
			if (textMesh.text != string.Empty && (renderer == null || renderer.enabled))
				Console.WriteLine("text \"" + textMesh.text.Replace("\n", " ") + "\" at " + (Vector2)textMesh.transform.position + ", alpha " + textMesh.color.a);
		}
		Console.WriteLine("camera " + (Vector2)Camera.main.transform.position);
		// Each level has exactly one LevelTransitionExit, created by BuildCommon.
		Console.WriteLine("transition " + (Vector2)UnityEngine.Object.FindObjectsOfType<LevelTransitionExit>()[0].transform.localPosition);
	}
}
