// Stand-in for the LeanTween tweening library (LeanTween, LTDescr, LTBezierPath, LeanTweenType): each
// tween moves its value from start to end over its time on the engine's clock, then runs its
// completion with its parameter; delay, repeat, ping-pong and cancel as named.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeInQuad, easeInCubic, easeInOutSine }

public class LTBezierPath
{
	public Vector3[] pts;
	public LTBezierPath(Vector3[] pts) { this.pts = pts; }
	/// <summary>A point along the chained cubic curves (start, control, control, end per four points).</summary>
	public Vector3 point(float ratio)
	{
		// Every four points make one curve read as start, control, control, end, and each curve
		// gets an equal share of the ratio; LeanTween reads the middle two as end control then
		// start control and shares the ratio by curve length.
		int curves = Math.Max(1, pts.Length / 4);
		float f = Mathf.Clamp01(ratio) * curves;
		int i = Math.Min((int)f, curves - 1);
		float t = f - i, u = 1f - t;
		Vector3 a = pts[i * 4], b = pts[i * 4 + 1], c = pts[i * 4 + 2], d = pts[i * 4 + 3];
		return a * (u * u * u) + b * (3 * u * u * t) + c * (3 * u * t * t) + d * (t * t * t);
	}
}

public class LTDescr
{
	internal GameObject m_target;
	internal float m_fTime, m_fPassed, m_fDelay;
	internal int m_nLoops = 1;
	internal bool m_bPingPong, m_bBack, m_bOrient2d;
	internal LeanTweenType m_ease = LeanTweenType.linear;
	internal Action<float> m_apply;
	internal Func<Action<float>> m_begin;
	internal Action m_onComplete;
	internal Action<object> m_onCompleteObj;
	internal object m_onCompleteParam;
	internal LTBezierPath m_path;

	public LTDescr setEase(LeanTweenType easeType) { m_ease = easeType; return this; }
	public LTDescr setDelay(float delay) { m_fDelay = delay; return this; }
	public LTDescr setRepeat(int repeat) { m_nLoops = repeat; return this; }
	public LTDescr setLoopPingPong() { m_bPingPong = true; if (m_nLoops <= 1) m_nLoops = -1; return this; }
	public LTDescr setOnComplete(Action onComplete) { m_onComplete = onComplete; return this; }
	public LTDescr setOnComplete(Action<object> onComplete) { m_onCompleteObj = onComplete; return this; }
	public LTDescr setOnCompleteParam(object onCompleteParam) { m_onCompleteParam = onCompleteParam; return this; }
	public LTDescr setOrientToPath2d(bool doesOrient2d) { m_bOrient2d = doesOrient2d; return this; }

	internal float Eased(float t)
	{
		switch (m_ease)
		{
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
			default: return t;
		}
	}
}

