// Stand-in for a game's exe (generals.exe, UT2004.exe, BF2.exe), a host program that is not
// rebuilt here. It records that it ran: its name, its arguments and the .big files active in its
// folder at that moment, as one line appended to game.log in $MT_STANDINS (default
// /tmp/modtoaster), and exits.
using System;
using System.IO;
using System.Linq;

class Game
{
	static void Main(string[] args)
	{
		string exe = System.Reflection.Assembly.GetEntryAssembly().Location;
		string dir = Path.GetDirectoryName(exe);
		string big = string.Join(" ", Directory.GetFiles(dir, "*.big").Select(Path.GetFileName).OrderBy(f => f));
		string log = Path.Combine(Environment.GetEnvironmentVariable("MT_STANDINS") ?? "/tmp/modtoaster", "game.log");
		File.AppendAllText(log, Path.GetFileName(exe) + " args: " + string.Join(" ", args) + " | active: " + big + "\n");
	}
}
