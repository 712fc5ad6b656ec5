using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
	/// <summary>
	/// Loads a scene by name for the menu and the legacy loader screens.
	/// </summary>
	public class SceneLoader : MonoBehaviour
	{
		public void LoadLevel(string sceneName)
		{
			SceneManager.LoadScene(sceneName);
		}
	}
}
