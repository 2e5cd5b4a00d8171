using System.Collections;
using System.Net;
using System.Runtime.InteropServices;
using AOT;

using UnityEngine;
using System;
 
 
/// <summary>
/// Runs hosting and joining through Unity's legacy networking, using the master server when adhoc
/// is off and the native adhoc plugin's matching when it is on.
/// </summary>
public class NetworkManager : MonoBehaviour {
	string gameName = "MudGrape";

	public GameObject playerPrefab;
	public Transform spawnObject;  
	private bool refreshing = false;
	private float btnX;
	private float btnY;
	private float btnW;
	private float btnH;
	private bool startingServer = false;
	private bool startingHost = false;

	private int id = -1;
	private int adhocPort = 25001;
	private string serversMessage = string.Empty;
	private string messages;
	private float refreshTime;

	private delegate int adhocEventCallbackType(int eventtype,int ipaddr,int optlen,IntPtr optdata);

	[DllImport ("adhoc")]
	static extern bool PrxAdhocInit();
	[DllImport ("adhoc")]
	static extern bool PrxAdhocUpdate();
	[DllImport ("adhoc")]
	static extern int PrxAdhocMatchingInit();
	[DllImport ("adhoc")]
	static extern int PrxAdhocMatchingCreate(int mode,int maxnum,int port,int rxbuflen,int helloInterval,int keepAliveInterval,int initCount,int rexmtInterval);
	[DllImport ("adhoc")]
	static extern int PrxAdhocMatchingStart(int id,int threadPriority,int threadStackSize,int threadCpuAffinityMask);
	[DllImport ("adhoc")]
	static extern int PrxAdhocMatchingStop(int id);
	[DllImport ("adhoc")]
	static extern int PrxAdhocMatchingDelete(int id);
	[DllImport ("adhoc")]
	static extern int PrxGetAdhocServers([Out] int[] servers,int maxservers);
	[DllImport ("adhoc")]
	static extern int PrxAdhocMatchingSelectTarget(int id,int AdhocServerIP,int optdatasize,byte[] optdata);
	[DllImport ("adhoc")]
	static extern int PrxAdhocMatchingCancelTarget(int id,int AdhocServerIP,int optdatasize,byte[] optdata);
	[DllImport ("adhoc")]
	static extern int PrxAdhocMatchingSendData(int id,int AdhocServerIP,int datasize,byte[] data);
	[DllImport ("adhoc")]
	static extern int PrxAdhocMatchingAbortSendData(int id,int AdhocServerIP);
	[DllImport ("adhoc")]
	static extern bool PrxHasMessage();
	[DllImport ("adhoc")]
	static extern bool PrxGetFirstMessage(out PluginMessage msg);
	[DllImport ("adhoc")]
	static extern bool PrxRemoveFirstMessage();

	[DllImport ("adhoc")]
	static extern void RegisterAdhocEventCallback(adhocEventCallbackType callback);

   /// <summary>
   /// Native code calls this, so it must stay static and touch only static fields. Event 0 carries
   /// the init result in ipaddr, where 0 means adhoc is enabled. Setting adhocCallbackCompleted
   /// releases the wait loop in StartServer or StartClient.
   /// </summary>
   [MonoPInvokeCallbackAttribute(typeof(adhocEventCallbackType))]
   static int AdHocPluginEventCallback(int eventtype,int ipaddr,int optlen,IntPtr optdata)
   {
   		if (eventtype == 0)
   		{
   			int result = ipaddr;
			if (result == 0)
			{
				Console.WriteLine("adhoc plugin reports adhoc mode is enabled!");
				adHocNetworkingEnabled = true;
			}else{
				Console.WriteLine("adhoc plugin reports adhoc mode is NOT enabled!");
				adHocNetworkingEnabled = false;
			}
			adhocCallbackCompleted = true;
   		}else
   		{
   			Console.WriteLine("Adhoc matching making callback");
   		}
   		
   		return 0;
   }
 
