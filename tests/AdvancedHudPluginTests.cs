using System;
using System.Collections.Generic;
using System.IO;
using Addon;
using Xunit;

namespace AdvancedHud.Tests
{
	// Drives AdvancedHudPlugin as the game server does, on the stand-in Addon API
	public class AdvancedHudPluginTests
	{
		private static AdvancedHudPlugin Running()
		{
			AdvancedHudPlugin plugin = new AdvancedHudPlugin();
			// GetDvar reads a missing dvar as an empty string, and the countdown holds unless this
			// is set (see CountdownHoldsWhileTheServerIsNotRunning).
			plugin.Dvars["sv_running"] = "1";
			return plugin;
		}

		private static void Frames(AdvancedHudPlugin plugin, int count)
		{
			for(int i=0; i<count; i++)
				plugin.OnAddonFrame();
		}

		// A plug-in whose huds are made, as after a map change
		private static AdvancedHudPlugin WithHuds()
		{
			AdvancedHudPlugin plugin = Running();
			plugin.OnMapChange();
			Frames(plugin, 8);
			return plugin;
		}

		private static ServerClient Join(AdvancedHudPlugin plugin, int num, Teams team, bool alive, ConnectionStates state)
		{
			ServerClient client = new ServerClient();
			client.ClientNum = num;
			client.Team = team;
			client.Other.isAlive = alive;
			client.Other.Health = 50 + num;
			client.Ping = 10 + num;
			client.ConnectionState = state;
			plugin.Clients.Add(client);
			return client;
		}

		// The huds shown to a slot, in the order they were made
		private static List<HudElem> Huds(AdvancedHudPlugin plugin, int slot)
		{
			// FindAll keeps creation order, so index 0 to 3 are that slot's first to fourth hud.
			return plugin.HudElems.FindAll(h => h.ShowToEnt == slot);
		}

		private static float[] Values(AdvancedHudPlugin plugin, int slot)
		{
			return Huds(plugin, slot).ConvertAll(h => h.Value).ToArray();
		}

		[Fact]
		public void LoadPrintsTheBanner()
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			// ServerPrint writes through Console, so the banner is caught here; the finally step
			// puts the real writer back even when the hook throws.
			Console.SetOut(output);
			try
			{
				new AdvancedHudPlugin().OnServerLoad();
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Contains("AdvancedHud Plugin loaded", output.ToString());
			Assert.Contains("www.plugins.example", output.ToString());
		}

		[Fact]
		public void MapChangeMakesFourHudsPerSlotOnTheEighthFrame()
		{
			AdvancedHudPlugin plugin = Running();
			plugin.OnMapChange();
			Frames(plugin, 7);
			Assert.Empty(plugin.HudElems);
			Frames(plugin, 1);
			// 18 slots times 4 huds.
			Assert.Equal(72, plugin.HudElems.Count);

			// colour R,G,B and origin X,Y of each of the four huds
			int[,] looks = { { 255, 0, 0, 0, 15 }, { 0, 255, 0, 0, 30 }, { 0, 255, 0, 15, 15 }, { 0, 255, 255, 15, 30 } };
			for(int slot=0; slot<18; slot++)
			{
				List<HudElem> huds = Huds(plugin, slot);
				Assert.Equal(4, huds.Count);
				for(int i=0; i<4; i++)
				{
					HudElem hud = huds[i];
					Assert.Equal(new float[] { looks[i, 0], looks[i, 1], looks[i, 2], 255, looks[i, 3], looks[i, 4] },
						new float[] { hud.Color.R, hud.Color.G, hud.Color.B, hud.Color.A, hud.OriginX, hud.OriginY });
					Assert.Equal(HudElementTypes.HUDELEM_TEXT, hud.Type);
					Assert.Equal(1.5f, hud.FontScale);
					Assert.True(hud.HideInMenu);
				}
			}
		}

		[Fact]
		public void CountdownHoldsWhileTheServerIsNotRunning()
		{
			AdvancedHudPlugin plugin = Running();
			plugin.OnMapChange();
			// Any value other than "1" holds the countdown.
			plugin.Dvars["sv_running"] = "0";
			Frames(plugin, 20);
			Assert.Empty(plugin.HudElems);
			plugin.Dvars["sv_running"] = "1";
			Frames(plugin, 8);
			Assert.Equal(72, plugin.HudElems.Count);
			// the countdown ends there: later frames make no more huds
			Frames(plugin, 20);
			Assert.Equal(72, plugin.HudElems.Count);
		}

