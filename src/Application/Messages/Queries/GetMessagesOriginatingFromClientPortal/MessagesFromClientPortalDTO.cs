/*
 * Flattens one client-portal message and its job into display fields. The constructor chooses the
 * job and a container label from the message's references, then copies the message and job data in
 * PopulateJobAndMessageBasedProperties. It needs these navigations already loaded: the reference's
 * Job, the job's Client, SiteAddress and DefectActivities, and the activity's Service.
 */
using FenvoRix.OnSite.Domain;
using FenvoRix.OnSite.Domain.Jobs;
using System;
using System.Linq;

namespace FenvoRix.OnSite.Application.Messages.Queries.GetMessagesOriginatingFromClientPortal
{
    public class MessagesFromClientPortalDTO {
        
        public MessagesFromClientPortalDTO(Domain.Messages.Message message)
        {
            Domain.Jobs.Job _Job = null;
            string _Container = null;
            // A job reference takes priority and labels the container "Job". Otherwise the first
            // child-activity reference is used, and First throws if the message has neither kind.
            if (message.JobMessageReferences.Any())
            {
                _Job = message.JobMessageReferences.First().Job;
                _Container = "Job";
            } else
            {
                var _Activity = message.JobChildActivityMessageReferences.First().JobChildActivity;
                _Job = _Activity.Job;
                JobChildActivityID = _Activity.ActivityID;
                // The label is the matching defect's DefectDescription when the activity is one of
                // the job's defect activities. Otherwise it is the service's client-friendly name.
                // For example, an activity whose ID matches no defect activity gets
                // Service.ClientFriendlyName.
                _Container = _Job.DefectActivities.Any(x => x.ActivityID == _Activity.ActivityID) ? _Job.DefectActivities.First(x => x.ActivityID == _Activity.ActivityID).DefectDescription 
                                                                                   : _Activity.Service.ClientFriendlyName;
                                                               

            }

            Container = _Container;
            PopulateJobAndMessageBasedProperties(message, _Job);
                    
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
        /// This is set only for messages linked to an activity, and stays null for job-level
        /// messages.
        /// </summary>
        public Guid? JobChildActivityID { get; set; }

        private void PopulateJobAndMessageBasedProperties(Domain.Messages.Message message, Job job)
        {
            MessageID = message.MessageID;
            Subject = message.Subject;
            MessageText = message.MessageText;
            CreatedOnUTC = message.CreatedOnUTC;
            ClientPortalFromEmail = message.ClientPortalFromEmail;
            ClientPortalFromName = message.ClientPortalFromName;

            ContractNo = job.ContractNo;
            ClientName = job.Client.ClientName;
            // The site address is reduced to a single line by the address type's own method.
            SiteAddress = job.SiteAddress.GetSingleLineAddress();
            JobID = job.JobID;
        }
        
    }

}
