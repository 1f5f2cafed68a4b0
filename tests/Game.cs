// Test harness: starts the program as the host does (same scenes, same typed commands) with a fresh save folder,
// and keeps what it printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Game : IDisposable
{
	public readonly List<string> output = new List<string>();
	public readonly string saveFolder = Path.Combine(Path.GetTempPath(), "garrirex-test-" + Guid.NewGuid().ToString("N"));

	public Game(string scene = "Boot", int frames = 2)
	{
		HostLoop.Reset();
		HostLoop.output = output.Add;
		Settings.Apply(Settings.FindRepoRoot(), saveFolder);
		HostLoop.sceneBuilder = Scenes.Build;
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
		HostProgram.Frames(frames);
	}

	public Game Type(params string[] lines)
	{
		foreach (var l in lines) HostProgram.Execute(l);
		return this;
	}

	public bool Printed(string part) { return output.Any(l => l.Contains(part)); }

	public string Last(string prefix) { return output.LastOrDefault(l => l.StartsWith(prefix)); }

	public void Dispose()
	{
		HostLoop.Reset();
		try { Directory.Delete(saveFolder, true); } catch (IOException) { }
	}
}
