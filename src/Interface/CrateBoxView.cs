/*
 * Runs the crate reward screen as a small state machine over CrateViewStates. InitCrateBoxView
 * resets the screen to ShowingCrate, and a tap through RenderClicked moves it to OpeningCrate. The
 * OpeningCrate coroutine waits, crossfades and switches to the display state for the reward. A tap
 * on a final state grants the reward to the player and opens the collection menu.
 * UpdateViewAccordingState is the single place that shows or hides the labels, frames and renderer
 * objects for each state. Spaceship rewards are drawn into a render texture, with their
 * description expanded from %(...) placeholders.
 */
using Core;
using Data;
using Game;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
    public class CrateBoxView : MonoBehaviour
    {
        [SerializeField]
        RawImage m_Render;
        [SerializeField]
        Text m_ViewTitle;
        [SerializeField]
        Text m_RarityLabel;
        [SerializeField]
        Text m_ViewDescription;

        [Header("Elixir frame")]
        [SerializeField]
        GameObject m_ElixirFrame;
        [SerializeField]
        Text m_lblElixirAmount;

        [Header("Chips frame")]
        [SerializeField]
        GameObject m_ChipsFrame;
        [SerializeField]
        Text m_lblChipsAmount;

        [SerializeField]
        CardRenderer[] m_Renders;
        [SerializeField]
        ImageFadeInOut m_Fader;

        /// <summary>
        /// Current screen state. Only UpdateViewAccordingState turns it into visible UI, so every
        /// change is followed by a call to it.
        /// </summary>
        private CrateViewStates m_ViewState;
        /// <summary>
        /// Selects which reveal coroutine runs when the crate opens.
        /// </summary>
        private RewardType m_Reward;
        /// <summary>
        /// Elixir or chip count that is shown, and granted on tap.
        /// </summary>
        private int m_Amount;
        /// <summary>
        /// Card shown for spaceship and duplicate rewards, and unlocked on tap.
        /// </summary>
        private Card m_RewardCard;

        /// <summary>
        /// Card data whose properties fill the %(...) placeholders in the description.
        /// </summary>
        private PropertyProvider m_PropertyProvider;
        private RarityType m_ShipRarity;
        private Database m_Db;
        private Material m_Material;
        /// <summary>
        /// Copy of the RawImage material owned by this view, so setting shader values changes only
        /// this view.
        /// </summary>
        private Material m_RenderMaterial;
        private CardRenderer m_CardRenderer;

        void Awake()
        {
            // Copying the material keeps the grayscale setting in RenderSpaceship from changing
            // the shared asset and every other image that uses it.
            m_RenderMaterial = Instantiate(m_Render.material);
            m_Render.material = m_RenderMaterial;
        }

        void Start()
        {
        }

        /// <summary>
        /// Must run before the view is used. It loads the database that the rarity rolls read, and
        /// resets the title colour, which a spaceship reward tints, as well as the fader.
        /// </summary>
        public void InitCrateBoxView()
        {
            m_Db = DataManager.Instance.gameDatabase;

            m_ViewState = CrateViewStates.ShowingCrate;
            m_ViewTitle.color = Color.white;
            m_Fader.ResetFader();

            UpdateViewAccordingState();
        }

        /// <summary>
        /// Rolls a rarity by adding the first four database probabilities as a running total. With
        /// 0.6, 0.3, 0.08, 0.02 and a roll of 0.75, the total first reaches or passes the roll at
        /// 0.9, which is index 1, so the second rarity is returned. Needs at least four entries,
        /// and m_Db set by InitCrateBoxView.
        /// </summary>
        private RarityType DetermineRarityOfTheNewShip()
        {
            float chance = UnityEngine.Random.value;

            float acumulator = 0;

            for (int i = 0; i < 4; i++)
            {
                acumulator += m_Db.rarityProbabilities[i];
                if (chance <= acumulator) // just in case all the probabilities wouldn't add to one
                {
                    return (RarityType)i;
                }
            }

            // Reached only when the four probabilities add up to less than the roll.
            return RarityType.Common;
        }

        /// <summary>
        /// Same running-total roll as the ship rarity, read from the elixir probabilities.
        /// </summary>
        private RarityType DetermineElixirRarity()
        {
            float chance = UnityEngine.Random.value;

            float acumulator = 0;

            for (int i = 0; i < 4; i++)
            {
                acumulator += m_Db.elixirsProbabilities[i];
                if (chance <= acumulator) // just in case all the probabilities wouldn't add to one
                {
                    return (RarityType)i;
                }
            }

            return RarityType.Common;
        }


        /// <summary>
        /// Activates only the renderer at index i. The calls below use 0 for the crate, 1 for the
        /// opening, 2 for chips and 3 for elixir. An index outside the array hides them all.
        /// </summary>
        private void ShowRenderers(int i)
        {
            for (int j = 0; j < m_Renders.Length; j++)
            {
                if (i == j)
                {
                    m_Renders[j].gameObject.SetActive(true);
                }
                else
                {
                    m_Renders[j].gameObject.SetActive(false);
                }
            }

        }
 
        private void HideRenderers()
        {
            for (int j = 0; j < m_Renders.Length; j++)
            {
                m_Renders[j].gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Replaces any earlier detail model with a fresh instance for this card, and points it at
        /// the shared crate render texture.
        /// </summary>
        private void RenderSpaceship(Card cardToShow)
        {
            RenderTexture renderTexture = BattlePreviewManager.instance.GetCrateRender();

            m_Render.texture = renderTexture;
            if (m_CardRenderer != null)
            {
                Destroy(m_CardRenderer.gameObject);
            }
            m_CardRenderer = Instantiate(cardToShow.definition.LoadDetailRender());
                      
            // Spreads models apart by card id, 20 units per id on x, with 200 on z. For example,
            // id 3 lands at (60, 0, 200).
            m_CardRenderer.transform.position = Vector3.right * 20.0f * cardToShow.id + new Vector3(0, 0, 200);
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;

            m_CardRenderer.UpdateRenderer(renderTexture);

            // Clears grayscale on this view's own material copy, so the model shows in full
            // colour.
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
        }

        /// <summary>
        /// Method for showing the reward on the CrateRewardingView
        /// we setup the components according to the kind of info we're displaying
        /// </summary>
        private void UpdateViewAccordingState()
        {
            switch (m_ViewState)
            {
                // Shows the opening renderer and hides the text, then starts the reveal that
                // matches m_Reward. A reward type outside these three leaves the view in
                // OpeningCrate.
                case CrateViewStates.OpeningCrate:
                    m_ViewTitle.gameObject.SetActive(false);
                    m_RarityLabel.gameObject.SetActive(false);
                    m_ChipsFrame.SetActive(false);
                    m_ElixirFrame.SetActive(false);

                    ShowRenderers(1);

                    switch (m_Reward)
                    {
                        case RewardType.Elixir:
                            StartCoroutine(ElixirSequence());
                            break;
                        case RewardType.Chips:                       
                            StartCoroutine(DuplicateShip());                                                   
                            break;
                        case RewardType.Spaceship:
                            StartCoroutine(NewShipSequence());
                            break;
                    }
                    break;
                                      
                // Initial state: only the tap prompt in the title and the crate renderer are
                // shown.
                case CrateViewStates.ShowingCrate:
                    m_ChipsFrame.SetActive(false);
                    m_ElixirFrame.SetActive(false);
                    m_RarityLabel.gameObject.SetActive(false);

                    m_ViewTitle.text = Language.Get("TAP");
                    m_ViewDescription.gameObject.SetActive(false);

                    ShowRenderers(0);
                    break;

                case CrateViewStates.ShowingChips:
                    m_ChipsFrame.SetActive(true);
                    m_ElixirFrame.SetActive(false);
                    m_RarityLabel.gameObject.SetActive(false);

                    ShowRenderers(2);
                    RenderChipsInfo();
                    break;

                case CrateViewStates.ShowingElixir:
                    m_ChipsFrame.SetActive(false);
                    m_ElixirFrame.SetActive(true);
                    m_RarityLabel.gameObject.SetActive(false);

                    ShowRenderers(3);
                    RenderElixirInfo();
                    break;

                // The renderer objects are hidden because the ship is drawn into the render
                // texture instead.
                case CrateViewStates.ShowingSpaceship:
                    m_ChipsFrame.SetActive(false);
                    m_ElixirFrame.SetActive(false);
                  
                    HideRenderers();
                    RenderSpaceship(m_RewardCard);
                    RenderSpaceShipInfo();

                    break;

                // Shows the ship again under a duplicate title; the rarity label stays hidden.
                case CrateViewStates.ShowingDuplicatedShip:
                    m_ChipsFrame.SetActive(false);
                    m_ElixirFrame.SetActive(false);
                    m_RarityLabel.gameObject.SetActive(false);

                    HideRenderers();
                    RenderSpaceship(m_RewardCard);
                    RenderDuplicatedShipInfo();
                    break;
            }
        }

        /// <summary>
        /// After a one-second opening beat, starts the fader's out and in coroutines together and
        /// switches to the elixir display. The next two coroutines open the same way.
        /// </summary>
        private IEnumerator ElixirSequence()
        {
            yield return new WaitForSeconds(1f);
            StartCoroutine(m_Fader.FadeOut(0.35f));
            StartCoroutine(m_Fader.FadeIn(0.35f));
            m_ViewState = CrateViewStates.ShowingElixir;
            UpdateViewAccordingState();
        }

        private IEnumerator NewShipSequence()
        {
            yield return new WaitForSeconds(1f);
            StartCoroutine(m_Fader.FadeOut(0.35f));
            StartCoroutine(m_Fader.FadeIn(0.35f));
            m_ViewState = CrateViewStates.ShowingSpaceship;
            UpdateViewAccordingState();
        }

        /// <summary>
        /// Runs in two steps. First the duplicate ship shows for 1.5 seconds, then the screen
        /// crossfades to the chips granted in its place. RenderClicked has no case for
        /// ShowingDuplicatedShip, so taps during the first step are ignored.
        /// </summary>
        private IEnumerator DuplicateShip()
        {
            yield return new WaitForSeconds(1f);
            StartCoroutine(m_Fader.FadeOut(0.35f));
            StartCoroutine(m_Fader.FadeIn(0.35f));

            m_ViewState = CrateViewStates.ShowingDuplicatedShip;
            UpdateViewAccordingState();
            
            yield return new WaitForSeconds(1.5f);

            StartCoroutine(m_Fader.FadeOut(0.35f));
            StartCoroutine(m_Fader.FadeIn(0.35f));

            m_ViewState = CrateViewStates.ShowingChips;
            UpdateViewAccordingState();
        }

        private void RenderElixirInfo()
        {
            m_ViewTitle.gameObject.SetActive(true);
            m_ViewDescription.gameObject.SetActive(true);
            m_RarityLabel.gameObject.SetActive(false);

            m_ViewTitle.text = Language.Get("CRATE_ELIXIR");
            m_ViewDescription.text = Language.Get("RECEIVED_ELIXIR_NOTE");

            // The amount must already be set; the label shows it as a plain integer.
            m_lblElixirAmount.text = m_Amount.ToString();
        }

        private void RenderChipsInfo()
        {
            m_ViewTitle.gameObject.SetActive(true);
            m_ViewDescription.gameObject.SetActive(true);
            m_RarityLabel.gameObject.SetActive(false);

            m_ViewTitle.text = Language.Get("CHIPS");
            m_ViewDescription.text = Language.Get("RECEIVED_CHIPS_NOTE");

            m_lblChipsAmount.text = m_Amount.ToString();
        }

        /// <summary>
        /// Only the title changes. The description is not touched here and stays as the previous
        /// state left it.
        /// </summary>
        private void RenderDuplicatedShipInfo()
        {
            m_ViewTitle.gameObject.SetActive(true);
            m_RarityLabel.gameObject.SetActive(false);
            m_ViewTitle.text = Language.Get("DUPLICATE_UNIT");

        }

        private void RenderSpaceShipInfo()
        {
            m_ViewTitle.gameObject.SetActive(true);
            m_ViewDescription.gameObject.SetActive(true);
            m_RarityLabel.gameObject.SetActive(true);
            
                        
            // Setting color, title, rarity and description according to the spaceship kind unlocked
            m_ViewTitle.color = BattlePreviewManager.instance.GetRarityColour(m_RewardCard.definition.rarity);
            // Localization keys are built from the card id and the numeric rarity. For example,
            // card 5 with rarity value 2 reads CARD_TITLE_5 and RARITY_2.
            m_ViewTitle.text = Language.Get("CARD_TITLE_" + m_RewardCard.id).ToUpper();
            m_RarityLabel.color = BattlePreviewManager.instance.GetRarityColour(m_RewardCard.definition.rarity);
            m_RarityLabel.text = Language.Get("RARITY_" + (int)m_RewardCard.definition.rarity);

            // Parse expands the description template before it is displayed.
            m_ViewDescription.text = Parse(Language.Get("CARD_DESC_" + m_PropertyProvider.id));
        }

        /// <summary>
        /// Handles taps on the render. From the crate it advances to the opening; on a final state
        /// it grants the reward and leaves for the collection menu. Only a new spaceship triggers
        /// SaveLoadManager.SaveAll here.
        /// </summary>
        public void RenderClicked()
        {
            switch (m_ViewState)
            {
                case CrateViewStates.OpeningCrate:
                    Debug.Log("OpeningCrate");
                    break;
                case CrateViewStates.ShowingCrate:
                    Debug.Log("ShowingCrate");
                    m_ViewState = CrateViewStates.OpeningCrate;
                    UpdateViewAccordingState();                 
                    break;
                case CrateViewStates.ShowingChips:
                    Debug.Log("ShowingChips");
                    PlayerManager.Instance.UpdatePlayerChips(m_Amount);
                    MenuManager.instance.ShowCollectionMenu();
                    break;
                case CrateViewStates.ShowingElixir:
                    Debug.Log("ShowingElixir");
                    PlayerManager.Instance.UpdatePlayerElixir(m_Amount);
                    MenuManager.instance.ShowCollectionMenu();
                    break;
                case CrateViewStates.ShowingSpaceship:
                    Debug.Log("ShowingSpaceship");
                    PlayerManager.Instance.UnlockCard(m_RewardCard.id);
                    SaveLoadManager.SaveAll();
                    MenuManager.instance.ShowCollectionMenu();
                    break;
            }
        }

        #region Description Eval
        /// <summary>
        /// Resolves one %(other:key:type) placeholder. The card is m_PropertyProvider, unless other
        /// is an integer id or names an Int property of m_PropertyProvider whose value is a card
        /// id; key is then read from that card. For %(12:range) it reads card 12's range, and for
        /// %(weapon:damage), with weapon holding 7, it reads card 7's damage.
        /// </summary>
        private string Evaluator(Match match)
        {
            Database db = DataManager.Instance.gameDatabase;
            string key = match.Groups[2].Value;
            string other = match.Groups[1].Value;
            int id = 0;
            PropertyProvider property = m_PropertyProvider;
            // Looked up even when other is empty or numeric, but only used when other does not
            // parse as an integer.
            DataProperty dataInstead = m_PropertyProvider.GetProperty(other);

            if (int.TryParse(other, out id))
            {
                property = db.GetCardDefinition(id);
            }
            else if (dataInstead != null && dataInstead.type == PropertyValueType.Int)
            {
                property = db.GetCardDefinition(dataInstead.intValue);
            }

            DataProperty data = property.GetProperty(key);
            if (data == null)
            {
                // A missing key is shown as <key> so it stands out in the text.
                return "<" + key + ">";
            }
            else if (match.Groups.Count > 3)
            {
                // With this pattern, Groups always holds four entries, so the count check passes.
                // An empty third group matches neither branch, and the raw value is returned.
                var type = match.Groups[3].Value;

                if (type == "%")
                {
                    float number = 0;
                    if (float.TryParse(data.value, out number))
                    {
                        // A percent suffix scales a fractional value, so 0.25 becomes 25. A value
                        // that fails to parse falls through to the raw text.
                        return string.Format("{0}", number * 100);
                    }
                }
                else if (type == "t")
                {
                    // The t suffix replaces the value with a localized name keyed by the property
                    // key.
                    return Language.Get("TARGET_TYPE_" + key);
                }
            }

            return data.value;
        }
        private string Parse(string txt)
        {
            // Matches %( followed by an optional word and colon, a word that may be empty, an
            // optional colon with a single character, and ). Regex.Replace calls Evaluator once
            // per match and leaves all other text as it is.
            Regex regex = new Regex(@"\%\((?:(\w*)\:)?(\w*)(?:\:(.))?\)");
            return regex.Replace(txt, Evaluator);
        }
        #endregion
    }

}
