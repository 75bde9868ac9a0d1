// Replacement for 2D Toolkit: tk2dSpriteAnimator, playing named clips over game time (clip lengths are registered by the host).
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationClip {
	public enum WrapMode { Loop, Once }

	public string name;
	public float fps = 30f;
	public int frameCount = 1;
	public WrapMode wrapMode = WrapMode.Loop;

	public float Duration {
		get { return fps > 0f ? frameCount / fps : 0f; }
	}
}

public class tk2dSpriteAnimator : MonoBehaviour {
	static readonly Dictionary<string, tk2dSpriteAnimationClip> registeredClips = new Dictionary<string, tk2dSpriteAnimationClip>();

	// Clips on this animator; a name not found here is looked up among the registered ones.
	public List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	tk2dSpriteAnimationClip currentClip;
	float clipFps;
	float frame;
	bool playing;

	public static tk2dSpriteAnimationClip RegisterClip(string clipName, float lengthSeconds, float fps = 30f, bool loop = true) {
		tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip();
		clip.name = clipName;
		clip.fps = fps;
		clip.frameCount = Mathf.Max(1, Mathf.RoundToInt(lengthSeconds * fps));
		clip.wrapMode = loop ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once;
		registeredClips[clipName] = clip;
		return clip;
	}

	public static void ClearRegisteredClips() {
		registeredClips.Clear();
	}

	public tk2dSpriteAnimationClip GetClipByName(string clipName) {
		foreach (tk2dSpriteAnimationClip clip in clips) {
			if (clip != null && clip.name == clipName) return clip;
		}
		tk2dSpriteAnimationClip registered;
		return registeredClips.TryGetValue(clipName, out registered) ? registered : null;
	}

	public tk2dSpriteAnimationClip CurrentClip {
		get { return currentClip; }
	}

	public bool Playing {
		get { return playing; }
	}

	public bool IsPlaying(string clipName) {
		return playing && currentClip != null && currentClip.name == clipName;
	}

	public float ClipFps {
		get { return clipFps; }
		set { clipFps = value; }
	}

	public float ClipTimeSeconds {
		get { return clipFps > 0f ? frame / clipFps : 0f; }
	}

	// An unknown name plays as an endless loop.
	public void Play(string clipName) {
		tk2dSpriteAnimationClip clip = GetClipByName(clipName);
		if (clip == null) {
			clip = new tk2dSpriteAnimationClip();
			clip.name = clipName;
			clips.Add(clip);
		}
		Play(clip);
	}

	public void Play(tk2dSpriteAnimationClip clip) {
		if (clip == null) return;
		if (playing && currentClip == clip) return;
		currentClip = clip;
		clipFps = clip.fps;
		frame = 0f;
		playing = true;
	}

	public void Stop() {
		playing = false;
	}

	/// <summary>
	/// Only a frame counter advances; no sprite is ever changed, unlike 2D Toolkit, which shows the
	/// sprite of each clip frame.
	/// </summary>
	void Update() {
		if (!playing || currentClip == null) return;
		frame += Time.deltaTime * clipFps;
		if (frame < currentClip.frameCount) return;
		if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop) {
			frame %= currentClip.frameCount;
			return;
		}
		frame = currentClip.frameCount;
		playing = false;
		if (AnimationCompleted != null) AnimationCompleted(this, currentClip);
	}
}
