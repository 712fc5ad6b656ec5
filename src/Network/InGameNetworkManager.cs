/*
 * Handles Photon callbacks during a match. Leaving a room or lobby is only logged. A connection
 * failure on the game server records in m_Rejoin whether the cause was a client timeout; failures
 * elsewhere leave it unchanged. When the other player disconnects, GameManager shows the localized
 * LEFT_MATCH message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Network
{
	public class InGameNetworkManager : Photon.PunBehaviour
	{
	/*********************
	 * 
	 PublicVariable
	  
	**********************/

		public InGameNetworkManager ()
		{

		}


	/*********************
	 * 
	 PrivateVariable
	  
	**********************/

		private bool m_Rejoin;


	/*********************
	 * 
	 InterfaceFunctions
	  
	**********************/

		public override void OnLeftRoom ()
		{
			Debug.Log ("InGameNetworkManager - OnLeftRoom ()");
		}

		public override void OnLeftLobby ()
		{
			Debug.Log ("InGameNetworkManager - OnLeftLobby ()");
		}

		public override void OnConnectionFail (DisconnectCause cause)
		{
			Debug.Log ("InGameNetworkManager - OnConnectionFail () : " + cause.ToString ());

			if (PhotonNetwork.Server == ServerConnection.GameServer) 
			{
				// Any cause other than a client timeout resets the flag to false.
				m_Rejoin = cause == DisconnectCause.DisconnectByClientTimeout;
			} 
		}


		public override void OnPhotonPlayerDisconnected (PhotonPlayer otherPlayer)
		{
			Debug.Log ("InGameNetworkManager - OnPhotonPlayerDisconnected () ");

			Core.PunSingleton<Game.GameManager>.instance.ShowMessage (Language.Get ("LEFT_MATCH"), 2.0f, 0.0f);
		}
	}
}
