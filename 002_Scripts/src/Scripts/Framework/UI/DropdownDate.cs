/*
 * Drives three Unity dropdowns as a day, month and year picker. On enable it fills twelve month
 * names, 31 days and a year list, selecting the latest year. OnDateValueChanged resizes the day
 * list to fit the chosen month and year. GetDate returns the choice as a "yyyy-MM-dd 00:00:00"
 * string.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using JalraNix.Utilities;

namespace JalraNix.UI
{
    public class DropdownDate : MonoActorBase
    {
        [SerializeField]
        private Dropdown _Month;
        [SerializeField]
        private Dropdown _Day;
        [SerializeField]
        private Dropdown _Year;
        [SerializeField]
        private int _StartYear = 1970;
        [SerializeField]
        private int _EndYearOffset = 0;
        [SerializeField]
        private bool _IsMandatory = true;
        [SerializeField]
        private GameObject _MandatoryIndicator;

        // Use this for initialization
        void OnEnable()
        {
            PopulateMonths();
            PopulateDays();
            PopulateYears(true);
            if (_MandatoryIndicator) _MandatoryIndicator.SetActive(_IsMandatory);
        }

        private void PopulateMonths(bool selectLast = false)
        {
            _Month.options.Clear();

            _Month.options.Add(new Dropdown.OptionData() { text = "Jan" });
            _Month.options.Add(new Dropdown.OptionData() { text = "Feb" });
            _Month.options.Add(new Dropdown.OptionData() { text = "Mar" });
            _Month.options.Add(new Dropdown.OptionData() { text = "Apr" });
            _Month.options.Add(new Dropdown.OptionData() { text = "May" });
            _Month.options.Add(new Dropdown.OptionData() { text = "Jun" });
            _Month.options.Add(new Dropdown.OptionData() { text = "Jul" });
            _Month.options.Add(new Dropdown.OptionData() { text = "Aug" });
            _Month.options.Add(new Dropdown.OptionData() { text = "Sep" });
            _Month.options.Add(new Dropdown.OptionData() { text = "Oct" });
            _Month.options.Add(new Dropdown.OptionData() { text = "Nov" });
            _Month.options.Add(new Dropdown.OptionData() { text = "Dec" });

            _Month.value = (selectLast) ? _Month.options.Count - 1 : 0;
        }

        private void PopulateDays(int maxDays = 31, bool selectLast = false)
        {
            _Day.options.Clear();

            for (int day = 1; day <= maxDays; day++)
            {
                _Day.options.Add(new Dropdown.OptionData() { text = day.ToString() });
            }

            _Day.value = (selectLast) ? _Day.options.Count - 1 : 0;
        }

        private void PopulateYears(bool selectLast = false)
        {
            _Year.options.Clear();

            // The list runs from _StartYear up to the current year minus _EndYearOffset,
            // inclusive. An offset of 18, for example, ends the list 18 years before the current
            // year.
            int curYear = DateTimeUtils.GetCurrentYear() - _EndYearOffset;
            for (int year = _StartYear; year <= curYear; year++)
            {
                _Year.options.Add(new Dropdown.OptionData() { text = year.ToString() });
            }

            _Year.value = (selectLast) ? _Year.options.Count - 1 : 0;
        }

        private void ValidateDate()
        {
            // The month caption (Jan to Dec) is parsed with the MMM format and the year caption as
            // yyyy, so the caption texts must keep these forms.
            string yearValue = _Year.captionText.text;
            string monthValue = _Month.captionText.text;
            int dayValue = Convert.ToInt32(_Day.captionText.text);
            int curDay = dayValue;
            bool isValid = false;

            // Steps the day down until the year-month-day string parses. For example, day 31 with
            // Feb in a non-leap year fails at 31, 30 and 29, then stops at 28.
            while (!isValid && dayValue >= 1)
            {
                string date = yearValue + "-" + monthValue + "-" + StringUtils.NormalizeDigits(dayValue, 2);
                isValid = DateTimeUtils.IsValidDateTime(date, "yyyy-MMM-dd");
                if (!isValid)
                {
                    dayValue--;
                }
            }

            // If the day had to be lowered, the day list is rebuilt to end at the new day, with
            // that day selected. Otherwise the list is resized to the month's full length and the
            // current day is reselected by index.
            if (dayValue != curDay)
            {
                PopulateDays(dayValue, true);
            }
            else
            {
                // _Month.value is zero-based, so adding 1 gives the calendar month. For example,
                // moving from Feb to Mar with day 5 picked regrows the list from 28 to 31 items
                // and keeps day 5.
                int expectedDays = (int)DateTimeUtils.GetCalendarDays(_Month.value + 1, Convert.ToInt32(yearValue));
                if (expectedDays != _Day.options.Count)
                {
                    PopulateDays(expectedDays, false);
                    _Day.value = curDay - 1;
                }
            }
        }

        public void OnDateValueChanged(int value)
        {
            ValidateDate();
        }

        /// <summary>
        /// Month and day are set by zero-based index. The year is set only if it appears in the
        /// year list; otherwise the year selection stays as it was.
        /// </summary>
        public void SetDate(DateTime date)
        {            
            _Day.value = date.Day - 1;
            _Month.value = date.Month - 1;

            int dateYear = date.Year;
            for (int i = 0, j = _Year.options.Count; i < j; i++)
            {
                if (Convert.ToInt32(_Year.options[i].text) == dateYear)
                {
                    _Year.value = i;
                    break;
                }
            }
        }

        public string GetDate()
        {
            // Month and day come from the selected indexes padded to two digits, not from caption
            // text, while the year comes from its caption.
            return _Year.captionText.text + "-" + StringUtils.NormalizeDigits((_Month.value + 1), 2) + "-" + StringUtils.NormalizeDigits((_Day.value + 1), 2) + " 00:00:00";
        }
    }
}
