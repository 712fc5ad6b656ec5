/*
 * Destroys its GameObject once m_Lifetime seconds have passed; a lifetime of zero destroys it on
 * the first Update.
 */
using UnityEngine;

namespace Game
{
  public class AutoDestroy : MonoBehaviour
  {
    [SerializeField]
    private float m_Lifetime;

    private float m_Time;

    private void Update()
    {
      m_Time += Time.deltaTime;

      if (m_Time >= m_Lifetime)
      {
        Destroy(gameObject);
      }
    }
  }
}
