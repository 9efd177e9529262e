using System;
using System.Collections.Generic;
using Addon;

namespace AdvancedHud
{
	public class AdvancedHudPlugin : Addon.CPlugin
	{
		// Contains per client an array of hud numbers, 1 for each hud
		private Dictionary<int, int[]> HudList = new Dictionary<int, int[]>();

		// Needed to wait a few frames after map change before re-initializing
		// WaitReady = -1 means no need to wait
		// WaitReady = 1 means just re-initialise the plugin
		// WaitReady > 1 means wait a few frames before re-initialising
		private int WaitReady = -1;

		public override void OnServerLoad()
		{
			ServerPrint("\n AdvancedHud Plugin loaded \n Author: torveTra \n");
			ServerPrint(" www.youtube.com/torveTra \n www.plugins.example\n");
		}

		public override void OnFastRestart()
		{
			// A fast restart takes the same delayed rebuild path as a map change, because the
			// previously created hud elements are not reused.
			OnMapChange();
		}

		public override void OnMapChange()
		{
			// Wait 8 frames till the map loaded properly and re-create the plugin huds
			WaitReady = 8;
		}

		public override ChatType OnSay(string Message, ServerClient Client, bool Teamchat) {
			if(Message == "!ahud") {
				// Before CreateHuds has run at least once there are no huds to hide or show
				int[] huds;
				if(!HudList.TryGetValue(Client.ClientNum, out huds))
					return ChatType.CHAT_NONE;
				// The first hud's alpha stands for the state of all four: if it is 0 they are all
				// shown again, otherwise they are all hidden.
				bool fade = (GetHudElement(huds[0]).Color.A == 0);
				foreach(int hudnum in huds) {
					this.GetHudElement(hudnum).Color.A = (fade?(byte)255:(byte)0);
				}
				// CHAT_NONE keeps the command itself out of chat. Every other message is passed on
				// with CHAT_ADDON.
				return ChatType.CHAT_NONE;
			}
			return ChatType.CHAT_ADDON;
		}

		private void CreateHuds()
		{
			// loop over all the client pointers NOT the actual clients
			for(int clientNum=0; clientNum<18; clientNum++)
			{
				// hudcount is the amount of huds per player
				const int hudcount = 4;
				// The slot index i decides the meaning of each entry, so the order here must match
				// the switch in OnAddonFrame.
				int[] huds = new int[hudcount];
				for(int i=0; i<hudcount; i++)
				{
					//create a new hud element with the default settings
					HudElem hud = CreateNewHudElem();
					//text hud
					hud.Type = HudElementTypes.HUDELEM_TEXT;
					//apply the hud to the server client pointer
					hud.ShowToEnt = clientNum;
                    hud.HideInMenu = true;
					//set font scale to 1.5
					hud.FontScale = 1.5f;
					//normal text, not effect or bold
					hud.PointType = 51;
					//show in the middle
					hud.AlignOrg = 2;

					switch(i) 
					{
						case 0:
							//team enemy alive hud
							hud.Color.R = 255;
							hud.Color.G = 0;
							hud.Color.B = 0;
							//print at the top
							hud.OriginY = 15;
							break;
						case 1:
							//own team alive hud
							hud.Color.R = 0;
							hud.Color.G = 255;
							hud.Color.B = 0;
							//print less to the top
							hud.OriginY = 30;
							break;
						case 2:
							//health hud
							hud.Color.R = 0;
							hud.Color.G = 255;
							hud.Color.B = 0;
							//print to the right
							hud.OriginX = 15;
							//print at the top
							hud.OriginY = 15;
							break;
						case 3:
							//ping hud
							hud.Color.R = 0;
							hud.Color.G = 255;
							hud.Color.B = 255;
							//print to the right
							hud.OriginX = 15;
							//print less to the top
							hud.OriginY = 30;
							break;
					}

					//add the hud number to the array
					huds[i] = hud.HudElementNum;
				}

				// The indexer overwrites the old array when a map is rebuilt, so a slot never
				// holds two arrays.
				if(HudList.ContainsKey(clientNum))
					HudList[clientNum] = huds;
				else
					HudList.Add(clientNum, huds);
			}
		}

