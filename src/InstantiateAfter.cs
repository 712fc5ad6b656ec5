/*
 * Activates m_Object's GameObject m_Delay seconds after Start, and Invoke finds Inst by name, so
 * renaming it stops activation.
 */
using UnityEngine;

public class InstantiateAfter : MonoBehaviour
{

    #region Member Variables

    [SerializeField]
    private Transform m_Object;

    [SerializeField]
    private float m_Delay;

    #endregion // Member Variables

    #region Private Methods
    private void Inst(){
    	m_Object.gameObject.SetActive(true);
    }
    private void Start()
    {
        Invoke("Inst", m_Delay);
    }

    #endregion // Private Methods

}
