// Example host: loads AdvancedHud on the stand-in Addon API and plays the game server
// from commands typed one a line, until the input ends or "quit" (see README.md).
using System;
using Addon;

namespace AdvancedHud.Example
{
	public static class Program
	{
		public static void Main()
		{
			AdvancedHudPlugin plugin = new AdvancedHudPlugin();
			plugin.OnServerLoad();
			plugin.Dvars["sv_running"] = "1";

			string line;
			while((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				// a line that can't be read and an exception of a hook are printed, and the host reads on
				try
				{
					if(words.Length != 0)
						Run(plugin, words);
				}
				catch(Exception e)
				{
					Console.WriteLine("error: " + e.Message);
				}
			}
		}

		private static void Run(AdvancedHudPlugin plugin, string[] words)
		{
			switch(words[0])
			{
				case "map":
					plugin.OnMapChange();
					break;
				case "fast_restart":
					plugin.OnFastRestart();
					break;
				case "frame":
					int frames = (words.Length > 1 ? int.Parse(words[1]) : 1);
					for(int i=0; i<frames; i++)
						plugin.OnAddonFrame();
					break;
				case "dvar":
					plugin.Dvars[words[1]] = words[2];
					break;
				case "client":
					Join(plugin, words);
					break;
				case "say":
					int speakerNum = int.Parse(words[1]);
					ServerClient speaker = plugin.Clients.Find(c => c.ClientNum == speakerNum);
					if(speaker == null)
						throw new ArgumentException("no player " + words[1]);
					Console.WriteLine(plugin.OnSay(string.Join(" ", words, 2, words.Length - 2), speaker, false));
					break;
				case "huds":
					int slot = int.Parse(words[1]);
					foreach(HudElem hud in plugin.HudElems)
						if(hud.ShowToEnt == slot)
							Console.WriteLine(hud.HudElementNum + " value " + hud.Value + " color " + hud.Color.R + "," + hud.Color.G + "," + hud.Color.B + "," + hud.Color.A + " origin " + hud.OriginX + "," + hud.OriginY);
					break;
				default:
					throw new ArgumentException("unknown command " + words[0]);
			}
		}

		// client NUM TEAM HEALTH PING [dead|connecting]: a player joins, or his state changes
		private static void Join(AdvancedHudPlugin plugin, string[] words)
		{
			int num = int.Parse(words[1]);
			Teams team = Enum.Parse<Teams>(words[2], true);
			int health = int.Parse(words[3]);
			int ping = int.Parse(words[4]);
			string state = (words.Length > 5 ? words[5] : "");
			if(state != "" && state != "dead" && state != "connecting")
				throw new ArgumentException("unknown state " + state);

			ServerClient client = plugin.Clients.Find(c => c.ClientNum == num);
			if(client == null)
			{
				client = new ServerClient();
				client.ClientNum = num;
				plugin.Clients.Add(client);
			}
			client.Team = team;
			client.Other.Health = health;
			client.Ping = ping;
			client.Other.isAlive = (state != "dead");
			client.ConnectionState = (state == "connecting" ? ConnectionStates.CS_CONNECTED : ConnectionStates.CS_ACTIVE);
		}
	}
}
