/*
 * Switches the range diagram on a card between the side, lane and mothership graphics based on the
 * card's type, and labels the type. UpdateRender must run first, because it sets m_Type, and
 * UpdateRenderLane does nothing unless that type is offensive.
 */
using UnityEngine;
using UnityEngine.UI;

using Game;
using Data;
namespace Interface
{
    public class RangeRender : MonoBehaviour
    {

        [SerializeField] private Transform m_Lane;
        [SerializeField] private Transform m_Sides;
		[SerializeField] private Image m_SideLeft;
		[SerializeField] private Image m_SideMiddle;
		[SerializeField] private Image m_SideRight;
		[SerializeField] private Image m_Mothership;

		[SerializeField] private Sprite m_SideLeftSprite;
		[SerializeField] private Sprite m_SideRightSprite;
		[SerializeField] private Sprite m_SideMiddleSprite;

		[SerializeField] private Text m_TypeLabel;

		/// <summary>
		/// The starting value of -1 makes UpdateRenderLane do nothing until UpdateRender has read a
		/// type.
		/// </summary>
		private int m_Type = -1;

		/// <summary>
		/// Only l and r are used. The sprites are reset every call, so earlier changes do not carry
		/// over.
		/// </summary>
		public void UpdateRenderLane(float lane, int x, int l, int r)
		{
			if (m_Type != (int)CardType.OFFENSIVE)
				return;

			m_SideLeft.sprite = m_SideLeftSprite;
			m_SideRight.sprite = m_SideRightSprite;
			m_SideMiddle.sprite = m_SideMiddleSprite;

			m_SideLeft.gameObject.SetActive(true);
			m_SideMiddle.gameObject.SetActive(true);
			m_SideLeft.gameObject.SetActive(true);

			// A positive value on either side hides the middle piece and gives that side the
			// middle sprite.
			if (l > 0)
			{
				m_SideMiddle.gameObject.SetActive(false);
				m_SideLeft.sprite = m_SideMiddleSprite;
			}

			if (r > 0)
			{
				m_SideMiddle.gameObject.SetActive(false);
				m_SideRight.sprite = m_SideMiddleSprite;
			}
		}

		public void UpdateRender(PropertyProvider def)
        {
            DataProperty propType = def.GetProperty( "type" );
			// A definition without a "type" property leaves the graphics and m_Type unchanged.
			if (propType == null)
				return;
			m_Type = propType.intValue;

			switch( m_Type )
            {
				case (int)CardType.OFFENSIVE:
                        m_Lane.gameObject.SetActive(false);
                        m_Sides.gameObject.SetActive(true);
						m_Mothership.gameObject.SetActive(false);
                    break;
				case (int)CardType.TURRET:
                        m_Lane.gameObject.SetActive(true);
                        m_Sides.gameObject.SetActive(false);
						m_Mothership.gameObject.SetActive(false);
					break;
				case (int)CardType.FIELD:
						m_Lane.gameObject.SetActive(false);
						m_Sides.gameObject.SetActive(false);
						m_Mothership.gameObject.SetActive(true);
					break;
                default:
                        m_Lane.gameObject.SetActive(false);
                        m_Sides.gameObject.SetActive(false);
						m_Mothership.gameObject.SetActive(false);
					break;
            }

			// The label key is built from the number, for example type 2 uses "TYPE_2".
			m_TypeLabel.text = Language.Get("TYPE_" + m_Type);
        }

    }
}
