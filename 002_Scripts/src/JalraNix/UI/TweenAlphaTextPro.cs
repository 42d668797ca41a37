/*
 * Fades the alpha of a TextMeshProUGUI between FromAlpha and ToAlpha with a LeanTween value tween.
 * Each step is written into a color whose RGB was captured in InitTween. TweenStart sets the
 * starting alpha at once, cancels the previous tween by its stored id and records the new tween's
 * id, which TweenStop uses to cancel it.
 */
using UnityEngine; 

namespace JalraNix.UI
{
    [RequireComponent(typeof(TMPro.TextMeshProUGUI))]
    public class TweenAlphaTextPro : TweenBase
    {
        //-----------------------------------------------------------------

        #region Public Vars

        public float FromAlpha = 1f;
        public float ToAlpha;

        #endregion 

        //-----------------------------------------------------------------

        #region Private Vars

        private Color  _textColor;

        [SerializeField]
        private TMPro.TextMeshProUGUI _textRenderer;

        #endregion

        //-----------------------------------------------------------------

        #region TweenBase Implementations
        
        protected override void InitTween()
        {
            _tweenParams.TweenEventId = _TweenEventId;
            
            if (_textRenderer == null)
            {
                _textRenderer = GetComponent<TMPro.TextMeshProUGUI>(); 
            }
             
            if (_textRenderer == null)
            {
                TraceError("There is no TextMeshProUGUI component attached to " + transform.name);
                return;
            }

            // The RGB is cached once here, so color changes made to the text later are overwritten
            // by the next tween step.
            _textColor = new Color(_textRenderer.color.r, _textRenderer.color.g, _textRenderer.color.b, FromAlpha);
        }

        protected override void TweenStart(bool reverse = false)
        {
            // Reverse swaps the two ends: with FromAlpha 1 and ToAlpha 0, a reversed tween fades
            // from 0 up to 1.
            var fromValue   = (!reverse)? FromAlpha : ToAlpha;
            var toValue     = (!reverse)? ToAlpha : FromAlpha;

            _textColor.a    = fromValue; 
            _textRenderer.color  = _textColor;

            // Cancelling first stops an earlier tween from writing alpha at the same time as the
            // new one.
            CancelTween(_tweenParams.TweenUniqueId);
            var iTween = LeanTween.value(gameObject, fromValue, toValue, _Duration )
                .setDelay(_StartDelay)
                .setEase(_TweenEaseType);
            
            SetEventHandlers(iTween, true);
            _tweenParams.TweenUniqueId  = iTween.uniqueId;
        }
        protected override void TweenUpdate(float val)
        {
            _textColor.a = val;
            _textRenderer.color  = _textColor;
        }
        protected override void TweenStop()
        {
            CancelTween(_tweenParams.TweenUniqueId);
        }

        #endregion
    }
}
