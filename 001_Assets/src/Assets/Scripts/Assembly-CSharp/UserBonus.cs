/*
 * Tracks a player's claimable bonus against a stored ServerDate. Readiness and the countdown come
 * from GetWaitTimeSeconds, and Reschedule moves both dates. OverrideStatus and RestoreStatus shift
 * Status by 20 and back. The Is tests compare BonusId with the numbers in
 * GameBonus.GameBonusTypes.
 */
using JalraNix.Entities;
using JalraNix.Utilities;
using System;

public class UserBonus : UserBonusBase
{
	private const int OVERRIDE_VALUE = 20;

	public DateTime ServerDate { get; set; }

	public UserBonus()
	{
		this.ServerDate = default(DateTime);
	}

	public UserBonus(int id, DateTime bonusDate, DateTime serverDate, int bonusId, int bonusUnits, int bonusCurrency, int status) : base(id, bonusDate, bonusId, bonusUnits, bonusCurrency, status)
	{
		this.ServerDate = serverDate;
	}

	public bool IsReady()
	{
		return this.GetWaitTimeSeconds() >= 0L;
	}

	public bool IsOverdue(int interval, DateTimeUtils.TimeIntervals intervalTimeUnits)
	{
		// The comparison is strict, so a difference exactly equal to interval is not overdue.
		return DateTimeUtils.GetTimeDiff(base.BonusDate, this.ServerDate, intervalTimeUnits) > (long)interval;
	}

	public long GetWaitTimeSeconds()
	{
		long timeDiff = DateTimeUtils.GetTimeDiff(base.BonusDate, this.ServerDate, DateTimeUtils.TimeIntervals.SECONDS);
		// Positive differences clamp to 0, so IsReady is true only when the raw difference is zero
		// or positive.
		if (timeDiff > 0L)
		{
			timeDiff = 0L;
		}
		return timeDiff;
	}

	public string GetWaitTime()
	{
		return DateTimeUtils.FormatRemainingTime(this.GetWaitTimeSeconds(), "D", "H", "M", "S");
	}

	public void Reschedule(DateTime newDate)
	{
		this.ServerDate = DateTime.Now;
		base.BonusDate = newDate;
	}

	public void OverrideStatus()
	{
		// Example: status 1 becomes 21, and RestoreStatus returns it to 1. A second override is
		// skipped because 21 is not below 20.
		if (base.Status < 20)
		{
			base.Status += 20;
		}
	}

	public void RestoreStatus()
	{
		if (this.IsStatusOverriden())
		{
			base.Status -= 20;
		}
	}

	public bool IsStatusOverriden()
	{
		return base.Status >= 20;
	}

	public bool IsDaily()
	{
		return base.BonusId == 5;
	}

	public bool IsFreeChips()
	{
		return base.BonusId == 11;
	}

	public bool IsMega()
	{
		return base.BonusId == 12;
	}

	public bool IsReferral()
	{
		return base.BonusId == 6;
	}

	public bool IsHitterSpin()
	{
		return base.BonusId == 16;
	}

	public bool IsChowTreat()
	{
		return base.BonusId == 17;
	}

	public bool IsDoubleUp()
	{
		return base.BonusId == 18;
	}

	public bool IsTreasureChest()
	{
		return base.BonusId == 19;
	}
}
