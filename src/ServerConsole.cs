/*
 * The dedicated server's operator console. A background thread reads lines from standard input
 * into a queue, so the frame loop never waits on it; Update hands each non-empty line to
 * OnInputText. End of input only ends the reading thread, not the server.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

public class ServerConsole : MonoBehaviour {
	public event Action<string> OnInputText;

	readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string> ();

	void Awake ()
	{
		TextReader input = Console.In;
		new Thread (() => {
			string line;
			while ((line = input.ReadLine ()) != null) {
				lines.Enqueue (line);
			}
		}) { IsBackground = true, Name = "ServerConsole" }.Start ();
	}

	void Update ()
	{
		string line;
		while (lines.TryDequeue (out line)) {
			line = line.Trim ();
			if (line.Length > 0 && OnInputText != null) {
				OnInputText (line);
			}
		}
	}
}
