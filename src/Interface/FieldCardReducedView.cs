/*
 * Draws one small card tile in a field or collection grid. Init looks up the definition and the
 * elixir price for the next level, then spawns the card's render model into a render texture
 * chosen by morphology and by own or enemy side. It greys out locked own cards and then draws the
 * level badge and morphology icon. For an own card with enough units to level up, the badge arrow
 * either blinks or shows a static sprite depending on elixir. Clicking the tile stops the blink
 * and opens the card's mini info popup.
 */
using Data;
using Events;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Interface {
    public class FieldCardReducedView : MonoBehaviour, IPointerClickHandler {

        private Card m_Card;
        private CardDefinition m_Definition;
        [SerializeField] private RawImage m_Render;
        [Header( "Morphology" )]
        [SerializeField] private Image m_MorphologyIcon;
        [Header( "Level" )]
        [SerializeField] private Image m_LvlBackground;
        [SerializeField] private Image m_LblLv;
        [SerializeField] private Image m_ArrowLvlUp;
        [SerializeField] private Text m_LblLvlValue;

        private int m_ColorId;
        private bool m_EnemyUnit;
        private Material m_Material;
        private Material m_RenderMaterial;
        private CardRenderer m_CardRenderer;
        /// <summary>
        /// Fetched once from the arrow image in the first Init for an own card. Later calls reuse
        /// it because of the null check.
        /// </summary>
        private BlinkImage m_BlinkComp;
        private int m_FilteredIndex;

        /// <summary>
        /// Elixir price for the next level, taken from the database by rarity and current level.
        /// </summary>
        private int m_ElixirCost;


        //----------------------------------------
        // Unity methods
        //----------------------------------------
        void Awake() {
            m_RenderMaterial = Instantiate( m_Render.material ) as Material;
            m_Render.material = m_RenderMaterial;
        }

        //----------------------------------------
        // Visual Methods
        //----------------------------------------
        private void RenderMorphologyInfo() {
            m_MorphologyIcon.sprite = Core.Singleton<BattlePreviewManager>.instance.GetMorphologyWhiteSprite( GetRenderTextureIndex() );
            m_MorphologyIcon.color = Color.black;
        }

        private void RenderLvlInfo() {

            m_LblLv.color = Color.black;
            m_LblLvlValue.color = Color.black;

            if( m_EnemyUnit == false ) {
                // Own cards show their 1-based level, for example "03" for stored level 2. Enemy
                // levels show as "??" unless the database's testWeeklyEvent flag is set.
                m_LblLvlValue.text = ( m_Card.level + 1 ).ToString( "00" );
            } else if( Game.DataManager.Instance.gameDatabase.testWeeklyEvent ) {
                m_LblLvlValue.text = ( m_Card.level + 1 ).ToString( "00" );
            } else {
                m_LblLvlValue.text = "??";
            }

            m_LvlBackground.material = Core.Singleton<BattlePreviewManager>.instance.GetRarityMaterial( m_Definition.rarity );

            // The arrow appears only on own cards with enough units. With too little elixir it
            // shows sprite 2 without blinking. When affordable it shows sprite 0 and blinks.
            if( m_EnemyUnit == false && m_ArrowLvlUp != null ) {
                if( m_Card.EnoughUnitsForLvlUp() ) {
                    if( m_ElixirCost > Game.PlayerManager.Instance.playerElixir ) {
                        m_ArrowLvlUp.sprite = Core.Singleton<BattlePreviewManager>.instance.GetLvlArrowSprite( 2 );
                        m_ArrowLvlUp.gameObject.SetActive( true );
                        m_BlinkComp.StopBlinking( true );
                    } else {
                        m_ArrowLvlUp.sprite = Core.Singleton<BattlePreviewManager>.instance.GetLvlArrowSprite( 0 );
                        m_ArrowLvlUp.gameObject.SetActive( true );
                        m_BlinkComp.StartBlinking();
                    }
                } else {
                    m_ArrowLvlUp.gameObject.SetActive( false );
                }
            }
        }

        private int GetRenderTextureIndex() {
            // Same pair-swapping type remap as the detail panel: 0 and 1 swap, 2 and 3 swap, and
            // any other value gives -1.
            switch( m_Definition.GetProperty( "type" ).intValue ) {
                case 0:
                    return 1;
                case 1:
                    return 0;
                case 2:
                    return 3;
                case 3:
                    return 2;
            }

            return -1;
        }

        //----------------------------------------
        // Public methods
        //----------------------------------------
        public void Init( Card card, bool enemyUnit ) {
            m_Card = card;
            m_Definition = Game.DataManager.Instance.gameDatabase.GetCardDefinition( m_Card.id );
            m_ColorId = enemyUnit ? 0 : 1;
            m_EnemyUnit = enemyUnit;

            m_ElixirCost = Game.DataManager.Instance.gameDatabase.GetElixirCostForLvl( m_Definition.rarity, m_Card.level );

            if( m_EnemyUnit == false && m_ArrowLvlUp != null && m_BlinkComp == null ) {
                m_BlinkComp = m_ArrowLvlUp.GetComponent<BlinkImage>();
                m_BlinkComp.StopBlinking( true );
            }


            if( m_CardRenderer ) {
                Destroy( m_CardRenderer.gameObject );
            }

            RenderTexture rend;
            if( enemyUnit ) {
                // Enemy and own tiles draw into separate render texture sets, each indexed by the
                // remapped morphology type.
                rend = Core.Singleton<BattlePreviewManager>.instance.GetEnemyFieldCardRender( GetRenderTextureIndex() );
            } else {
                rend = Core.Singleton<BattlePreviewManager>.instance.GetFieldCardRender( GetRenderTextureIndex() );
            }

            m_Render.texture = rend;

            m_CardRenderer = Instantiate( m_Definition.LoadRender() ) as CardRenderer;
            // Tile renderers sit at x = 20 × id and z 0. For example, id 5 is placed at (100, 0,
            // 0).
            m_CardRenderer.transform.position = Vector3.right * 20.0f * m_Card.id;
            m_CardRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
            m_CardRenderer.UpdateRenderer( rend );

            float val;

            // Grayscale is 1 only for a locked own card. Enemy tiles always stay in full colour.
            if( enemyUnit ) {
                val = 0.0f;
            } else {
                val = ( ( m_Card.unlocked == true ) ? 0 : 1 );
            }

            if( m_RenderMaterial ) {
                m_RenderMaterial.SetFloat( "_GrayscaleAmount", val );
            }

            m_CardRenderer.UpdateRenderer( rend );

            RenderLvlInfo();
            RenderMorphologyInfo();
        }

        public void StopArrowAnimation() {
            if( m_EnemyUnit == false && m_ArrowLvlUp != null && m_BlinkComp != null ) {
                m_BlinkComp.StopBlinking( true );
            }
        }

        void IPointerClickHandler.OnPointerClick( PointerEventData eventData ) {
            AudioController.Play( "soundbeep" );
            Core.Singleton<MenuManager>.instance.CameraArtifact();
            // Stops the level-up blink before the popup opens. The same guard as
            // StopArrowAnimation avoids touching a missing arrow or blink component.
            if( m_EnemyUnit == false && m_ArrowLvlUp != null && m_BlinkComp != null ) {
                m_BlinkComp.StopBlinking( true );
            }

            Core.Singleton<MenuManager>.instance.ShowCardMinInfoPopUp( m_Card );
        }
    }
}
