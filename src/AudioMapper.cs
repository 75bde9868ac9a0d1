/*
 * Holds one scene-wide component with paired arrays of sound identifiers and relative file names,
 * hidden from the Inspector, and turns an index into a full path under the streaming assets
 * folder. Instance finds the component lazily, and Awake keeps the first copy and destroys later
 * ones.
 */
using UnityEngine;

public class AudioMapper : MonoBehaviour {
	static AudioMapper m_instance;

	[HideInInspector]
	public Audio[] m_audioIds;
	[HideInInspector]
	public string[] m_audioPaths;
	
	[HideInInspector]
	public Music[] m_musicIds;
	[HideInInspector]
	public string[] m_musicPaths;
	
	[HideInInspector]
	public LoopAudio[] m_loopAudioIds;
	[HideInInspector]
	public string[] m_loopAudioPaths;

	public static AudioMapper Instance {
		get {
			if (m_instance == null) {
				m_instance = GameObject.FindObjectOfType<AudioMapper>();
				if (m_instance != null) {
					GameObject.DontDestroyOnLoad(m_instance.gameObject);
				}
			}
			return m_instance;
		}
	}

	void Awake() {
		if (m_instance == null) {
			m_instance = this;
		} else if (this != m_instance) {
			GameObject.Destroy(gameObject);
		}
	}

	/// <summary>
	/// The index goes straight into the path array, so an out-of-range index throws; with
	/// m_audioPaths[2] set to "sfx/hit.wav" the result is the streaming assets path plus
	/// "/sfx/hit.wav".
	/// </summary>
	public string GetAudioClipPath(int index) {
		return Application.streamingAssetsPath + "/" + m_audioPaths[index];
	}
	
	public string GetMusicClipPath(int index) {
		return Application.streamingAssetsPath + "/" + m_musicPaths[index];
	}
	
	public string GetLoopAudioClipPath(int index) {
		return Application.streamingAssetsPath + "/" + m_loopAudioPaths[index];
	}

}