   //make this static so it can be accessed from the AdHocPluginEvent 
   private static bool adHocNetworkingEnabled = true;//true = adhoc, false = wifi
   private static bool adhocCallbackCompleted = false;//used to coordinate callback functions
   /// <summary>
   /// Native code holds only a pointer to the delegate, so this field keeps it from being garbage
   /// collected.
   /// </summary>
   private static adhocEventCallbackType adhocEventCallback;//kept so the delegate stays alive for native code
 
 
   void Start () {

   		
   		Console.WriteLine("network manager start called");

		//register for the PSP adhoc event
		//we will receive the adhoc event in the AdHocPluginEvent function
		//the events from the plugin are a very important part of finding 
		//available servers as they allow the matching making objects to begin
		//to update themselves
   		adhocEventCallback = AdHocPluginEventCallback;
   		// This runs in Start, before any PrxAdhocInit call, so the init result always has a
   		// receiver.
   		RegisterAdhocEventCallback(adhocEventCallback);
      
		// All sizes come from the screen width, btnY included. At a width of 960 this gives btnX =
		// btnY = 48, btnW = 192 and btnH = 96.
		btnX = Screen.width * 0.05f;
		btnY = Screen.width * 0.05f;
		btnW = Screen.width * 0.2f;
		btnH = Screen.width * 0.1f;

		// Empty arrays let OnGUI loop over them before any refresh. The 16 slots match the
		// maxservers passed to PrxGetAdhocServers.
		hostData = new HostData[0];
		AdhocServers = new int[16];
	}

	IEnumerator StartServer() {
		startingServer = true;
		if (adHocNetworkingEnabled == true)
		{
			//step 1, initialize the plugin
			//callback will tell us if Adhoc mode is really enabled on the PSP
			adhocCallbackCompleted = false;
			Console.WriteLine("starting adhoc init");
			PrxAdhocInit();
			// The flag is cleared just before init, so a true left by an earlier init cannot skip
			// this wait.
			while(adhocCallbackCompleted == false)
				yield return null;
		}
		Console.WriteLine("adhoc init completed");

		// The callback may have turned adHocNetworkingEnabled off, so the mode checks below come
		// after the wait. The Unity server is started in both modes on adhocPort.
		NetworkConnectionError err = Network.InitializeServer(32, adhocPort,false);
		
		if(adHocNetworkingEnabled == false)
		{
			if(err == NetworkConnectionError.NoError) { 
				MasterServer.RegisterHost(gameName,"Tutorial Game Name", "Testing"); 
			}
			else { 
				print(err); 
				// Clearing this flag brings the Start and Refresh buttons back after a failed
				// start.
				startingServer = false; 
			}
		}else
		{
			//if adhoc mode is enabled
			//now we need to initialize the matching making
			inServerMode = true;

			//1 only
			PrxAdhocMatchingInit();

   			//server, maxnum of 16, port 20000, 32768 rx buf, hello, keepalive, init count, rexmt
     		int mode = 1;
     		int maxnum = 16;
     		int port = 20000;
     		int rxbuflen = 32768;
     		int helloInterval = 5000000;
     		int keepAliveInterval = 1000000;
     		int initCount = 0;
     		int rexmtInterval = 1000000;


			//1 time for each sever and each peer
			id = PrxAdhocMatchingCreate(mode,maxnum,port,rxbuflen,
			helloInterval,keepAliveInterval,initCount,rexmtInterval);

			//2 times for each server and each peer- adhoc create, adhoc start
			
			int threadPriority = 0x10000000 + 0x100;
			// 16 * 1024 = 16384.
			int threadStackSize = 16*1024;
			int threadCpuAffinityMask = 0;

			PrxAdhocMatchingStart(id,threadPriority,threadStackSize,threadCpuAffinityMask);
			
		}
	}

	IEnumerator StartClient() {

		if (adHocNetworkingEnabled == true)
		{
			//try to initialize the adhoc stuff
			//step 1, initialize the plugin
			//callback will tell us if Adhoc mode is really enabled on the PSP
			
			adhocCallbackCompleted = false;
			Console.WriteLine("starting adhoc init");
			PrxAdhocInit();
			while(adhocCallbackCompleted == false)
				yield return null;
			Console.WriteLine("adhoc init completed");

			//1 only
			PrxAdhocMatchingInit();

     		int mode = 2;//CLIENT
     		int maxnum = 16;
     		int port = 20000;
     		int rxbuflen = 32768;
     		int helloInterval = 1000000;
     		int keepAliveInterval = 1000000;
     		int initCount = 0;
     		int rexmtInterval = 1000000;


			//1 time for each sever and each peer
			id = PrxAdhocMatchingCreate(mode,maxnum,port,rxbuflen,
			helloInterval,keepAliveInterval,initCount,rexmtInterval);

			
			int threadPriority = 0x10000000 + 0x100;
			int threadStackSize = 16*1024;
			int threadCpuAffinityMask = 0;

			PrxAdhocMatchingStart(id,threadPriority,threadStackSize,threadCpuAffinityMask);
			// This is set only after matching has started. It stops Refresh from launching
			// StartClient again and lets Update start reading servers.
			clientStarted = true;
		}

	}
 
