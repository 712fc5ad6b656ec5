// Stands in for Photon Unity Networking classic (PUN 1.x): players, rooms, options, views and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum PhotonTargets { All, Others }

public enum DisconnectCause { DisconnectByClientTimeout }

public enum LobbyType : byte { SqlLobby = 2 }

public enum MatchmakingMode : byte { FillRoom = 0 }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public struct PhotonMessageInfo
{
	private readonly double m_Timestamp;

	public PhotonMessageInfo(double timestamp)
	{
		m_Timestamp = timestamp;
	}

	public double timestamp { get { return m_Timestamp; } }
}

public class PhotonPlayer
{
	private readonly Hashtable m_CustomProperties = new Hashtable();

	public string NickName { get; set; }
	public Hashtable customProperties { get { return m_CustomProperties; } }

	/// <summary>
	/// Writes only to the local table and ignores expectedValues and webForward, unlike PUN, which
	/// also sends the change to the server and raises OnPhotonPlayerPropertiesChanged.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		foreach (var pair in propertiesToSet)
			m_CustomProperties[pair.Key] = pair.Value;
	}
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();

	public string Name;
	public LobbyType Type;
}

public class RoomOptions
{
	public byte MaxPlayers;
	private bool m_IsVisible = true;
	private bool m_IsOpen = true;
	private Hashtable m_CustomRoomProperties;

	public bool IsVisible { get { return m_IsVisible; } set { m_IsVisible = value; } }
	public bool isVisible { get { return m_IsVisible; } set { m_IsVisible = value; } }
	public bool isOpen { get { return m_IsOpen; } set { m_IsOpen = value; } }
	public byte maxPlayers { get { return MaxPlayers; } set { MaxPlayers = value; } }
	public Hashtable customRoomProperties { get { return m_CustomRoomProperties; } set { m_CustomRoomProperties = value; } }
	public string[] customRoomPropertiesForLobby { get; set; }
}

public class RoomInfo
{
	protected readonly Hashtable m_CustomProperties = new Hashtable();

	public bool IsOpen { get; set; }
	public byte MaxPlayers { get; set; }
	public Hashtable CustomProperties { get { return m_CustomProperties; } }
	/// <summary>
	/// Fixed at 1 in this stub; PUN counts the players actually in the room.
	/// </summary>
	public int playerCount { get { return 1; } }
}

/// <summary>
/// A room on the local client: it holds the local player only.
/// </summary>
public class Room : RoomInfo
{
	internal Room(string name, RoomOptions options)
	{
		IsOpen = options.isOpen;
		MaxPlayers = options.MaxPlayers;
		if (options.customRoomProperties != null)
			SetProperties(options.customRoomProperties);
	}

	/// <summary>
	/// Applies the values at once even when expectedValues is given; PUN changes them only if the
	/// server's current values match those.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		SetProperties(propertiesToSet);
		PhotonHandler.Send("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
	}

	private void SetProperties(Hashtable properties)
	{
		foreach (var pair in properties)
			m_CustomProperties[pair.Key] = pair.Value;
	}
}

/// <summary>
/// Network identity of a GameObject. RPC runs [PunRPC] methods of its components: locally for
/// All, nowhere for Others.
/// </summary>
public class PhotonView : MonoBehaviour
{
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		Debug.Log("[Photon] RPC " + methodName + " to " + target);
		if (target == PhotonTargets.Others)
			return;
		var components = new List<MonoBehaviour>();
		GetComponents(components);
		foreach (var component in components)
		{
			foreach (var method in component.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
			{
				if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), true))
					continue;
				var ps = method.GetParameters();
				var args = new List<object>(parameters ?? new object[0]);
				if (ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
					args.Add(new PhotonMessageInfo(PhotonNetwork.time));
				if (ps.Length == args.Count)
					PhotonHandler.Call(method, component, args.ToArray());
			}
		}
	}
}

namespace Photon
{
	/// <summary>
	/// Base of scripts that get PUN callbacks. Derives straight from UnityEngine.MonoBehaviour:
	/// the game's own files import both UnityEngine and Photon and name bare MonoBehaviour.
	/// </summary>
	public class PunBehaviour : UnityEngine.MonoBehaviour
	{
		private PhotonView m_PhotonView;

		/// <summary>
		/// Adds a PhotonView when the object has none, unlike PUN's getter, which only looks one up
		/// and gives null when it is missing.
		/// </summary>
		public PhotonView photonView
		{
			get
			{
				if (m_PhotonView == null)
					m_PhotonView = GetComponent<PhotonView>();
				if (m_PhotonView == null)
					m_PhotonView = gameObject.AddComponent<PhotonView>();
				return m_PhotonView;
			}
		}

		public virtual void OnConnectedToMaster() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnLeftLobby() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnLeftRoom() { }
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
		public virtual void OnConnectionFail(DisconnectCause cause) { }
		public virtual void OnPhotonMaxCccuReached() { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
		public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
	}
}
