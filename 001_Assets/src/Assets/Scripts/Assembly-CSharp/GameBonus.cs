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
		this.IntervalUnit = (GameBonus.IntervalUnits)intervalUnit;
	}

	public DateTime GetNextBonusDate(int offsetMultiplier = 1)
	{
		return ObviMex.GetTimeAdd(DateTime.Now, base.Interval * offsetMultiplier, this.GetIntervalTimeUnits());
	}

	public ObviMex.TimeIntervals GetIntervalTimeUnits()
	{
		ObviMex.TimeIntervals result = ObviMex.TimeIntervals.HOURS;
		switch (this.IntervalUnit)
		{
		case GameBonus.IntervalUnits.MINUTE:
			result = ObviMex.TimeIntervals.MINUTES;
			break;
		case GameBonus.IntervalUnits.HOUR:
			result = ObviMex.TimeIntervals.HOURS;
			break;
		case GameBonus.IntervalUnits.DAY:
			result = ObviMex.TimeIntervals.DAYS;
			break;
		}
		return result;
	}
}
