/*
 * Each test class derives from Game, so every test starts on a freshly reset engine, with the
 * first level booted and one frame run. Each test then drives play through Program.Run command
 * lines such as frames, key, hold, release and click. Tests run one at a time because they share
 * the engine's static state and the game's singletons.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, on a fresh engine, and types the example's commands.
/// </summary>
public abstract class Game
{
	protected Game()
	{
		Engine.Reset();
		// oldProgram is a non-public static on Level, so it is cleared by reflection; this keeps a
		// plan saved by an earlier test out of this one.
		typeof(Level).GetField("oldProgram", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		MFCamera.planningModeOffset = Vector2.zero;
		Levels.Boot();
		Run("frames 1");
	}
	
	protected static void Run(params string[] lines)
	{
		foreach (string line in lines)
			Program.Run(line);
	}
	
	protected static T Find<T>(string name) where T : Component
	{
		return Object.FindObjectsOfType<T>().First(component => component.gameObject.name == name);
	}
	
	protected static string[] Texts()
	{
		return Object.FindObjectsOfType<tk2dTextMesh>().Select(textMesh => textMesh.text).ToArray();
	}
	
	protected static string Error
	{
		get { return ErrorText.singleton.GetComponent<tk2dTextMesh>().text; }
	}
	
	protected static PlayerFairy Fairy
	{
		get { return PlayerFairy.singleton; }
	}
	
	protected static PlayerMechanic Mechanic
	{
		get { return PlayerMechanic.singleton; }
	}
	
	protected static void AssertNear(float expected, float actual, float tolerance = 0.01f)
	{
		Assert.InRange(actual, expected - tolerance, expected + tolerance);
	}
}
