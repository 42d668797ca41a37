/*
 * Describes a kind of bonus and how often it comes back, and turns the stored interval and unit
 * into the next due time. GetIntervalTimeUnits maps the byte IntervalUnit onto DateTimeUtils
 * units, and GetNextBonusDate scales the interval in that unit from the local clock.
 */
using JalraNix.Entities;
using JalraNix.Utilities;
using System;

public class GameBonus : GameBonusBase
{
	public enum GameBonusTypes : byte
	{
		SIGNUP = 1,
		FACEBOOK,
		FAN_PAGE,
		LEGACY,
		DAILY,
		REFERRAL,
		LOYALTY,
		PARTY,
		SPECIAL,
		OCCASSIONAL,
		FREE_CHIPS,
		MEGA,
		PROMO_CODE,
		GIFT_CODE,
		BUG_REPORT,
		HITTER_SPIN,
		CHOW_TREAT,
		DOUBLE_UP,
		TREASURE_CHEST
	}

	public enum IntervalUnits : byte
	{
		DEFAULT,
		MINUTE,
		HOUR,
		DAY
	}

	public const int MEGA_BONUS_TRIGGER = 4;

	public GameBonus.IntervalUnits IntervalUnit { get; set; }

	public GameBonus()
	{
	}

	public GameBonus(int bonusId, int bonusUnits, int bonusCurrency, int interval, string name, DateTime specialDate, int intervalUnit) : base(bonusId, bonusUnits, bonusCurrency, interval, name, specialDate)
	{
		// The int is cast without a range check, so a number outside the named members stays an
		// unnamed value and later falls back to hours.
		this.IntervalUnit = (GameBonus.IntervalUnits)intervalUnit;
	}

	public DateTime GetNextBonusDate(int offsetMultiplier = 1)
	{
		// Example: Interval 3, unit DAY and multiplier 2 pass 6 and DAYS, counted from
		// DateTime.Now rather than from any server time.
		return DateTimeUtils.GetTimeAdd(DateTime.Now, base.Interval * offsetMultiplier, this.GetIntervalTimeUnits());
	}

	public DateTimeUtils.TimeIntervals GetIntervalTimeUnits()
	{
		DateTimeUtils.TimeIntervals result = DateTimeUtils.TimeIntervals.HOURS;
		switch (this.IntervalUnit)
		{
		case GameBonus.IntervalUnits.MINUTE:
			result = DateTimeUtils.TimeIntervals.MINUTES;
			break;
		case GameBonus.IntervalUnits.HOUR:
			result = DateTimeUtils.TimeIntervals.HOURS;
			break;
		case GameBonus.IntervalUnits.DAY:
			result = DateTimeUtils.TimeIntervals.DAYS;
			break;
		}
		return result;
	}
}
