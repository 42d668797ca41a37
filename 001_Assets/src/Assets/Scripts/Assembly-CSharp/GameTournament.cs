/*
 * Holds a tournament's schedule and entry rules, with countdowns measured against a stored
 * ServerDate rather than the live clock. The start and end countdowns share GetWaitTimeSeconds,
 * which clamps its result to zero or below. HasStarted, HasEnded and the formatted times all read
 * from it. Each Reschedule method moves one boundary to now and overwrites ServerDate, which also
 * shifts the other countdown.
 */
using JalraNix.Utilities;
using System;

public class GameTournament
{
	public int TournamentId { get; set; }

	public int BuyinId { get; set; }

	public int RebuyinId { get; set; }

	public int TokenCredits { get; set; }

	public int BetUnitsId { get; set; }

	public int Criteria { get; set; }

	public int Status { get; set; }

	public string Title { get; set; }

	public string Thumbnail { get; set; }

	public string PrizeUrl { get; set; }

	public string StatsUrl { get; set; }

	public DateTime StartDate { get; set; }

	public DateTime EndDate { get; set; }

	public DateTime ServerDate { get; set; }

	public bool MustNonGuest { get; set; }

	public bool MustLikePage { get; set; }

	public GameTournament()
	{
		this.TournamentId = 0;
		this.BuyinId = 0;
		this.RebuyinId = 0;
		this.TokenCredits = 0;
		this.BetUnitsId = 0;
		this.Criteria = 0;
		this.Status = 0;
		this.Title = string.Empty;
		this.Thumbnail = string.Empty;
		this.PrizeUrl = string.Empty;
		this.StatsUrl = string.Empty;
		this.StartDate = default(DateTime);
		this.EndDate = default(DateTime);
		this.ServerDate = default(DateTime);
		this.MustNonGuest = false;
		this.MustLikePage = false;
	}

	public GameTournament(int tournamentId, int buyinId, int rebuyinId, int tokenCredits, int betUnitsId, int criteria, int status, string title, string thumbnail, string prizeUrl, string statsUrl, DateTime startDate, DateTime endDate, DateTime serverDate, bool mustNonGuest, bool mustLikePage)
	{
		this.TournamentId = tournamentId;
		this.BuyinId = buyinId;
		this.RebuyinId = rebuyinId;
		this.TokenCredits = tokenCredits;
		this.BetUnitsId = betUnitsId;
		this.Criteria = criteria;
		this.Status = status;
		this.Title = title;
		this.Thumbnail = thumbnail;
		this.PrizeUrl = prizeUrl;
		this.StatsUrl = statsUrl;
		this.StartDate = startDate;
		this.EndDate = endDate;
		this.ServerDate = serverDate;
		this.MustNonGuest = mustNonGuest;
		this.MustLikePage = mustLikePage;
	}

	public string GetStartTime()
	{
		return DateTimeUtils.FormatRemainingTime(this.GetStartTimeSeconds(), "D", "H", "M", "S");
	}

	public long GetStartTimeSeconds()
	{
		return this.GetWaitTimeSeconds(this.StartDate);
	}

	public string GetEndTime()
	{
		return DateTimeUtils.FormatRemainingTime(this.GetEndTimeSeconds(), "D", "H", "M", "S");
	}

	public long GetEndTimeSeconds()
	{
		return this.GetWaitTimeSeconds(this.EndDate);
	}

	/// <summary>
	/// Any positive difference becomes 0, so the result is never above zero. Example: a raw -90
	/// stays -90 and is shown as time left, while a raw 120 becomes 0.
	/// </summary>
	private long GetWaitTimeSeconds(DateTime refDate)
	{
		long timeDiff = DateTimeUtils.GetTimeDiff(refDate, this.ServerDate, DateTimeUtils.TimeIntervals.SECONDS);
		if (timeDiff > 0L)
		{
			timeDiff = 0L;
		}
		return timeDiff;
	}

	public void RescheduleStartDate()
	{
		this.StartDate = DateTime.Now;
		// ServerDate is set to the same instant, so the start difference becomes zero and
		// HasStarted reports true for an active tournament.
		this.ServerDate = this.StartDate;
	}

	public void RescheduleEndDate()
	{
		this.EndDate = DateTime.Now;
		this.ServerDate = this.EndDate;
	}

	public bool HasStarted()
	{
		// The wait time never exceeds zero, so this holds only when it equals zero, and Status
		// must also be positive.
		return this.GetStartTimeSeconds() >= 0L && this.IsActive();
	}

	public bool HasEnded()
	{
		return this.GetEndTimeSeconds() >= 0L;
	}

	public bool IsActive()
	{
		return this.Status > 0;
	}

	public bool IsUserQualified(bool isGuest, bool isPageLiked)
	{
		bool flag = false;
		if (this.MustNonGuest)
		{
			flag = !isGuest;
		}
		else
		{
			flag = true;
		}
		// A failed guest check is final; the page check can only turn a true result into false.
		// Example: a guest with MustNonGuest set gets false whatever isPageLiked is.
		if (flag && this.MustLikePage)
		{
			flag = isPageLiked;
		}
		return flag;
	}

	public int GetBuyinId(bool isRebuyin)
	{
		return (!isRebuyin) ? this.BuyinId : this.RebuyinId;
	}
}
