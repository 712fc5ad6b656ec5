/*
 * Fills the portrait selection grid and returns to the player profile when closed.
 */
using UnityEngine;

using Game;
using Core;

namespace Interface
{
    public class PortraitViewManager : MonoBehaviour
    {
        [SerializeField] private PortraitView[] m_Portraits;

        public void InitView()
        {
            // Six factions times eight portraits means m_Portraits needs 48 entries in row order,
            // for example faction 2, portrait 3 is index 19.
            for( int i = 0; i < 6; ++i )
            {
                for( int j = 0; j < 8; ++j )
                {
                    m_Portraits[i * 8 + j].InitPortraitView(i, j);
                }
            }
        }

        public void BtnCloseClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            MenuManager.instance.ShowPlayerProfile();
        }

    }
}
