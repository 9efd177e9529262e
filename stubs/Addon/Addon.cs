// Stands in for the game server's Addon API, which loads plug-ins and which no registry serves.
// It holds only what AdvancedHud calls, and the server's state (dvars, players, hud elements),
// which a host sets and reads. The server's own Addon API replaces it when the plug-in is deployed.
using System;
using System.Collections.Generic;

namespace Addon
{
	public enum ChatType { CHAT_NONE, CHAT_ADDON }

	public enum Teams { Spectator, Axis, Allies }

	public enum ConnectionStates { CS_CONNECTED, CS_ACTIVE }

	public enum HudElementTypes { HUDELEM_TEXT }

	public class HudColor
	{
		public byte R, G, B, A = 255;
	}

	public class HudElem
	{
		public HudElementTypes Type;
		public int ShowToEnt, PointType, AlignOrg, HudElementNum;
		public bool HideInMenu;
		public float FontScale, OriginX, OriginY, Value;
		public HudColor Color = new HudColor();
	}

	public class ClientOther
	{
		public bool isAlive;
		public int Health;
	}

	public class ServerClient
	{
		public int ClientNum, Ping;
		public ConnectionStates ConnectionState;
		public Teams Team;
		public ClientOther Other = new ClientOther();
	}

	public abstract class CPlugin
	{
		// The server's state, set and read by the host
		public Dictionary<string, string> Dvars = new Dictionary<string, string>();
		public List<ServerClient> Clients = new List<ServerClient>();
		// The hud elements in the order they were made, each at the index of its number
		public List<HudElem> HudElems = new List<HudElem>();

		public virtual void OnServerLoad() { }

		public virtual void OnMapChange() { }

		public virtual void OnFastRestart() { }

		public virtual void OnAddonFrame() { }

		public virtual ChatType OnSay(string Message, ServerClient Client, bool Teamchat)
		{
			return ChatType.CHAT_ADDON;
		}

		public void ServerPrint(string Message)
		{
			Console.WriteLine(Message);
		}

		// A dvar the server does not hold reads as an empty string
		public string GetDvar(string Name)
		{
			string value;
			return Dvars.TryGetValue(Name, out value) ? value : "";
		}

		// Returns null when no players are on the server
		public List<ServerClient> GetClients()
		{
			return Clients.Count == 0 ? null : Clients;
		}

		public HudElem CreateNewHudElem()
		{
			HudElem hud = new HudElem();
			hud.HudElementNum = HudElems.Count;
			HudElems.Add(hud);
			return hud;
		}

		public HudElem GetHudElement(int HudElementNum)
		{
			return HudElems[HudElementNum];
		}
	}
}
