/*
 * Drives the collection screen: five toggles pick either one of four field card types (positions 0
 * to 3, mapped through IndexConversion) or the frigate list (position 4). The chosen list is
 * shown, and each field type's badge counts the cards ready to level up.
 * InitContentAccordingToggle rebuilds everything from the toggles' current state, and
 * SelectorClicked handles later tab presses, using m_LastSelection to skip repeats. When the fleet
 * tutorial is not completed and the main tutorial is not running, a step-by-step tutorial is
 * shown; Update then polls its current text every frame, and ProcessCollectionTutorial shows or
 * hides markers and logs each text once, until the last text ends.
 */
namespace Interface {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine.UI;
	using Data;
	using Prime31.ZestKit;

	public class CollectionViewManager : MonoBehaviour	{

		/// <summary>
		/// Tab toggles: positions 0 to 3 are field card types and position 4 is the frigate tab, an
		/// ordering the methods below depend on.
		/// </summary>
		[SerializeField]
		private Toggle[] m_Toggles;
		[SerializeField]
		private FieldCardsCollectionFilteredView m_FieldCarsCollection;
		[SerializeField]
		private FrigateCardsCollectionView m_FrigatesCollection;

		[Header("Toggle Icons")]
		[SerializeField]
		private RectTransform[] m_TogglesIcons;
		/// <summary>
		/// Vertical shift, in anchored units, applied to the pressed toggle's icon.
		/// </summary>
		[SerializeField]
		private float m_IconOffsetWhenPressed;

		[Header("Crate Cost")]
		[SerializeField]
		private Text m_CrateCostInGems;
		[SerializeField]
		private Text m_CrateCostInCoins;
		/// <summary>
		/// One badge per field card tab, indexed by toggle position 0 to 3.
		/// </summary>
		[SerializeField]
		private BadgeView[] m_BadgesViews;

		[Header("Unlocked units")]
		[SerializeField]
		private Text m_LblUnlockedUnits;
		[SerializeField]
		private Button m_BtnBuyCrateWithCoins;
		[SerializeField]
		private Button m_BtnBuyCrateWithElixir;
		[SerializeField]
		private GameObject m_BtnCoinsMask;
		[SerializeField]
		private GameObject m_BtnGemsMask;

		[Header("Crate box info")]
		[SerializeField]
		private CrateBoxDescription m_CrateViewInfo;

		[Header("Current deck")]
		[SerializeField]
		private DeckViewManager m_DeckInfo;

		[Header("Blocked")]
		[SerializeField]
		private GameObject m_Gate;

		[Header("Commander Leo")]
		[SerializeField]
		private CollectionTutorial m_CollectionTutorial;

		[Header("CardScroll")]
		[SerializeField]
		private ScrollRect m_MyScroll;
		[SerializeField]
		private RectTransform m_CardCollection;
		[SerializeField]
		private float m_EasePosTime;
		[SerializeField]
		private float m_EasePosDelay;
		[SerializeField]
		private EaseType m_EasePosition;

		[Header("Lbs to force refresh")]
		[SerializeField]
		private Text m_LblGameDeck;
		[SerializeField]
		private Text m_LblCardCollection;
		[SerializeField]
		private Text [] m_LblCardTypes;
		[SerializeField]
		private Text m_LblLockedCards;
		[SerializeField]
		private Text m_LblLockedFrigates;
		[SerializeField]
		private Text m_LblFrigateDescription;

		/// <summary>
		/// Start and end of the card collection's tutorial tween, recorded in
		/// InitCollectionTutorial; the end is one world unit above the start on y.
		/// </summary>
		private Vector3 m_InitPos;
		private Vector3 m_FinalPos;
		/// <summary>
		/// Tween created once per tutorial start and then re-prepared by TweenCardCollectionUp and
		/// TweenCardCollectionDown.
		/// </summary>
		private ITween<Vector3> m_TweenPos;

