/*
 * Serializable pair, set in the inspector, that links a ship id to a card background sprite and
 * exposes both read-only.
 */
using UnityEngine;

namespace Interface
{
    [System.Serializable]
    public class ShipBackground
    {	
    	[SerializeField]
    	private int m_ShipId;

    	[SerializeField]
    	private Sprite m_CardBackground;

    	public int shipId { get { return m_ShipId; } }

    	public Sprite cardBackground { get { return m_CardBackground; } }
    
    }
}