		[Fact]
		public void FastRestartRebuildsTheHuds()
		{
			AdvancedHudPlugin plugin = WithHuds();
			plugin.OnFastRestart();
			Frames(plugin, 7);
			Assert.Equal(72, plugin.HudElems.Count);
			Frames(plugin, 1);
			Assert.Equal(144, plugin.HudElems.Count);
		}

		[Fact]
		public void FrameShowsEnemiesOwnTeamHealthAndPing()
		{
			AdvancedHudPlugin plugin = WithHuds();
			Join(plugin, 0, Teams.Axis, true, ConnectionStates.CS_ACTIVE);
			Join(plugin, 1, Teams.Axis, false, ConnectionStates.CS_ACTIVE);
			Join(plugin, 2, Teams.Allies, true, ConnectionStates.CS_ACTIVE);
			Join(plugin, 3, Teams.Allies, true, ConnectionStates.CS_ACTIVE);
			Frames(plugin, 1);
			// Slot 0 (Axis) sees two live Allies as enemies and one live Axis player, himself,
			// because player 1 is dead; then his health 50 and ping 10. The dead player in slot 1
			// still gets the same counts.
			Assert.Equal(new float[] { 2, 1, 50, 10 }, Values(plugin, 0));
			Assert.Equal(new float[] { 2, 1, 51, 11 }, Values(plugin, 1));
			Assert.Equal(new float[] { 1, 2, 52, 12 }, Values(plugin, 2));
		}

		[Fact]
		public void SpectatorsAndPlayersNotYetActiveCountForNoTeam()
		{
			AdvancedHudPlugin plugin = WithHuds();
			Join(plugin, 0, Teams.Axis, true, ConnectionStates.CS_ACTIVE);
			Join(plugin, 1, Teams.Spectator, true, ConnectionStates.CS_ACTIVE);
			Join(plugin, 2, Teams.Allies, true, ConnectionStates.CS_CONNECTED);
			Join(plugin, 3, Teams.Axis, true, ConnectionStates.CS_CONNECTED);
			Frames(plugin, 1);
			// Player 2 is still connecting, so Axis sees no enemy; player 3 is not counted as his
			// teammate either.
			Assert.Equal(new float[] { 0, 1, 50, 10 }, Values(plugin, 0));
			Assert.Equal(new float[] { 0, 0, 51, 11 }, Values(plugin, 1));
			// the huds of a player not yet active are left alone
			Assert.Equal(new float[] { 0, 0, 0, 0 }, Values(plugin, 2));
		}

		[Fact]
		public void NothingIsDoneWithNoPlayersOnTheServer()
		{
			AdvancedHudPlugin plugin = WithHuds();
			Frames(plugin, 3);
			// With no players GetClients returns null, and every value stays at its default of 0.
			Assert.All(plugin.HudElems, h => Assert.Equal(0, h.Value));
		}

		[Fact]
		public void AhudHidesAndShowsTheCallersHuds()
		{
			// before the huds are made there is nothing to toggle
			Assert.Equal(ChatType.CHAT_NONE, Running().OnSay("!ahud", new ServerClient(), false));

			AdvancedHudPlugin plugin = WithHuds();
			ServerClient client = Join(plugin, 5, Teams.Axis, true, ConnectionStates.CS_ACTIVE);
			Func<int, List<byte>> alphas = slot => Huds(plugin, slot).ConvertAll(h => h.Color.A);

			// Plain "!ahud" is answered with CHAT_NONE and sets only the caller's four alphas to
			// 0.
			Assert.Equal(ChatType.CHAT_NONE, plugin.OnSay("!ahud", client, false));
			Assert.Equal(new byte[] { 0, 0, 0, 0 }, alphas(5));
			Assert.Equal(new byte[] { 255, 255, 255, 255 }, alphas(4));

			// Text after the command is not matched: the message returns CHAT_ADDON and the huds
			// stay as they are.
			Assert.Equal(ChatType.CHAT_ADDON, plugin.OnSay("!ahud now", client, false));
			Assert.Equal(new byte[] { 0, 0, 0, 0 }, alphas(5));
			Assert.Equal(ChatType.CHAT_NONE, plugin.OnSay("!ahud", client, false));
			Assert.Equal(new byte[] { 255, 255, 255, 255 }, alphas(5));
		}
	}
}