		/// <summary>
		/// Last processed toggle position; -1 means none yet, so the first SelectorClicked always
		/// rebuilds.
		/// </summary>
		private int m_LastSelection = -1;

		private bool m_ShowCollectionTutorial;
		/// <summary>
		/// One flag per tutorial text (eleven, matching GetCollectionTutorialTexts), set once that
		/// text's metric is sent so it is logged at most once per tutorial run.
		/// </summary>
		private bool[] m_TutorialText = new bool[11] { false, false, false, false, false, false, false, false, false, false, false };
		/// <summary>
		/// Together with m_ShowCollectionTutorial this gates Update's per-frame tutorial
		/// processing.
		/// </summary>
		private bool m_ShowingTutorial;
		/// <summary>
		/// Marker flags make each marker show or hide call happen once when the text changes,
		/// rather than on every frame.
		/// </summary>
		private bool m_ShowingLvlUpMarkers;
		private bool m_ShowingMorphologyMarkers;
		private bool m_ShowingFrigateMarker;
		private bool m_ShowingDeckMarker;
		private bool m_MovingDeck;
		/// <summary>
		/// Icons' resting positions, cached on the first MoveToggleIcon call so repeated presses
		/// never accumulate offsets.
		/// </summary>
		private Vector3[] m_IconInitPos;

		// Use this for initialization
		void Start ()
		{
			// Only the four field card tabs get badges; FilterCardsByType fills the list and
			// returns its count, so an empty type keeps its badge as it was.
			for(int i = 0; i < 4; i++){
				List<Card> filteredSet = new List<Card>();
				int countFilteredSet = Game.PlayerManager.Instance.fieldCards.FilterCardsByType(filteredSet, IndexConversion(i));
				if (countFilteredSet > 0) {
					RefreshBadges(i, filteredSet);
				}
			}

			// The gate covers the screen while the main tutorial runs.
			if(Game.PlayerManager.Instance.inTutorial){
				m_Gate.SetActive(true);
			} else {
				m_Gate.SetActive(false);
			}
		}
	//---------------------------------------------------------------------------------

		private void ResetTutorialVars(){
			// Clears all fleet tutorial state and hides its panel, so InitCollectionTutorial's
			// guard passes again and every text can be logged anew.
			m_ShowCollectionTutorial = false;
			m_ShowingTutorial = false;
			m_ShowingLvlUpMarkers = false;
			m_ShowingMorphologyMarkers = false;
			m_ShowingFrigateMarker = false;
			m_ShowingDeckMarker = false;
			m_MovingDeck = false;
			m_CollectionTutorial.gameObject.SetActive(false);

			for(int i = 0; i < m_TutorialText.Length; i++){
				m_TutorialText[i] = false;
			}	
		}
	//---------------------------------------------------------------------------------

		private void TweenCardCollectionDown(){
			// Stops any run in progress, then re-prepares the same tween from the recorded start
			// to the raised end with the configured delay and ease.
			if(m_TweenPos != null){
				m_TweenPos.stop(true);
			}
			m_TweenPos.prepareForReuse(m_InitPos, m_FinalPos, m_EasePosTime);
			m_TweenPos.setDelay(m_EasePosDelay);
			m_TweenPos.setEaseType(m_EasePosition);
			m_TweenPos.start();
		}
	//---------------------------------------------------------------------------------

		private void TweenCardCollectionUp(){
			// Same steps as TweenCardCollectionDown but reversed, from the raised position back to
			// the recorded start.
			if(m_TweenPos != null){
				m_TweenPos.stop(true);
			}
			m_TweenPos.prepareForReuse(m_FinalPos, m_InitPos, m_EasePosTime);
			m_TweenPos.setDelay(m_EasePosDelay);
			m_TweenPos.setEaseType(m_EasePosition);
			m_TweenPos.start();
		}
	//---------------------------------------------------------------------------------

