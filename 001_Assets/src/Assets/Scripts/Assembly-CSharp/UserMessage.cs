/*
 * Inbox message with type and unread tests on base fields; the numbers tested match MessageTypes
 * MAIL, GIFT and INVITATION.
 */
using JalraNix.Entities;
using System;

public class UserMessage : UserMessageBase
{
	public enum MessageTypes
	{
		MAIL = 1,
		GIFT,
		INVITATION
	}

	public UserMessage()
	{
	}

	public UserMessage(int id, int senderId, int messageType, int messageId, int referenceId, int status, string subject, string content, DateTime sentDate) : base(id, senderId, messageType, messageId, referenceId, status, subject, content, sentDate)
	{
	}

	public bool IsMail()
	{
		return base.MessageType == 1;
	}

	public bool IsGift()
	{
		return base.MessageType == 2;
	}

	public bool IsInvitation()
	{
		return base.MessageType == 3;
	}

	public bool IsUnread()
	{
		// Only status value 1 means unread; every other status counts as read.
		return base.Status == 1;
	}
}
