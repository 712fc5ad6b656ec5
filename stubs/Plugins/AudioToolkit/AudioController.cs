// Stands in for the audio toolkit's AudioController: there is no sound device, so requests are printed.
using UnityEngine;

public class AudioController : MonoBehaviour
{
	private static AudioController s_Instance;

	private bool m_MusicEnabled = true;
	private bool m_SoundMuted;

	/// <summary>
	/// The scene's AudioController, or a new one kept across scenes when the scene has none.
	/// </summary>
	public static AudioController Instance
	{
		get
		{
			if (s_Instance == null)
			{
				var go = new GameObject("AudioController");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<AudioController>();
			}
			return s_Instance;
		}
	}

	public bool musicEnabled
	{
		get { return m_MusicEnabled; }
		set { m_MusicEnabled = value; Debug.Log("[Audio] musicEnabled " + value); }
	}

	public bool soundMuted
	{
		get { return m_SoundMuted; }
		set { m_SoundMuted = value; Debug.Log("[Audio] soundMuted " + value); }
	}

	private void Awake()
	{
		if (s_Instance == null)
			s_Instance = this;
	}

	public static void Play(string audioID)
	{
		if (!Instance.m_SoundMuted)
			Debug.Log("[Audio] Play " + audioID);
	}

	public static void Stop(string audioID)
	{
		Debug.Log("[Audio] Stop " + audioID);
	}

	public static void PlayMusic(string audioID)
	{
		if (Instance.m_MusicEnabled)
			Debug.Log("[Audio] PlayMusic " + audioID);
	}

	public static void StopMusic(float fadeOut)
	{
		Debug.Log("[Audio] StopMusic " + fadeOut);
	}

	public static void PauseAll(float fadeOut)
	{
		Debug.Log("[Audio] PauseAll " + fadeOut);
	}

	public static void UnpauseAll(float fadeIn)
	{
		Debug.Log("[Audio] UnpauseAll " + fadeIn);
	}
}