		private string[] GetCollectionTutorialTexts(){
			// Eleven localized texts in display order; their positions are the ids switched on in
			// ProcessCollectionTutorial and the indexes into m_TutorialText.
			return new string[] {
					Language.Get("TUT_COL_0"),
					Language.Get("TUT_COL_1"),
					Language.Get("TUT_COL_2"),
					Language.Get("TUT_COL_3"),
					Language.Get("TUT_COL_4"),
					Language.Get("TUT_COL_5"),
					Language.Get("TUT_COL_6"),
					Language.Get("TUT_COL_7"),
					Language.Get("TUT_COL_8"),
					Language.Get("TUT_COL_9"),
					Language.Get("TUT_COL_10"),
			};
		}
	//---------------------------------------------------------------------------------

		private void CheckIfWeMustShowFleetTutorial(){
			// The fleet tutorial runs only for players who have not completed it.
			m_ShowCollectionTutorial = !Game.PlayerManager.Instance.completedFleetTutorial;  
			if(m_ShowCollectionTutorial){
				InitCollectionTutorial();
			}
		}
	//---------------------------------------------------------------------------------

		private void SendTutorialMetrics(int tutorialSubStep){
			// Example: sub-step 0 logs the label TEXT_1 once, and later frames showing the same
			// text send nothing.
			if(!m_TutorialText[tutorialSubStep]){
				m_TutorialText[tutorialSubStep] = true;
				Metrics.AnalyticsHelper.instance.LogEvent(Metrics.AnalyticsHelper.EventCategories.TUTORIAL.ToString(), "COLLECTION", "TEXT_" + (tutorialSubStep+1), 0);
			}
		}
	//---------------------------------------------------------------------------------

		private void InitCollectionTutorial(){
			// Guard keeps the panel, position snapshot and tween from being set up twice.
			if(!m_ShowingTutorial){
				m_CollectionTutorial.gameObject.SetActive(true);
				m_CollectionTutorial.Show(0f, 1f, GetCollectionTutorialTexts(), Language.Get("INSTRUCTOR"), null);
				// Position is sampled here, so the tween's endpoints depend on where the
				// collection sits when the tutorial starts.
				m_InitPos = m_CardCollection.position;
				m_FinalPos = m_InitPos + new Vector3(0f, 1f, 0f);
				// Recycling is turned off so this instance stays usable for the later
				// prepareForReuse calls.
				m_TweenPos = m_CardCollection.ZKpositionTo(m_FinalPos, m_EasePosTime).setRecycleTween(false);
				m_ShowingTutorial = true;
				// Tabs stay blocked until CollectionTutorialCompleted re-enables them.
				MenuManager.instance.BlockTabNavigation();
			}
		}
	//---------------------------------------------------------------------------------

