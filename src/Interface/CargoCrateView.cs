/*
 * Fills one store tile for a cargo crate offer. InitCargoCrateView turns the tile's slot index
 * into a crate type, price and label. It then places a model loaded from Resources into the menu
 * render area and draws it into a texture from BattlePreviewManager. A click plays feedback and
 * opens the crate detail popup with the stored type and sector.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;
using CustomTextFx;

namespace Interface {
	public class CargoCrateView : MonoBehaviour,IPointerClickHandler{

		[SerializeField]
		private Text m_LblCargoSector;
		[SerializeField]
		private Text m_LblCargoCost;

		[SerializeField]
		private RawImage m_Render;

		private Data.CrateType m_CrateType;
		private int m_CurrentSector;
		private int m_CrateId;
		private int m_Cost;
		private Material m_Material;
		private Material m_RenderMaterial;
		private CrateBoxRenderer m_CrateRenderer;

		/// <summary>
		/// Copies the render material so setting _GrayscaleAmount affects only this tile.
		/// </summary>
		void Awake(){
			m_RenderMaterial = Instantiate(m_Render.material);
			m_Render.material = m_RenderMaterial;
		}

		public void InitCargoCrateView(int currentSector, int index){
			// Crate types start two past the slot index, for example slot 0 becomes type value 2.
			// Its price is taken from crateCostInGems at the same index.
			m_CrateType = (Data.CrateType)(index+2);
			m_Cost = Game.DataManager.Instance.gameDatabase.crateCostInGems[index];
			// The sector is stored one higher and lowered again on click, so the popup gets the
			// value passed in here.
			m_CurrentSector = currentSector+1;
			m_CrateId = (int)m_CrateType;

			m_LblCargoSector.text = Language.Get("CRATE_TYPE_" + (int)m_CrateType);
			m_LblCargoCost.color = Color.white;
			m_LblCargoCost.text = m_Cost.ToString();

			if(m_CrateRenderer){
				Destroy(m_CrateRenderer.gameObject);
			}

			RenderTexture t = Core.Singleton<BattlePreviewManager>.instance.GetCargoCrateRender(index);

			m_Render.texture = t;
			m_CrateRenderer = Instantiate(LoadCrateRender((int)m_CrateId));
			// For crate id 2, the model sits at (40, 200, 200).
			m_CrateRenderer.transform.position = Vector3.right * 20 * (float)m_CrateId + new Vector3(0, m_CrateId * 100, 200);
			m_CrateRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
			m_CrateRenderer.UpdateRenderer(t);

			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0);
		}

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData){
			Core.Singleton<MenuManager>.instance.CameraArtifact();
			AudioController.Play("soundbeep");
			Core.Singleton<MenuManager>.instance.ShowStoreCrateDetailPopUp(m_CrateType, m_CurrentSector-1);
		}

		/// <summary>
		/// Loads the render prefab from Resources under the crate id.
		/// </summary>
		public CrateBoxRenderer LoadCrateRender(int id){

			return Resources.Load<CrateBoxRenderer>("Entities/Crates/Renders/" + id);
		}
	}
}
