/*
 * Small card-info popup. InitCardMinInfo loads the card's definition and fills the name, rarity,
 * description, type and type icon. RenderCard then draws the card's detail model into a new render
 * texture shown by a RawImage. Both the close button and the Escape key hide the popup through
 * MenuManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
    using Core;
    using Game;

    public class CardMinInfo : MonoBehaviour
    {
        [SerializeField] private Text m_LblCardName, m_LblRariry, m_CardDescription, m_LblType;

        [SerializeField] private Image m_CardMorphologyIcon;
        [SerializeField] private RawImage m_CardRender;

        private Data.Card m_Card;
        private Data.CardDefinition m_Definition;

        private Material m_Material;

        private Material m_RenderMaterial;
        private CardRenderer m_CardRenderer;
        private RenderTexture m_RenderTexture;

        /// <summary>
        /// Copies the RawImage material so that setting _GrayscaleAmount changes only this popup.
        /// </summary>
        void Awake()
        {
            m_RenderMaterial = Instantiate(m_CardRender.material);
            m_CardRender.material = m_RenderMaterial;
        }

        // Use this for initialization
        void Start () 
        {
            
        }
        
        /// <summary>
        /// Must run before RenderCard, which reads m_Card and m_Definition.
        /// </summary>
        public void InitCardMinInfo(Data.Card aCard)
        {
            this.m_Card = aCard;
            m_Definition = DataManager.Instance.gameDatabase.GetCardDefinition(m_Card.id);

            m_LblCardName.text = Language.Get("CARD_TITLE_" + m_Card.id).ToUpper();
            m_LblRariry.text = Language.Get("RARITY_" + (int)m_Definition.rarity);
            m_LblRariry.color = BattlePreviewManager.instance.GetRarityColour(m_Definition.rarity);
            m_CardDescription.text = m_CardDescription.text = Utils.Parse(Language.Get("CARD_DESC_" + m_Definition.id), m_Definition);
            var type = m_Definition.GetProperty("type").intValue;
            m_LblType.text = Language.Get("TYPE_" + type);
            var bpManager = BattlePreviewManager.instance;
            // The icon index comes from GetRenderTextureIndex's mapping of the card type, not from
            // the type value itself.
            m_CardMorphologyIcon.sprite = bpManager.GetBigMorphologySprite(GetRenderTextureIndex()); 
            RenderCard();
        }

        /// <summary>
        /// Destroys the previous renderer object and render texture first, so repeated calls do not
        /// stack up models or textures.
        /// </summary>
        public void RenderCard()
        {
			if(m_CardRenderer)
				Destroy( ( m_CardRenderer ).gameObject );
            
			// A new render texture each call; the previous one made here is destroyed first.
			if(m_RenderTexture)
				Destroy( m_RenderTexture );
			RenderTexture renderTexture = new RenderTexture( 200, 160, 16, RenderTextureFormat.ARGB32 );
			renderTexture.Create();
			m_RenderTexture = renderTexture;

			renderTexture.filterMode = FilterMode.Point;

			m_CardRender.texture = renderTexture;
			m_CardRenderer = Instantiate( m_Definition.LoadDetailRender() );
			// Gives each card id its own spot high above the scene: id 3 goes to (60, 5000, 400).
			m_CardRenderer.transform.position = ( Vector3.right * 20.0f * (float)m_Card.id ) + new Vector3( 0.0f,  5000.0f, ( 100 * (m_Card.id + 1 ) ) );
			m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
			m_CardRenderer.UpdateRenderer( renderTexture );
            
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0.0f);
            m_CardRenderer.UpdateRenderer( renderTexture );
        }

        public void BtnCloseClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            MenuManager.instance.HideCardMinInfoPopUp();
        }

        /// <summary>
        /// Maps the card type to a sprite index, swapping 0 with 1 and 2 with 3; any other type
        /// gives -1.
        /// </summary>
        private int GetRenderTextureIndex()
        {
            int type = m_Definition.GetProperty("type").intValue;
            switch (type)
            {
                case 0: return 1;
                case 1: return 0;
                case 2: return 3;
                case 3: return 2;
                default: return -1;
            }
        }

        void Update()
        {
            ProcessBackButtonAndroid();
        }

        /// <summary>
        /// Unity reports the Android back key as Escape, so back also closes the popup, without the
        /// close button's sound.
        /// </summary>
        private void ProcessBackButtonAndroid()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                MenuManager.instance.HideCardMinInfoPopUp();
            }
        }
    }
}
