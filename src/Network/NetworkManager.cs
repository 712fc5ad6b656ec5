/*
 * Drives the online matchmaking search. Search shows the commit screen, starts a fading tips cycle
 * and connects to Photon. Once on the master server or lobby, the player's deck is published as
 * custom properties, and either a private room keyed by password is joined or a random room in an
 * SQL lobby filtered by player level; a failed random join creates such a room. The player who
 * fills the room closes it and calls StartMatch on both clients, which builds the opponent's stage
 * from their properties and enters battle. StopSearch is the shared teardown, and Update abandons
 * long ranked campaign searches in favour of a fake online rival.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using Data;
using Game;

namespace Network {
	/// <summary>
	///  Server connection to play online
	/// </summary>
	public class NetworkManager : Photon.PunBehaviour
	{
	/*********************
	 * 
	 PublicVariable
	  
	**********************/

		[SerializeField]
		private GameObject m_CommitScreen;


		/// <summary>
		/// Replaces the commit screen once the connection to Photon succeeds.
		/// </summary>
		[SerializeField]
		private GameObject m_SearchingScreen;

		/// <summary>
		/// x and y are the bounds of the random base wait that Search extends before Update gives
		/// up.
		/// </summary>
		[SerializeField]
		private Vector2 m_SearchingTime;

		#region Tips
		/// <summary>
		/// Seconds a tip stays fully visible before it starts fading out.
		/// </summary>
		[SerializeField, Range (1.0f, 60.0f)]
		private float m_TimePerTip = 3.0f;
		[Header ("Tips")]
		[SerializeField]
		private Text m_TipText;
		/// <summary>
		/// Alpha change per second; at 2.0 a full fade takes half a second.
		/// </summary>
		[SerializeField, Range (0.5f, 5.0f)]
		private float m_FadeTipsSpeed = 2.0f;
		[SerializeField]
		private bool m_RandomTips;
		[SerializeField]
		private bool m_UseTimeScale;
		/// <summary>
		/// Localization keys passed to Language.Get; Search reads index 0 or a random index, so the
		/// list must not be empty when a tip text is assigned.
		/// </summary>
		[SerializeField]
		private List<string> m_CacheTips;

		public bool useTimeScale
		{ 
			get { return m_UseTimeScale; }
		}

		public bool randomTips
		{ 
			get { return m_RandomTips; }
		}

		public float timePerTip
		{ 
			get { return m_TimePerTip; }
		}

		public float fadeTipsSpeed
		{ 
			get { return m_FadeTipsSpeed; }
		}
		#endregion

		#region Scifi
		[Header ("SciFi Animation")]
		[SerializeField]
		private GameObject m_ScifiRing;
		#endregion

	/*********************
	 * 
	 PrivateVariable
	  
	**********************/


		private bool m_IsTipFadeOut;

		/// <summary>
		/// Index into m_CacheTips of the tip on screen.
		/// </summary>
		private int m_CurrentTip;


		/// <summary>
		/// Seconds Update lets a ranked campaign search run before the fallback.
		/// </summary>
		private float m_Wait;

		private float m_TimeSearching;

		private bool m_Searching;

		/// <summary>
		/// Created in CreateOrJoin and reused when a random join fails, so the new room is created
		/// in the same SQL lobby the filter searches.
		/// </summary>
		private TypedLobby m_NewLobby;

		/// <summary>
		/// Set by whichever NetworkManager wakes last; there is no duplicate check.
		/// </summary>
		private static NetworkManager s_Instance;

	/*********************
	 * 
	 InterfaceFunctions
	  
	**********************/

		public static NetworkManager instance
		{  
			get
			{
				return s_Instance;
			}
		}


		private void Awake()
		{
			s_Instance = this;
		}

		#region Search
		public void Search()
		{
			m_CommitScreen.SetActive(true);

			m_TimeSearching = 0.0f;
			// Random.Range with floats includes both bounds, with ints it excludes the upper one,
			// so with bounds (10, 20) the wait lands between 15 and 34 seconds.
			m_Wait = Random.Range (m_SearchingTime.x, m_SearchingTime.y) + Random.Range (5, 15);
			m_Searching = true;

			m_ScifiRing.SetActive (m_Searching);
	
			// Fade Tips
			if (m_TipText != null) 
			{
				// Tracking Counter
				if (m_RandomTips) 
				{
					// The int overload excludes Count, so the index is always valid.
					m_CurrentTip = Random.Range (0, m_CacheTips.Count);
					m_TipText.text = Language.Get (m_CacheTips [m_CurrentTip]);
				} 
				else 
				{
					m_TipText.text = Language.Get (m_CacheTips [0]);
				}

				// The cycle runs until StopSearch calls StopAllCoroutines.
				StartCoroutine (TipsLoop ());
			}

			// The version string becomes Photon's game version, so only clients with the same
			// application version are matched together.
			PhotonNetwork.ConnectUsingSettings ("v" + Application.version);
		}

		/// <summary>
		/// Runs one half of the tip cycle: a fade out, after which the text changes while invisible
		/// and WaitNextTip pauses 0.75 s, or a fade in, after which WaitNextTip holds the tip for
		/// m_TimePerTip.
		/// </summary>
		IEnumerator TipsLoop ()
		{ 
			if (m_TipText == null)
			{
				yield break;
			}

			Color alpha = m_TipText.color;

			// Despite its name, a true flag means the previous pass faded out, so this pass fades
			// in.
			if (m_IsTipFadeOut)
			{
				while (alpha.a < 1.0f)
				{
					alpha.a += DeltaTime * m_FadeTipsSpeed;
					m_TipText.color = alpha;
					yield return null;
				}

				// Starting WaitNextTip runs it up to its first yield at once, so the flag is
				// already flipped when the check below runs.
				StartCoroutine (WaitNextTip (m_TimePerTip));
			}
			else
			{
				while (alpha.a > 0.0f)
				{
					alpha.a -= DeltaTime * m_FadeTipsSpeed;
					m_TipText.color = alpha;
					yield return null;
				}

				// Also flips the flag to true, which makes the check below swap the text while it
				// is invisible.
				StartCoroutine (WaitNextTip (0.75f));
			}

			if (m_IsTipFadeOut)
			{
				if (m_RandomTips)
				{
					int lastTip = m_CurrentTip;

					m_CurrentTip = Random.Range (0, m_CacheTips.Count);
					// Rerolls once per frame until the index differs from the last one.
					while (m_CurrentTip == lastTip) {
						m_CurrentTip = Random.Range (0, m_CacheTips.Count);
						yield return null;
					}

					m_TipText.text = Language.Get (m_CacheTips [m_CurrentTip]);
				}
				else
				{
					// Wraps around, e.g. with 3 tips index 2 goes back to 0.
					m_CurrentTip = (m_CurrentTip + 1) % m_CacheTips.Count;
					m_TipText.text = Language.Get (m_CacheTips [m_CurrentTip]);
				}
			}
		}


		IEnumerator WaitNextTip (float t)
		{
			// Flipping before the wait makes the next TipsLoop run the opposite fade.
			m_IsTipFadeOut = !m_IsTipFadeOut;

			yield return new WaitForSeconds (t);

			StartCoroutine (TipsLoop ());
		}

		private float DeltaTime
		{
			get
			{
				// The unscaled delta keeps tips fading even when Time.timeScale is 0.
				return useTimeScale ? Time.deltaTime : Time.unscaledDeltaTime;
			}
		}
		#endregion

		public void BtnCancelSearchClicked()
		{
			// Only the event label differs between friend battles and ranked searches.
			if (Game.PlayerManager.Instance.friendBattle) 
			{
				Metrics.AnalyticsHelper.instance.LogEvent ("OnLineBattle", "StopSearchBtnClicked", "VSMode", 0);
			} 
			else 
			{
				Metrics.AnalyticsHelper.instance.LogEvent ("OnLineBattle", "StopSearchBtnClicked", "OnlineRanked", 0);
			}

			StopSearch();
		}

		public void StopSearch()
		{
			m_Searching = false;

			// Also ends the tip cycle and any pending WaitNextTip.
			StopAllCoroutines ();

			m_ScifiRing.SetActive (m_Searching);

			m_SearchingScreen.SetActive(false);
			m_CommitScreen.SetActive(false);

			// Disconnecting means the next Search has to connect from scratch.
			PhotonNetwork.Disconnect();
		}


		public override void OnFailedToConnectToPhoton (DisconnectCause cause)
		{
			Metrics.AnalyticsHelper.instance.LogEvent ("OnLineBattle", "ConnectionError", cause.ToString (), 0);


			Interface.MenuManager.instance.ShowStatusBarTooltip(9);
			StopSearch();
		}

		public override void OnConnectionFail (DisconnectCause cause)
		{
			Metrics.AnalyticsHelper.instance.LogEvent ("OnLineBattle", "ConnectionError", cause.ToString (), 0);
			Interface.MenuManager.instance.ShowStatusBarTooltip(9);
			StopSearch();
		}

		/// <summary>
		/// Unlike the two failure handlers above, no tooltip is shown here.
		/// </summary>
		public override void OnPhotonMaxCccuReached ()
		{
			Metrics.AnalyticsHelper.instance.LogEvent ("OnLineBattle", "ConnectionError", "OnPhotonMaxCccuReached", 0);
			StopSearch();
		}
			

		#region Matchmaking
		/// <summary>
		/// Both the master-server and lobby callbacks lead to the same deck publishing and room
		/// request.
		/// </summary>
		public override void OnConnectedToMaster()
		{
			OnConnected();
		}

		public override void OnJoinedLobby()
		{
			OnConnected();
		}

		private void OnConnected()
		{
			m_CommitScreen.SetActive(false);
			m_SearchingScreen.SetActive(true);

			// StartMatch on the opponent's client reads back cids, clvs, fid and flv, so these
			// keys and their value types must stay in step with it.
			ExitGames.Client.Photon.Hashtable cards = new ExitGames.Client.Photon.Hashtable();

			cards.Add("cids", PlayerManager.Instance.GetSelectedCardsIds());
			cards.Add("clvs", PlayerManager.Instance.GetSelectedCardsLvl());

			cards.Add("fid", PlayerManager.Instance.GetSelectedFrigateId());
			cards.Add("flv", PlayerManager.Instance.GetSelectedFrigateLvl());

			cards.Add("factionId", PlayerManager.Instance.factionId);
			cards.Add("portrairId", PlayerManager.Instance.portraitId);

			PhotonNetwork.player.NickName = PlayerManager.Instance.playerName;

			PhotonNetwork.player.SetCustomProperties(cards);

			if (PlayerManager.Instance.friendBattle)
				CreateAPrivateRoom ();
			else
				CreateOrJoin ();
		}

		void CreateOrJoin ()
		{
			// Joins only rooms whose C0 property equals the player's level, e.g. level 7 gives the
			// filter "C0 = 7"; the last two arguments limit rooms to two players and prefer
			// filling existing ones.
			m_NewLobby = new TypedLobby { Name = "lala", Type = LobbyType.SqlLobby };

			string sqlLobbyFilter = "C0 = " + PlayerManager.Instance.playerLvl;

			PhotonNetwork.JoinRandomRoom (null, 2, MatchmakingMode.FillRoom, m_NewLobby, sqlLobbyFilter);
		}

		void CreateAPrivateRoom ()
		{
			RoomOptions options = new RoomOptions () 
			{ 
				IsVisible = false, 
				MaxPlayers = 2 
			};

			// The password is the room name, so two friends using the same string meet in one room
			// that stays out of lobby listings.
			PhotonNetwork.JoinOrCreateRoom (PlayerManager.Instance.actualRoomPassword, options, TypedLobby.Default);
		}

		public void OnPhotonRandomJoinFailed ()
		{
			Debug.Log("Error connecting random ROOM");

			// Exposing C0 to the lobby lets later searchers' SQL filter find this room by level.
			RoomOptions options = new RoomOptions () 
			{ 
				isOpen = true, 
				isVisible = true, 
				maxPlayers = 2,
				customRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "C0",  PlayerManager.Instance.playerLvl } },
				customRoomPropertiesForLobby = new string[] { "C0" }
			};

			// The room name is a random integer from 0 to 9999.
			PhotonNetwork.CreateRoom(Random.Range (0, 10000).ToString(), options, m_NewLobby);
		}

		public override void OnJoinedRoom()
		{
			Room room = PhotonNetwork.room;
			// Only the join that fills the room meets this test, so the second player alone closes
			// it and starts the match.
			if (room.playerCount == room.MaxPlayers)
			{
				room.IsOpen = false;

				// PhotonTargets.All includes the sender, so both clients run StartMatch.
				photonView.RPC ("StartMatch", PhotonTargets.All);
			}
		}

		void PrepDeck (int[] cardIds, int[] cardLevels, int frigateId, int frigateLevel)
		{
			PlayerManager.Instance.networkStage = StageDefinition.CreateNetworkStage (frigateId, frigateLevel, cardIds, cardLevels);;
		}

		[PunRPC]
		void StartMatch (PhotonMessageInfo info)
		{
			PlayerManager.Instance.onlineBattle = true;
			PlayerManager.Instance.playingGameType = GameType.OnLine;

			// In a two-player room the only other player is the opponent; the casts assume the
			// types OnConnected stored.
			ExitGames.Client.Photon.Hashtable cardsIds = PhotonNetwork.otherPlayers[0].customProperties;

			PrepDeck((int[])cardsIds["cids"], (int[])cardsIds["clvs"], (int)cardsIds["fid"], (int)cardsIds["flv"]);

			Interface.MenuManager mm = Core.Singleton<Interface.MenuManager>.instance;
			mm.CameraArtifact ();

			Metrics.AnalyticsHelper.instance.LogEvent ("OnLineBattle", "OpponentFound", string.Empty, 0);

			mm.GoToBattle(true);
		}
		#endregion

		/// <summary>
		/// Standard update method
		/// </summary>
		private void Update () 
		{
			// Only ranked searches made from the campaign can time out; friend battles wait
			// indefinitely.
			if(!PlayerManager.Instance.friendBattle && m_Searching && PlayerManager.Instance.playingCampaign)
			{
				m_TimeSearching += Time.deltaTime;

				if(m_TimeSearching > m_Wait) 
				{
					// Disconnects before the fallback so the player cannot still be matched.
					StopSearch();

					// With a connection the player gets a fake online rival; without one, only the
					// status bar tooltip is shown.
					if (Application.internetReachability != NetworkReachability.NotReachable) 
					{
						Metrics.AnalyticsHelper.instance.LogEvent ("OnLineBattle", "FakeOnlineRival", string.Empty, 0);

						PlayerManager.Instance.playingGameType = Data.GameType.FakeOnLine;
						PlayerManager.Instance.onlineBattle = false;
						Core.Singleton<Interface.MenuManager>.instance.GoToBattle (false);
					}
					else
					{
						Core.Singleton<Interface.MenuManager>.instance.ShowStatusBarTooltip (9);
					}
				}
			}
		}
	}
}
