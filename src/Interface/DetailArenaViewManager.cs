/*
 * Positions a vertical scroll list of arena items. On setup it gives each item its index, then
 * scrolls toward the player's campaign sector. ScrollReposition nudges the content by one item
 * height when a target lies outside the view, while SnapTo jumps straight to a target.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
	public class DetailArenaViewManager : MonoBehaviour
	{
		[Header("Arenas")]
		[SerializeField]
		private ArenaItemView[] m_Arenas;
		/// <summary>
		/// Read with the same arena id as m_Arenas.
		/// </summary>
		[SerializeField]
		private RectTransform[] m_ArenasTransforms;

		[Header("ScrollRect Stuff")]
		[SerializeField]
		private ScrollRect scrollRect;

		[SerializeField]
		private RectTransform contentPanel;

		public void InitArenasView()
		{
			for (int i = 0; i < m_Arenas.Length; i++)
			{
				m_Arenas[i].InitArenaItem(i);
			}


			ScrollReposition(Game.PlayerManager.Instance.campaignSector);
		}

		public void ScrollReposition(RectTransform obj)
		{
			Vector2 pos = scrollRect.transform.InverseTransformPoint(obj.transform.position);

			float areaHeight = scrollRect.GetComponent<RectTransform>().rect.height;
			float objHeight = obj.rect.height;

			// This moves the list by a single item height, not a full re-centre: with a 1000-unit
			// view, an item at y=600 passes 500 and the content drops by one item.
			if (pos.y > areaHeight / 2)
			{
				contentPanel.localPosition = new Vector2(contentPanel.localPosition.x, contentPanel.localPosition.y - objHeight);
			}
			if (pos.y < -areaHeight / 2)
			{
				contentPanel.localPosition = new Vector2(contentPanel.localPosition.x, contentPanel.localPosition.y + objHeight);
			}

		}

		public void ScrollReposition(int arenaId)
		{
			// Ids below 5 aim at the next arena, so id 4 reads index 5.
			if (arenaId < 5)
			{
				ScrollReposition(m_ArenasTransforms[arenaId + 1]);
			}
			else
			{
				ScrollReposition(m_ArenasTransforms[arenaId]);
			}

		}


		public void SnapTo(int arenaId)
		{
			SnapTo(m_ArenasTransforms[arenaId]);
		}

		public void SnapTo(RectTransform target)
		{
			// Layout is refreshed first so the world positions read below are current.
			Canvas.ForceUpdateCanvases();

			// The content moves by the offset between itself and the target in the scroll rect's
			// local space, which puts the target at that space's origin.
			contentPanel.anchoredPosition = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position) - (Vector2)scrollRect.transform.InverseTransformPoint(target.position);
		}


		public void ReturnToMainMenu()
		{
			AudioController.Play("soundbeep");
			Core.Singleton<MenuManager>.instance.CameraArtifact();
			Core.Singleton<MenuManager>.instance.ReturnToOnlineCampaign();
		}
	}
}
