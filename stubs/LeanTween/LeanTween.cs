// Stands in for LeanTween (the tween library): a small tween engine stepped by Time.deltaTime on the engine's frame clock.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only three ease types exist in this stub, while LeanTween's LeanTweenType offers many more, such
/// as easeOutQuad and easeInOutSine.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeOutSine,
    easeInOutQuad
}

/// <summary>One running tween: a float going from From to To over Duration, applied to its target each frame.</summary>
public class LTDescr
{
    private static int _lastId;

    internal readonly GameObject Target;
    internal readonly float To;
    internal readonly float Duration;
    internal float From;
    internal float Delay;
    internal float Elapsed;
    internal bool Started;
    internal LeanTweenType Ease = LeanTweenType.linear;
    internal Func<float> ReadFrom;
    internal Action OnStart;
    internal Action<float, float> Apply;
    internal Action<float> OnUpdate;
    internal Action OnComplete;

    internal LTDescr(GameObject target, float from, float to, float duration)
    {
        Target = target;
        From = from;
        To = to;
        Duration = duration;
        uniqueId = ++_lastId;
    }

    public int uniqueId { get; }

    /// <summary>
    /// LTDescr in this stub has only the four setters setDelay, setEase, setOnUpdate and
    /// setOnComplete, while LeanTween's LTDescr also has others, such as setLoopPingPong and
    /// setRepeat.
    /// </summary>
    public LTDescr setDelay(float delay)
    {
        Delay = delay;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        Ease = easeType;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        OnUpdate = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        OnComplete = onComplete;
        return this;
    }

    /// <summary>Advances the tween by dt seconds; true once it has reached its end value.</summary>
    internal bool Step(float dt)
    {
        if (Delay > 0)
        {
            Delay -= dt;
            if (Delay > 0)
            {
                return false;
            }
            dt = -Delay;
            Delay = 0;
        }
        if (!Started)
        {
            Started = true;
            if (ReadFrom != null)
            {
                From = ReadFrom();
            }
            OnStart?.Invoke();
        }
        Elapsed += dt;
        float ratio = Duration > 0 ? Mathf.Clamp01(Elapsed / Duration) : 1f;
        float value = ratio >= 1f ? To : From + (To - From) * Eased(Ease, ratio);
        Apply?.Invoke(value, ratio);
        OnUpdate?.Invoke(value);
        return ratio >= 1f;
    }

    private static float Eased(LeanTweenType ease, float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutSine:
                return Mathf.Sin(t * Mathf.PI * 0.5f);
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) * 0.5f;
            default:
                return t;
        }
    }
}

/// <summary>
/// This stub covers only some of LeanTween's static calls, while LeanTween also has others, such as
/// delayedCall and isTweening.
/// </summary>
public static class LeanTween
{
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();
    private static LeanTweenRunner _runner;

