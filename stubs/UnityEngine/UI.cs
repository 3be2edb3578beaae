// Stand-in for the Unity engine's UI parts (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events,
// UnityEngine.SceneManagement): widgets keep what the code sets; a button's click runs its listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	/// <summary>A call wired in the editor (a prefab's "m_PersistentCalls"): a method of an object, by name.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string method;
	}
	public class UnityEvent
	{
		readonly List<UnityAction> m_listeners = new List<UnityAction>();
		[SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		public void AddListener(UnityAction call) { m_listeners.Add(call); }
		public void RemoveListener(UnityAction call) { m_listeners.Remove(call); }
		public void RemoveAllListeners() { m_listeners.Clear(); }
		public void Invoke()
		{
			foreach (PersistentCall c in m_PersistentCalls.ToArray())
				if (c.target != null) Engine.Call(c.target, c.method, null);
			foreach (UnityAction a in m_listeners.ToArray()) a();
		}
		/// <summary>An instantiated copy keeps the wired calls, pointed at the copies, and none of the listeners added at run time.</summary>
		internal UnityEvent Copy(Func<Object, Object> remap)
		{
			UnityEvent e = (UnityEvent)Activator.CreateInstance(GetType(), true);
			foreach (PersistentCall c in m_PersistentCalls) e.m_PersistentCalls.Add(new PersistentCall { target = remap(c.target), method = c.method });
			return e;
		}
	}
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { m_listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_listeners.Remove(call); }
		public void RemoveAllListeners() { m_listeners.Clear(); }
		public void Invoke(T0 arg) { foreach (UnityAction<T0> a in m_listeners.ToArray()) a(arg); }
	}
}

namespace UnityEngine
{
	public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool overrideSorting { get; set; }
		public float scaleFactor { get; set; } = 1f;
	}
	public sealed class CanvasRenderer : Component { public Color color { get; set; } = Color.white; public float alpha { get; set; } = 1f; }
	public sealed class CanvasGroup : Behaviour { public float alpha { get; set; } = 1f; public bool interactable { get; set; } = true; public bool blocksRaycasts { get; set; } = true; }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
		public GameObject selectedObject { get; set; }
	}
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public int pointerId { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public int clickCount { get; set; }
	}
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public float distance { get; set; }
		public int depth { get; set; }
	}
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
		void OnEnable() { if (current == null) current = this; }
		void OnDisable() { if (current == this) current = null; }
		/// <summary>The UI graphics under the point that take raycasts, topmost (last drawn) first.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			List<UI.Graphic> hits = new List<UI.Graphic>();
			foreach (GameObject root in Engine.Live().Where(g => g.transform.parent == null && g.activeInHierarchy))
				foreach (UI.Graphic g in root.GetComponentsInChildren<UI.Graphic>())
					if (g.enabled && g.raycastTarget && g.Contains(eventData.position)) hits.Add(g);
			hits.Reverse();
			foreach (UI.Graphic g in hits) raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
		}
		public bool IsPointerOverGameObject() { List<RaycastResult> r = new List<RaycastResult>(); RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, r); return r.Count > 0; }
		public bool IsPointerOverGameObject(int pointerId) { return IsPointerOverGameObject(); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = color; c.a = alpha; color = c; }
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { color = targetColor; }
		public virtual void SetNativeSize() { }
		public void SetAllDirty() { }
		internal bool Contains(Vector2 p)
		{
			RectTransform rt = rectTransform;
			if (rt == null) return false;
			foreach (ICanvasRaycastFilter f in GetComponents<ICanvasRaycastFilter>()) if (!f.IsRaycastLocationValid(p, null)) return false;
			Vector3 local = rt.InverseTransformPoint(new Vector3(p.x, p.y, rt.position.z));
			return rt.rect.Contains((Vector2)local);
		}
	}
	public abstract class MaskableGraphic : Graphic { public bool maskable { get; set; } = true; }
	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
		public Font font { get; set; }
		public TextAnchor alignment { get; set; }
		public FontStyle fontStyle { get; set; }
		public bool supportRichText { get; set; } = true;
		public bool resizeTextForBestFit { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public float preferredWidth { get { return text.Length * fontSize * 0.5f; } }
	}
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		Sprite m_overrideSprite;
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get { return m_overrideSprite ?? sprite; } set { m_overrideSprite = value; } }
		public Type type { get; set; }
		public FillMethod fillMethod { get; set; }
		public float fillAmount { get; set; } = 1f;
		public bool preserveAspect { get; set; }
		public bool fillClockwise { get; set; } = true;
		public int fillOrigin { get; set; }
		public override void SetNativeSize() { if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size; }
	}
	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
	}
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Graphic targetGraphic { get; set; }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
	}
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		/// <summary>A click, as a tap on an interactable button gives.</summary>
		public void Click() { if (isActiveAndEnabled && interactable) onClick.Invoke(); }
	}
	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		bool m_bIsOn;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public bool isOn { get { return m_bIsOn; } set { if (m_bIsOn == value) return; m_bIsOn = value; onValueChanged.Invoke(value); } }
	}
	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		float m_fValue;
		public float minValue { get; set; }
		public float maxValue { get; set; } = 1f;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float value { get { return m_fValue; } set { float v = Mathf.Clamp(value, minValue, maxValue); if (v == m_fValue) return; m_fValue = v; onValueChanged.Invoke(v); } }
	}
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }
		public Vector2 normalizedPosition { get; set; }
		public float horizontalNormalizedPosition { get { return normalizedPosition.x; } set { normalizedPosition = new Vector2(value, normalizedPosition.y); } }
		public float verticalNormalizedPosition { get { return normalizedPosition.y; } set { normalizedPosition = new Vector2(normalizedPosition.x, value); } }
		public void StopMovement() { velocity = Vector2.zero; }
	}
	public class Mask : UIBehaviour { public bool showMaskGraphic { get; set; } = true; }
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
		public ScaleMode uiScaleMode { get; set; }
		public ScreenMatchMode screenMatchMode { get; set; }
		public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
		public float matchWidthOrHeight { get; set; }
	}
	public class GraphicRaycaster : UIBehaviour { }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}
	public enum LoadSceneMode { Single, Additive }
	public static class SceneManager
	{
		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() { return new Scene { name = Engine.CurrentScene, buildIndex = Engine.Scenes.IndexOf(Engine.CurrentScene) }; }
		public static void LoadScene(string sceneName) { Engine.LoadLevel(sceneName); }
		public static void LoadScene(int sceneBuildIndex) { Engine.LoadLevel(Engine.Scenes[sceneBuildIndex]); }
		internal static void RaiseLoaded(string name, int index)
		{
			if (sceneLoaded != null) sceneLoaded(new Scene { name = name, buildIndex = index }, LoadSceneMode.Single);
		}
	}
}
