/*
 * Carries one alert message as flat data: its ID, flags for attachments and replies, subject and
 * text, sender, creation time, and the recipients, activity, contract, entity and site it relates
 * to.
 */
using System;

namespace FenvoRix.OnSite.Application.Messages.Queries.GetAlertMessages
{
    public class AlertMessageDTO
    {
        public Guid MessageID { get; set; } 

        public bool HasAttatchments { get; set; }

        public bool HasReplies { get; set; }

        public string Subject { get; set; }

        public string MessageText { get; set; }

        public string FromUserName { get; set; }

        /// <summary>
        /// Its name marks this as UTC, but nothing in this class converts the value or checks its
        /// kind.
        /// </summary>
        public DateTime CreatedOnUTC { get; set; }

        public string Messagerecipients { get; set; }

        public string ActivityDescription { get; set; }

        public string ContractNumber { get; set; }

        public string EntityName { get; set; }

        public string SiteAddress { get; set; }

    }
}
