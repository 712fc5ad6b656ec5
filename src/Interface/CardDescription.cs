/*
 * Shows a fading panel with a card's description. Show fills the labels from the card definition
 * and localized strings, expanding %(...) placeholders through Parse and Evaluator, and fades the
 * panel in; Hide fades it out. m_State stops either call from repeating itself, and m_Tween holds
 * the running fade so that the next fade can stop it. In the tutorial, a finished fade-in marks
 * the card as viewed, and the later fade-out then calls PressAndHold.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

using Prime31.ZestKit;
using Core;
using Game;

using Data;

namespace Interface
{
	public class CardDescription : MonoBehaviour 
	{
		[SerializeField] private CanvasGroup    m_CanvasGroup;

		[SerializeField] private Text           m_Title;
		[SerializeField] private Text           m_Text;
		[SerializeField] private Text           m_Level;
		[SerializeField] private Text           m_Targets;
		[SerializeField] private Text           m_TypeText;
		[SerializeField] private Image          m_TypeIcon;
		[SerializeField] private float          m_Time;
		[SerializeField] private EaseType       m_EaseIn;
		[SerializeField] private EaseType       m_EaseOut;

        [Header("Targets Info")]
		[SerializeField] private Image[]        m_TargetTypes;
        [SerializeField] private Color          m_ColorEnabled;
        [SerializeField] private Color          m_ColorDisabled;

		PropertyProvider                        m_PropertyProvider;
		ITween<float>                           m_Tween;
		TweenChain                              m_Chain;

		private int m_Type;
	    private bool m_Viewed;

	    private bool m_State;

	    /// <summary>
	    /// Resolves one %(target:param:flag) placeholder. A numeric target reads from that card
	    /// id's definition. A target naming an int property of the current card reads from the card
	    /// whose id that property holds. Otherwise the current card is used. For example,
	    /// %(12:damage) gives card 12's damage value.
	    /// </summary>
	    private string Evaluator(Match match)
		{
			Database database = PunSingleton<GameManager>.instance.database;

			string param = match.Groups[2].Value;
			string target = match.Groups[1].Value;

			int targetKey = 0;
			PropertyProvider provider = m_PropertyProvider;

			DataProperty prop = m_PropertyProvider.GetProperty( target );
			
			if(int.TryParse( target, out targetKey ))
			{
				provider = database.GetCardDefinition( targetKey );
			}
			else if(prop != null && prop.type == PropertyValueType.Int)
			{
				provider = database.GetCardDefinition( prop.intValue );
			}
			

			// An unknown property stays visible as its name in angle brackets, for example
			// <damage>.
			DataProperty targetProperty = provider.GetProperty( param );
			if(targetProperty == null)
			{
				return "<" + param + ">";
			}
			
			// Groups.Count counts every group in the pattern, so this branch runs for every match.
			// With no flag, group 3 is an empty string and the raw value is returned.
			if(match.Groups.Count > 3)
			{
				string flags = match.Groups[3].Value;

				// The % flag shows a fraction as a percentage: 0.25 becomes 25. A value that does
				// not parse as a float falls through to the raw value.
				if( flags == "%" )
				{
					float temp = 0.0f;
					if(float.TryParse( targetProperty.value, out temp  ))
					{
						return (temp * 100).ToString();
					}
				} 
				else if( flags == "t" )
				{
					// The t flag is keyed by the parameter name, not by the property's value.
					return Language.Get( "TARGET_TYPE_" + param  );
				}
			}

			return targetProperty.value;
		}

		private string Parse(string txt)
		{
			// Group 1 is the optional target before a colon, group 2 the parameter and group 3 one
			// flag character after a colon. So %(chance:%) gives an empty target, param chance and
			// flag %.
			Regex re = new Regex("\\%\\((?:(\\w*)\\:)?(\\w*)(?:\\:(.))?\\)");
			return re.Replace(txt, new MatchEvaluator(Evaluator));
		}
		
		/// <summary>
		/// A null card hides the panel instead. While a card is shown, further calls return at
		/// once, so Hide has to run before another card can appear.
		/// </summary>
		public void Show( CardView card )
		{
		    if (!card)
		    {
		        Hide();
		        return;
		    }

            if (m_State == true)
                return;

			// Stops a fade-out that is still running, so the two tweens do not both drive alpha.
			if( m_Tween != null )
				 m_Tween.stop( false, false );
            
		    // Cleared so that only a fade-in that actually completes can lead to PressAndHold.
		    m_Viewed = false;

			m_PropertyProvider = card.cardDefinition;
			m_Type = m_PropertyProvider.GetProperty("type").intValue;

			m_Text.text = Parse( Language.Get( "CARD_DESC_" + m_PropertyProvider.id ) );
			m_Title.text = Language.Get( "CARD_TITLE_" + m_PropertyProvider.id ).ToUpper();
			m_TypeText.text = Language.Get( "TYPE_" + m_Type ).ToUpper();
			m_TypeIcon.sprite = CardViewManager.instance.GetSprite( m_Type ); 
			// Levels are zero-based: level 0 shows as "01".
			m_Level.text = ( card.card.level + 1 ).ToString("00");
			m_Targets.text = Language.Get( "CARD_DESC_TARGETS_" + m_Type  ).ToUpper();
            
			m_Tween = m_CanvasGroup.ZKalphaTo( 1.0f, m_Time ).setEaseType( m_EaseIn );
            m_Tween.setCompletionHandler(tween =>
            {
                if (PlayerManager.Instance.inTutorial)
                {
                    m_Viewed = true;

                    // Each of these tutorial substeps waits for one card type, and the hands are
                    // hidden only when the shown card matches. For example, substep 9 needs a type
                    // 0 card.
                    switch (PunSingleton<GameManager>.instance.GetTutorialSubstep())
                    {
                        case (6):
                            if (m_Type == 1)
                                PunSingleton<GameManager>.instance.HideHands();
                            break;
                            
                        case (9):
                            if (m_Type == 0)
                                PunSingleton<GameManager>.instance.HideHands();
                            break;
                            
                        case (12):
                            if (m_Type == 3)
                                PunSingleton<GameManager>.instance.HideHands();
                            break;
                            
                        case (16):
                            if (m_Type == 2)
                                PunSingleton<GameManager>.instance.HideHands();
                            break;
			        }
                }
            });
			m_Tween.start();

            m_State = true;
		}


		/// <summary>
		/// Colours the five target icons for a card type. Types 0 and 1 share one pattern, and
		/// unknown types disable every icon. m_TargetTypes needs at least five entries.
		/// </summary>
		private void ConfigureTargetsAccordingType(int type)
		{
			switch( type )
			{
				case(0):
					m_TargetTypes[0].color = m_ColorEnabled;
					m_TargetTypes[1].color = m_ColorEnabled;
					m_TargetTypes[2].color = m_ColorDisabled;
					m_TargetTypes[3].color = m_ColorEnabled;
					m_TargetTypes[4].color = m_ColorEnabled;
					break;

				case(1):
					m_TargetTypes[0].color = m_ColorEnabled;
					m_TargetTypes[1].color = m_ColorEnabled;
					m_TargetTypes[2].color = m_ColorDisabled;
					m_TargetTypes[3].color = m_ColorEnabled;
					m_TargetTypes[4].color = m_ColorEnabled;
					break;

				case(2):
					m_TargetTypes[0].color = m_ColorDisabled;
					m_TargetTypes[1].color = m_ColorDisabled;
					m_TargetTypes[2].color = m_ColorDisabled;
					m_TargetTypes[3].color = m_ColorDisabled;
					m_TargetTypes[4].color = m_ColorEnabled;
					break;

				case(3):
					m_TargetTypes[0].color = m_ColorEnabled;
					m_TargetTypes[1].color = m_ColorEnabled;
					m_TargetTypes[2].color = m_ColorDisabled;
					m_TargetTypes[3].color = m_ColorEnabled;
					m_TargetTypes[4].color = m_ColorDisabled;
					break;

				default:
					m_TargetTypes[0].color = m_ColorDisabled;
					m_TargetTypes[1].color = m_ColorDisabled;
					m_TargetTypes[2].color = m_ColorDisabled;
					m_TargetTypes[3].color = m_ColorDisabled;
					m_TargetTypes[4].color = m_ColorDisabled;
					break;
			}
		}
        
		/// <summary>
		/// Does nothing while hidden. PressAndHold runs when the fade-out completes, and only if
		/// the last fade-in finished during the tutorial.
		/// </summary>
		public void Hide()
		{
            if (m_State == false)
                return;

            if( m_Tween != null )
				m_Tween.stop( false, false );

		    m_Tween = m_CanvasGroup.ZKalphaTo( 0.0f, m_Time ).setEaseType( m_EaseOut ).setCompletionHandler( Disable );
            m_Tween.setCompletionHandler(tween =>
            {
                if (m_Viewed)
                    PunSingleton<GameManager>.instance.PressAndHold(m_Type);
            });
			m_Tween.start();

            m_State = false;
		}

		private void Disable( ITween<float> tween )
		{
		}
	}
}
