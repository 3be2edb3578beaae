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
		public bool orthographic { get; set; } = true;
		public float fieldOfView { get; set; } = 60f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public float depth { get; set; }
		public Color backgroundColor { get; set; }
		public int cullingMask { get; set; } = -1;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		// Screen units are world units here.
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
		public Vector3 ViewportToWorldPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
		public Vector3 WorldToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
	}

	public class Renderer : Component
	{
		Material[] m_materials = new Material[1];
		public bool enabled { get; set; } = true;
		public Material material { get { return m_materials[0]; } set { m_materials[0] = value; } }
		public Material sharedMaterial { get { return m_materials[0]; } set { m_materials[0] = value; } }
		public Material[] materials { get { return m_materials; } set { m_materials = value; } }
		public Material[] sharedMaterials { get { return m_materials; } set { m_materials = value; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, Vector3.one)); } }
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}
	public class MeshRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];
		public int positionCount { get { return m_positions.Length; } set { Array.Resize(ref m_positions, value); } }
		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; }
		public float endWidth { get; set; }
		public Color startColor { get; set; }
		public Color endColor { get; set; }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
		public Vector3 GetPosition(int index) { return m_positions[index]; }
		public void SetPositions(Vector3[] positions) { m_positions = (Vector3[])positions.Clone(); }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}
	public class MeshFilter : Component
	{
		Mesh m_mesh;
		public Mesh mesh { get { return m_mesh ?? (m_mesh = new Mesh()); } set { m_mesh = value; } }
		public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; } }
	}

	public class AnimationClip : Object { public float length { get; set; } }
	public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; set; } = new AnimationClip[0]; }
	public struct AnimatorStateInfo
	{
		internal string m_strName;
		internal float m_fTime;
		public bool IsName(string name) { return m_strName == name || (m_strName != null && m_strName.EndsWith("." + name)); }
		public float normalizedTime { get { return m_fTime; } }
	}
	/// <summary>Keeps its parameters and the state last played.</summary>
	/// <summary>An event of an animation clip: at its time the named method of the object's scripts runs with the string.</summary>
	[Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
	}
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
		float m_fStateStart;
		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool applyRootMotion { get; set; }
		public static int StringToHash(string name) { unchecked { int h = 23; foreach (char c in name) h = h * 31 + c; return h; } }
		public void SetBool(string name, bool value) { m_params[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_params[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { object v; return m_params.TryGetValue(id, out v) && v is bool && (bool)v; }
		public void SetInteger(string name, int value) { m_params[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { m_params[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { object v; return m_params.TryGetValue(id, out v) && v is int ? (int)v : 0; }
		public void SetFloat(string name, float value) { m_params[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { m_params[id] = value; }
		public float GetFloat(string name) { object v; return m_params.TryGetValue(StringToHash(name), out v) && v is float ? (float)v : 0f; }
		public void SetTrigger(string name) { m_params[StringToHash(name)] = true; }
		public void SetTrigger(int id) { m_params[id] = true; }
		public void ResetTrigger(string name) { m_params.Remove(StringToHash(name)); }
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { m_strState = stateName; m_fStateStart = Time.time - normalizedTime; }
		public string CurrentState { get { return m_strState; } }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_strName = m_strState, m_fTime = m_strState == null ? 0f : (Time.time - m_fStateStart) * speed }; }
		public void Rebind() { m_params.Clear(); m_strState = null; }
	}
	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = true; return true; }
		public bool Play(string animation) { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		List<Particle> m_particles = new List<Particle>();
		float m_fStartTime = -1f;
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public Color32 color { get; set; }
			public float startSize { get; set; }
			public float remainingLifetime { get; set; }
			public float startLifetime { get; set; }
			public float rotation { get; set; }
		}
		public struct MainModule
		{
			internal ParticleSystem m_ps;
			public bool loop { get { return m_ps.loop; } set { m_ps.loop = value; } }
			public float duration { get { return m_ps.duration; } set { m_ps.duration = value; } }
			public int maxParticles { get { return m_ps.maxParticles; } set { m_ps.maxParticles = value; } }
			public MinMaxGradient startColor { get { return m_ps.m_startColor; } set { m_ps.m_startColor = value; } }
			public float simulationSpeed { get { return m_ps.playbackSpeed; } set { m_ps.playbackSpeed = value; } }
		}
		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color c) { color = c; }
			public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient(c); }
		}
		public struct EmissionModule { internal ParticleSystem m_ps; public bool enabled { get { return m_ps.m_bEmission; } set { m_ps.m_bEmission = value; } } }
		internal MinMaxGradient m_startColor = new MinMaxGradient(Color.white);
		internal bool m_bEmission = true;
		public MainModule main { get { return new MainModule { m_ps = this }; } }
		public EmissionModule emission { get { return new EmissionModule { m_ps = this }; } }
		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public int maxParticles { get; set; } = 1000;
		public bool playOnAwake { get; set; } = true;
		public float playbackSpeed { get; set; } = 1f;
		public Color startColor { get { return m_startColor.color; } set { m_startColor = value; } }
		public float startSize { get; set; } = 1f;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float time { get { return isPlaying ? Time.time - m_fStartTime : 0f; } }
		public bool isPlaying { get { return m_fStartTime >= 0f && (loop || Time.time - m_fStartTime < duration); } }
		public bool isStopped { get { return !isPlaying; } }
		public bool isPaused { get; private set; }
		public int particleCount { get { return m_particles.Count; } }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { m_fStartTime = Time.time; isPaused = false; if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { m_fStartTime = -1f; if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false); }
		public void Pause() { isPaused = true; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { m_particles.Clear(); if (withChildren) foreach (ParticleSystem c in Children()) c.Clear(false); }
		public void Simulate(float t) { }
		public void Emit(int count) { for (int i = 0; i < count && m_particles.Count < maxParticles; i++) m_particles.Add(new Particle { position = transform.position, color = startColor, startSize = startSize, startLifetime = startLifetime, remainingLifetime = startLifetime }); }
		public int GetParticles(Particle[] particles) { int n = Math.Min(particles.Length, m_particles.Count); m_particles.CopyTo(0, particles, 0, n); return n; }
		public void SetParticles(Particle[] particles, int size) { m_particles = particles.Take(size).ToList(); }
		IEnumerable<ParticleSystem> Children() { return GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this); }
	}
	public class ParticleSystemRenderer : Renderer { }

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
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
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public bool isPlaying { get { return m_fStart >= 0f && !m_bPaused && clip != null && (loop || Time.time - m_fStart <= clip.length); } }
		public void Play() { m_fStart = Time.time; m_bPaused = false; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { m_fStart = -1f; m_bPaused = false; }
		public void Pause() { m_bPaused = true; }
		public void UnPause() { m_bPaused = false; }
	}

	public class Collider2D : Behaviour { public bool isTrigger { get; set; } }
	public class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; public Vector2 offset { get; set; } }
	public class CircleCollider2D : Collider2D { public float radius { get; set; } = 0.5f; }
}
