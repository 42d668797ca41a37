/*
 * Pooled bet-chip visual that flies from a player's stack to a pot. Restart reads the start and
 * end positions from JSON, places the chips and resets their colour. After a random delay within
 * _SpawnDelay, it plays a sound and enables the position tween. Tween callbacks then start a fade
 * once the move ends and deactivate the object on any other event.
 */
#region Namespaces/Using Directives

using System.Collections;

using JalraNix;
using JalraNix.UI;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

#endregion

public class BetChips : MonoActorBase, IPoolable
{
    #region Inner Classes

    [System.Serializable]
    public class BetChipsParams
    {
        public Vector3 StartPos;
        public Vector3 EndPos;
        
        public BetChipsParams()
        {
            StartPos = Vector3.zero;
            EndPos = Vector3.zero;
        }
    }

    #endregion

    #region Inspector Members

    [SerializeField] private AudioSource _AudioSource = null;
    [SerializeField] private Image _Skin = null;
    [SerializeField] private TweenPositionUI _TweenPosition = null;
    [SerializeField] private TweenAlphaImage _TweenAlpha = null;
    [SerializeField] private Vector2 _SpawnDelay = new Vector2(0.1f, 0.3f);

    #endregion

    #region Members

    private BetChipsParams _betChipsParams = new BetChipsParams();
    /// <summary>
    /// Opaque white, applied on each Restart so a reused object starts fully visible.
    /// </summary>
    private Color _skinColor = new Color(1, 1, 1, 1);

    #endregion

    #region Implementation of IMonoActor

    public void Restart(string serializedParams, UnityAction<string, string> onAction)
    {
        // An empty string leaves the object untouched; FromJsonOverwrite updates only the fields
        // present in the JSON, so any missing ones keep their previous values.
        if (serializedParams != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _betChipsParams);
            transform.localPosition = _betChipsParams.StartPos;
            _Skin.color = _skinColor;
            _TweenPosition.MoveTo = _betChipsParams.EndPos;

            StartCoroutine("MoveChips");
        }
    }

    public void Execute(string cmd, string serializedParams)
    {
        // N/A
    }

    public void Shutdown(string serializedParams)
    {
        // N/A
    }

    #endregion

    #region Utilities

    IEnumerator MoveChips()
    {
        // The random delay, 0.1 to 0.3 seconds by default, means each spawned set starts moving at
        // a slightly different moment.
        yield return new WaitForSeconds(UnityEngine.Random.Range(_SpawnDelay.x, _SpawnDelay.y));
        _AudioSource.Play();
        _TweenPosition.enabled = true;
    }

    public void OnTweenComplete(string tweenEventId)
    {
        // MOVE_CHIPS starts the fade; any other event id stops the fade and deactivates the
        // object. The position tween is disabled in both cases.
        if (tweenEventId == "MOVE_CHIPS")
        {
            _TweenAlpha.enabled = true;
        }
        else
        {
            _TweenAlpha.enabled = false;
            gameObject.SetActive(false);
        }
        _TweenPosition.enabled = false;
    }

    #endregion
}
