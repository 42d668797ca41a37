/*
 * Counts a number between FromValue and ToValue on a TextMeshProUGUI with a LeanTween value tween,
 * writing each step as text through FormatValue. TweenStart picks the direction, cancels the
 * previous tween by its stored id and records the new id. The current value is kept in the shared
 * tween parameters. Formatting follows NumericFormat and, when set, the CountryLocale culture.
 */
using UnityEngine; 
using JalraNix.Utilities;
using System.Globalization;

namespace JalraNix.UI
{
    [RequireComponent(typeof(TMPro.TextMeshProUGUI))]
    public class TweenValueTextPro : TweenBase
    {
        //-----------------------------------------------------------------

        #region Public Vars

        public float FromValue;
        public float ToValue = 100f;
        
        //Numeric formatting     
        public string   NumericFormat   = "N0";
        public string   CountryLocale   = "en-US";

        public bool     _InitializeOnce;

        #endregion 
        
        //-----------------------------------------------------------------

        #region Private Vars

        [SerializeField]
        private TMPro.TextMeshProUGUI _TextValue;

        #endregion

        //-----------------------------------------------------------------

        #region TweenBase Implementations

        protected override void InitTween()
        {            
            _tweenParams.TweenEventId = _TweenEventId;
            
            if (_TextValue == null)
            {
                _TextValue = GetComponent<TMPro.TextMeshProUGUI>();
            }

            if (_TextValue == null)
            {
                TraceError("There is no TextMeshProUGUI component attached to " + transform.name);
            }
        }

        protected override void TweenStart(bool reverse = false)
        {
            var fromValue   = (!reverse)? FromValue : ToValue;
            var toValue     = (!reverse)? ToValue : FromValue;
            
            // Only the stored value is set here; the label keeps its previous text until the first
            // TweenUpdate.
            _tweenParams.CurrentValue   = fromValue; 
  
            CancelTween(_tweenParams.TweenUniqueId);
            var iTween = LeanTween.value(gameObject, fromValue, toValue, _Duration )
                .setDelay(_StartDelay)
                .setEase(_TweenEaseType);
            
            SetEventHandlers(iTween, true);
            _tweenParams.TweenUniqueId  = iTween.uniqueId;
        }

        protected override void TweenStop()
        {
            CancelTween(_tweenParams.TweenUniqueId);
        }

        protected override void TweenUpdate(float val)
        {
            _tweenParams.CurrentValue = val;
            _TextValue.text = FormatValue(_tweenParams.CurrentValue);
        }
        
        #endregion 

        //-----------------------------------------------------------------

        #region Methods

        private string FormatValue(float value)
        {
            var value_string = string.Empty;
            var numerFormat = string.Empty;
            
            //check if the value has negative number, notice that this is done to ignore the '-' sign it will be re-added later but with $ symbol   
            //$ symbol must be before the '-' notation -$100
            var isNegative = (value < 0)? true : false;

            // For a "C" format such as "C2", the digits are formatted as "N2" on the absolute
            // value and a literal "$" is put in front, with the minus before it. So -1234.5 in
            // en-US becomes "-$1,234.50". The symbol is "$" whatever culture CountryLocale names.
            if (StringUtils.Left(NumericFormat, 1) == "C")
            {   
                numerFormat = NumericFormat.Replace('C', 'N');
                value = Mathf.Abs(value);

                if (CountryLocale == string.Empty)
                {
                    value_string = "$" + value.ToString(numerFormat);
                }
                else
                {
                    value_string = "$" + value.ToString(numerFormat, CultureInfo.CreateSpecificCulture(CountryLocale));
                }

                if (isNegative)
                {
                    value_string = "-" + value_string;
                }
            }
            else
            {
                //plain 'N' format
                if (CountryLocale == string.Empty)
                {
                    // An empty CountryLocale formats with the thread's current culture. A
                    // lowercase "c" format also lands in this branch and uses the culture's own
                    // currency pattern.
                    value_string = value.ToString(NumericFormat);
                }
                else
                {
                    // A new CultureInfo is built on every update, and group separators follow it:
                    // "N0" turns 1234.6 into "1,235" for en-US and "1.235" for de-DE. An unknown
                    // culture name throws CultureNotFoundException.
                    value_string = value.ToString(NumericFormat, CultureInfo.CreateSpecificCulture(CountryLocale));
                }

            }

            return value_string;
        }


        public void Reset()
        {
            // Writes a literal "0", whatever NumericFormat or CountryLocale is set.
            if (_TextValue != null)
                _TextValue.text = "0";
        }
        
        #endregion
    }
}
