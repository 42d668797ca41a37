/*
 * Abstract record for a notification: an id, category, group and reference ids, and the date it
 * was issued.
 */
using System;

namespace com.mirifen.fw.entities.data
{
	/// User notification.
	public abstract class UserNotificationBase
	{
		#region Constructors
		public UserNotificationBase()
		{
			this.Id = 0;
			this.Category = 0;
			this.GroupId = 0;
			this.ReferenceId = 0;
			// An unset date equals DateTime.MinValue, so comparing against that value shows that
			// no date was given.
			this.NotifiedDate = new DateTime();
		}

		public UserNotificationBase( int id, int category, int groupId, int referenceId, DateTime notifiedDate )
		{
			this.Id = id;
			this.Category = category;
			this.GroupId = groupId;
			this.ReferenceId = referenceId;
			this.NotifiedDate = notifiedDate;
		}
		#endregion

		#region Properties
		public int Id { get; set; }

		public int Category { get; set; }

		public int GroupId { get; set; }

		public int ReferenceId { get; set; }

		public DateTime NotifiedDate { get; set; }
		#endregion

		#region Methods
		#endregion
	}
}