		public override void OnAddonFrame()
		{
			// check if a match is running / no map rotation is going on
			if(GetDvar("sv_running") != "0")
			{
				//check if we have to wait before we can initialize the plugin properly
				if(WaitReady != -1)
				{
					// count frames
					WaitReady--;

					// create the hud when we can do it safely
					if(WaitReady == 0)
					{
						// This runs exactly once per countdown: on the next frame WaitReady falls
						// to -1 and stays there until OnMapChange resets it.
						CreateHuds();
					}
				}

				//do a NULL pointer check returns NULL when no players are on the server
				//a nullpointer exception is thrown 
				if(GetClients() != null)
				{
					//fill a list with all the clients
					List<ServerClient> clients = GetClients();
					//if at least 1 player is present
					if(clients.Count != 0)
					{
						// Both counters restart at zero every frame, so they always reflect the
						// current frame's living players only.
						float teamAxisAlive = 0;
						float teamAlliesAlive = 0;

						//check how many players are alive
						foreach(ServerClient client in clients)
						{
							// One failing client is logged and skipped here, so the remaining
							// clients are still counted.
							try
							{
					    		//only count clients that are active
                                if(client.ConnectionState == ConnectionStates.CS_ACTIVE)
								    if(client.Other.isAlive)
								    {
								    	// Players on any other team, such as spectators, count
								    	// towards neither total.
								    	if(client.Team == Teams.Axis)
								    		teamAxisAlive += 1;
								    	else if(client.Team == Teams.Allies)
								    		teamAlliesAlive += 1;
								    }
							}
							catch(Exception e)
							{
								ServerPrint("An exception occured while counting alive players: \n" + e.ToString());
							}
						}

						//do the code for each player
						foreach(ServerClient client in clients)
						{
                            //check if he is also connected, we don't want to show a hud for a player that is not even active yet
                            if(client.ConnectionState == ConnectionStates.CS_ACTIVE)
							{
								// This also catches a client number missing from HudList while the
								// huds are not yet rebuilt after a map change. The same message is
								// then logged every frame for that client.
								try
								{
							    	//fill an array with the hud numbers
							    	int[] huds = HudList[client.ClientNum];

							    	//loop over these hud numbers
							    	for(int i=0; i<huds.Length; i++)
							    	{
							    		//get the hud with the number we have saved
							    		HudElem hud = this.GetHudElement(huds[i]);

							    		//for each hud represented by the number i we want show custom data
							    		switch(i)
							    		{
							    			// Slot 0 shows the opposing team's count, so each
							    			// player's axis and allies totals are swapped.
							    			case 0:
							    				//check what team the player is in and add the relevant amount of alive players
							    				if(client.Team == Teams.Axis)
							    					hud.Value = teamAlliesAlive; //ALLIES!=Axis
							    				else if(client.Team == Teams.Allies)
							    					hud.Value = teamAxisAlive;
							    				else 
							    					hud.Value = 0;
							    				break;
							    				
							    			// Slot 1 shows the player's own team, which includes
							    			// the player while alive.
							    			case 1:
							    				//check what team the player is in and add the amount of alive players of his own team
							    				if(client.Team == Teams.Axis)
							    					hud.Value = teamAxisAlive;
							    				else if(client.Team == Teams.Allies)
							    					hud.Value = teamAlliesAlive;
							    				else
							    					hud.Value = 0;
							    				break;
							    				
							    			case 2:
							    				//show how much health the player has
							    				hud.Value = client.Other.Health;
							    				break;
							    				
							    			case 3:
							    				//show the user ping
							    				hud.Value = client.Ping;
							    				break;
							    		}
							    	}
								}
								catch(Exception e)
								{
									ServerPrint("An exception occured while updating the hud: \n" + e.ToString());
								}
							}
						}
					}
				}
			}

		}
	}
}
