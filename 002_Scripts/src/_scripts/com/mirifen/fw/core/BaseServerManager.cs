using UnityEngine;



namespace com.mirifen.fw.core
{
	/// <summary>
	/// Base class for Applications connected to a server
	/// </summary>
	public abstract class BaseServerManager : MonoBehaviour
	{		
		/// <summary>
		/// Public so each scene can set them in the inspector; this class only holds the values,
		/// and the abstract methods decide how they are used.
		/// </summary>
		public string _uName = string.Empty;
		public string _pWord = string.Empty;
		public string _localServerIP = "127.0.0.1";
		public string _remoteServerIP = string.Empty;
		public int _serverPort = 9933;
		public string _serverZone = "BasicExamples";
		public string _serverLobby = "The Lobby";
		public bool _runLocally = false;


		protected bool _serverInitialized = false;
		protected int _serverResponseCode = 0;

		
		/// <summary>
		/// Connect to the game server 
		/// </summary>
		public abstract void Connect();
		
		
		/// <summary>
		/// Disconnect from the game server
		/// </summary>
		public abstract void Disconnect();
		
		
		/// <summary>
		/// Login to the game server
		/// </summary>
		public abstract void Login();	
		
		
		/// <summary>
		/// Enters a lobby (This is customizable by the developer)
		/// </summary>
		public abstract void JoinLobby();
	}
}
