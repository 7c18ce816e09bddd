// The start's entry: `Start [command-file] [--data DIR] [--boot] [--server-version V]`. Commands come from the file,
// else from standard input, one a line: tap NAME, wait SECONDS, key KEYCODE, dialog BUTTON-INDEX, pause SECONDS,
// type FIELD TEXT, touch X Y, drag X1 Y1 X2 Y2, swipe DIR, release NAME X Y, show NAME, quit (see README).
using System;
using System.IO;

public static class Program {
	public static int Main(string[] args) {
		string file = null, data = Path.Combine(Directory.GetCurrentDirectory(), ".gamedata"), version = null;
		bool boot = false;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--boot") boot = true;
			else if (args[i] == "--server-version") version = args[++i];
			else file = args[i];
		}
		using (GameHost host = new GameHost(data, version)) {
			host.Boot(boot);
			if (UnityEngine.EngineHost.QuitRequested) {
				Console.WriteLine("The game quit.");
				return 0;
			}
			Console.WriteLine(host.Status());
			TextReader input = file != null ? new StreamReader(file) : Console.In;
			string line;
			while ((line = input.ReadLine()) != null) {
				Console.WriteLine("> " + line);
				if (!host.Execute(line)) break;
			}
		}
		return 0;
	}
}