		private void ProcessCollectionTutorial(){
			// Runs every frame while the tutorial shows; each case logs its text once and uses the
			// marker flags so markers change only on the first frame of a text.
			int textId = m_CollectionTutorial.currentTextId;
			switch(textId){
				case 0:
					SendTutorialMetrics(textId);
				 	break;
				case 1:
					{
						SendTutorialMetrics(textId);
						if(!m_ShowingDeckMarker){
							m_ShowingDeckMarker = true;
							m_CollectionTutorial.ShowDeckMarker();
						}
					}
				 	break;
				case 2:
					{
						SendTutorialMetrics(textId);
						if(!m_ShowingMorphologyMarkers){
							m_ShowingMorphologyMarkers = true;
							// The deck marker shown at text 1 is swapped for the morphology
							// markers.
							m_ShowingDeckMarker = false;
							m_CollectionTutorial.HideDeckMarker();
							m_CollectionTutorial.ShowDeckMorphology();
						}
					}
				 	break;
				case 3:
					{
						SendTutorialMetrics(textId);
					}
					break;
				case 4:
					{
						SendTutorialMetrics(textId);
						if(m_ShowingMorphologyMarkers){
							m_ShowingMorphologyMarkers = false;
							m_CollectionTutorial.HideDeckMorphology();
						}
						if(!m_ShowingLvlUpMarkers){
							m_ShowingLvlUpMarkers = true;
							// Upgrade markers go only on the four deck slots whose card can be
							// upgraded now.
							for(int i = 0; i < 4; i++){
								if(m_DeckInfo.CanUpgradeCardDeck(i)){
									m_CollectionTutorial.ShowUpgradeMarkerOfCard(i);
								}
							}
						}
					}
				 	break;
				case 5:
					{
						SendTutorialMetrics(textId);
					}
				 	break;
				case 6:
					{
						SendTutorialMetrics(textId);
						// Upgrade markers shown at text 4 are removed here.
						if(m_ShowingLvlUpMarkers){
							m_ShowingLvlUpMarkers = false;
							m_CollectionTutorial.HideUpgradeMarkers();
						}
					}
					break;
				case 7:
					{
						SendTutorialMetrics(textId);
					}
				 	break;
				case 8:
					SendTutorialMetrics(textId);
				 	break;
				case 9:
					SendTutorialMetrics(textId);
				 	break;
				case 10:
					{
						SendTutorialMetrics(textId);
						if(!m_ShowingFrigateMarker){
							m_ShowingFrigateMarker = true;
							m_CollectionTutorial.ShowCruiserMarker();
						}
						// On the last text, once the tutorial reports it is hiding, the cruiser
						// marker is cleared and completion is recorded.
						if(m_CollectionTutorial.hiding){
							if(m_ShowingFrigateMarker){
								m_ShowingFrigateMarker = false;
								m_CollectionTutorial.HideCruiserMarker();
							}
							CollectionTutorialCompleted();
						}
					}
				 	break;
			}
		}
	//---------------------------------------------------------------------------------

		private void CollectionTutorialCompleted(){
			// Clearing both flags stops Update from processing; completion is stored in
			// PlayerManager, so CheckIfWeMustShowFleetTutorial skips the tutorial next time.
			m_ShowingTutorial = false;
			m_ShowCollectionTutorial = false;
			m_CollectionTutorial.gameObject.SetActive(false);
			MenuManager.instance.EnableTabNavigation();
			Game.PlayerManager.Instance.FleetTutorialCompleted();
		}
	//---------------------------------------------------------------------------------

		IEnumerator ScrollRectAnimation(float time, float initValue, float endValue){
			// Coroutine that sets the scroll view's vertical position each frame by lerping from
			// initValue toward endValue by elapsed/time; with time 1, 0 to 1, after 0.5 s the
			// position is 0.5.
			float animationTime = 0;
			float startingValue = initValue;
			
			Debug.Log("ScrollRectAnimation");
			while(animationTime < time){
				float scrollRectNormalizedPos = Mathf.Lerp(startingValue, endValue, animationTime / time);
				Debug.Log("scrollRectNormalizedPos : " + scrollRectNormalizedPos);
				// Canvases are refreshed before each write so the scroll content's layout is
				// current when the position is set.
				Canvas.ForceUpdateCanvases();
				m_MyScroll.verticalNormalizedPosition = scrollRectNormalizedPos;
				animationTime += Time.deltaTime;
				yield return null;
			}
		}
	//---------------------------------------------------------------------------------

		public void RefreshDeckView(){
			// The deck view is optional here; without it the call does nothing.
			if(m_DeckInfo != null){
				m_DeckInfo.RefreshDeck();
			}
		}
	//---------------------------------------------------------------------------------

		public void MoveToggleIcon(int toggleId){
			// The first call snapshots the five icons' resting positions.
			if(m_IconInitPos == null){
				m_IconInitPos = new Vector3[5];
				for(int i = 0; i < 5; i++){
					m_IconInitPos[i] = m_TogglesIcons[i].anchoredPosition3D;
				}
			}
			// Example: offset 8 and toggleId 2 raise icon 2 by 8 on y and reset the other four;
			// any id outside 0 to 4 leaves all five at rest.
			for(int i = 0; i < 5; i++){
				if(i == toggleId){
					m_TogglesIcons[i].anchoredPosition3D = m_IconInitPos[i] + new Vector3(0, m_IconOffsetWhenPressed, 0f);
				} else {
					m_TogglesIcons[i].anchoredPosition3D = m_IconInitPos[i];
				}
			}
		}
	//---------------------------------------------------------------------------------

