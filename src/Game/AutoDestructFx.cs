/*
 * Checks every half second whether the particle system, children included, is still alive, and
 * then destroys or deactivates the object.
 */
using UnityEngine;
using System.Collections;

namespace Game
{
  [RequireComponent(typeof(ParticleSystem))]
  public class AutoDestructFx : MonoBehaviour
  {
    [SerializeField]
    private bool m_OnlyDeactivate;

    /// <summary>
    /// Enabling the object again restarts the check.
    /// </summary>
    private void OnEnable()
    {
      StartCoroutine("CheckIfAlive");
    }

    private IEnumerator CheckIfAlive()
    {
      while (true)
      {
        yield return new WaitForSeconds(0.5f);

        if (!GetComponent<ParticleSystem>().IsAlive(true))
        {
          if (m_OnlyDeactivate)
          {
            gameObject.SetActive(false);
          }
          else
          {
            Destroy(gameObject);
          }

          break;
        }
      }
    }
  }
}
