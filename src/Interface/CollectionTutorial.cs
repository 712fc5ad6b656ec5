using UnityEngine;
using UnityEngine.UI;
using Photon;
using CustomTextFx;
using Prime31.ZestKit;


namespace Interface{
    /// <summary>
    /// A paged narrator. The first FinishCurrentSheet call completes the typing of a page, and the
    /// next call moves to the following page. After the last page the panel is hidden.
    /// </summary>
    public class CollectionTutorial : MonoBehaviour {
    
		[SerializeField]
		private CanvasGroup m_Group;

		[SerializeField]
		private float m_EaseInTime;
		[SerializeField]
		private EaseType m_EaseIn;

		[SerializeField]
		private float m_EaseOutTime;
		[SerializeField]
		private EaseType m_EaseOut;

		[Header("Text stuff")]
		[SerializeField]
		private Text m_NarrativeTitle;
		[SerializeField]
		private Typewriter m_Text;

		[Header("Character Animations")]
		[SerializeField]
		private SpriteAnimation m_EyesAnimation;
		[SerializeField]
		private SpriteAnimation m_MouthAnimation;

		[Header("Arrow")]
		[SerializeField]
		private GameObject m_Arrow;

		[Header("Upgrade Markers")]
		[SerializeField]
		private GameObject[] m_UpgradeMarkers;

		[Header("Morphology Markers")]
		[SerializeField]
		private GameObject m_MorphologyMarker;

		[Header("Cruiser marker")]
		[SerializeField]
		private GameObject m_CruiserMarker;

		[Header("Deck marker")]
		[SerializeField]
		private GameObject m_DeckMarker;

		private bool m_Show;
		private bool m_Hiding;
		private float m_Time;
		private bool m_ExtraTimeToRead;

		private ITween<float> m_TweenIn;
		private ITween<float> m_TweenOut;

		private string[] m_NarrativeTexts;
		private int m_NTexts;
		private int m_CurrentTextId;

		private int[] m_ForceStopAtPage;
		private int m_NForcedStops;
		private int m_CurrentStop= -1;

		private float m_TimePage;
		private float m_ExtraTime;
		private bool m_CurrentSheetForced;

		public int currentTextId { get {return m_CurrentTextId;}}
		public bool hiding {   get {return m_Hiding;}}

		void Awake(){
			// Opacity is zero at the beginning
			ResetAlpha();

			// Create tweens
			m_TweenIn = m_Group.ZKalphaTo(1, m_EaseInTime).setRecycleTween(false);
			// Tweens are kept out of the pool so they can be reused with prepareForReuse.
			// OnDestroy recycles them.
			m_TweenOut = m_Group.ZKalphaTo(0, m_EaseOutTime).setRecycleTween(false);
		}

		void ResetAlpha(){
			m_Group.alpha = 0;
		}

		/// <summary>
		/// A null texts keeps the previous pages. A null forcedStopPages sets m_NForcedStops to -1,
		/// which means there are no forced stops. Stop values are page indices compared with
		/// currentTextId.
		/// </summary>
		public void Show(float time, float delay, string[] texts, string title, int[] forcedStopPages = null){
		
			// Remove any tween, if any
			if(m_TweenIn != null){
				m_TweenIn.stop(true, false);
			}
			if(m_TweenOut != null){
				m_TweenOut.stop(true, false);
			}

			// Texts for the tutorial
			if(texts != null){
				m_NarrativeTexts = texts;
				m_NTexts = texts.Length;
				m_CurrentTextId = 0;
				
				// When texts is passed it must hold at least one page, since index 0 is read here.
				m_Text.SetTypeWriterText(m_NarrativeTexts[m_CurrentTextId]);
			}

			// Forced stop pages array
			if(forcedStopPages != null){
				m_ForceStopAtPage = forcedStopPages;
				m_NForcedStops = forcedStopPages.Length;

				m_CurrentStop = 0;
			}else{
				m_NForcedStops = -1;
			}

			// Turn off every marker of the cards
			HideUpgradeMarkers();
			HideDeckMorphology();

			// Turn off cruiser and deck markers
			HideCruiserMarker();
			HideDeckMarker();

			// Property to control when to hide the tutorial
			m_Hiding = false;

			// Init tweens
			m_TweenIn.prepareForReuse(m_Group.alpha, 1, m_EaseInTime);
			m_TweenIn.setDelay(delay);
			m_TweenIn.setEaseType(m_EaseIn);
			// Pages only start typing after the fade-in completes.
			m_TweenIn.setCompletionHandler(t =>{
			
				// Start the pages animation once the intro finishes
				InitTextAnimation();
			});
			m_TweenIn.start();
		}

		/// <summary>
		/// Resets the per-page flags so that Update and FinishCurrentSheet treat the new page as
		/// unfinished.
		/// </summary>
		void InitTextAnimation(){

			// Clean time variables
			m_TimePage = 0.0f;
			m_ExtraTime = 0.0f;

			m_CurrentSheetForced = false;
			m_ExtraTimeToRead = false;

			m_Arrow.SetActive(true);

			m_MouthAnimation.PlayAnimation();
			m_Text.PlayTextAnimation();
		}

		void Hide(float delay){

			// There can't be any tween
			if(m_TweenIn != null){
				m_TweenIn.stop(true, false);
			}
			if(m_TweenOut != null){
				m_TweenOut.stop(true, false);
			}

			// The fade-out starts from the current alpha, whatever tween was stopped above.
			m_TweenOut.prepareForReuse(m_Group.alpha, 0, m_EaseOutTime);
			m_TweenOut.setDelay(delay);
			m_TweenOut.setEaseType(m_EaseOut);

			m_TweenOut.start();
		}

