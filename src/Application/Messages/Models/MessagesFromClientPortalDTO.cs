/*
 * Flattens a client portal message into a read model: it finds the owning job and a container
 * label, then copies message fields and job details into flat properties. The constructor first
 * resolves the job, then calls PopulateJobAndMessageBasedProperties with it.
 */
using FenvoRix.OnSite.Domain.Messages;
using System;
using System.Linq;

namespace FenvoRix.OnSite.Application.Messages.Models
{
    public class MessagesFromClientPortalDTO
    {
        public MessagesFromClientPortalDTO(Message message)
        {
            Domain.Jobs.Job job;
            string container;

            // A message with a job reference belongs directly to that job, so its container is
            // simply "Job".
            if (message.JobMessageReferences.Any())
            {
                job = message.JobMessageReferences.First().Job;
                container = "Job";
            }
            else
            {
                // Otherwise at least one child activity reference is required; First throws on an
                // empty sequence.
                var childActivity = message.JobChildActivityMessageReferences.First().JobChildActivity;
                job = childActivity.Job;
                JobChildActivityID = childActivity.ActivityID;
                // A matching defect activity labels the container with its defect description; any
                // other activity uses its service's client-friendly name.
                container = job.DefectActivities.Any(x => x.ActivityID == childActivity.ActivityID)
                    ? job.DefectActivities.First(x => x.ActivityID == childActivity.ActivityID).DefectDescription
                    : childActivity.Service.ClientFriendlyName;
            }

            Container = container;

            PopulateJobAndMessageBasedProperties(message, job); 
        }

        /// <summary>
        /// Reads Client and SiteAddress from the job, so both must be loaded and non-null.
        /// </summary>
        private void PopulateJobAndMessageBasedProperties(Message message, Domain.Jobs.Job job)
        {
            MessageID = message.MessageID;
            Subject = message.Subject;
            MessageText = message.MessageText;
            CreatedOnUTC = message.CreatedOnUTC;
            ClientPortalFromEmail = message.ClientPortalFromEmail;
            ClientPortalFromName = message.ClientPortalFromName;

            ContractNo = job.ContractNo;
            ClientName = job.Client.ClientName;
            SiteAddress = job.SiteAddress.GetSingleLineAddress();
            JobID = job.JobID; 

        }

 
        public Guid MessageID { get; set; }
        public string Subject { get; set; }
        public string MessageText { get; set; }
        public DateTime CreatedOnUTC { get; set; }
        public string Container { get; set; }
        public string ContractNo { get; set; }
        public string ClientName { get; set; }
        public string SiteAddress { get; set; }
        public string ClientPortalFromName { get; set; }
        public string ClientPortalFromEmail { get; set; }

        public Guid JobID { get; set; }

        /// <summary>
        /// Set only for messages attached to a child activity; job-level messages leave it null.
        /// </summary>
        public Guid? JobChildActivityID { get; set; }
    }
}
