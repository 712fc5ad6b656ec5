/*
 * Shows one spice store pack. InitSpiceView reads the pack's label, unit count and price by pack
 * id, fills the labels and renders a spice model into a fresh render texture. OfferClicked passes
 * the same values to MenuManager's purchase popup. The RawImage material is copied in Awake so
 * grayscale changes stay local to this view.
 */
using System;
using UnityEngine;
using Data;
using Game;
using UnityEngine.UI;

namespace Interface
{
	public class SpiceStoreView : MonoBehaviour
	{
		[SerializeField]
		private Text m_LblSpicePack;
		[SerializeField]
		private Text m_LblSpiceUnits;
		[SerializeField]
		private Text m_LblSpiceCost;
		[SerializeField]
		private RawImage m_SpiceRender;
		
		private int m_SpicePackId;
		private int m_SpiceUnits;
		private int m_SpicePackPrice;

		private Material m_Material;
		private Material m_RenderMaterial;
		
		private CrateBoxRenderer m_SpiceRenderer;
		private RenderTexture m_RenderTexture;

		private void Awake()
		{
			m_RenderMaterial = GameObject.Instantiate<Material>(m_SpiceRender.material);
			m_SpiceRender.material = m_RenderMaterial;
		}

		public void InitSpiceView(int packId)
		{
			m_SpicePackId = packId;
			// The label key is ELIXIR_CARDS_ plus the pack id, shown in upper case; the same id
			// indexes both database arrays, so it must be within their bounds.
			m_LblSpicePack.text = Language.Get("ELIXIR_CARDS_" + m_SpicePackId).ToUpper();
			m_SpiceUnits = Game.DataManager.Instance.gameDatabase.spiceStoreUnits[m_SpicePackId];
			m_SpicePackPrice = Game.DataManager.Instance.gameDatabase.spiceStorePrice[m_SpicePackId];

			m_LblSpiceUnits.text = "X"+m_SpiceUnits.ToString();
			m_LblSpiceCost.text = m_SpicePackPrice.ToString();
			RenderSpice();
		}

		public void RenderSpice()
		{
			if (m_SpiceRenderer)
			{
				GameObject.Destroy(m_SpiceRenderer.gameObject);
			}

			// Each call drops the previous model and texture before creating new ones, so calling
			// RenderSpice again does not pile them up.
			if (m_RenderTexture)
				Destroy(m_RenderTexture);
			RenderTexture spiceRender = new RenderTexture(70, 72, 16, RenderTextureFormat.ARGB32);
			m_RenderTexture = spiceRender;
			spiceRender.Create();
			spiceRender.filterMode = FilterMode.Point;
			m_SpiceRender.texture = spiceRender;

			m_SpiceRenderer = GameObject.Instantiate<CrateBoxRenderer>(Utils.LoadSpiceRender());
			// Packs are spread along x and z at a fixed y of -2000: pack 1 goes to (20, -2000,
			// 400).
			m_SpiceRenderer.transform.position = Vector3.right * 20.0f * m_SpicePackId + 
				new Vector3(0, -2000, (m_SpicePackId + 1) * 200);
			m_SpiceRenderer.transform.parent = MenuManager.instance.renders.transform;
			
			m_SpiceRenderer.UpdateRenderer(spiceRender);
			
			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0.0f);
			m_SpiceRenderer.UpdateRenderer(spiceRender);
		}

		public void OfferClicked()
		{
			MenuManager.instance.ShowBuySpicePopUp(m_SpiceUnits, m_SpicePackPrice, m_SpicePackId);
		}
	}
}
