/*
 * Stores a card drop count and shows it as text in a label when InitDropView is called.
 */
using UnityEngine;
using UnityEngine.UI;

using Game;
using Data;

namespace Interface
{
	public class SecureDropView : MonoBehaviour
	{	
	    [SerializeField]
	    private Text m_LblDropAmount;
	    
	    private int m_CardDrop;

	    public void InitDropView(int cards)
	    {
	        m_CardDrop = cards;
	        m_LblDropAmount.text = m_CardDrop.ToString();
	    }
	}
}
