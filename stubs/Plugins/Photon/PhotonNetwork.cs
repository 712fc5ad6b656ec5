// Stands in for Photon Unity Networking classic (PUN 1.x): a local-only client, as Photon is the game's server.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// No remote player ever joins. Callbacks reach the scene's MonoBehaviours by name a frame later,
/// as PUN sends them; RPCs to All run at once on the local view.
/// </summary>
public static class PhotonNetwork
{
	private static bool s_Connected;
	private static Room s_Room;
	private static PhotonPlayer s_Player = new PhotonPlayer();
	private static NetworkingPeer s_NetworkingPeer = new NetworkingPeer();
	private static bool s_IsMessageQueueRunning = true;

	public static PhotonPlayer player { get { return s_Player; } }
	public static PhotonPlayer[] otherPlayers { get { return new PhotonPlayer[0]; } }
	public static Room room { get { return connected ? s_Room : null; } }
	public static bool isMasterClient { get { return room != null; } }
	public static NetworkingPeer networkingPeer { get { return s_NetworkingPeer; } }
	public static ServerConnection Server { get { return room != null ? ServerConnection.GameServer : ServerConnection.MasterServer; } }
	public static int ServerTimestamp { get { return (int)(Time.realtimeSinceStartup * 1000f); } }
	public static double time { get { return ServerTimestamp / 1000.0; } }

	public static bool isMessageQueueRunning
	{
		get { return s_IsMessageQueueRunning; }
		set { s_IsMessageQueueRunning = value; }
	}

	/// <summary>
	/// The connection lives on the PhotonMono object, as PUN's does: once the engine has ended that
	/// object (Engine.Reset), the client starts over disconnected.
	/// </summary>
	private static bool connected
	{
		get
		{
			if (s_Connected && !PhotonHandler.alive)
				ResetClient();
			return s_Connected;
		}
	}

	/// <summary>
	/// Connects and, as PUN does by default (autoJoinLobby), joins the default lobby.
	/// </summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connected)
			return false;
		Debug.Log("[Photon] ConnectUsingSettings " + gameVersion);
		s_Connected = true;
		PhotonHandler.Send("OnJoinedLobby");
		return true;
	}

	public static bool VerifyCanUseNetwork()
	{
		if (connected)
			return true;
		Debug.LogError("[Photon] Cannot send messages when not connected.");
		return false;
	}

	/// <summary>
	/// No other client ever opens a room, so a random join always fails.
	/// </summary>
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
	{
		if (!VerifyCanUseNetwork() || s_Room != null)
			return false;
		Debug.Log("[Photon] JoinRandomRoom " + sqlLobbyFilter + ": no match found");
		PhotonHandler.Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!VerifyCanUseNetwork() || s_Room != null)
			return false;
		Debug.Log("[Photon] CreateRoom " + roomName);
		s_Room = new Room(roomName, roomOptions ?? new RoomOptions());
		PhotonHandler.Send("OnJoinedRoom");
		return true;
	}

	/// <summary>
	/// The only rooms are the ones this client makes, so the room is always created.
	/// </summary>
	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return CreateRoom(roomName, roomOptions, typedLobby);
	}

	/// <summary>
	/// Leaves the room and the server. Also resets this client's state (player, room, queue).
	/// </summary>
	public static void Disconnect()
	{
		if (connected)
			Debug.Log("[Photon] Disconnect");
		ResetClient();
	}

	private static void ResetClient()
	{
		s_Connected = false;
		s_Room = null;
		s_Player = new PhotonPlayer();
		s_NetworkingPeer = new NetworkingPeer();
		s_IsMessageQueueRunning = true;
		PhotonHandler.Clear();
	}
}

public class NetworkingPeer
{
	public bool loadingLevelAndPausedNetwork { get; set; }

	// Only a room with automaticallySyncScene stores the level; this client never sets that.
	public void SetLevelInPropsIfSynced(object levelId, bool initiatingCall)
	{
	}
}

/// <summary>
/// Each frame, hands the PUN callbacks queued before it to every active MonoBehaviour that
/// declares a method of that name, while PhotonNetwork.isMessageQueueRunning.
/// </summary>
public class PhotonHandler : MonoBehaviour
{
	private static PhotonHandler s_Instance;
	private readonly Queue<KeyValuePair<string, object[]>> m_Messages = new Queue<KeyValuePair<string, object[]>>();

	internal static void Send(string methodName, params object[] args)
	{
		if (s_Instance == null)
		{
			var go = new GameObject("PhotonMono");
			DontDestroyOnLoad(go);
			s_Instance = go.AddComponent<PhotonHandler>();
		}
		s_Instance.m_Messages.Enqueue(new KeyValuePair<string, object[]>(methodName, args));
	}

	internal static bool alive
	{
		get { return s_Instance != null; }
	}

	internal static void Clear()
	{
		if (s_Instance != null)
			s_Instance.m_Messages.Clear();
	}

	private void Update()
	{
		int count = m_Messages.Count;
		while (count-- > 0 && PhotonNetwork.isMessageQueueRunning && m_Messages.Count > 0)
		{
			var message = m_Messages.Dequeue();
			foreach (var target in FindObjectsOfType<MonoBehaviour>())
				Dispatch(target, message.Key, message.Value);
		}
	}

	/// <summary>
	/// Calls each method of that name on target: without arguments when it takes none, else with args.
	/// </summary>
	private static void Dispatch(MonoBehaviour target, string methodName, object[] args)
	{
		foreach (var method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			int count = method.Name == methodName ? method.GetParameters().Length : -1;
			if (count == 0 || count == args.Length)
				Call(method, target, count == 0 ? null : args);
		}
	}

	internal static void Call(MethodInfo method, object target, object[] args)
	{
		try
		{
			method.Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
	}
}
