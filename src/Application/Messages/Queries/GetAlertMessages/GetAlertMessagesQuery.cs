/*
 * Loads unsnoozed alert messages, optionally only those still unacknowledged by given users, and
 * turns them into flat AlertMessageDTO rows for display. The query object carries two ID lists,
 * and its nested handler builds one filtered EF Core query from them. It hands that same
 * IQueryable to four helpers, each narrowing it to one kind of reference (job, job activity,
 * client, client workflow activity), loading it and mapping rows in memory. Results are appended
 * in that order, so a message with references of several kinds yields one row per matching kind.
 */
using FenvoRix.OnSite.Application.Common.Interfaces;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FenvoRix.OnSite.Application.Messages.Queries.GetAlertMessages
{

    /// <summary>
    /// MediatR request whose two lists stay empty unless the caller adds to them; an empty list
    /// switches its filter off rather than matching nothing.
    /// </summary>
    public class GetAlertMessagesQuery : IRequest<IEnumerable<AlertMessageDTO>>
    {
        /// <summary>
        /// Users whose unacknowledged receipts decide which alerts are kept; when empty, alerts are
        /// returned for every recipient regardless of acknowledgement.
        /// </summary>
        public List<Guid> UserIdsToLoadFor { get; } = new List<Guid>();

        /// <summary>
        /// Message IDs excluded from the result; the exclusion sits on the shared base query, so it
        /// applies to all four reference kinds.
        /// </summary>
        public List<Guid> MessageIdsThatAreSnoozed { get; } = new List<Guid>();

        public class GetAlertMessagesHandler : IRequestHandler<GetAlertMessagesQuery, IEnumerable<AlertMessageDTO>>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;

            public GetAlertMessagesHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext)
            {
                m_OnSiteCompanionDBContext = onSiteCompanionDBContext;
            }

            /// <summary>
            /// Builds the shared filtered query, then awaits each helper in turn rather than
            /// concurrently, since one EF Core context cannot run overlapping operations. Example:
            /// an alert sent to users A and B where only A has acknowledged is kept when
            /// UserIdsToLoadFor holds B or both, and dropped when it holds only A.
            /// </summary>
            public async Task<IEnumerable<AlertMessageDTO>> Handle(GetAlertMessagesQuery request, CancellationToken cancellationToken)
            {

                //Core load - parent messages - split by type
                var _MessagesQuery = m_OnSiteCompanionDBContext.Messages
                        .Include(x => x.DocumentReferences)
                        .Include(x => x.MessageRecipients)
                        .ThenInclude(x => x.User)
                        .Include(x => x.FromUser)
                        .AsQueryable();

                //Core filter - on messagetype - message/alert
                _MessagesQuery = _MessagesQuery.Where(x => x.MessageType == Domain.Messages.MessageTypeEnum.Alert);

                //Filter out messages that are snoozed
                if (request.MessageIdsThatAreSnoozed.Any())
                {
                    // Contains on the in-memory list is translated by EF Core into a
                    // set-membership test in SQL, so the excluded IDs go to the database with the
                    // query.
                    _MessagesQuery = _MessagesQuery.Where(x => !request.MessageIdsThatAreSnoozed.Contains(x.MessageID));
                }

                //Filter out messages that have been ack'ed by the user
                if (request.UserIdsToLoadFor.Any())
                {
                    // Keeps a message if at least one of its recipients is a listed user who has
                    // not acknowledged it; recipients outside the list do not affect the match,
                    // and the mapped Messagerecipients text still names every recipient.
                    _MessagesQuery = _MessagesQuery.Where(x => x.MessageRecipients.Any(y => request.UserIdsToLoadFor.Contains(y.UserID) && y.AcknowlegedDate == null));
                }

                var _ReturnList = new List<AlertMessageDTO>();

                // Each helper's includes add to those already on the base query, so
                // DocumentReferences, recipient users and FromUser are loaded in every helper,
                // even where the helper does not include them itself.
                _ReturnList.AddRange(await GetJobMessageDTOs(_MessagesQuery));
                _ReturnList.AddRange(await GetJobActivtyMessageDTOs(_MessagesQuery));
                _ReturnList.AddRange(await GetClientMessageDTOs(_MessagesQuery));
                _ReturnList.AddRange(await GetClientActivityMessageDTOs(_MessagesQuery));

                return _ReturnList;
            }

            /// <summary>
            /// Filters the shared query to messages with job references, loads them with each job's
            /// client and site address, then maps in memory after ToListAsync so the name and
            /// address helper methods run on loaded entities. A message linked to two jobs gets
            /// both contract numbers joined with commas, e.g. "C1,C2", with client names and
            /// addresses in the same order.
            /// </summary>
            private async Task<IEnumerable<AlertMessageDTO>> GetJobMessageDTOs(IQueryable<Domain.Messages.Message> messageQuery)
            {
                return (await messageQuery.Where(x => x.JobMessageReferences.Any())
                    .Include(x => x.JobMessageReferences)
                    .Include(x => x.FromUser)
                    .Include(x => x.JobMessageReferences)
                    .ThenInclude(x => x.Job)
                    .Include(x => x.JobMessageReferences)
                    .ThenInclude(x => x.Job.Client)
                    .Include(x => x.JobMessageReferences)
                    .ThenInclude(x => x.Job.SiteAddress)
                    .Include(x => x.ChildMessages)
                    .ToListAsync())
                    .Select(x =>
                        new AlertMessageDTO()
                        {
                            MessageID = x.MessageID,
                            Subject = x.Subject,
                            MessageText = x.MessageText,
                            HasAttatchments = x.DocumentReferences.Any(),
                            CreatedOnUTC = x.CreatedOnUTC,
                            FromUserName = x.FromUser.GetUserInternalFullName(),
                            HasReplies = x.ChildMessages.Any(),
                            Messagerecipients = string.Join(",", x.MessageRecipients.Select(y => y.User.GetUserExternalFullName())),
                            ContractNumber = string.Join(",", x.JobMessageReferences.Select(y=> y.Job.ContractNo)),
                            EntityName = string.Join(",", x.JobMessageReferences.Select(y => y.Job.Client.ClientName)),
                            SiteAddress = string.Join(",", x.JobMessageReferences.Select(y => y.Job.SiteAddress.GetSingleLineAddress())),
                        });
            }

            //Job activty messages need to be processed differently as the path to the JOB is via the activity and doesn't exist in the tree as currentyl mapped.
            private async Task<IEnumerable<AlertMessageDTO>> GetJobActivtyMessageDTOs(IQueryable<Domain.Messages.Message> messageQuery)
            {
                // First round trip: messages with job activity references, their activities and
                // services; Job is not included, so each activity's Job stays unloaded until it is
                // assigned below.
                var _JobActivityMessages = await messageQuery.Where(x => x.JobChildActivityMessageReferences.Any())
                            .Include(x => x.JobChildActivityMessageReferences)
                            .Include(x => x.JobChildActivityMessageReferences)
                            .ThenInclude(x => x.JobChildActivity)
                            .Include(x => x.JobChildActivityMessageReferences)
                            .ThenInclude(x => x.JobChildActivity.Service)
                            .Include(x => x.ChildMessages)
                            .ToListAsync();

                // Distinct job IDs across all loaded activities, e.g. activities on jobs 7, 7 and
                // 9 give [7, 9], so each job is fetched once.
                var _JobIDs = _JobActivityMessages.SelectMany(x => x.JobChildActivityMessageReferences.Select(y => y.JobChildActivity.JobID)).Distinct().ToList();

                // Second round trip loads those jobs with client and site address, keyed by JobID
                // for lookup; ToDictionary cannot meet a duplicate key because the IDs are
                // distinct. With no activity messages the ID list is empty and the query matches
                // nothing.
                var _Jobs = (await m_OnSiteCompanionDBContext.Jobs.Where(x => _JobIDs.Contains(x.JobID)).Include(x => x.Client).Include(x => x.SiteAddress).ToListAsync()).ToDictionary(x => x.JobID);

                //This is to facilitate the EF access to job required for the DTO mapping
                _JobActivityMessages.ForEach(x =>
                {
                    // ToList copies the reference collection so that List.ForEach can be used to
                    // walk it.
                    x.JobChildActivityMessageReferences.ToList().ForEach(jamr =>
                    {
                        // The indexer throws KeyNotFoundException if an activity's job was not
                        // returned by the second query, which would fail the whole request.
                        jamr.JobChildActivity.Job = _Jobs[jamr.JobChildActivity.JobID];
                    });
                });

                // Mapping reads Job through the navigation just assigned, while
                // DocumentReferences, FromUser and recipient users come from the base query's
                // includes.
                return _JobActivityMessages.Select(x =>
                        new AlertMessageDTO()
                        {
                            MessageID = x.MessageID,
                            Subject = x.Subject,
                            MessageText = x.MessageText,
                            HasAttatchments = x.DocumentReferences.Any(),
                            CreatedOnUTC = x.CreatedOnUTC,
                            FromUserName = x.FromUser.GetUserInternalFullName(),
                            HasReplies = x.ChildMessages.Any(),
                            Messagerecipients = string.Join(",", x.MessageRecipients.Select(y => y.User.GetUserExternalFullName())),
                            ActivityDescription = string.Join(",", x.JobChildActivityMessageReferences.Select(y => y.JobChildActivity.Service.Description)),
                            ContractNumber = string.Join(",", x.JobChildActivityMessageReferences.Select(y => y.JobChildActivity.Job.ContractNo)),
                            EntityName = string.Join(",", x.JobChildActivityMessageReferences.Select(y => y.JobChildActivity.Job.Client.ClientName)),
                            SiteAddress = string.Join(",", x.JobChildActivityMessageReferences.Select(y => y.JobChildActivity.Job.SiteAddress.GetSingleLineAddress())),
                        });
            }


            /// <summary>
            /// Client-referenced alerts; beyond the common fields only EntityName is set, from each
            /// referenced client's name joined with commas.
            /// </summary>
            private async Task<IEnumerable<AlertMessageDTO>> GetClientMessageDTOs(IQueryable<Domain.Messages.Message> messageQuery)
            {
                return (await messageQuery.Where(x => x.ClientMessageReferences.Any())
                    .Include(x => x.ClientMessageReferences)
                    .Include(x => x.ClientMessageReferences)
                    .ThenInclude(x => x.Client)
                    .Include(x => x.DocumentReferences)
                    .Include(x => x.ChildMessages)
                    .Include(x => x.FromUser)
                    .ToListAsync())
                    .Select(x =>
                        new AlertMessageDTO()
                        {
                            MessageID = x.MessageID,
                            Subject = x.Subject,
                            MessageText = x.MessageText,
                            HasAttatchments = x.DocumentReferences.Any(),
                            CreatedOnUTC = x.CreatedOnUTC,
                            FromUserName = x.FromUser.GetUserInternalFullName(),
                            HasReplies = x.ChildMessages.Any(),
                            Messagerecipients = string.Join(",", x.MessageRecipients.Select(y => y.User.GetUserExternalFullName())),
                            EntityName = string.Join(",", x.ClientMessageReferences.Select(y => y.Client.ClientName))
                        });
            }


            /// <summary>
            /// Client workflow activity alerts; the client is reached through the activity's
            /// workflow, and service descriptions and client names are joined per reference in the
            /// same order, so the Nth entries of ActivityDescription and EntityName belong
            /// together.
            /// </summary>
            private async Task<IEnumerable<AlertMessageDTO>> GetClientActivityMessageDTOs(IQueryable<Domain.Messages.Message> messageQuery)
            {
                return (await messageQuery.Where(x => x.ClientWorkflowActivityMessageReferences.Any())
                    .Include(x => x.ClientWorkflowActivityMessageReferences)
                    .Include(x => x.ClientWorkflowActivityMessageReferences)
                    .ThenInclude(x => x.ClientWorkflowActivity.Service)
                    .Include(x => x.ClientWorkflowActivityMessageReferences)
                    .ThenInclude(x => x.ClientWorkflowActivity.ClientWorkflow.Client)
                    .Include(x => x.DocumentReferences)
                    .Include(x => x.ChildMessages)
                    .Include(x => x.FromUser)
                    .ToListAsync())
                    .Select(x =>
                        new AlertMessageDTO()
                        {
                            MessageID = x.MessageID,
                            Subject = x.Subject,
                            MessageText = x.MessageText,
                            HasAttatchments = x.DocumentReferences.Any(),
                            CreatedOnUTC = x.CreatedOnUTC,
                            FromUserName = x.FromUser.GetUserInternalFullName(),
                            HasReplies = x.ChildMessages.Any(),
                            Messagerecipients = string.Join(",", x.MessageRecipients.Select(y => y.User.GetUserExternalFullName())),
                            ActivityDescription = string.Join(",", x.ClientWorkflowActivityMessageReferences.Select(y => y.ClientWorkflowActivity.Service.Description)),
                            EntityName = string.Join(",", x.ClientWorkflowActivityMessageReferences.Select(y => y.ClientWorkflowActivity.ClientWorkflow.Client.ClientName))
                        });
            }
        }
    }
}
