using System;
using System.IO;
using Blocksters.Terrain.chunk;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets the example's scene with its saves in a fresh folder, and quits it at the end.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected readonly string folder = Directory.CreateTempSubdirectory("blocks").FullName;
	protected Scene scene;

	protected SceneTest()
	{
		Environment.SetEnvironmentVariable("BLOCK_DATA_PATH", folder);
		TerrainLoader.Mode = WorldMode.Story;
		scene = Scene.Build();
	}

	/// <summary>
	/// Quits the game, so its saves run, and starts it again.
	/// </summary>
	protected void Restart()
	{
		Engine.Quit();
		scene = Scene.Build();
	}

	/// <summary>
	/// Runs the commands and returns what they printed.
	/// </summary>
	protected string Run(params string[] commands)
	{
		return Capture(() => { foreach (string command in commands) scene.Command(command); });
	}

	protected static string Capture(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { action(); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}

	public void Dispose()
	{
		Engine.Quit();
		Directory.Delete(folder, true);
	}
}
