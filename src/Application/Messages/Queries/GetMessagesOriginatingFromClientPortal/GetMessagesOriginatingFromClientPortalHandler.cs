/*
 * Finds client-portal messages sent from the configured portal user ID and returns each one as a
 * DTO tied to its job. It works in two database steps. First it loads the jobs in scope that carry
 * such a message, either on the job itself or on any of its job, defect or variation activities.
 * Then it loads the portal messages whose references point at those jobs. Last, it attaches the
 * loaded job to each message's first reference by hand, so the DTO constructor can read the job's
 * client, site address and defect activities.
 */
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Domain.Jobs;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FenvoRix.OnSite.Application.Messages.Queries.GetMessagesOriginatingFromClientPortal
{
    public class GetMessagesOriginatingFromClientPortalHandler :
       IRequestHandler<GetMessagesOriginatingFromClientPortalQuery, IEnumerable<MessagesFromClientPortalDTO>>
    {
        private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;
        private Domain.Interfaces.IUserIDConstantFactory m_UserIDConstantFactory;

        public GetMessagesOriginatingFromClientPortalHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext,
                                                           Domain.Interfaces.IUserIDConstantFactory userIDConstantFactory)
        {
            m_OnSiteCompanionDBContext = onSiteCompanionDBContext;
            m_UserIDConstantFactory = userIDConstantFactory;
        }

        public async Task<IEnumerable<MessagesFromClientPortalDTO>> Handle(GetMessagesOriginatingFromClientPortalQuery request, CancellationToken cancellationToken)
        {
            var _JobQuery = m_OnSiteCompanionDBContext.Jobs.AsQueryable();

            // Sets the scope. A given ForJob takes precedence over the user list. When neither is
            // set, every job is a candidate. When only users are given, ForUserActivitiesAreActive
            // chooses between the active-only filter and the general filter on Job.
            if (request.ForUsersWithActivity.Any() || request.ForJob != null)
            {
                if (request.ForJob != null)
                    _JobQuery = _JobQuery.Where(j => object.Equals(j.JobID, request.ForJob));
                else if (request.ForUserActivitiesAreActive)
                    _JobQuery = _JobQuery.Where(Job.GetActiveJobsForUserFilterExpression(request.ForUsersWithActivity));
                else
                    _JobQuery = _JobQuery.Where(Job.GetJobsForUserFilterExpression(request.ForUsersWithActivity));
            }

            // Keeps only jobs that have at least one client-portal message from the portal user.
            // The message can hang off any of four places: the job, a job activity, a defect
            // activity, or an activity of a job variation.
            _JobQuery = _JobQuery.Where(j => j.MessageReferences.Any(x => x.Message.MessageType == Domain.Messages.MessageTypeEnum.ClientPortal && x.Message.FromUserId == m_UserIDConstantFactory.OscClientPortalUserId)
                                          || j.JobActivities.Any(x => x.MessageReferences.Any(mr => mr.Message.MessageType == Domain.Messages.MessageTypeEnum.ClientPortal && mr.Message.FromUserId == m_UserIDConstantFactory.OscClientPortalUserId))
                                          || j.DefectActivities.Any(x => x.MessageReferences.Any(mr => mr.Message.MessageType == Domain.Messages.MessageTypeEnum.ClientPortal && mr.Message.FromUserId == m_UserIDConstantFactory.OscClientPortalUserId))
                                          || j.JobVariations.Any(jv => jv.JobVariationActivities.Any(x => x.MessageReferences.Any(mr => mr.Message.MessageType == Domain.Messages.MessageTypeEnum.ClientPortal && mr.Message.FromUserId == m_UserIDConstantFactory.OscClientPortalUserId))));

            // Client, SiteAddress and DefectActivities are included because
            // MessagesFromClientPortalDTO reads all three from the job.
            var _Jobs = await _JobQuery.Include(j => j.Client)
                                        .Include(j => j.SiteAddress)
                                        .Include(j => j.DefectActivities)
                                        .ToListAsync();
            
            // Keyed by JobID, so each message below can be matched to a job that is already
            // loaded.
            var _JobDict = _Jobs.ToDictionary(x => x.JobID);

            // Repeats the portal type and sender filter on the message side. It then requires at
            // least one job or child-activity reference, and keeps only messages where one of
            // those references points at a loaded job.
            var _MessageQuery = m_OnSiteCompanionDBContext.Messages
                                                          .Where(x => x.MessageType == Domain.Messages.MessageTypeEnum.ClientPortal && x.FromUserId == m_UserIDConstantFactory.OscClientPortalUserId)
                                                          .Where(m => m.JobMessageReferences.Any() || m.JobChildActivityMessageReferences.Any())
                                                          .Where(m => m.JobMessageReferences.Any(x => _JobDict.Keys.Contains(x.JobID)) || m.JobChildActivityMessageReferences.Any(x => _JobDict.Keys.Contains(x.JobChildActivity.JobID)))
                                                          .Include(x => x.JobMessageReferences)
                                                          .Include(x => x.JobChildActivityMessageReferences).ThenInclude(x => x.JobChildActivity.Service).AsQueryable();

            // This optional filter uses the domain's own expression for a client-portal message
            // that has not been acknowledged.
            if (request.OnlyIncludeUnAcknowledged)
                _MessageQuery = _MessageQuery.Where(Domain.Messages.Message.GetIsClientPortalUnAcknowledgedExpression());

            var _Messages = await _MessageQuery.ToListAsync();

            // Only the first reference of each message gets its Job set, and that is the one the
            // DTO reads.
            foreach (var _Message in _Messages)
            {
                // A child-activity reference is handled first, and when there is one the job
                // reference is left alone. The dictionary lookup relies on that job having been
                // loaded in the first step.
                if (_Message.JobChildActivityMessageReferences.Any())
                {
                    var reference = _Message.JobChildActivityMessageReferences.First();
                    reference.JobChildActivity.Job = _JobDict[reference.JobChildActivity.JobID];
                    continue;

                }

                // This is reached only when the message has no child-activity reference. The query
                // above guarantees such a message has a job reference, so First finds one.
                var jobReference = _Message.JobMessageReferences.First();
                jobReference.Job = _JobDict[jobReference.JobID];
            }

            // The Select is deferred, so the DTOs are built when the caller enumerates the result,
            // and each enumeration builds new ones.
            return _Messages.Select(x => new MessagesFromClientPortalDTO(x));
        }
    }
}
