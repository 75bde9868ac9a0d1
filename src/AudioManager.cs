/*
 * Plays sound effects, looping sounds and fading background music from clips that LoadData pulls
 * from Resources using AudioMapper's id and path arrays. Until the one load coroutine finishes,
 * the clip tables are empty and play calls find nothing; callbacks passed to startLoadData in the
 * meantime run once it ends. Music volume is the BGM setting times a fade factor that ChangeBGM
 * tweens, while effects and loop sources use the SFX setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AudioManager : MonoSingleton<AudioManager> {
	const string BGM_VOLUME_KEY = "BGMVolume";
	const string SFX_VOLUME_KEY = "SFXVolume";

	public float m_bgmVolume = 1f;
	public float m_sfxVolume = 1f;

	public bool IsAudioManagerReady { get; private set; }

	Dictionary<Audio, AudioClip> m_soundEffectClips = new Dictionary<Audio, AudioClip>();
	Dictionary<Music, AudioClip> m_musicClips = new Dictionary<Music, AudioClip>();
	Dictionary<LoopAudio, AudioClip> m_loopAudioClips = new Dictionary<LoopAudio, AudioClip>();
	Dictionary<LoopAudio, AudioSource> m_loopSources = new Dictionary<LoopAudio, AudioSource>();

	AudioSource m_bgmSource;
	AudioSource m_sfxSource;
	Sequence m_bgmSequence;
	float m_bgmFade = 1f;
	bool m_isLoading;
	Action m_onLoaded;

	/// <summary>
	/// The isInit guard keeps repeat calls from adding extra AudioSources; both volumes come from
	/// PlayerPrefs and default to 1.
	/// </summary>
	protected override void init() {
		if (isInit) return;
		base.init();
		m_bgmVolume = PlayerPrefs.GetFloat(BGM_VOLUME_KEY, 1f);
		m_sfxVolume = PlayerPrefs.GetFloat(SFX_VOLUME_KEY, 1f);
		m_bgmSource = gameObject.AddComponent<AudioSource>();
		m_bgmSource.loop = true;
		m_sfxSource = gameObject.AddComponent<AudioSource>();
		UpdateBGMSourceVolume();
	}

	protected override void OnDestroy() {
		if (m_bgmSequence != null) m_bgmSequence.Kill();
		base.OnDestroy();
	}

	public void startLoadData(Action onDone) {
		if (IsAudioManagerReady) {
			if (onDone != null) onDone();
			return;
		}
		// Callbacks given during a load wait in m_onLoaded, and the flag keeps a second coroutine
		// from starting.
		m_onLoaded += onDone;
		if (m_isLoading) return;
		m_isLoading = true;
		StartCoroutine(LoadData());
	}

	IEnumerator LoadData() {
		AudioMapper mapper = AudioMapper.Instance;
		if (mapper != null) {
			LoadClips(mapper.m_audioIds, mapper.m_audioPaths, m_soundEffectClips);
			yield return null;
			LoadClips(mapper.m_musicIds, mapper.m_musicPaths, m_musicClips);
			yield return null;
			LoadClips(mapper.m_loopAudioIds, mapper.m_loopAudioPaths, m_loopAudioClips);
		} else {
			Debug.LogWarning("AudioManager: no AudioMapper, no audio clips loaded");
		}
		yield return null;

		m_isLoading = false;
		IsAudioManagerReady = true;
		// The delegate is taken and cleared before it runs, so queued callbacks run only once.
		Action onLoaded = m_onLoaded;
		m_onLoaded = null;
		if (onLoaded != null) onLoaded();
	}

	/// <summary>
	/// Pairs ids with paths by index, up to the shorter array, and cuts an extension for
	/// Resources.Load: "sfx/hit.wav" becomes "sfx/hit", while "a.b/c" stays whole because its dot
	/// comes before the slash. A repeated id keeps the later clip.
	/// </summary>
	static void LoadClips<T>(T[] ids, string[] paths, Dictionary<T, AudioClip> clips) {
		if (ids == null || paths == null) return;
		for (int i = 0; i < ids.Length && i < paths.Length; i++) {
			string path = paths[i];
			int dot = path.LastIndexOf('.');
			if (dot > path.LastIndexOf('/')) path = path.Substring(0, dot);
			clips[ids[i]] = Resources.Load<AudioClip>(path);
		}
	}

	public AudioClip GetSoundEffectClip(Audio audio) {
		AudioClip clip;
		m_soundEffectClips.TryGetValue(audio, out clip);
		return clip;
	}

	public void PlaySoundEffect(Audio audio, bool randomPitch = false, float volumeScale = 1f) {
		if (audio == Audio.NONE) return;
		AudioClip clip = GetSoundEffectClip(audio);
		if (clip == null) return;
		// Pitch belongs to a source, so a random pitch gets its own temporary source, destroyed
		// after clip length divided by pitch: a 1 s clip at 0.9 lasts about 1.11 s.
		AudioSource source = randomPitch ? gameObject.AddComponent<AudioSource>() : m_sfxSource;
		source.pitch = randomPitch ? UnityEngine.Random.Range(0.9f, 1.1f) : 1f;
		source.PlayOneShot(clip, m_sfxVolume * volumeScale);
		if (randomPitch) Destroy(source, clip.length / source.pitch);
	}

	/// <summary>
	/// One source per LoopAudio is made on first use, and a source already playing is not
	/// restarted.
	/// </summary>
	public void PlayLoopSound(LoopAudio loopAudio) {
		AudioSource source;
		if (!m_loopSources.TryGetValue(loopAudio, out source)) {
			source = gameObject.AddComponent<AudioSource>();
			source.loop = true;
			m_loopSources[loopAudio] = source;
		}
		AudioClip clip;
		m_loopAudioClips.TryGetValue(loopAudio, out clip);
		source.clip = clip;
		source.volume = m_sfxVolume;
		if (!source.isPlaying) source.Play();
	}

	public void StopLoopSound(LoopAudio loopAudio) {
		AudioSource source;
		if (m_loopSources.TryGetValue(loopAudio, out source)) source.Stop();
	}

	public void ChangeBGM(Music music, float fadeOutDuration, float fadeInDuration, bool fade = true) {
		AudioClip clip;
		m_musicClips.TryGetValue(music, out clip);
		// Killing the running fade leaves m_bgmFade where it stopped, and the new fade-out starts
		// from there; with nothing playing, the fade-out takes no time.
		if (m_bgmSequence != null) m_bgmSequence.Kill();
		m_bgmSequence = null;

		if (!fade) {
			m_bgmFade = 1f;
			PlayBGMClip(clip);
			return;
		}
		if (!m_bgmSource.isPlaying) fadeOutDuration = 0f;
		m_bgmSequence = DOTween.Sequence()
			.Append(DOTween.To(() => m_bgmFade, x => { m_bgmFade = x; UpdateBGMSourceVolume(); }, 0f, fadeOutDuration))
			.AppendCallback(() => PlayBGMClip(clip))
			.Append(DOTween.To(() => m_bgmFade, x => { m_bgmFade = x; UpdateBGMSourceVolume(); }, 1f, fadeInDuration));
	}

	void PlayBGMClip(AudioClip clip) {
		m_bgmSource.Stop();
		m_bgmSource.clip = clip;
		UpdateBGMSourceVolume();
		m_bgmSource.Play();
	}

	void UpdateBGMSourceVolume() {
		// Setting 0.8 while a fade is at 0.5 gives 0.4.
		m_bgmSource.volume = m_bgmVolume * m_bgmFade;
	}

	public void SetBGMVolume(float volume) {
		m_bgmVolume = Mathf.Clamp01(volume);
		UpdateBGMSourceVolume();
	}

	/// <summary>
	/// Loop sources change at once; one-shots use the new value on their next play.
	/// </summary>
	public void SetSFXVolume(float volume) {
		m_sfxVolume = Mathf.Clamp01(volume);
		foreach (AudioSource source in m_loopSources.Values) {
			source.volume = m_sfxVolume;
		}
	}

	/// <summary>
	/// The setters change only memory; this persists both volumes.
	/// </summary>
	public void SaveSetting() {
		PlayerPrefs.SetFloat(BGM_VOLUME_KEY, m_bgmVolume);
		PlayerPrefs.SetFloat(SFX_VOLUME_KEY, m_sfxVolume);
		PlayerPrefs.Save();
	}
}
