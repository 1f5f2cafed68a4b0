// The host program: Unity's part. It points every server address at this machine, builds the scenes the code loads
// (Scenes.cs), runs the frame loop and reads one typed command a line (see README.md).
using System;
using System.IO;
using System.Globalization;
using UnityEngine;

public static class HostProgram
{
	public const float FrameTime = 1f / 60f;

	public static int Main(string[] args)
	{
		Settings.Apply(Settings.FindRepoRoot());
		HostLoop.sceneBuilder = Scenes.Build;
		HostLoop.quit = () => Environment.Exit(0);
		// a second argument: the network test scene's inspector mode (GUI or TEST)
		if (args.Length > 1) Scenes.NetworkTestMode = (ValvanorNetworkTest.Mode)Enum.Parse(typeof(ValvanorNetworkTest.Mode), args[1], true);
		UnityEngine.SceneManagement.SceneManager.LoadScene(args.Length > 0 ? args[0] : "Boot");
		Frames(2);
		string line;
		while ((line = Console.ReadLine()) != null) {
			if (!Execute(line.Trim())) break;
		}
		return 0;
	}

	// One typed command; false on quit.
	public static bool Execute(string line)
	{
		if (line.Length == 0 || line.StartsWith("#")) return true;
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp);
		string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		switch (cmd) {
		case "quit":
			return false;
		case "frames":
			Frames(int.Parse(rest, CultureInfo.InvariantCulture));
			return true;
		case "wait":
			Frames((int)Math.Ceiling(float.Parse(rest, CultureInfo.InvariantCulture) / FrameTime));
			return true;
		case "labels":
			Scenes.PrintLabels();
			return true;
		case "click":
			HostLoop.Click(rest);
			break;
		case "type":
		case "slide": {
			string[] p = rest.Split(new[] { ' ' }, 2);
			string value = p.Length > 1 ? p[1] : "";
			if (!int.TryParse(p[0], out int n) || (cmd == "slide" && !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _))) goto default;
			HostLoop.Input(cmd, n, value);
			break;
		}
		case "page": {
			int j = rest.IndexOf(' ');
			string id = j < 0 ? rest : rest.Substring(0, j);
			UIManagerScript.Instance.sendForm(id, j < 0 ? null : rest.Substring(j + 1));
			break;
		}
		case "press":
		case "release":
			Scenes.SetButton(rest, cmd == "press");
			break;
		default:
			HostLoop.Print("[host] unknown command: " + line);
			return true;
		}
		Frames(30);
		return true;
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) HostLoop.RunFrame(FrameTime);
	}
}
