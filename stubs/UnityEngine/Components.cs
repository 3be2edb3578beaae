// Stand-in for the Unity engine (UnityEngine): cameras, renderers, animation, particles and sound.
// Nothing is drawn or played: each component keeps the values the code sets and reads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				return Engine.Live().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
					.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}
		public float orthographicSize { get; set; } = 5f;
		// Screen units are world units here.
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component
	{
		Mesh m_mesh;
		public Mesh mesh { get { return m_mesh ?? (m_mesh = new Mesh()); } set { m_mesh = value; } }
	}

	public class AnimationClip : Object { }
	public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; set; } = new AnimationClip[0]; }
	public struct AnimatorStateInfo
	{
		internal string m_strName;
		public bool IsName(string name) { return m_strName == name || (m_strName != null && m_strName.EndsWith("." + name)); }
	}
	/// <summary>An event of an animation clip: at its time the named method of the object's scripts runs with the string.</summary>
	[Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
	}
	/// <summary>Keeps its parameters and the state last played.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
		/// <summary>The events of the clip the animator plays from when it is enabled (a prefab's "m_Events").</summary>
		[SerializeField] internal List<AnimationEvent> m_Events = new List<AnimationEvent>();
		float m_fPlayingSince = -1f;
		int m_nNextEvent;
		/// <summary>Fires the events whose time has come; switched off, the clip starts again when it is back on.</summary>
		internal void Tick()
		{
			if (!isActiveAndEnabled) { m_fPlayingSince = -1f; return; }
			if (m_fPlayingSince < 0f) { m_fPlayingSince = Time.time; m_nNextEvent = 0; }
			while (m_nNextEvent < m_Events.Count && Time.time - m_fPlayingSince >= m_Events[m_nNextEvent].time)
			{
				AnimationEvent e = m_Events[m_nNextEvent++];
				gameObject.SendMessage(e.functionName, e.stringParameter);
			}
		}
		string m_strState;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public static int StringToHash(string name) { unchecked { int h = 23; foreach (char c in name) h = h * 31 + c; return h; } }
		public void SetBool(string name, bool value) { m_params[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_params[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { object v; return m_params.TryGetValue(id, out v) && v is bool && (bool)v; }
		public void SetInteger(string name, int value) { m_params[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { m_params[id] = value; }
		public void Play(string stateName) { m_strState = stateName; }
		public void Play(string stateName, int layer, float normalizedTime) { m_strState = stateName; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_strName = m_strState }; }
	}
	public class ParticleSystem : Component
	{
		List<Particle> m_particles = new List<Particle>();
		float m_fStartTime = -1f;
		public struct Particle
		{
			public Vector3 position { get; set; }
		}
		public int maxParticles { get; set; } = 1000;
		public float startDelay { get; set; }
		public bool isPlaying { get { return m_fStartTime >= 0f; } }
		public void Play() { m_fStartTime = Time.time; foreach (ParticleSystem c in Children()) c.m_fStartTime = Time.time; }
		public void Clear() { m_particles.Clear(); foreach (ParticleSystem c in Children()) c.m_particles.Clear(); }
		public int GetParticles(Particle[] particles) { int n = Math.Min(particles.Length, m_particles.Count); m_particles.CopyTo(0, particles, 0, n); return n; }
		public void SetParticles(Particle[] particles, int size) { m_particles = particles.Take(size).ToList(); }
		IEnumerable<ParticleSystem> Children() { return GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this); }
	}

	public class AudioSource : Behaviour
	{
		float m_fStart = -1f;
		bool m_bPaused;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		/// <summary>A blank clip has no length: only a looping one plays on after the frame it starts in.</summary>
		public bool isPlaying { get { return m_fStart >= 0f && !m_bPaused && clip != null && (loop || Time.time <= m_fStart); } }
		public void Play() { m_fStart = Time.time; m_bPaused = false; }
		public void Pause() { m_bPaused = true; }
		public void UnPause() { m_bPaused = false; }
	}
}
