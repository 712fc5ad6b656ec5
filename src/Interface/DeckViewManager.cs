/*
 * Deck selection screen for three decks. It shows the active deck's frigate and four cards, with a
 * toggle, label and icon for each deck. InitDeckView highlights the current deck and fills the
 * slots. SwapDeck changes the deck in PlayerManager, moves the highlight and the raised icon, logs
 * an analytics event and refreshes. RefreshDeck puts each card into a slot chosen by its card
 * type, not by its position in the deck.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;

namespace Interface
{
    public class DeckViewManager : MonoBehaviour
    {
        [Header("Unlocked Cards")]
        [SerializeField]
        private FieldCardView[] m_DeckCards;
        [SerializeField]
        private FrigateCardView m_DeckFrigate;

        [SerializeField]
        private Text[] m_ButtonsLbls;
        [SerializeField]
        private Color m_SelectColor;
        [SerializeField]
        private Color m_DeselectColor;

        [Header("Toggle Icons")]
        [SerializeField]
        private RectTransform[] m_TogglesIcons;

        [SerializeField]
        private float m_IconOffsetWhenPressed;

        [Header("Toggles")]
        [SerializeField]
        private Toggle[] m_Toggles;

        /// <summary>
        /// Base positions of the three toggle icons, saved on the first MoveToggleIcon call.
        /// </summary>
        private Vector3[] m_IconInitPos;

        /// <summary>
        /// Swaps the deck to the selected id.
        /// </summary>
        /// <param name="deckId">Deck identifier.</param>
        public void SwapDeck(int deckId)
        {
            // Out-of-range ids are clamped: 5 becomes 2 and -1 becomes 0.
            int id = Mathf.Clamp(deckId, 0, 2);
            int currentId = Game.PlayerManager.Instance.currentDeck;

            // Choosing the deck that is already active does nothing: no sound, no analytics event,
            // no refresh.
            if(id != currentId)
            {
                AudioController.Play("soundbeep");
                Core.Singleton<MenuManager>.instance.CameraArtifact();

                // Metrics implemented
                Core.Singleton<Metrics.AnalyticsHelper>.instance.LogEvent("DeckViewManager", "SwapDeck", "Deck_" + id, 0L);

                MoveToggleIcon(id);

                m_ButtonsLbls[id].color = m_SelectColor;
                // The old deck's label is reset using the id read before ModifySelectedDeck
                // changes it.
                m_ButtonsLbls[currentId].color = m_DeselectColor;

                // Swap in database
                Game.PlayerManager.Instance.ModifySelectedDeck(id);

                RefreshDeck();
            }
        }

        /// <summary>
        /// Moves the toggle icon.
        /// </summary>
        /// <param name="toggleId">Toggle identifier.</param>
        public void MoveToggleIcon(int toggleId)
        {
            // Save initial position
            if (m_IconInitPos == null)
            {
                m_IconInitPos = new Vector3[3];
                for (int i = 0; i < 3; i++)
                {
                    m_IconInitPos[i] = m_TogglesIcons[i].anchoredPosition3D;
                }
            }

            // Determine the initial position
            for (int i = 0; i < 3; i++)
            {
                if (i == toggleId)
                {
                    // Only the chosen icon is raised; with an offset of 10 it sits 10 units above
                    // its base in y.
                    m_TogglesIcons[i].anchoredPosition3D = m_IconInitPos[i] + new Vector3(0, m_IconOffsetWhenPressed, 0);
                }
                else
                {
                    m_TogglesIcons[i].anchoredPosition3D = m_IconInitPos[i];
                }
            }
        }

        /// <summary>
        /// Refreshs the deck.
        /// </summary>
        public void InitDeckView()
        {
            m_ButtonsLbls[Game.PlayerManager.Instance.currentDeck].color = m_SelectColor;
            m_Toggles[Game.PlayerManager.Instance.currentDeck].isOn = true;
            RefreshDeck();
        }

        /// <summary>
        /// Determine if a card can be leveled up
        /// </summary>
        public bool CanUpgradeCardDeck(int index)
        {
            // The index is a slot in m_DeckCards, which is ordered by card type, not by deck
            // position.
            return m_DeckCards[index].card.EnoughUnitsForLvlUp();
        }

        public void RefreshDeck()
        {
            FrigateData frigate = Game.PlayerManager.Instance.GetFrigateFromActiveDeck();

            m_DeckFrigate.InitFrigateFromDeckView(frigate, Game.PlayerManager.Instance.playerLvl, PlayerType.Human);
            // Each of the four deck positions goes to a slot by type: type 0 to slot 1, type 1 to
            // slot 0, type 2 to slot 3 and type 3 to slot 2. Other types fill no slot, and two
            // cards of the same type write to the same slot, so the later one stays.
            for (int i = 0; i < 4; i++)
            {
                switch (Game.DataManager.Instance.gameDatabase.GetCardDefinition(Game.PlayerManager.Instance.GetPlayerDeckCard(i).id).GetProperty("type").intValue)
                {
                    case 0:
                        m_DeckCards[1].InitCardForDeckView(Game.PlayerManager.Instance.GetCardFromCurrentDeck(i));
                        break;
                    case 1:
                        m_DeckCards[0].InitCardForDeckView(Game.PlayerManager.Instance.GetCardFromCurrentDeck(i));
                        break;
                    case 2:
                        m_DeckCards[3].InitCardForDeckView(Game.PlayerManager.Instance.GetCardFromCurrentDeck(i));
                        break;
                    case 3:
                        m_DeckCards[2].InitCardForDeckView(Game.PlayerManager.Instance.GetCardFromCurrentDeck(i));
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