		/*  Marker Functions */

		// Show upgrade marker in an specific card
		public void ShowUpgradeMarkerOfCard(int cardIndex){
			// cardIndex must be within the m_UpgradeMarkers range.
			m_UpgradeMarkers[cardIndex].SetActive(true);
		}

		// Hide every upgrade marker
		public void HideUpgradeMarkers(){

			// This loop always touches 4 entries, so m_UpgradeMarkers needs at least 4 elements.
			for(int i = 0;i < 4;i++){
				m_UpgradeMarkers[i].SetActive(false);
			}
		}

		// Show the morphology marker
		public void ShowDeckMorphology(){
			m_MorphologyMarker.SetActive(true);
		}

		// Hide the morphology marker
		public void HideDeckMorphology(){
			m_MorphologyMarker.SetActive(false);
		}

		// Show the cruiser marker
		public void ShowCruiserMarker(){
			m_CruiserMarker.SetActive(true);
		}

		// Hide the cruiser marker
		public void HideCruiserMarker(){
			m_CruiserMarker.SetActive(false);
		}

		// Show deck marker
		public void ShowDeckMarker(){
			m_DeckMarker.SetActive(true);
		}

		// Hide deck marker
		public void HideDeckMarker(){
			m_DeckMarker.SetActive(false);
		}

		// Change the next text without forcing the current text
		public bool ChangeTheNextText(){
			// Returns false on the last page so the caller can hide the panel instead.
			if(m_CurrentTextId < m_NTexts - 1){

				m_CurrentTextId ++;
				m_Text.SetTypeWriterText(m_NarrativeTexts[m_CurrentTextId]);

				InitTextAnimation();

				return true;
			}

			return false;
		}

		// Update text to show once the player has clicked or after a timer
		public void UpdateTextToShow(){

			// The stop index moves forward once the page passes the current stop, but never past
			// the last stop. For example, with stops {2, 5} it stays on 5 once it reaches it.
			if(m_CurrentTextId < m_NTexts - 1){

				m_CurrentTextId ++;
				m_Text.SetTypeWriterText(m_NarrativeTexts[m_CurrentTextId]);
				InitTextAnimation();

				// Update forced stop page if it exists
				if(m_NForcedStops != -1){
					if(m_CurrentStop < m_NForcedStops - 1 && m_CurrentTextId > m_ForceStopAtPage[m_CurrentStop]){
						m_CurrentStop ++;
					}
				}				
			}
		}

		/// <summary>
		/// If the page is still typing, this only completes it. If the page is already complete, it
		/// moves to the next page, or hides the panel on the last one.
		/// </summary>
		public void FinishCurrentSheet(){

			// If we didn't forced the text, then we have to force it and not change the text
			if(!m_CurrentSheetForced){

				m_CurrentSheetForced = true;
				m_Text.ForceFinish();
				m_MouthAnimation.StopAnimation();

				// If current text is a forced stop, then deactivate arrow because player can't interact with the screen
				if(m_NForcedStops != -1){
					// On a forced stop page the arrow is hidden, so the player is not prompted to
					// tap.
					if(currentTextId == m_ForceStopAtPage[m_CurrentStop]){
						m_Arrow.SetActive(false);
					}
				}
			}
			else{
				if(m_NForcedStops != -1){ 
					if(currentTextId != m_ForceStopAtPage[m_CurrentStop]){
						if(!ChangeTheNextText()){
							if(!m_Hiding){
								m_Hiding = true;
								// Hiding sets alpha directly without the fade-out tween, and
								// m_Hiding stays true until the next Show.
								m_Group.alpha = 0;
							}
						}
					}
					else{
						if(!ChangeTheNextText()){
							if(!m_Hiding){
								m_Hiding = true;
								m_Group.alpha = 0;
							}
						}
					}
				}else{
					if(!ChangeTheNextText()){
						if(!m_Hiding){
							m_Hiding = true;
							m_Group.alpha = 0;
						}
					}
				} 
			}
		}

		public bool CurrentSheetFinished(){

			return m_Text.FinishWriting();
		}
        // Remove tween data
        void OnDisable(){
        
            // Remove any tween, if any
			if(m_TweenIn != null){
				m_TweenIn.stop(true, false);
			}
			if(m_TweenOut != null){
				m_TweenOut.stop(true, false);
			}

        }

        void OnDestroy(){

            // The tweens were created with recycling off, so they are returned to the pool here.
            m_TweenIn.recycleSelf();
            m_TweenOut.recycleSelf();
        }
        
		void Update(){

			// When typing finishes on its own, the sheet is marked as forced, so the next
			// FinishCurrentSheet call advances instead of finishing the page again.
			if(!m_CurrentSheetForced && m_Text.FinishWriting() && !m_ExtraTimeToRead){
				m_CurrentSheetForced = true;
				m_MouthAnimation.StopAnimation();
				
				m_ExtraTimeToRead = true;

				// If current text is a forced stop, then deactivate arrow because player can't interact with the screen
				if(m_NForcedStops != -1){
					if(currentTextId == m_ForceStopAtPage[m_CurrentStop]){
						m_Arrow.SetActive(false);
					}
				}
			}
		}
    }
}