		public void InitContentAccordingToggle() {

			// Fonts are refreshed before any view is rebuilt, and labels are rewritten at the end
			// by ForceRefreshLabels.
			Language.FontRefresh();
			m_DeckInfo.InitDeckView();
			for (int i = 0; i < m_Toggles.Length; i++) {
				// The selected tab gets its list built (field cards sorted first); unselected
				// field tabs only refresh their badge.
				if (m_Toggles[i].isOn) {
					MoveToggleIcon(i);
					if (i == 4) {
						m_FieldCarsCollection.gameObject.SetActive(false);
						m_FrigatesCollection.gameObject.SetActive(true);
						m_FrigatesCollection.InitFrigateCollection();
					}else{
						m_FieldCarsCollection.gameObject.SetActive(true);
						m_FrigatesCollection.gameObject.SetActive(false);

						List<Card> filteredSet = new List<Card>();
						int countFilteredSet = Game.PlayerManager.Instance.fieldCards.FilterCardsByType(filteredSet, IndexConversion(i));
						if (countFilteredSet > 0) {
							filteredSet.Sort();
							m_FieldCarsCollection.InitFilteredCardCollection(filteredSet, IndexConversion(i));
							RefreshBadges(i, filteredSet);
						}
					}
				} else {
					if(i != 4){
						List<Card> filteredSet = new List<Card>();
						int countFilteredSet = Game.PlayerManager.Instance.fieldCards.FilterCardsByType(filteredSet, IndexConversion(i));
						if (countFilteredSet > 0) {
							RefreshBadges(i, filteredSet);
						}
					}
				}
			}

			RefreshBtnState();
			if(Game.PlayerManager.Instance.inTutorial){
				m_Gate.SetActive(true);
			} else {
				m_Gate.SetActive(false);
			}
			// Tutorial state is reset before the check, so a fresh run starts each time the
			// content is initialised; the check is skipped while the main tutorial runs.
			ResetTutorialVars();
			if(!Game.PlayerManager.Instance.inTutorial){
				CheckIfWeMustShowFleetTutorial();
			}
			ForceRefreshLabels();
		}
	//---------------------------------------------------------------------------------

		private void ForceRefreshLabels(){
			m_LblGameDeck.text = Language.Get("GAME_DECK");
			m_LblCardCollection.text = Language.Get("CARD_COLLECTION");
			for(  int i = 0; i < m_LblCardTypes.Length; ++i )
			{
				// Card type labels are keyed by their own position, TYPE_0 upward, not by
				// IndexConversion.
				m_LblCardTypes[i].text = Language.Get( "TYPE_" + i );
			}
			m_LblLockedCards.text = Language.Get("LOCKED");
			m_LblLockedFrigates.text = Language.Get("LOCKED_FRIGATES");
			m_LblFrigateDescription.text = Language.Get("DEFINITION_FRIGATES");
		}
	//---------------------------------------------------------------------------------

		private void RefreshBadges(int index, List<Card> filteredSet){
			// The badge counts cards that are unlocked, have enough units to level up and are
			// below max level; of three cards with one locked, one maxed and one ready, it shows
			// 1.
			int badgeCount = 0;
			for (int j = 0; j < filteredSet.Count; j++) {
				if(filteredSet[j].unlocked && filteredSet[j].EnoughUnitsForLvlUp() && !filteredSet[j].MaxLevelReached()){
					badgeCount++;
				}
			}
			m_BadgesViews[index].InitBadge(badgeCount, false);
		}
	//---------------------------------------------------------------------------------

		private void RefreshBtnState() {}
	//---------------------------------------------------------------------------------

