/*
 * Animates a float between FromValue and ToValue with LeanTween and rewrites a TextMeshPro label
 * with the formatted value on every update. TweenStart cancels the tween whose id is stored in
 * _tweenParams, starts a new one and stores its id, so TweenStop and later starts cancel the tween
 * that is running.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using com.mirifen.fw.core;
using com.mirifen.fw.utilities;

public class TweenValueTextPro : BaseObjectTween
{
    public float        FromValue;
    [SerializeField]
    private TextMeshProUGUI  _TextValue;
    public float        ToValue = 100f;
    public string       NumericFormat = "N0";
    public string       CountryLocale = "en-US";

    protected override void InitTween()
    {
        _tweenParams.TweenEventId = TweenEventId;
        if (_TextValue == null)
        {
            AppDebug.LogError("There is no TextMeshProUGUI component attached to " + transform.name, String.Empty);
        }
    }

    protected override void TweenStart(bool reverse = false)
    {
        // Reverse swaps the endpoints, so the value runs from ToValue back to FromValue.
        float c = reverse ? ToValue : FromValue;
        float s = reverse ? FromValue : ToValue;
        _tweenParams.CurrentValue = c;
        CancelTween(_tweenParams.TweenUniqueId);
        LTDescr tween = LeanTween.value(gameObject, c, s, Duration)
            .setDelay(StartDelay)
            .setEase(TweenEaseType)
            .setOnUpdate((float val) =>
            {
                _tweenParams.CurrentValue = val;
                _TextValue.text = FormatValue(_tweenParams.CurrentValue);
            });
        _SendOnUpdateEvent = false;
        SetEventHandlers(tween);
        _tweenParams.TweenUniqueId = tween.uniqueId;
    }

    private string FormatValue(float value)
    {
        string formatted = String.Empty;
        string format = String.Empty;
        bool isNeg = value < 0f;
        // A format whose Left(1) is "C" is treated as currency: each C becomes N, the absolute
        // value is formatted, then "$" and the minus sign are prefixed. Example: "C2", -1234.5,
        // en-US gives "N2", "1,234.50", "$1,234.50", then "-$1,234.50".
        if (NumericFormat.Left(1) == "C")
        {
            format = NumericFormat.Replace('C', 'N');
            value = Mathf.Abs(value);
            // An empty locale formats with the current culture.
            if (CountryLocale == String.Empty)
            {
                formatted = "$" + value.ToString(format);
            }
            else
            {
                formatted = "$" + value.ToString(format, CultureInfo.CreateSpecificCulture(CountryLocale));
            }
            if (isNeg)
            {
                formatted = "-" + formatted;
            }
        }
        else
        {
            if (CountryLocale == String.Empty)
            {
                formatted = value.ToString(NumericFormat);
            }
            else
            {
                formatted = value.ToString(NumericFormat, CultureInfo.CreateSpecificCulture(CountryLocale));
            }
        }
        return formatted;
    }

    protected override void TweenStop()
    {
        CancelTween(_tweenParams.TweenUniqueId);
    }

    /// <summary>
    /// Writes a literal "0", ignoring NumericFormat and CountryLocale.
    /// </summary>
    public void Reset()
    {
        if (_TextValue != null)
        {
            _TextValue.text = "0";
        }
    }
}
