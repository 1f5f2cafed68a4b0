// Test harness: starts the program as the host does (same scenes, same typed commands) with a fresh save folder,
// and keeps what it printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// HostLoop and the Unity stubs are static, so tests run one at a time (parallelization is off for
/// the assembly) and each Game resets them at both ends.
/// </summary>
public class Game : IDisposable
{
	public readonly List<string> output = new List<string>();
	public readonly string saveFolder;
	readonly bool ownSave;

	// setup: runs after the host's settings, before the first scene (e.g. to point a server path elsewhere);
	// save: a save folder kept after the game (a restart of the program), else a fresh one deleted at the end
	public Game(string scene = "Boot", int frames = 2, Action setup = null, string save = null)
	{
		ownSave = save == null;
		saveFolder = save ?? Path.Combine(Path.GetTempPath(), "garrirex-test-" + Guid.NewGuid().ToString("N"));
		// The reset comes before output is hooked, so nothing from an earlier game lands in this
		// list.
		HostLoop.Reset();
		// a new start of the program: the web view is set up again
		typeof(WebController).GetField("isInitCompleted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		HostLoop.output = output.Add;
		Settings.Apply(RepoRoot(), saveFolder);
		if (setup != null) setup();
		// Set before LoadScene: the scene is only built by the frames below.
		HostLoop.sceneBuilder = Scenes.Build;
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
		HostProgram.Frames(frames);
	}

	// the repository this file was compiled from (the test's working folder may be elsewhere)
	static string RepoRoot([System.Runtime.CompilerServices.CallerFilePath] string path = null)
	{
		// Two levels up from tests/Game.cs is the repository root.
		return Path.GetDirectoryName(Path.GetDirectoryName(path));
	}

	public Game Type(params string[] lines)
	{
		foreach (var l in lines) HostProgram.Execute(l);
		return this;
	}

	public bool Printed(string part) { return output.Any(l => l.Contains(part)); }

	/// <summary>
	/// Null when no line matches; callers that use the result then throw.
	/// </summary>
	public string Last(string prefix) { return output.LastOrDefault(l => l.StartsWith(prefix)); }

	public void Dispose()
	{
		HostLoop.Reset();
		// A folder that can't be deleted is left behind rather than failing the test.
		if (ownSave) try { Directory.Delete(saveFolder, true); } catch (IOException) { }
	}
}
