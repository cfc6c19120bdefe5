// Stand-in for Unity's built-in components the files use: colliders, renderers, Camera, AudioSource, Animator,
// Animation, ParticleSystem. Nothing is drawn or heard; each keeps the state the code sets and reads back
// (an AudioSource plays for its clip's length, an Animation for its clip's length).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Renderer : Component
	{
		Material material_;
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public Material sharedMaterial { get; set; }
		public Material material
		{
			// Unlike Unity, where reading material clones the shared material and from then on
			// sharedMaterial also returns that clone, this stub keeps sharedMaterial pointing at
			// the original.
			get { if (material_ == null) material_ = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null); return material_; }
			set { material_ = value; sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Camera : Behaviour
	{
		// The enabled camera of an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects())
					if (go.activeInHierarchy && go.tag == "MainCamera")
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				return null;
			}
		}

		/// <summary>
		/// A new Unity camera is perspective with orthographicSize 5; this stub starts orthographic
		/// with size 1.
		/// </summary>
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 1f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		bool paused;
		float startedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		// Playing from Play until the clip's length has passed (for ever when looping), unless stopped or paused.
		public bool isPlaying
		{
			get
			{
				if (!playing || paused || clip == null) return false;
				return loop || Time.time - startedAt < clip.length;
			}
		}

		public void Play()
		{
			if (paused) { paused = false; return; }
			playing = true;
			startedAt = Time.time;
		}
		/// <summary>
		/// Both PlayOneShot overloads do nothing in this stub, and isPlaying stays unchanged; Unity
		/// plays the clip once at the given volume scale.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (playing) paused = true; }
		/// <summary>
		/// Pausing does not hold back startedAt, so paused time still counts toward the clip's
		/// length once playback resumes. In Unity, playback does not advance while paused.
		/// </summary>
		public void UnPause() { paused = false; }
	}

	public class Animator : Behaviour
	{
		public float speed { get; set; } = 1f;
		// The state last played.
		public string currentState { get; private set; }

		public void Play(string stateName) { currentState = stateName; }
		public void Play(string stateName, int layer) { currentState = stateName; }
		/// <summary>
		/// Layer and normalizedTime are ignored; only the state name is recorded.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; }
	}

	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class Animation : Behaviour
	{
		float startedAt;
		bool playing;

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		// Playing from Play for the clip's length (for ever when looping), unless stopped.
		public bool isPlaying
		{
			get
			{
				if (!playing) return false;
				if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever) return true;
				return Time.time - startedAt < (clip != null ? clip.length : 0f);
			}
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { playing = true; startedAt = Time.time; return true; }
		/// <summary>
		/// The name is ignored and the default clip plays, whereas Unity plays the clip with that
		/// name.
		/// </summary>
		public bool Play(string animation) { return Play(); }
		public void Stop() { playing = false; }
		public void Rewind() { if (playing) startedAt = Time.time; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			isPlaying = true;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = true;
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			isPlaying = false;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = false;
		}
	}

	[Serializable]
	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public override string ToString() { return string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom); }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	// A curve through keys, evaluated with cubic Hermite segments as Unity does; an empty curve is 0.
	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> keyList = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return keyList.ToArray(); }
			set { keyList = new List<Keyframe>(value ?? new Keyframe[0]); keyList.Sort((a, b) => a.time.CompareTo(b.time)); }
		}
		public int length { get { return keyList.Count; } }

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < keyList.Count && keyList[i].time < key.time) i++;
			keyList.Insert(i, key);
			return i;
		}

		public float Evaluate(float time)
		{
			if (keyList.Count == 0) return 0f;
			if (time <= keyList[0].time) return keyList[0].value;
			Keyframe last = keyList[keyList.Count - 1];
			if (time >= last.time) return last.value;
			for (int i = 0; i < keyList.Count - 1; i++)
			{
				Keyframe a = keyList[i], b = keyList[i + 1];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				float h00 = 2 * t3 - 3 * t2 + 1, h10 = t3 - 2 * t2 + t, h01 = -2 * t3 + 3 * t2, h11 = t3 - t2;
				return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
			}
			return last.value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