		public void SelectorClicked(int selectorId) {
			AudioController.Play ("soundbeep");
			MenuManager.instance.CameraArtifact();
			// The label key uses the converted type value; on the frigate tab IndexConversion
			// yields -1, so the key becomes TYPE_-1.
			Metrics.AnalyticsHelper.instance.LogEvent("CollectionView", "SelectorClicked", Language.Get("TYPE_"+IndexConversion(selectorId)), selectorId);
			// Re-clicking the current tab skips the rebuild, but the deck view below is still
			// reinitialised.
			if (m_LastSelection != selectorId) {
				MoveToggleIcon(selectorId);
				// Leaving the frigate tab clears what it rendered.
				if (m_LastSelection == 4){
					MenuManager.instance.CleanRenders();
				}
				
				m_DeckInfo.InitDeckView();

				m_LastSelection = selectorId;
				// Content switches only when the clicked toggle is on.
				if (m_Toggles [selectorId].isOn) {

					switch (selectorId) {
						case 0:
						case 1:
						case 2:
						case 3:
							Metrics.AnalyticsHelper.instance.LogScreen("Collection - " + Language.Get("TYPE_"+IndexConversion(selectorId)));
							m_FieldCarsCollection.gameObject.SetActive(true);
							m_FrigatesCollection.gameObject.SetActive(false);

							List<Card> filteredSet = new List<Card>();
							int countFilteredSet = Game.PlayerManager.Instance.fieldCards.FilterCardsByType(filteredSet, IndexConversion(selectorId));
							if (countFilteredSet > 0) {
								m_FieldCarsCollection.InitFilteredCardCollection(filteredSet, IndexConversion(selectorId));
							}
							// The badge refreshes even for an empty list, giving a count of zero.
							RefreshBadges(selectorId, filteredSet);
							break;
						case 4:
							Metrics.AnalyticsHelper.instance.LogScreen("Collection - " + "Frigate");
							MenuManager.instance.CleanRenders();
							m_FieldCarsCollection.gameObject.SetActive(false);
							m_FrigatesCollection.gameObject.SetActive(true);
							m_FrigatesCollection.InitFrigateCollection();
							break;
					}
				}
			}

			m_DeckInfo.InitDeckView();
			RefreshBtnState();
		}
	//---------------------------------------------------------------------------------

		private int IndexConversion(int selectorId){
			// Maps toggle positions 0 to 3 to field card type values; every other position,
			// including the frigate tab 4, returns -1.
			switch(selectorId){
				case 0:
					return (int) FieldCardData.FieldCardTypes.INFANTRY;
				case 1:
					return (int) FieldCardData.FieldCardTypes.SOLDIER;
				case 2:
					return (int) FieldCardData.FieldCardTypes.TANK;
				case 3:
					return (int) FieldCardData.FieldCardTypes.ARTILLERY;

			}
			return -1;
		}
	//---------------------------------------------------------------------------------

		public void CrateBoxClicked() {
			MenuManager.instance.ShowWarningMessage("YOU NEED TO BUY A CRATE FIRST");
		}
	//---------------------------------------------------------------------------------

		public void ShowCrateInfo(){
			m_CrateViewInfo.Show();
		}
	//---------------------------------------------------------------------------------

		public void HideCrateInfo(){
			m_CrateViewInfo.Hide();
		}
	//---------------------------------------------------------------------------------

		public void CoinsMaskClicked(){
			AudioController.Play("errorBeep");
			MenuManager.instance.ShowWarningMessage(Language.Get("NOT_ENOUGH_COINS"));
		}
	//---------------------------------------------------------------------------------

		public void GemsMaskClicked(){
			AudioController.Play("errorBeep");
			MenuManager.instance.ShowWarningMessage(Language.Get("NOT_ENOUGH_GEMS"));
		}
	//---------------------------------------------------------------------------------

		void Update () {
			// Tutorial processing runs only while both flags are set; CollectionTutorialCompleted
			// clears them.
			if(m_ShowCollectionTutorial && m_ShowingTutorial){
				ProcessCollectionTutorial();
			}
		}
	//---------------------------------------------------------------------------------
	}
}
