// Stands in for prime31 TransitionKit (scene transitions), under the TKit namespace the game uses.
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TKit
{
	public interface TransitionKitDelegate
	{
		// Runs once the screen is covered; the next scene is loaded there.
		IEnumerator onScreenObscured(TransitionKit transitionKit);
	}

	/// <summary>
	/// Runs one transition at a time. Created on first use and kept across scenes.
	/// </summary>
	public class TransitionKit : MonoBehaviour
	{
		private static TransitionKit s_Instance;

		public static TransitionKit instance
		{
			get
			{
				if (s_Instance == null)
				{
					var go = new GameObject("TransitionKit");
					DontDestroyOnLoad(go);
					s_Instance = go.AddComponent<TransitionKit>();
				}
				return s_Instance;
			}
		}

		public void transitionWithDelegate(TransitionKitDelegate transitionKitDelegate)
		{
			StartCoroutine(transitionKitDelegate.onScreenObscured(this));
		}
	}

	/// <summary>
	/// Pixelates the screen over the duration, then loads nextScene (a build index).
	/// </summary>
	public class PixelateTransition : TransitionKitDelegate
	{
		public enum PixelateFinalScaleEffect { ToPoint, Zoom, Horizontal, Vertical }

		public int nextScene = -1;
		public float duration = 0.5f;
		public PixelateFinalScaleEffect finalScaleEffect = PixelateFinalScaleEffect.ToPoint;

		public IEnumerator onScreenObscured(TransitionKit transitionKit)
		{
			yield return new WaitForSecondsRealtime(duration);
			if (nextScene >= 0)
				SceneManager.LoadScene(nextScene);
		}
	}
}
