/*
 * Abstract data holder for one notification: id, numeric category and group, a reference id, an
 * external id string, details text and the date notified.
 */
using System;

namespace JalraNix.Entities
{
    public abstract class UserNotificationBase
    {
        public UserNotificationBase()
        {
            Id = 0;
            Category = 0;
            GroupId = 0;
            ReferenceId = 0;
            // Unlike the numeric ids, ExternalId is a string and starts empty. The parameterized
            // constructor stores whatever string it is given, null included.
            ExternalId = string.Empty;
            Details = string.Empty;
            NotifiedDate = default(DateTime);
        }

        public UserNotificationBase(int id, int category, int groupId, int referenceId, string externalId, string details, DateTime notifiedDate)
        {
            Id = id;
            Category = category;
            GroupId = groupId;
            ReferenceId = referenceId;
            ExternalId = externalId;
            Details = details;
            NotifiedDate = notifiedDate;
        }

        public int Id { get; set; }
        public int Category { get; set; }
        public int GroupId { get; set; }
        public int ReferenceId { get; set; }
        public string ExternalId { get; set; }
        public string Details { get; set; }
        public DateTime NotifiedDate { get; set; }
    }
}
