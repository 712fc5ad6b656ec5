/*
 * Draws one reward slot: an amount label, a type icon for cards only, and a small 3D preview
 * rendered into a RawImage. Each Init method records the slot id, sets the label with a leading
 * plus sign, and calls one render method. Each render method destroys the previous renderer and
 * render texture, creates new ones, and places the renderer at a position derived from the slot
 * id.
 */
using UnityEngine;
using UnityEngine.UI;

using Game;
using Data;

namespace Interface
{
	public class SimplifiedRewardView : MonoBehaviour
	{
		[SerializeField]
		private Text m_LblAmount;

		[SerializeField]
		private Image m_ImgIcon;

	    [SerializeField]
	    private RawImage m_Render;

	    private Data.Card m_Card;
		private Data.CardDefinition m_Definition;

		private Material m_RenderMaterial;

		private int m_SlotId;

		private CardRenderer m_CardRenderer;
		/// <summary>
		/// Owned by this view and destroyed before each new texture is created.
		/// </summary>
		private RenderTexture m_RenderTexture;

		void Awake()
		{
			// initialize the render material
			m_RenderMaterial = Object.Instantiate(m_Render.material);
			m_Render.material = m_RenderMaterial;
		}
		
		private void UpdateMorphologySprite()
		{
			var lPreview = Core.Singleton<BattlePreviewManager>.instance;

			var lMorphology = m_Definition.GetProperty("type").intValue;

			m_ImgIcon.sprite = lPreview.GetMorphologyWhiteSprite(GetRenderTextureIndex());
		}

		/// <summary>
		/// Maps the database type value to a morphology sprite index: 0 to 1, 1 to 0, 2 to 3 and 3
		/// to 2. Any other value gives -1, which is passed straight to GetMorphologyWhiteSprite.
		/// </summary>
		private int GetRenderTextureIndex()
		{
			// we need to convert from the db index to the morphologyWhiteSprite array which respects the ICard order
			switch(m_Definition.GetProperty("type").intValue)
			{
			case 0:	return 1; // castleship index
			case 1: return 0; // superstructure index
			case 2: return 3; // flagship index
			case 3: return 2; // freighter index
			default: return -1; // invalid index
			}
		}
		#region Public methods

		/// <summary>
		/// The card definition is looked up first, because both the icon and the 3D render read it.
		/// </summary>
		public void InitRewardItemAsCard(Data.Card aCard, int anAmount, int slot)
		{	
			m_Card = aCard;
			m_Definition = Game.DataManager.Instance.gameDatabase.GetCardDefinition(m_Card.id);

			m_SlotId = slot;

			 m_LblAmount.text = "+" + anAmount.ToString();

			m_ImgIcon.gameObject.SetActive(true);
			UpdateMorphologySprite();

			RenderCardUnit();
		}

		/// <summary>
		/// Credits and gems hide the type icon and show only the amount and the render.
		/// </summary>
		public void InitRewardItemAsCredits(int anAmount, int slot)
		{
            m_SlotId = slot;
			m_LblAmount.text = "+" + anAmount.ToString();
			
			m_ImgIcon.gameObject.SetActive(false);

			RenderCredits();
		}

		public void InitRewardItemAsGems(int anAmount, int slot)
		{
			m_SlotId = slot;
			m_LblAmount.text = "+" + anAmount.ToString();
			
			m_ImgIcon.gameObject.SetActive(false);

			RenderGems();
		}
		#endregion

		#region private methods
		private void RenderCardUnit()
		{
			m_RenderMaterial = Object.Instantiate(m_Render.material);
			m_Render.material = m_RenderMaterial;

			// dispose the previous render
			if (m_CardRenderer) Destroy (m_CardRenderer.gameObject);

			if (m_RenderTexture)
				Destroy (m_RenderTexture);
			// A fresh 50x50 ARGB32 texture with a 16-bit depth buffer and point filtering.
			var lRenderTex = new RenderTexture (50, 50, 16, RenderTextureFormat.ARGB32);
			m_RenderTexture = lRenderTex;
			lRenderTex.Create ();
			lRenderTex.filterMode = FilterMode.Point;

			m_Render.texture = lRenderTex;

			m_CardRenderer = Object.Instantiate (m_Definition.LoadRender());
			// Position depends only on the slot id; for example slot 2 gives (40, 0, 0) + (200,
			// 5000, 300) = (240, 5000, 300).
			m_CardRenderer.transform.position = Vector3.right*20*m_SlotId + new Vector3(m_SlotId*100,5000f,100*(m_SlotId + 1));
			m_CardRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
			m_CardRenderer.UpdateRenderer (lRenderTex);

			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0);

			// update the renderer
			m_CardRenderer.UpdateRenderer(lRenderTex);
		}

		private void RenderCredits()
		{
			// dispose the previous render
			if (m_CardRenderer) Destroy (m_CardRenderer.gameObject);

			if (m_RenderTexture)
				Destroy (m_RenderTexture);
			var lRenderTex = new RenderTexture (50, 50, 16, RenderTextureFormat.ARGB32);
			m_RenderTexture = lRenderTex;
			lRenderTex.Create ();
			lRenderTex.filterMode = FilterMode.Point;

			m_Render.texture = lRenderTex;

			m_CardRenderer = Object.Instantiate (Utils.LoadCreditsRender(0));
			m_CardRenderer.transform.position = Vector3.right*20*m_SlotId + new Vector3(m_SlotId*100,5000f,100*(m_SlotId + 1));
			m_CardRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
			m_CardRenderer.UpdateRenderer (lRenderTex);
			// Credits and gems renders set the camera to 35 degrees, while card renders keep the
			// prefab's field of view.
			m_CardRenderer.ModifyCameraFOV(35f);

			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0);

			// update the renderer
			m_CardRenderer.UpdateRenderer(lRenderTex);
		}

		private void RenderGems()
		{
			// dispose the previous render
			if (m_CardRenderer) Destroy (m_CardRenderer.gameObject);

			if (m_RenderTexture)
				Destroy (m_RenderTexture);
			var lRenderTex = new RenderTexture (50, 50, 16, RenderTextureFormat.ARGB32);
			m_RenderTexture = lRenderTex;
			lRenderTex.Create ();
			lRenderTex.filterMode = FilterMode.Point;

			m_Render.texture = lRenderTex;

			m_CardRenderer = Object.Instantiate (Utils.LoadGemsRender(0));
			m_CardRenderer.transform.position = Vector3.right*20*m_SlotId + new Vector3(m_SlotId*100,5000f,100*(m_SlotId + 1));
			m_CardRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
			m_CardRenderer.UpdateRenderer (lRenderTex);
			m_CardRenderer.ModifyCameraFOV(35f);

			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0);

			// update the renderer
			m_CardRenderer.UpdateRenderer(lRenderTex);
		}
        #endregion
    }
}
