/*
 * Drives the computer opponent in offline battles by deciding when to deploy cards, which card to
 * deploy and where to put it. Start loads tuning values for the game mode and turns the component
 * off in online battles. Update counts down a decision timer; when it runs out, the controller
 * either enters a big-move mode, which waits until every card is ready and then deploys the whole
 * deck, or rolls to deploy a single card. A deployment picks a play style, filters the deck
 * through the matching picker and computes a lane and a world position. The target flags set while
 * placing one card are read by the pickers when the next card is chosen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using Data;
using Game.Cards;
using System;
using System.Linq;

namespace Game.AI
{
	public class CpuController : Singleton<CpuController> {
		[SerializeField]
		bool m_Debug;

		/// <summary>
		/// A negative value lets Picker choose the card; any other value is used directly as an
		/// index into the CPU deck, so a value left at 0 always deploys the first card.
		/// </summary>
		[SerializeField]
		int m_ForcePick;
		CpuPlayStyle m_Style;
		/// <summary>
		/// Counts timer expiries starting from 1 and is read only by the debug overlay.
		/// </summary>
		int m_DecisionsTaken = 1;

		private float m_Rate;
		private float m_Chance;
		private float m_BigMoveChance;
		private float m_BigMoveTimeThreshold;

		private float m_Time;
		/// <summary>
		/// Replaces m_Rate as the decision interval while the game is in boost time.
		/// </summary>
		private float m_RanceAt2X;

		/// <summary>
		/// Set by GetDeployPosition when an instant card finds a human or CPU target, and cleared
		/// at the start of each deployment, so the pickers see only what the previous deployment
		/// found.
		/// </summary>
		bool m_HasCleanTarget;
		bool m_HasBuffTarget;

		bool m_BigMoveMode;

		bool m_HasDeployed;

		// Easy Mode Stuff
		private bool m_EasyMode;

		Card m_LastCard;
		Frigate m_HumanFrigate;
		BehaviourData m_Behaviour;

		/// <summary>
		/// m_Time starts at the full rate, so the first decision comes one interval into the
		/// battle.
		/// </summary>
		void Start() {
			LoadBehaviour();
			m_Time = m_Rate;

			if (PlayerManager.Instance.onlineBattle) {
				enabled = false;
			} else {
				m_HumanFrigate = GameArea.instance.GetFrigate(PlayerType.Human);
				// This must run after LoadBehaviour, because LoadBehaviour clears m_EasyMode.
				DetermineEasyMode();
			}
		}

		/// <summary>
		/// Easy mode applies to offline campaign players who have not unlocked act 1, and to the
		/// first four fake online battles (onlineBattles 0 to 3).
		/// </summary>
		void DetermineEasyMode() {
			switch (PlayerManager.Instance.gameMode) {
				case GameMode.OfflineCampaign:
					if (PlayerManager.Instance.maxUnlockedAct >= 1) {
						m_EasyMode = false;
					} else {
						m_EasyMode = true;
					}
					break;
				case GameMode.OnlineCampaign:
					if (PlayerManager.Instance.playingGameType == GameType.FakeOnLine) {
						if (PlayerManager.Instance.onlineBattles < 4) { // fake online battle
							m_EasyMode = true;
						} else {
							m_EasyMode = false;
						}
					} else {
						m_EasyMode = false;
					}
					break;
				case GameMode.Versus:
					m_EasyMode = false;
					break;
				default:
					m_EasyMode = false;
					break;
			}
		}

		string TypeToString(Card c) {
			switch (c.definition.GetProperty("type").intValue) {
				case 0:
					return "threelaner";

				case 1:
					return "laner";

				case 2:
					return "titan";

				case 3:
					return "instant";
			}

			return "unknown";
		}

		/// <summary>
		/// Debug overlay listing each CPU card's type and normalised timer, the current decision
		/// state and a button that skips to the next battle.
		/// </summary>
		void OnGUI() {
			if (!m_Debug) {
				return;
			}

			GUIStyle whiteLabel = new GUIStyle();
			whiteLabel.fontSize = 32;
			whiteLabel.normal.textColor = Color.white;

			GUILayout.Space(300);

			Player cpu = BattleManager.instance.GetPlayer(PlayerType.Cpu);

			foreach (Card c in cpu.deck.cards) {
				GUILayout.Label(TypeToString(c) + " " + c.normalizedTime.ToString("0.0"), whiteLabel);
			}

			GUILayout.Space(32);
			GUILayout.Label((m_BigMoveMode ? "BIG Decision" : "Decision") + " #" + m_DecisionsTaken + (m_HasDeployed ? " (deployed)" : " (not deployed)"), whiteLabel);
			GUILayout.Label(m_Style.ToString(), whiteLabel);
			GUILayout.Label("Last Card: " + (m_LastCard == null ? "None" : Language.Get("CARD_TITLE_" + m_LastCard.id)), whiteLabel);
			
			if (m_HasBuffTarget)
				GUILayout.Label("Has buff target", whiteLabel);
			if (m_HasCleanTarget)
				GUILayout.Label("Has clean target", whiteLabel);

			if (GUILayout.Button("Next", whiteLabel)) {
				GameManager.instance.NextBattle();
			}
		}

		/// <summary>
		/// The values are copied into working fields so that ModifyBehaviour can rebuild them from
		/// m_Behaviour every frame.
		/// </summary>
		void LoadBehaviour() {
			m_Behaviour = DetermineBehaviourData();

			m_Rate = m_Behaviour.rate;
			m_Chance = m_Behaviour.chance;
			m_BigMoveChance = m_Behaviour.bigMoveChance;
			m_BigMoveTimeThreshold = m_Behaviour.bigMoveTimeThreshold;

			m_RanceAt2X = m_Behaviour.rateAt2X;

            m_EasyMode = false;
		}

		/// <summary>
		/// In weekly events both chances grow with player level; at level 10, chance gains 0.15 and
		/// bigMoveChance gains 0.35. Modes other than weekly events and the offline campaign read
		/// the behaviour of the current campaign sector.
		/// </summary>
		BehaviourData DetermineBehaviourData() {
			Database db = GameManager.instance.database;
			BehaviourData ia;

			switch (PlayerManager.Instance.gameMode) {
				case GameMode.WeeklyEvent:
					ia = db.weeklyBaseAI;
					ia.chance += 0.015f * (PlayerManager.Instance.playerLvl * 1f);
					ia.bigMoveChance += 0.035f * (PlayerManager.Instance.playerLvl * 1f);
					break;

				case GameMode.OfflineCampaign:
					ia = PlayerManager.Instance.activeActMission.cpuIA;
					break;

				default:
					ia = db.sectors[PlayerManager.Instance.campaignSector].behaviourData;
					break;

			}
			return ia;
		}

		/// <summary>
		/// Returns six times the fraction of health the human frigate has lost; at baseHp 100 and
		/// hp 75 that is 25 / 100 * 6 = 1.5.
		/// </summary>
		float BehaviourDelay() {
			float healthDiff = (m_HumanFrigate.target.baseHp - m_HumanFrigate.target.hp);
			float modifier = ((healthDiff / m_HumanFrigate.target.baseHp) * 6);
			return modifier;
		}

		/// <summary>
		/// The delay is added to the base values each time rather than to the current ones, so it
		/// does not build up across frames; as the human loses health, decisions become slower and
		/// the big-move threshold looser.
		/// </summary>
		void ModifyBehaviour() {
			float delay = BehaviourDelay();

			m_Rate = m_Behaviour.rate + delay;
			m_Chance = m_Behaviour.chance;
			m_BigMoveChance = m_Behaviour.bigMoveChance;
			m_BigMoveTimeThreshold = m_Behaviour.bigMoveTimeThreshold + delay;

			m_RanceAt2X = m_Behaviour.rateAt2X + delay;
		}

		void Update() {
			// A rate of zero or less stops the CPU from acting at all.
			if (IaRate() <= 0 || GameManager.instance.IsGameOver() || !GameManager.instance.userInteraction) {
				return;
			}

			if (m_EasyMode) {
				ModifyBehaviour();
			}

			// While in big-move mode the decision timer is paused and TryBigMove is retried every
			// frame until it succeeds.
			if (m_BigMoveMode) {
				if (TryBigMove()) {
					m_BigMoveMode = false;
				}
			} else {
				m_Time -= Time.deltaTime;
				if (m_Time <= 0) {
					m_HasDeployed = false;
					m_DecisionsTaken++;

					m_Time = IaRate();

					// When CanEnterBigMove fails, the controller falls through to the
					// single-deploy roll in the same decision.
					if (UnityEngine.Random.value <= m_BigMoveChance) {
						m_BigMoveMode = CanEnterBigMove();
					}

					if (!m_BigMoveMode && UnityEngine.Random.value <= m_Chance) {
						Deploy();
					} 
				}
			}
		}

		float IaRate()
        {
			if (GameManager.instance.InBoostTime()) {
				return m_RanceAt2X;
			}

			return m_Rate;
		}

		/// <summary>
		/// Finds the longest remaining wait among the CPU's cards, treating a negative currentTime
		/// as 0. A card with time 5 and currentTime 2 waits 3, which qualifies under a threshold of
		/// 4. An empty deck gives 0 and always qualifies.
		/// </summary>
		bool CanEnterBigMove() {
			Player cpu = BattleManager.instance.GetPlayer(PlayerType.Cpu);
			float maxTime = 0; 
			for (int i = 0; i < cpu.deck.cards.Count; i++) {
				Card card = cpu.deck.cards[i];

				float clampedCardCurrentTime = Mathf.Max(0, card.currentTime);
				maxTime = Mathf.Max(maxTime, (card.time - clampedCardCurrentTime));
			}
			return maxTime <= m_BigMoveTimeThreshold;
		}

		/// <summary>
		/// Fails as soon as any card is not ready, which keeps big-move mode on; returns true only
		/// after the deployment coroutine has started.
		/// </summary>
		bool TryBigMove() {
			Player cpu = BattleManager.instance.GetPlayer(PlayerType.Cpu);
			
			bool deployed = true;

			for (int i = 0; i < cpu.deck.cards.Count; i++) {
				deployed &= cpu.deck.cards[i].ready;

				if (!deployed) {
					return false;
				}
			}

			StartCoroutine(PerformBigMove(cpu.deck, 0.5f));
			return true;
		}

		/// <summary>
		/// Deploys the cards in deck order, waiting delay seconds between them; each card gets its
		/// own play style roll.
		/// </summary>
		IEnumerator PerformBigMove(Deck deck, float delay) {
			for (int i = 0; i < deck.cards.Count; i++) {
				Card card = deck.cards[i];
				Deploy(card);
				yield return new WaitForSeconds(delay);
			}
		}

		public void Deploy() {
			// 70% of the time the play style comes from GetRecommendedPlayStyle, otherwise it is
			// Default.
			CpuPlayStyle ps = UnityEngine.Random.value <= 0.7f ? GetRecommendedPlayStyle() : CpuPlayStyle.Default;
			Deploy(ps);
		}

		public void DeployAtLane(float lane) {
			CpuPlayStyle ps = UnityEngine.Random.value <= 0.7f ? GetRecommendedPlayStyle() : CpuPlayStyle.Default;
			// The card is picked with the style left from the previous deployment, because m_Style
			// is only set inside the later Deploy call.
			Card card = GetCard();
			Deploy(ps, card, lane);
		}

		void Deploy(CpuPlayStyle style) {
			// m_Style is set before GetCard so that Picker filters by the new style.
			m_Style = style;
			Card card = GetCard();
			Deploy(card);
		}

		/// <summary>
		/// Records the card even when it is null, then cancels instant cards whose side has one
		/// target or fewer. Area 1 needs human targets, area 0 needs CPU targets, and area 2 needs
		/// human targets when it deals damage and CPU targets otherwise. A cancelled card still
		/// leaves m_HasDeployed set.
		/// </summary>
		void Deploy(CpuPlayStyle style, Card card, float forcedLane = -1) {
			m_HasDeployed = true;

			m_HasCleanTarget = false;
			m_HasBuffTarget = false;
			m_Style = style;

			m_LastCard = card;

			if (card == null) {
				return;
			}

			bool isAoeDamagingCard = IsAreaDamage(card.definition);
			// playerHasLaneTargets holds whether the CPU has at most one target, and
			// cpuHasLaneTargets holds the same for the human side.
			bool playerHasLaneTargets = GameArea.instance.GetTargets(PlayerType.Cpu).Count <= 1;
			bool cpuHasLaneTargets = GameArea.instance.GetTargets(PlayerType.Human).Count <= 1;

			if (IsType(card.definition, 3)) {
				if (IsAreaTarget(card.definition, 1) && cpuHasLaneTargets) {
					return;
				}

				if (IsAreaTarget(card.definition, 0) && playerHasLaneTargets) {
					return;
				}

				if (IsAreaTarget(card.definition, 2) && cpuHasLaneTargets && isAoeDamagingCard) {
					return;
				}

				if (IsAreaTarget(card.definition, 2) && playerHasLaneTargets && !isAoeDamagingCard) {
					return;
				}
			}

			Vector3 pos = GetDeployPosition(card, forcedLane);
			GameArea.instance.Deploy(card, PlayerType.Cpu, pos);
		}

		void Deploy(Card card) {
			Deploy(UnityEngine.Random.value <= 0.7f ? GetRecommendedPlayStyle() : CpuPlayStyle.Default, card);
		}

		/// <summary>
		/// Instant cards aim at a random target other than entry 0 of the relevant side. An area-2
		/// card with a negative area_lane_range aims at a neighbouring lane instead: lane 1 gives
		/// 2, the last lane gives the one before it, and a middle lane gives one more or one less
		/// at random. With 3 lanes and a target in lane 2, the result is 1 or 3.
		/// </summary>
		float GetDeployLane(Card card) {
			List<Target> humanTargets = GameArea.instance.GetTargets(PlayerType.Human);
			List<Target> cpuTargets = GameArea.instance.GetTargets(PlayerType.Cpu);

			int lanes = GameArea.instance.lanes;
			if (IsType(card.definition, 3)) {
				if (IsAreaTarget(card.definition, 1)) {
					// offense

					if (humanTargets.Count > 1) {
						Target target = humanTargets[UnityEngine.Random.Range(1, humanTargets.Count)];
						return target.entity.lane;
					}
				} else if (IsAreaTarget(card.definition, 0)) {
					// defense

					if (cpuTargets.Count > 1) {
						Target target = cpuTargets[UnityEngine.Random.Range(1, cpuTargets.Count)];
						return target.entity.lane;
					}
				} else if (IsAreaTarget(card.definition, 2)) {
					// human

					if (humanTargets.Count > 1) {
						Target target = humanTargets[UnityEngine.Random.Range(1, humanTargets.Count)];
						float lane = target.entity.lane;

						if (IsInverseAreaLaneRange(card.definition)) {
							if (lane == 1) {
								return Mathf.Min(lanes, 2);
							} else if (lane == lanes) {
								return Mathf.Max(1, lanes - 1);
							} else {
								return (lane + (UnityEngine.Random.value >= 0.5f ? 1 : -1));
							}
						} else {
							return lane;
						}
					}
				} else {
					Debug.LogError("Invalid area type");
				}
			}

			// Ranks human targets by their type value, highest first; targets with a negative lane
			// rank at -1 and targets without a type rank at 0.
			IOrderedEnumerable<Target> sortedTargets = humanTargets.OrderByDescending(o => {
				if (o.entity.lane < 0) {
					return -1;
				}

				DataProperty property = o.entity.definition.GetProperty("type");
				if (property != null) {
					return property.intValue;
				}
				return 0;
			});

			if (sortedTargets.Count() > 0 && UnityEngine.Random.value <= 1) {
				Target bestTarget = sortedTargets.FirstOrDefault();
				// Type 0 cards have a 30% chance to avoid the top target's lane: lane 2 sends them
				// to 1 or 3, and any other lane sends them to 2.
				if (IsType(card.definition, 0) && UnityEngine.Random.value <= 0.3f) {
					if (bestTarget) {
						if (bestTarget.entity.lane == 2) {
							return UnityEngine.Random.value <= 0.5f ? 1 : 3;
						} else {
							return 2;
						}
					} else {
						UnityEngine.Random.Range(1, GameArea.instance.lanes + 1);
					}
				} else {
					return bestTarget ? bestTarget.entity.lane : UnityEngine.Random.Range(1, GameArea.instance.lanes + 1);
				}
			} else {
				foreach (Target cpuTarget in sortedTargets) {
					DataProperty range = cpuTarget.entity.definition.GetProperty("lane_range");
					if (range != null && range.intValue != 0) {
						return cpuTarget.entity.lane;
					}
				}
			}

			// Random.Range with int arguments excludes the upper bound, so this picks from 1 to
			// lanes inclusive.
			return UnityEngine.Random.Range(1, GameArea.instance.lanes + 1);
		}

		/// <summary>
		/// -1 means no forced lane. The position starts at the top of the lane and moves forward by
		/// 60 to 100% of the CPU deploy limit, scaled by field length and direction; a limit of
		/// 0.5, a roll of 0.8 and a field length of 20 give 8 units.
		/// </summary>
		Vector3 GetDeployPosition(Card card, float forcedLane = -1) {
			float lane;
			if (forcedLane == -1) {
				lane = GetDeployLane(card);
			}
			else {
				lane = forcedLane;
			}

			Vector3 startPosition = GameArea.instance.GetWorldLaneStart(lane, FieldOrigin.Top);

			float maxDeployDistance = GameArea.instance.GetNormalizedDeployDistanceLimit(PlayerType.Cpu, lane);
			float deployNormalizedMod = UnityEngine.Random.value * 0.4f + 0.6f; // 60% ~ 100% of the maxDeployDistance

			startPosition += Vector3.forward * maxDeployDistance * deployNormalizedMod * GameArea.instance.fieldSize.y * GameArea.instance.GetFieldDirection(PlayerType.Cpu);

			// Type 2 cards have a 70% chance to drop that offset and start from the bottom of the
			// lane instead.
			if (IsType(card.definition, 2) && UnityEngine.Random.value <= 0.7f) {
				startPosition = GameArea.instance.GetWorldLaneStart(lane, FieldOrigin.Bottom);
			}

			startPosition = GameArea.instance.GetPositionInField(startPosition, FieldConstraint.None);

			// Instant cards are moved along z to within one unit of the nearest target, and
			// whether a target was found is stored in the flags that the pickers read next time.
			if (IsType(card.definition, 3)) {
				if (IsAreaTarget(card.definition, 1)) {
					// offense
					Target target = GameArea.instance.GetNearestTarget(PlayerType.Human, FieldOrigin.Top, lane);

					if (target) {
						float randomDistance = 1;
						startPosition.z = target.transform.position.z + ((UnityEngine.Random.value - 0.5f) * 2 * randomDistance);
					}
					m_HasCleanTarget = target;
				}
				else if (IsAreaTarget(card.definition, 0)) {
					// defense
					Target target = GameArea.instance.GetNearestTarget(PlayerType.Cpu, FieldOrigin.Bottom, lane);

					if (target) {
						float randomDistance = 1;
						startPosition.z = target.transform.position.z + ((UnityEngine.Random.value - 0.5f) * 2 * randomDistance);
					}
					m_HasBuffTarget = target;
				}
				else if (IsAreaTarget(card.definition, 2)) {
					// human
					if (IsAreaDamage(card.definition)) {
						Target target = GameArea.instance.GetNearestTarget(PlayerType.Human, FieldOrigin.Top, -lane);

						if (target) {
							float randomDistance = 1;
							startPosition.z = target.transform.position.z + ((UnityEngine.Random.value - 0.5f) * 2 * randomDistance);
						}
						m_HasCleanTarget = target;
					}
					else {
						Target target = GameArea.instance.GetNearestTarget(PlayerType.Cpu, FieldOrigin.Bottom, -lane);

						if (target) {
							float randomDistance = 1;
							startPosition.z = target.transform.position.z + ((UnityEngine.Random.value - 0.5f) * 2 * randomDistance);
						}
						m_HasBuffTarget = target;
					}
				}
				else {
					Debug.LogError("Invalid area type");
				}
			}

			return startPosition;
		}

		Card GetCard() {
			Player cpu = BattleManager.instance.GetPlayer(PlayerType.Cpu);

			Card result = m_ForcePick < 0 ? cpu.deck.GetAvailableCard(Picker) : cpu.deck.cards[m_ForcePick];

			return result;
		}

		/// <summary>
		/// If the style is not already Clean and at least three human entities have a type, Clean
		/// is chosen 80% of the time. Otherwise any human type-2 entity leads to Defensive, fewer
		/// than two CPU type-2 entities lead to Aggressive, and anything else leads to Default.
		/// </summary>
		CpuPlayStyle GetRecommendedPlayStyle() {
			IEnumerable<PropertyProvider> entities = GameArea.instance.GetEntities(PlayerType.Human).Select(e => e.definition);

			if (m_Style != CpuPlayStyle.Clean && entities.Where(HasType).Count() >= 3) {
				if (UnityEngine.Random.value <= 0.8f) {
					return CpuPlayStyle.Clean;
				}
			}

			IEnumerable<PropertyProvider> humanArtifacts = entities.Where(IsArtifact);

			if (humanArtifacts.Count() > 0) {
				return CpuPlayStyle.Defensive;
			}

			IEnumerable<PropertyProvider> cpuArtifacts = GameArea.instance.GetEntities(PlayerType.Cpu).Select(e => e.definition).Where(IsArtifact);

			if (cpuArtifacts.Count() < 2) {
				return CpuPlayStyle.Aggressive;
			}

			return CpuPlayStyle.Default;
		}

		/// <summary>
		/// An unrecognised style accepts no card.
		/// </summary>
		bool Picker(Card card) {
			switch (m_Style) {
				case CpuPlayStyle.Default:
					return PickerDefault(card);

				case CpuPlayStyle.Aggressive:
					return PickerAggressive(card);

				case CpuPlayStyle.Defensive:
					return PickerDefensive(card);

				case CpuPlayStyle.Clean:
					return PickerClean(card);
			}

			return false;
		}

		/// <summary>
		/// Accepts every non-instant card, and accepts instants only when the previous deployment
		/// found a target.
		/// </summary>
		bool PickerDefault(Card card) {
			return !IsType(card.definition, 3) || ((m_HasBuffTarget || m_HasCleanTarget) && IsType(card.definition, 3));
		}

		/// <summary>
		/// Accepts type 0 cards, plus instants when the previous deployment found a CPU target.
		/// </summary>
		bool PickerAggressive(Card card) {
			return (m_HasBuffTarget && IsType(card.definition, 3)) || IsType(card.definition, 0);
		}

		/// <summary>
		/// Accepts type 0 cards, plus instants when the previous deployment found a human target.
		/// </summary>
		bool PickerDefensive(Card card) {
			return (m_HasCleanTarget && IsType(card.definition, 3)) || IsType(card.definition, 0);
		}

		/// <summary>
		/// Accepts only instants that hit human targets, either as area 1 or as damaging area 2,
		/// and only after a human target was found.
		/// </summary>
		bool PickerClean(Card card) {
			return m_HasCleanTarget && IsType(card.definition, 3) && (IsAreaTarget(card.definition, 1) || (IsAreaTarget(card.definition, 2) && IsAreaDamage(card.definition)));
		}

		bool PickerReady(Card card) {
			return card.ready;
		}

		bool IsArtifact(PropertyProvider definition) {
			return IsType(definition, 2);
		}

		bool HasType(PropertyProvider definition) {
			DataProperty d = definition.GetProperty("type");
			return d != null;
		}

		/// <summary>
		/// A definition without a type property matches no type; IsAreaTarget, IsAreaDamage and
		/// IsInverseAreaLaneRange treat their own missing property the same way.
		/// </summary>
		bool IsType(PropertyProvider definition, int type) {
			DataProperty d = definition.GetProperty("type");
			if (d == null) {
				return false;
			}

			return d.intValue == type;
		}

		bool IsAreaTarget(PropertyProvider definition, int type) {
			DataProperty d = definition.GetProperty("area_target");
			if (d == null) {
				return false;
			}

			return d.intValue == type;
		}

		bool IsAreaDamage(PropertyProvider definition) {
			DataProperty d = definition.GetProperty("area_dmg");
			return d != null && d.floatValue > 0;
		}

		bool IsInverseAreaLaneRange(PropertyProvider definition) {
			DataProperty d = definition.GetProperty("area_lane_range");
			return d != null && d.intValue < 0;
		}
	}
}
