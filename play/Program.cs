using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MidQuest.Play
{
	// The start: does the host's part (loads the game scene, runs frames in real time), prints each Debug line
	// and each menu change, and holds down one key for each key name read from standard input.
	// Usage: dotnet run --project play [Demo|Sandbox|Game|Story]
	public static class Program
	{
		const float FrameTime = 1f / 60f;
		const float KeyInterval = 0.3f;

		public static int Main(string[] args)
		{
			MQGameManager.Mode mode = MQGameManager.Mode.Demo;
			if (args.Length > 0 && !Enum.TryParse(args[0], true, out mode))
			{
				Console.Error.WriteLine("Unknown mode '" + args[0] + "': use Demo, Sandbox, Game or Story.");
				return 2;
			}

			BlockingCollection<string> lines = new BlockingCollection<string>();
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null) lines.Add(line.Trim());
				lines.CompleteAdding();
			});
			reader.IsBackground = true;
			reader.Start();

			GameScene.Register(mode);
			SceneManager.LoadScene(0);

			Stopwatch clock = Stopwatch.StartNew();
			string menu = null;
			float nextKey = 0f;
			KeyCode? held = null;
			float endAt = float.MaxValue;
			while (!Host.quitRequested && Time.unscaledTime < endAt)
			{
				Host.Frame(FrameTime);

				MQGameManager game = MQGameManager.instance;
				string current = game != null && game.uiManager != null ? game.uiManager.currentMenuID : null;
				if (current != menu)
				{
					menu = current;
					Console.WriteLine("Menu: " + (menu ?? "(none)"));
				}

				// keys wait until the game has loaded, then come one at a time, each held until the next one's turn
				string keyName;
				if (held != null && Time.unscaledTime >= nextKey)
				{
					Input.Hold(held.Value, false);
					held = null;
				}
				else if (game != null && game.HasGameLoaded() && Time.unscaledTime >= nextKey && lines.TryTake(out keyName))
				{
					KeyCode key;
					if (keyName.Length > 0 && Enum.TryParse(keyName, true, out key))
					{
						Input.Hold(key, true);
						held = key;
					}
					else if (keyName.Length > 0) Console.WriteLine("Unknown key '" + keyName + "'");
					nextKey = Time.unscaledTime + KeyInterval;
				}
				if (lines.IsCompleted && endAt == float.MaxValue) endAt = Time.unscaledTime + 1f;

				int wait = (int)(Time.unscaledTime * 1000f - clock.ElapsedMilliseconds);
				if (wait > 0) Thread.Sleep(wait);
			}
			return 0;
		}
	}
}
