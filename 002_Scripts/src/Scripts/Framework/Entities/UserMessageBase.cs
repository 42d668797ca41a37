/*
 * Abstract data holder for one message: its own id, sender, message type, message id, a reference
 * id, numeric status, subject, content and send date, with no behaviour beyond storing them.
 */
using System;

namespace JalraNix.Entities
{
    public abstract class UserMessageBase
    {
        public UserMessageBase()
        {
            Id = 0;
            SenderId = 0;
            MessageType = 0;
            MessageId = 0;
            ReferenceId = 0;
            Status = 0;
            Subject = string.Empty;
            Content = string.Empty;
            // default(DateTime) is DateTime.MinValue, so an unset send date can be recognised by
            // comparing against that value.
            SendDate = default(DateTime);
        }

        /// <summary>
        /// The last parameter is named sentDate but fills SendDate.
        /// </summary>
        public UserMessageBase(int id, int senderId, int messageType, int messageId, int referenceId, 
            int status, string subject, string content, DateTime sentDate)
        {
            Id = id;
            SenderId = senderId;
            MessageType = messageType;
            MessageId = messageId;
            ReferenceId = referenceId;
            Status = status;
            Subject = subject;
            Content = content;
            SendDate = sentDate;
        }

        public int Id { get; set; }
        public int SenderId { get; set; }
        public int MessageType { get; set; }
        public int MessageId { get; set; }
        public int ReferenceId { get; set; }
        public int Status { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public DateTime SendDate { get; set; }
    }
}
