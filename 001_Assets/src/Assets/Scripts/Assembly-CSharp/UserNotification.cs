/*
 * Notification record that names its category numbers 10 and 11 and its type numbers from 20
 * upward, starting with LEVEL_UP.
 */
using JalraNix.Entities;
using System;

public class UserNotification : UserNotificationBase
{
	public enum NotificationCategory
	{
		NORMAL = 10,
		PRIORITY = 11
	}

	public enum NotificationTypes
	{
		LEVEL_UP = 20,
		BIGGEST_POT,
		WIN_STREAK,
		LONGEST_HITS,
		BEST_COMBO,
		HITTER_SPIN,
		FULFILL_ORDER,
		VIP_UPGRADE,
		PROMO_CODE,
		GIFT_VOUCHER,
		MEGA_JACKPOT,
		OFFERWALL_CURRENCY,
		TONG_JAR,
		BUY_CHIPS,
		BUY_ITEM,
		REFUND_ITEM,
		VOD_UPGRADE,
		DAILY_RAFFLE,
		WEEKLY_RAFFLE,
		FREE_CHIPS,
		FREE_GOLD,
		TOPUP_DEAL
	}

	public UserNotification()
	{
	}

	public UserNotification(int id, int category, int groupId, int referenceId, string externalId, string details, DateTime notifiedDate) : base(id, category, groupId, referenceId, externalId, details, notifiedDate)
	{
	}

	public bool IsTopupDeal()
	{
		// 41 is the value TOPUP_DEAL gets by counting up from LEVEL_UP at 20. The test reads
		// GroupId, not the category.
		return base.GroupId == 41;
	}
}