	void Update() {
		// The plugin is pumped before its queue is drained, so messages it raises this frame are
		// handled this frame.
		PrxAdhocUpdate();
   
   		//look for activity from the plugin telling us what is going on
		while(PrxHasMessage())
		{
			//get a reference to the pluginmessage struct
			PluginMessage plMsg;

			//fill the pluginmessage struct with data
			PrxGetFirstMessage(out plMsg);

			//events can be:
		
			// 1: A new host is found. 
			// 2: A request to join the host has been received. 
			// 3: Ad Hoc Matching has disconnected from the host.
			// 4: Matching has been canceled.
			// 5: Matching has timeout (no server is found)
			// 7: Time out when sending a command or establishing a connection. 
		

			//write the event
			Console.WriteLine("adhoc message ... event:" + plMsg.eventdata);

			//convert the IP obtained to an instance of .Net's IPAddress class, which is easier to read
			IPAddress ip =  new IPAddress(plMsg.message_ipaddr);

			//now... we are going to look for specific events and create or join
			//a game when it we see that

			switch(plMsg.eventdata)
			{
				case 2:{
					// The peer that asked to join becomes the target, which accepts it.
					PrxAdhocMatchingSelectTarget(id,plMsg.message_ipaddr,0,null);
					break;
				}
				// A client leaves matching through this timeout. It then opens the Unity
				// connection to the message's IP on adhocPort, not the matching port.
				case 7:{
					//adhoc operation has timed out
					//either this is a server in which case we would have nobody 
					//to talk to or this is a client that timed out trying
					//to join a game
					if(inServerMode == false)
					{
						//we have timed ourselves out!
						//lets log in to the host that we sent the select target command to
						Network.Connect(ip.ToString(),adhocPort,"");

						//once we connect, we can stop adhoc matching as we dont need it any longer
						PrxAdhocMatchingStop(id);
						// Matching is stopped before it is deleted. Setting id to -1 marks that no
						// matching context exists.
						PrxAdhocMatchingDelete(id);
						id = -1;

					}else{
						//lets just ingore this event
						//we can reget all adhoc servers at any time by pressing the refresh button
					}
					break;
				}
			}
			//remove it so we don't get it again
			PrxRemoveFirstMessage();
		}
		
		//continue on with our client-server logic
		if (refreshing == true)
		{
			// The refresh window counts down from 10 seconds in real frame time.
			refreshTime -= Time.deltaTime;
			if (refreshTime <= 0)
				refreshing = false;
			else 
			{
				//the difference happens in this client refresh setup
				if(adHocNetworkingEnabled == false)
				{
					// The first non-empty host list ends the refresh early.
					if (MasterServer.PollHostList().Length > 0)
					{
						hostData = MasterServer.PollHostList();
						refreshing = false;
						Console.WriteLine("Found " + MasterServer.PollHostList().Length + " Games");
					}
				}else if (clientStarted)
				{
					//get all adhoc servers that we know of
					PrxGetAdhocServers(AdhocServers,16);//16max for servers

					// In adhoc mode one read ends the refresh. Until clientStarted is set, the
					// full 10 seconds run out instead.
					refreshing = false;

					// Length is always the 16 slots. Unused slots stay 0, and OnGUI skips them.
					Console.WriteLine("adhoc servers array length: " + AdhocServers.Length);
					for(int i=0;i<AdhocServers.Length;i++)
					{
						Console.WriteLine("{0} {1}", i, AdhocServers[i]);
					}
				

					Console.WriteLine("Found " + AdhocServers.Length + " Games");
				}	
			}
		}
	}
 
	private void SpawnPlayer() {
		// This runs on both server and client, and each side spawns its own player at spawnObject
		// in group 0.
		Network.Instantiate(playerPrefab, spawnObject.position, Quaternion.identity, 0);
	}
 
