/*
 * Shows a short-lived clock marker. Init parents and places it, picks the clock sprite by player
 * and an optional type icon by type, then tweens the clock image down to zero scale over the given
 * seconds and destroys the whole object when the tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

namespace Interface
{
	public class SpawnClock : MonoBehaviour
	{
		[SerializeField] private Sprite[] m_Sprites;
		[SerializeField] private Image m_Image;
		[SerializeField] private Prime31.ZestKit.EaseType m_Ease;

		[Header("Type")]
		[SerializeField] private Sprite[] m_TypeSprites;
		[SerializeField] private Image m_TypeImage;

		public void Init(Vector3 position, float seconds, Data.PlayerType player, int type, Transform parent)
		{
			if (parent)
			{
				// Passing false keeps local values, so the world position is set explicitly right
				// after.
				transform.SetParent(parent, false);
			}

			transform.position = position;

			m_Image.sprite = m_Sprites[(int)player];

			var sprite = m_TypeSprites[type];
			if (m_TypeImage)
			{
				// A missing sprite converts to false, which hides the icon.
				m_TypeImage.gameObject.SetActive(sprite);
			}
			if (m_TypeImage && sprite)
			{
				m_TypeImage.sprite = sprite;
			}
			else if (m_TypeImage)
			{
				m_TypeImage.gameObject.SetActive(false);
			}

			if (m_TypeImage && player == Data.PlayerType.Human)
			{
				var scale = m_TypeImage.rectTransform.localScale;
				// For the Human player the icon is mirrored vertically.
				scale.y *= -1;
				m_TypeImage.rectTransform.localScale = scale;
			}

			m_Image.transform.ZKlocalScaleTo(Vector3.zero, seconds).setEaseType(m_Ease).setCompletionHandler((tw) =>
			{
				Destroy(gameObject);
			}).start();
		}
	}
}
