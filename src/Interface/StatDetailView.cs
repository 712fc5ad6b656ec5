/*
 * Fills one stat row: a title and subtitle from a localized label, a value and an upgrade
 * increment. Init handles a single stat, whose value is the base plus level times the attribute
 * amount, with an optional localized suffix. InitCompoundStats combines two such stats by an
 * arithmetic operator and shows the change the next level would bring. Both hide the increment
 * once level reaches the database's maxLevels.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
	public class StatDetailView : MonoBehaviour
	{
		[SerializeField]
		private Text m_LblStatTitle;
		[SerializeField]
		private Text m_LblStatSubtitle;
		[SerializeField]
		private Text m_LblStatValue;
		[SerializeField]
		private Text m_LblStatIncrement;

		Data.UpgradeAttribute m_Attribute;

		public void Init(Data.UpgradeAttribute anAttribute, string statLbl, float baseValue, int level, bool hideUpgradeInfo = false)
		{
			if (level >= Game.DataManager.Instance.gameDatabase.maxLevels)
			{
				hideUpgradeInfo = true;
			}

			m_Attribute = anAttribute;

			string statValue = Language.Get (statLbl);
			string suffix;

			if (Language.ContainsKey("suffix_" + statLbl))
			{
				suffix = Language.Get("suffix_" + statLbl);
			}
			else
			{
				suffix = string.Empty;
			}

			// Blank lines are dropped; the first line becomes the title and the rest are joined by
			// single spaces, so Damage, per and second on three lines give the title Damage and
			// the subtitle per second.
			string[] statSplit = statValue.Split(new string[]{"\r\n","\n"}, System.StringSplitOptions.RemoveEmptyEntries);
			m_LblStatTitle.text = statSplit[0];

			if (statSplit.Length > 1) {
				string statSubtitle = string.Empty;
				for(int i = 1; i < statSplit.Length; i ++)
				{
					statSubtitle += statSplit[i];
					if (i != statSplit.Length - 1)
					{
						statSubtitle += " ";
					}
				}

				m_LblStatSubtitle.text = statSubtitle;
			} else {
				m_LblStatSubtitle.text = string.Empty;
			}
			
			if ( m_Attribute != null )
			{
				if (hideUpgradeInfo)
				{
					m_LblStatIncrement.gameObject.SetActive(false);
				}
				else
				{
					m_LblStatIncrement.gameObject.SetActive(true);
					// Positive amounts get a leading plus; zero and negative amounts show as they
					// are, such as 0 or -5.
					if(m_Attribute.amount > 0)
					{
						m_LblStatIncrement.text = "+" + m_Attribute.amount;
					}
					else
					{
						m_LblStatIncrement.text = m_Attribute.amount.ToString();
					}
				}

				// Value for the current level: base 100, level 3 and amount 10 show 130 plus the
				// suffix.
				m_LblStatValue.text = string.Empty + (baseValue + level * m_Attribute.amount) + suffix;
			}
			else
			{
				// Without an attribute the base value is shown as is and no increment appears,
				// whatever hideUpgradeInfo says.
				m_LblStatValue.text = baseValue.ToString() + suffix;
				m_LblStatIncrement.gameObject.SetActive(false);
			}
		}

		public void InitCompoundStats(Data.UpgradeAttribute anAttribute1, Data.UpgradeAttribute anAttribute2, string statLbl, float baseValue1, 
			float baseValue2, int level, string operation, bool hideUpgradeInfo = false)
		{
			if (level >= Game.DataManager.Instance.gameDatabase.maxLevels)
			{
				hideUpgradeInfo = true;
			}
			
			string statValue = Language.Get (statLbl);
			string[] statSplit = statValue.Split(new string[]{"\r\n","\n"}, System.StringSplitOptions.RemoveEmptyEntries);
			m_LblStatTitle.text = statSplit[0];
			
			if (statSplit.Length > 1) {
				string statSubtitle = string.Empty;
				for(int i = 1; i < statSplit.Length; i ++)
				{
					statSubtitle += statSplit[i];
					if (i != statSplit.Length - 1)
					{
						statSubtitle += " ";
					}
				}
				
				m_LblStatSubtitle.text = statSubtitle;
			} else {
				m_LblStatSubtitle.text = string.Empty;
			}

			// A side without an attribute stays at its base value.
			float value1 = baseValue1;
			if (anAttribute1 != null)
			{
				value1 += anAttribute1.amount * level;
			}

			float value2 = baseValue2;
			if (anAttribute2 != null)
			{
				value2 += anAttribute2.amount * level;
			}

			float calculatedValue = 0;
			// An operator other than +, *, - or / leaves the result at 0.
			switch (operation)
			{
				case "+": calculatedValue = value1 + value2; break;
				case "*": calculatedValue = value1 * value2; break;
				case "-": calculatedValue = value1 - value2; break;
				case "/": calculatedValue = value1 / value2; break;
			}

			// Compound values get no suffix and are rounded to two decimals.
			m_LblStatValue.text = System.Math.Round(calculatedValue, 2).ToString();

			float nextValue1 = baseValue1;
			if (anAttribute1 != null)
			{
				nextValue1 += anAttribute1.amount * (level + 1);
			}
			
			float nextValue2 = baseValue2;
			if (anAttribute2 != null)
			{
				nextValue2 += anAttribute2.amount * (level + 1);
			}
			
			float nextCalculatedValue = 0;
			switch (operation)
			{
			case "+": nextCalculatedValue = nextValue1 + nextValue2; break;
			case "*": nextCalculatedValue = nextValue1 * nextValue2; break;
			case "-": nextCalculatedValue = nextValue1 - nextValue2; break;
			case "/": nextCalculatedValue = nextValue1 / nextValue2; break;
			}

			// The increment is next level's combined value minus this one: with *, base 10 plus 2
			// per level, base 1.5 with no attribute and level 2, the value is 14 × 1.5 = 21, the
			// next is 16 × 1.5 = 24, so +3 shows.
			nextCalculatedValue -= calculatedValue;
			if (hideUpgradeInfo)
			{
				m_LblStatIncrement.gameObject.SetActive(false);
			}
			else
			{
				m_LblStatIncrement.gameObject.SetActive(true);
				if(nextCalculatedValue > 0)
				{
					m_LblStatIncrement.text = "+" + System.Math.Round(nextCalculatedValue, 2).ToString();
				}
				else
				{
					m_LblStatIncrement.text = System.Math.Round(nextCalculatedValue, 2).ToString();
				}
			}
		}
	}
}