	void OnConnectedToServer() {
		SpawnPlayer();
	}
 
	// Initializes the server and the player
	void OnServerInitialized(NetworkPlayer player) {
		Debug.Log("Server Initialized: " + player.ipAddress + ":" + player.port + ", " + Network.peerType);
		SpawnPlayer();
	}
 
	//Register the game host when master server is available
	void OnMasterServerEvent(MasterServerEvent mse) {
		if (mse == MasterServerEvent.RegistrationSucceeded) {
			print ("Registered Server");
		}
	}
 
	private HostData[] hostData;

	//available adhoc game servers are stored here
	private int []AdhocServers;

	//set up a couple of variables to track what sort of games we are in
	private bool clientStarted = false;
	private bool inServerMode = false;

 
	void OnGUI() {
 
		//let people know who has connected to us as the host
		if (Network.isServer) {
			// serversMessage is only updated while hosting, so it keeps its last text afterwards.
			serversMessage = " Connections:" + Network.connections.Length;
		}
 
		//show some text to let the player know what is going on
		if(adHocNetworkingEnabled == false)
		{
			GUI.TextArea(new Rect(100, 100, 300, 25), Application.platform.ToString() + " Servers:" + MasterServer.PollHostList().Length + serversMessage);
		}else
		{
			GUI.TextArea(new Rect(100, 100, 300, 25), Application.platform.ToString() + " Adhoc servers:" + MasterServer.PollHostList().Length + serversMessage);
		}

 
		// The menu and host list show only while not connected.
		if (Network.isClient == false && Network.isServer == false) 
		{
			if (refreshing) 
			{
				// Convert.ToInt32 rounds to the nearest value and sends halves to even, so 9.5
				// shows 10 and 8.5 shows 8.
				int timeUntilRefreshFinishes = System.Convert.ToInt32(refreshTime);
				GUI.TextArea(new Rect(0, 26, 300, 25), " Refreshing... " + timeUntilRefreshFinishes);
			}

			//no server start or refresh in progress
			if(startingServer == false && refreshing == false)
			{
				if (GUI.Button(new Rect(btnX, btnY, btnW, btnH), inServerMode == false ? "Start Server" : "Stop Server"))
				{
					if(inServerMode == true)
					{
						print ("todo: stop the server");
					}else{
						print ("Starting Server");
						StartCoroutine(StartServer());
					}
				}

				// This sits btnH * 1.2 below the first button. With btnH at 96 that is 115.2.
				if (GUI.Button(new Rect(btnX, btnY + btnH * 1.2f * 1, btnW, btnH), "Refresh Hosts")) 
				{
					print("Refreshing");
					if (adHocNetworkingEnabled == false)
					{
						MasterServer.RequestHostList(gameName);
					}else
					{
						// Matching starts only once. Later refreshes just read the server list
						// again.
						if(clientStarted == false)
						{
							StartCoroutine(StartClient());
						}
					}
					refreshing = true;
					refreshTime = 10;
				}
			}

		

			//show the games that we can connect to
			if(adHocNetworkingEnabled == false)
			{
				int i = 0;
				foreach(HostData element in hostData)
				{
					// Host buttons form a column to the right at 2 * btnX + btnW, btnH apart and
					// half as tall.
					if (GUI.Button(new Rect(btnX*2 + btnW, btnY*1.2f + (btnH * i), btnW * 3,btnH*0.5f), element.gameName))
					{
						//if using master server, back end has setup the connect(hostdata) for us
						Network.Connect(element);
					}
					i++;
				}
			}else
			{
				//in adhoc mode, we manage the connection initiation to PSPs manually
				int i = 0;

				//all servers, turn them into buttons
				for(int j=0;j<AdhocServers.Length;j++)
				{
					// Zero slots are empty. Because i counts only drawn buttons, no gaps appear.
					if(AdhocServers[j] != 0)
					{
						IPAddress ip =  new IPAddress(AdhocServers[j]);

						if (GUI.Button(new Rect(btnX*2 + btnW, btnY*1.2f + (btnH * i), btnW * 3,btnH*0.5f), ip.ToString()))
						{
							//we need to select a target first
							PrxAdhocMatchingSelectTarget(id,AdhocServers[j],0,null);
							Console.WriteLine("{0} {1}", j, AdhocServers[j]);		
						}	
						i++;
					}
				}
			}
		}
	}
}