public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> s_tweens = new List<LTDescr>();
	static LeanTween s_runner;

	/// <summary>
	/// The size argument is ignored and tweens go into an unbounded list, where LeanTween reserves
	/// a fixed number of slots.
	/// </summary>
	public static void init(int maxSimultaneousTweens) { Runner(); }
	static void Runner()
	{
		if (s_runner != null) return;
		GameObject go = new GameObject("~LeanTween");
		DontDestroyOnLoad(go);
		s_runner = go.AddComponent<LeanTween>();
	}

	static LTDescr Add(GameObject target, float time, Func<Action<float>> begin)
	{
		Runner();
		LTDescr d = new LTDescr { m_target = target, m_fTime = time, m_begin = begin };
		s_tweens.Add(d);
		return d;
	}
	static Action<float> Lerp(Func<Vector3> get, Action<Vector3> set, Vector3 to)
	{
		Vector3 from = get();
		return t => set(Vector3.LerpUnclamped(from, to, t));
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform tr = gameObject.transform;
		return Add(gameObject, time, () => Lerp(() => tr.position, v => tr.position = v, to));
	}
	public static LTDescr move(GameObject gameObject, Vector2 to, float time) { return move(gameObject, new Vector3(to.x, to.y, gameObject.transform.position.z), time); }
	public static LTDescr move(GameObject gameObject, Vector3[] to, float time)
	{
		Transform tr = gameObject.transform;
		LTBezierPath path = new LTBezierPath(to);
		LTDescr d = null;
		d = Add(gameObject, time, () => t =>
		{
			Vector3 p = path.point(t);
			if (d.m_bOrient2d)
			{
				Vector3 dir = path.point(Math.Min(1f, t + 0.001f)) - p;
				if (dir.sqrMagnitude > 1e-12f) tr.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
			}
			tr.position = p;
		});
		d.m_path = path;
		return d;
	}
	public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
	{
		return Add(rectTrans.gameObject, time, () => Lerp(() => rectTrans.anchoredPosition3D, v => rectTrans.anchoredPosition3D = v, to));
	}
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform tr = gameObject.transform;
		return Add(gameObject, time, () => Lerp(() => tr.localScale, v => tr.localScale = v, to));
	}
	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) { return scale(rectTrans.gameObject, to, time); }
	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
	{
		Transform tr = gameObject.transform;
		return Add(gameObject, time, () => Lerp(() => tr.eulerAngles, v => tr.eulerAngles = v, to));
	}
	/// <summary>Fades the sprite renderers of the object and its children to the alpha.</summary>
	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		return Add(gameObject, time, () =>
		{
			SpriteRenderer[] srs = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
			float[] from = Array.ConvertAll(srs, s => s.color.a);
			return t =>
			{
				for (int i = 0; i < srs.Length; i++) { Color c = srs[i].color; c.a = Mathf.LerpUnclamped(from[i], to, t); srs[i].color = c; }
			};
		});
	}
	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return Add(null, delayTime, () => t => { }).setOnComplete(callback);
	}

	public static bool isTweening(GameObject gameObject) { return s_tweens.Exists(d => d.m_target == (object)gameObject); }
	public static void cancel(GameObject gameObject) { cancel(gameObject, false); }
	public static void cancel(GameObject gameObject, bool callOnComplete)
	{
		foreach (LTDescr d in s_tweens.FindAll(x => x.m_target == (object)gameObject))
		{
			s_tweens.Remove(d);
			if (callOnComplete) Complete(d);
		}
	}
	static void Complete(LTDescr d)
	{
		if (d.m_onComplete != null) d.m_onComplete();
		else if (d.m_onCompleteObj != null) d.m_onCompleteObj(d.m_onCompleteParam);
	}

	void Update()
	{
		float dt = Time.deltaTime;
		foreach (LTDescr d in s_tweens.ToArray())
		{
			if (!s_tweens.Contains(d)) continue;
			if (d.m_target != (object)null && d.m_target == null) { s_tweens.Remove(d); continue; }
			if (d.m_fDelay > 0f) { d.m_fDelay -= dt; if (d.m_fDelay > 0f) continue; dt = -d.m_fDelay; d.m_fDelay = 0f; }
			if (d.m_begin != null) { d.m_apply = d.m_begin(); d.m_begin = null; }
			d.m_fPassed += dt;
			float ratio = d.m_fTime <= 0f ? 1f : Mathf.Clamp01(d.m_fPassed / d.m_fTime);
			try { d.m_apply(d.Eased(d.m_bBack ? 1f - ratio : ratio)); }
			catch (Exception e) { Debug.LogException(e); s_tweens.Remove(d); continue; }
			if (ratio < 1f) continue;
			if (d.m_nLoops != 1)
			{
				if (d.m_nLoops > 1) d.m_nLoops--;
				d.m_fPassed = 0f;
				if (d.m_bPingPong) d.m_bBack = !d.m_bBack;
				continue;
			}
			s_tweens.Remove(d);
			try { Complete(d); } catch (Exception e) { Debug.LogException(e); }
		}
	}
}
