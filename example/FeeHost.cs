// FeeHost: the web host's part for a script of user actions. Loads the data file into the stand-in
// store, then drives the applets through the stand-in AppletHost, one command a line (see README.md).
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Welririx.UI.Web;

namespace Welririx.CDR.Building.Example
{
	public static class FeeHost
	{
		public static int Main(string[] args)
		{
			// Exits with 2 unless exactly two arguments (the data file and the script) are given,
			// with 1 at the first unknown command, and with 0 once every script line has run.
			if (args.Length != 2)
			{
				Console.WriteLine("usage: FeeHost.exe DATA.xml SCRIPT.txt");
				return 2;
			}
			// The host looks for applet types only among assemblies already loaded in the domain,
			// so the applet assembly is loaded here first.
			Assembly.Load("BuildingApplicationFeeApplet");
			DataSet data = new DataSet();
			data.ReadXml(args[0]);
			// The first row of the User table gives the starting user.
			AppletHost host = new AppletHost(data, (string)data.Tables["User"].Rows[0]["UserName"], Console.Out);
			foreach (string line in File.ReadAllLines(args[1]).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
			{
				Console.WriteLine("> " + line);
				// A double-quoted run becomes one word without its quotes, so set Name "A B" gives
				// set, Name and A B, and "" gives an empty word.
				string[] words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Cast<Match>()
					.Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
				string[] rest = words.Skip(1).ToArray();
				switch (words[0])
				{
					case "user": host.SetUser(rest[0]); break;
					case "open": host.Open(rest[0], rest.Skip(1).Cast<object>().ToArray()); break;
					// With no value given, the control is set to an empty string.
					case "set": host.Set(rest[0], rest.Length > 1 ? rest[1] : ""); break;
					case "select": host.Select(rest[0], rest.Skip(1).ToArray()); break;
					case "update": host.Update(rest[0], rest[1], rest[2], rest[3]); break;
					case "click": host.Click(rest[0], rest.Skip(1).ToArray()); break;
					case "answer": host.Answer(rest[0]); break;
					case "return": host.Return(rest); break;
					case "show": host.Show(); break;
					case "dump": host.Dump(rest[0]); break;
					default: Console.WriteLine("unknown command " + words[0]); return 1;
				}
			}
			return 0;
		}
	}
}
