using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Data;
using Game;

namespace Interface
{
	public class FrigateCardReducedView : MonoBehaviour, IPointerClickHandler
	{
		//Referene to the ship that is showed in this card
		private FrigateData					m_Frigate;
		private FrigateDefinition	m_Definition;

		//Visuals of the ship
		[SerializeField]
		private RawImage m_Render;
		
		[Header("Level")]
		[SerializeField]
		private Image m_LvlBackground;
		[SerializeField]
		private Image m_LblLv;
		[SerializeField]
		private Text m_LblLvlValue;

		//Private references to control some animation and gamobejct state in certain situations
		private int						m_ColorId;
		private bool					m_EnemyUnit;
		private int						m_FrigateLvl;
		private Material				m_Material;
		private Material				m_RenderMaterial;
		private CardRenderer			m_FrigateRenderer;

		#region UNITY CALLS

		//In awake we create a new instance of material so the changes in the shaders are just in this card and not the others
		//in the scene
		void Awake(){
			m_RenderMaterial = Instantiate(m_Render.material);
			m_Render.material = m_RenderMaterial;
		}

		#endregion;
		#region RENDER STUFF

		//RENDER THE FRIGATE LVL
		private void RenderFrigateLvl() {
			m_LblLv.color = Color.black;
			m_LblLvlValue.color = Color.black;
			m_LvlBackground.material = Core.Singleton<BattlePreviewManager>.instance.GetRarityMaterial(m_Definition.rarity);
			if (m_EnemyUnit){
				// An enemy's level is only shown when testWeeklyEvent is set; otherwise it shows
				// "??". Enemies use the passed frigateLvl and allies use the player level, both
				// 1-based.
				if(DataManager.Instance.gameDatabase.testWeeklyEvent){
					m_LblLvlValue.text = (m_FrigateLvl+1).ToString("00");
				}else{
					m_LblLvlValue.text = "??";
				}
			}else{
				m_LblLvlValue.text = (PlayerManager.Instance.playerLvl + 1).ToString("00");
			}
		}

		#endregion;
		#region OBJECT GENERATION

		//We use this function to show the info of the ship using the frigate data
		public void Init(FrigateData frigate, bool enemyUnit, int frigateLvl) {

			//We store the fliagte and the definition
			m_Frigate = frigate;
			m_FrigateLvl = frigateLvl;
			m_Definition = Core.Singleton<MenuManager>.instance.GetFrigateDefinition(m_Frigate.frigateId);

			//We set the correspondin IDs and color data depending on if we use a frigate as enemy or as ally
			m_ColorId = (enemyUnit) ? 0 : 1;
			m_EnemyUnit = enemyUnit;

			//Clean of previous renders of the ship
			if ( m_FrigateRenderer != null ) {
				Destroy(m_FrigateRenderer.gameObject);
			}

			//We ask for a preview size render from the battle preview manager and we assign just like the texture of the rendertexture
			//to this fligate. We also move a bit the position of the ship to a different direction depending on the id of the ship in the list
			//this is just to avoid showing equal animations in the frigates
			RenderTexture automaticRender;
			// Player and enemy frigates draw into separate preview textures from
			// BattlePreviewManager.
			if (!enemyUnit)
			{
				automaticRender = Core.Singleton<BattlePreviewManager>.instance.GetPlayerFrigatePreview();
			}
			else
			{
				automaticRender = Core.Singleton<BattlePreviewManager>.instance.GetEnemyFrigatePreview();
			}
			m_Render.texture = automaticRender;

            m_FrigateRenderer = Instantiate(m_Definition.LoadPreviewRender());

            // Each id gets a 200-unit x offset at y = 100, clear of the detail card's area near x
            // = -1000. For example, id 3 sits at (600, 100, 0).
            m_FrigateRenderer.transform.position = Vector3.right * (200 * m_Frigate.frigateId) + new Vector3(0, 100, 0);
            m_FrigateRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
			m_FrigateRenderer.UpdateRenderer(automaticRender);

			// The material copy only exists once Awake has run, so the grayscale reset is skipped
			// until then.
			if (m_RenderMaterial != null) {
				m_RenderMaterial.SetFloat("_GrayscaleAmount",0.0f);
			}


			m_FrigateRenderer.UpdateRenderer(automaticRender);
			RenderFrigateLvl();
		}

		#endregion;

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
		}
	}
}
