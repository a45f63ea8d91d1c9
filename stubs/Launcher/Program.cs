// Stand-in for the Android device: `--data DIR [--pref KEY=VALUE ...]`, then one command a line from stdin, the screen after each.
using System;
using System.Collections.Generic;
using Launcher;

string data = null;
var prefs = new Dictionary<string, string>();
for (int i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--data") data = args[++i];
    else if (args[i] == "--pref" && args[i + 1].Contains('=')) { var kv = args[++i].Split('=', 2); prefs[kv[0]] = kv[1]; }
}
Console.Write(DeviceLauncher.Boot(data ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vinmobile-device"), prefs));
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
    if (line.Trim().Length > 0) Console.Write(DeviceLauncher.Execute(line));
