/*
 * Fills a compact stat row. The label joins a prefix and the upper-cased localized stat name with
 * newlines turned into spaces, and the value is rich text whose first color tag holds the value
 * and whose second holds the increment. The suffix is looked up by originalStat rather than
 * statLbl. InitStatReducedView handles one upgradable stat, and InitCompoundStats combines two by
 * an operator.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

namespace Interface
{
	public class StatReducedView : MonoBehaviour {		
		[SerializeField]
		private Text m_LblStat;
		[SerializeField]
		private Text m_LblStatValue;
		[SerializeField]
		private Image m_Background;
		
		Data.UpgradeAttribute m_Attribute;

		public void InitStatReducedView (Data.UpgradeAttribute anAttribute, string statLbl, float baseValue, int level, bool showBackground, string prefixLbl, string originalStat, int maxCardLvl) {
			string statValue = prefixLbl + Language.Get (statLbl).ToUpper ();
			m_Attribute = anAttribute;
			
			string suffix;
			float dummyBaseValue = baseValue;
			
			if (Language.ContainsKey ("suffix_" + originalStat)) {
				suffix = Language.Get ("suffix_" + originalStat);
			} else {
				suffix = string.Empty;
			}

			statValue = Regex.Replace(statValue, @"\n", " ");

			// A suffix containing % scales only the base value by 100, so 0.25 shows as 25;
			// attribute amounts are added unscaled.
			if (suffix.Contains ("%")) {
				dummyBaseValue *= 100.0f;
			}
			
			m_LblStat.text = statValue;
			
			BackgroundVisible (showBackground);
			
			// The shown value is the base plus level times amount: base 25, level 2 and amount 5
			// give 35 followed by +5.
			if (m_Attribute != null) {
				// At exactly maxCardLvl the increment is replaced by MAX.
				if (level == maxCardLvl) {
					m_LblStatValue.text = "<color=#2A8EFFFF>" + (dummyBaseValue + level * m_Attribute.amount) + suffix + "</color>" + "<color=#55FFA3FF> MAX</color>";
				} else if (m_Attribute.amount < 0) {
					// Negative amounts carry their own minus sign; zero falls to the plus branch
					// and shows +0.
					m_LblStatValue.text = "<color=#2A8EFFFF>" + (dummyBaseValue + level * m_Attribute.amount) + suffix + "</color>" + "<color=#55FFA3FF>" + m_Attribute.amount + "</color>";
				} else {
					m_LblStatValue.text = "<color=#2A8EFFFF>" + (dummyBaseValue + level * m_Attribute.amount) + suffix + "</color>" + "<color=#55FFA3FF>+" + m_Attribute.amount + "</color>";
				}
			} else {
				// No attribute: only the value is shown, with no increment.
				m_LblStatValue.text = "<color=#2A8EFFFF>" + dummyBaseValue + suffix + "</color>";
			}
		}
		
		public void InitCompoundStats (Data.UpgradeAttribute anAttribute1, Data.UpgradeAttribute anAttribute2, string statLbl, float baseValue1,
		                               float baseValue2, int level, string operation, bool showBackground, string prefixLbl, string originalStat) {
			string statValue = prefixLbl + Language.Get (statLbl).ToUpper ();
			string suffix;
			
			if (Language.ContainsKey ("suffix_" + originalStat)) {
				suffix = Language.Get ("suffix_" + originalStat);
			} else {
				suffix = string.Empty;
			}

			statValue = Regex.Replace(statValue, @"\n", " ");
			m_LblStat.text = statValue;
			
			BackgroundVisible (showBackground);
			
			float value1 = baseValue1;
			if (anAttribute1 != null) {
				value1 += anAttribute1.amount * level;
			}
			
			float value2 = baseValue2;
			if (anAttribute2 != null) {
				value2 += anAttribute2.amount * level;
			}
			
			float calculatedValue = 0;
			// Compound values use the raw base values with no % scaling, and an unknown operator
			// leaves 0.
			switch (operation) {
			case "+" :
				calculatedValue = value1 + value2;
				break;
			case "*" :
				calculatedValue = value1 * value2;
				break;
			case "-" :
				calculatedValue = value1 - value2;
				break;
			case "/" :
				calculatedValue = value1 / value2;
				break;
			}
			
			float nextValue1 = baseValue1;
			if (anAttribute1 != null) {
				nextValue1 += anAttribute1.amount * (level + 1);
			}
			
			float nextValue2 = baseValue2;
			if (anAttribute2 != null) {
				nextValue2 += anAttribute2.amount * (level + 1);
			}
			
			float nextCalculatedValue = 0;
			switch (operation) {
			case "+" :
				nextCalculatedValue = nextValue1 + nextValue2;
				break;
			case "*" :
				nextCalculatedValue = nextValue1 * nextValue2;
				break;
			case "-" :
				nextCalculatedValue = nextValue1 - nextValue2;
				break;
			case "/" :
				nextCalculatedValue = nextValue1 / nextValue2;
				break;
			}
			
			nextCalculatedValue -= calculatedValue;

			m_LblStatValue.text = "<color=#2A8EFFFF>" + "" + System.Math.Round (calculatedValue, 2).ToString () + suffix + "</color>";

			// The increment is appended only when the next level would raise the value; zero or
			// negative changes show nothing.
			if (nextCalculatedValue > 0) {
				m_LblStatValue.text += "<color=#55FFA3FF>+" + System.Math.Round (nextCalculatedValue, 2).ToString () + "</color>";
			}
		}
		
		void BackgroundVisible( bool value )
		{	
			m_Background.enabled = value;
		}
	}
}
