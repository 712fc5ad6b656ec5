/*
 * Drives the frigate pop-up: it shows the name and rarity label, picks which buttons appear, and
 * renders the frigate into a texture it owns. InitFrigatePopUp must be called first, since it sets
 * the frigate and definition that RenderFrigate and the use and info buttons rely on. Closing goes
 * through MenuManager, either with no arguments from the close and Escape paths or with the
 * frigate and a use flag from the use and info buttons.
 */
namespace Interface
{
    using Core;
    using Data;
    using Game;
    using Metrics;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class FrigateReducedInfo : MonoBehaviour
    {
        [SerializeField]
        private Text m_LblCardName;

        [SerializeField]
        private Text m_LblRariry;

        [SerializeField]
        private RawImage m_FrigateRender;

        [Header("Buttons")]
        [SerializeField]
        private GameObject m_UseBtn;
        [SerializeField]
        private GameObject m_InfoBtnLeft;
        [SerializeField]
        private GameObject m_InfoBtnCentered;

        
        
        //Labels to refresh everytime the language changes
        [Header("Lbls to refresh")]
        [SerializeField]
        private Text m_LblUse;
        [SerializeField]
        private Text m_LblMoreInfoLeft;
        [SerializeField]
        private Text m_LblMoreInfoCentered;
        [SerializeField]
        private Text m_LblType;

        private Material m_Material;
        private Material m_RenderMaterial;
        private CardRenderer m_CardRenderer;
        private RenderTexture m_RenderTex;
        private FrigateData m_Frigate;
        private FrigateDefinition m_Definition;


        void Awake()
        {
            // Private material copy so the grayscale value set here does not change other images
            // sharing the asset.
            m_RenderMaterial = Instantiate(m_FrigateRender.material);
            m_FrigateRender.material = m_RenderMaterial;
        }

        /// <summary>
        /// Reloads the fixed labels from Language each time the pop-up opens, so they follow the
        /// current language.
        /// </summary>
        private void ForceLblRefresh()
        {
            m_LblUse.text = Language.Get("USE");
            m_LblMoreInfoLeft.text = m_LblMoreInfoCentered.text = Language.Get("CARD_INFO");
            m_LblType.text = Language.Get("TYPE_4");
        }

        public void InitFrigatePopUp(FrigateData frigate,bool inDeck)
        {
            m_Frigate = frigate;

            m_Definition = MenuManager.instance.GetFrigateDefinition(m_Frigate.frigateId);

            m_LblCardName.text = Language.Get("FRIGATE_" + m_Frigate.frigateId).ToUpper();

            // The rarity key uses the enum's integer value, so rarity 2 is looked up as RARITY_2.
            m_LblRariry.text = Language.Get("RARITY_" + (int)m_Definition.rarity);
            m_LblRariry.color = BattlePreviewManager.instance.GetRarityColour(m_Definition.rarity);

            // In deck mode only the centered info button shows; otherwise the use button and the
            // left info button show together.
            if(inDeck)
            {
                m_InfoBtnCentered.SetActive(true);
                m_InfoBtnLeft.SetActive(false);
                m_UseBtn.SetActive(false);
            }
            else
            {
                m_UseBtn.SetActive(true);
                m_InfoBtnLeft.SetActive(true);
                m_InfoBtnCentered.SetActive(false);
            }


            ForceLblRefresh();
            RenderFrigate();
        }



        public void RenderFrigate()
        {
            // Destroys the previous renderer and texture first, so reopening the pop-up does not
            // pile up models or render textures.
            if (m_CardRenderer)
                GameObject.Destroy(m_CardRenderer.gameObject);

            if (m_RenderTex)
                Destroy(m_RenderTex);

            RenderTexture renderTex = new RenderTexture(146, 60, 16, RenderTextureFormat.ARGB32);
            m_RenderTex = renderTex;
            renderTex.Create();
            renderTex.filterMode = FilterMode.Point;

            m_FrigateRender.texture = renderTex;

            m_CardRenderer = GameObject.Instantiate(m_Definition.LoadRender());
            // Frigate 2 lands at (40, 5000, 300); the high y keeps pop-up renderers well above the
            // card renderers at y 100, and z grows with the id.
            m_CardRenderer.transform.position = Vector3.right * 20 * m_Frigate.frigateId + new Vector3(0, 5000f, 100 * (m_Frigate.frigateId + 1));
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(renderTex);
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0);



            m_CardRenderer.UpdateRenderer(renderTex);

        }


        public void BtnCloseClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            MenuManager.instance.HideFrigateReducedInfoPopUp();

        }

        public void BtnMoreInfoPressed()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            AnalyticsHelper.instance.LogEvent("FrigateReducedView", "BtnMoreInfoPressed", string.Empty, 0L);

            // The second argument is false here and true in BtnUsePressed, the only difference
            // between the two actions besides the analytics event name.
            MenuManager.instance.HideFrigateReducedInfoPopUp(m_Frigate, false);
        }

        public void BtnUsePressed()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            AnalyticsHelper.instance.LogEvent("FrigateReducedView", "BtnUsePressed", string.Empty, 0L);

            MenuManager.instance.HideFrigateReducedInfoPopUp(m_Frigate, true);

        }

        private void ProcessBackButtonAndroid()
        {
            // Unity reports the Android back key as Escape; it closes the pop-up with no frigate,
            // like the close button but without the sound or camera effect.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                MenuManager.instance.HideFrigateReducedInfoPopUp();
            }
        }


        private void Update()
        {
            // Polled every frame while the pop-up object is active.
            ProcessBackButtonAndroid();
        }

    }
}
