/*
 * Abstract record for a user message: entry, sender, type, message and reference ids, a status, a
 * subject, content and a send date.
 */
using System;

namespace com.mirifen.fw.entities.data
{
	public abstract class UserMessageBase
	{
		#region Constructors
		public UserMessageBase()
		{
			this.Id = 0;
			this.SenderId = 0;
			this.MessageType = 0;
			this.MessageId = 0;
			this.ReferenceId = 0;
			this.Status = 0;

			this.Subject = string.Empty;
			this.Content = string.Empty;
			// An unset send date equals DateTime.MinValue.
			this.SendDate = new DateTime();
		}

		/// <summary>
		/// The last parameter is named sentDate but fills SendDate; all values are stored
		/// unchecked.
		/// </summary>
		public UserMessageBase( int id, int senderId, int messageType, int messageId, 
			int referenceId, int status, string subject, string content, DateTime sentDate )
		{
			this.Id = id;
			this.SenderId = senderId;
			this.MessageType = messageType;
			this.MessageId = messageId;
			this.ReferenceId = referenceId;
			this.Status = status;

			this.Subject = subject;
			this.Content = content;
			this.SendDate = sentDate;
		}
		#endregion

		#region Properties
		public int Id { get; set; }

		public int SenderId { get; set; }

		public int MessageType { get; set; }

		public int MessageId { get; set; }

		public int ReferenceId { get; set; }

		public int Status { get; set; }

		public string Subject { get; set; }

		public string Content { get; set; }

		public DateTime SendDate { get; set; }
		#endregion

		#region Methods
		#endregion

	}
}