    #region Tweens

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(new LTDescr(gameObject, from, to, time));
    }

    public static LTDescr value(GameObject gameObject, Action<float, float> callOnUpdateRatio, float from, float to, float time)
    {
        var d = new LTDescr(gameObject, from, to, time);
        d.Apply = callOnUpdateRatio;
        return Add(d);
    }

    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        var d = new LTDescr(rectTrans.gameObject, 1f, to, time);
        d.ReadFrom = () =>
        {
            Graphic graphic = rectTrans.GetComponent<Graphic>();
            return graphic != null ? graphic.color.a : 1f;
        };
        d.Apply = (v, r) =>
        {
            foreach (Graphic graphic in rectTrans.GetComponents<Graphic>())
            {
                Color c = graphic.color;
                c.a = v;
                graphic.color = c;
            }
        };
        return Add(d);
    }

    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        var d = new LTDescr(rectTrans.gameObject, 0f, 1f, time);
        Color start = to;
        d.OnStart = () =>
        {
            Graphic graphic = rectTrans.GetComponent<Graphic>();
            start = graphic != null ? graphic.color : to;
        };
        d.Apply = (v, r) =>
        {
            foreach (Graphic graphic in rectTrans.GetComponents<Graphic>())
            {
                graphic.color = Color.Lerp(start, to, v);
            }
        };
        return Add(d);
    }

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        var d = new LTDescr(rectTrans.gameObject, 0f, 1f, time);
        Vector3 start = to;
        d.OnStart = () => start = rectTrans.anchoredPosition3D;
        d.Apply = (v, r) => rectTrans.anchoredPosition3D = Vector3.LerpUnclamped(start, to, v);
        return Add(d);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        var d = new LTDescr(gameObject, 0f, 1f, time);
        Vector3 start = to;
        d.OnStart = () => start = gameObject.transform.localPosition;
        d.Apply = (v, r) => gameObject.transform.localPosition = Vector3.LerpUnclamped(start, to, v);
        return Add(d);
    }

    /// <summary>Moves along a path of cubic Bezier curves, each four points (start, control, control, end).</summary>
    public static LTDescr moveLocal(GameObject gameObject, Vector3[] to, float time)
    {
        var d = new LTDescr(gameObject, 0f, 1f, time);
        int segments = to.Length / 4;
        d.Apply = (v, r) =>
        {
            if (segments == 0)
            {
                gameObject.transform.localPosition = to[to.Length - 1];
                return;
            }
            float along = Mathf.Clamp01(v) * segments;
            int i = Mathf.Min((int)along, segments - 1);
            float t = along - i;
            float u = 1f - t;
            Vector3 p0 = to[i * 4], p1 = to[i * 4 + 1], p2 = to[i * 4 + 2], p3 = to[i * 4 + 3];
            gameObject.transform.localPosition = u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
        };
        return Add(d);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        var d = new LTDescr(gameObject, 0f, to, time);
        d.ReadFrom = () => gameObject.transform.localPosition.y;
        d.Apply = (v, r) =>
        {
            Vector3 p = gameObject.transform.localPosition;
            p.y = v;
            gameObject.transform.localPosition = p;
        };
        return Add(d);
    }

    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        var d = new LTDescr(gameObject, 0f, add, time);
        Quaternion start = Quaternion.identity;
        d.OnStart = () => start = gameObject.transform.localRotation;
        d.Apply = (v, r) => gameObject.transform.localRotation = start * Quaternion.AngleAxis(v, axis);
        return Add(d);
    }

    public static LTDescr rotateAroundLocal(RectTransform rectTrans, Vector3 axis, float add, float time)
    {
        return rotateAroundLocal(rectTrans.gameObject, axis, add, time);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var d = new LTDescr(gameObject, 0f, 1f, time);
        Vector3 start = to;
        d.OnStart = () => start = gameObject.transform.localScale;
        d.Apply = (v, r) => gameObject.transform.localScale = Vector3.LerpUnclamped(start, to, v);
        return Add(d);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return scale(rectTrans.gameObject, to, time);
    }

    #endregion

    #region Cancel

    public static void cancel(GameObject gameObject)
    {
        _tweens.RemoveAll(d => ReferenceEquals(d.Target, gameObject));
    }

    public static void cancel(GameObject gameObject, int uniqueId, bool callOnComplete = false)
    {
        LTDescr tween = _tweens.Find(d => d.uniqueId == uniqueId && ReferenceEquals(d.Target, gameObject));
        if (tween == null)
        {
            return;
        }
        _tweens.Remove(tween);
        if (callOnComplete)
        {
            tween.OnComplete?.Invoke();
        }
    }

    #endregion

    #region Frame loop

    private static LTDescr Add(LTDescr tween)
    {
        if (_runner == null)
        {
            // first use, or the engine was reset: the tweens left belonged to destroyed objects
            _tweens.Clear();
            var go = new GameObject("~LeanTween");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            _runner = go.AddComponent<LeanTweenRunner>();
        }
        _tweens.Add(tween);
        return tween;
    }

    /// <summary>Steps every tween by one frame; a tween whose GameObject is destroyed is dropped.</summary>
    internal static void Step(float dt)
    {
        foreach (LTDescr tween in _tweens.ToArray())
        {
            if (!_tweens.Contains(tween))
            {
                continue;
            }
            if (tween.Target == null)
            {
                _tweens.Remove(tween);
                continue;
            }
            try
            {
                if (tween.Step(dt))
                {
                    _tweens.Remove(tween);
                    tween.OnComplete?.Invoke();
                }
            }
            catch (Exception e)
            {
                _tweens.Remove(tween);
                UnityEngine.StandIn.Engine.Report(e);
            }
        }
    }

    #endregion
}

/// <summary>The hidden behaviour whose Update steps the tweens.</summary>
internal sealed class LeanTweenRunner : MonoBehaviour
{
    private void Update()
    {
        LeanTween.Step(Time.deltaTime);
    }
}
