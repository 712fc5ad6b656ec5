/*
 * Plain data holder for a purchasable credit pack: credits granted, display title, price with its
 * currency, and a product code, each held in an unvalidated get/set property.
 */
using UnityEngine;

namespace Interface
{
	public class RecoveryInAppProduct
	{
		private int m_Credits;
		public int credits
		{ 
			get { return m_Credits;}
			set { m_Credits = value; }
		}

		private string m_Title;
		public string title
		{ 
			get { return m_Title;}
			set { m_Title = value; }
		}

		/// <summary>
		/// Held as a float, so a price such as 0.99 is stored only approximately.
		/// </summary>
		private float m_Price;
		public float price
		{ 
			get { return m_Price;}
			set { m_Price = value; }
		}

		private string m_Currency;
		public string currency
		{ 
			get { return m_Currency;}
			set { m_Currency = value; }
		}

		private string m_ProductCode;
		public string productCode
		{ 
			get { return m_ProductCode;}
			set { m_ProductCode = value; }
		}

		public RecoveryInAppProduct()
		{
			
		}
	}
}
