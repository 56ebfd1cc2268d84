/*
 * Finds the entity a message is attached to by checking, in a fixed order, whether any job, job
 * activity, defect activity, job variation activity, client or client workflow activity holds a
 * reference to the message. The nested handler runs one database query per entity set and stops at
 * the first set with a match. It returns that entity's key together with a type tag saying which
 * set it came from. If no set matches, it throws instead of returning null.
 */
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Domain.Jobs;
using FenvoRix.OnSite.Domain.Jobs.DefectActivities;
using FenvoRix.OnSite.Domain.Jobs.JobVariations;
using FenvoRix.OnSite.Domain.Clients;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FenvoRix.OnSite.Application.Messages.Queries.GetParentContainerIdentifier
{
    /// <summary>
    /// Request carrying only the message key; the nested handler below answers it with the owning
    /// entity's key and kind.
    /// </summary>
    public class GetParentContainerIdentifierQuery : IRequest<ParentContainerDto>
    {
        public Guid MessageID { get; set; }

        public class GetParentContainerIdentifierQueryHandler : IRequestHandler<GetParentContainerIdentifierQuery, ParentContainerDto>
        {
            /// <summary>
            /// Injected context, used by every lookup in Handle.
            /// </summary>
            private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;

            public GetParentContainerIdentifierQueryHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext)
            {
                m_OnSiteCompanionDBContext = onSiteCompanionDBContext;
            }

            /// <summary>
            /// Order decides the result: a message referenced by both a job and a client resolves
            /// to the job, because later sets are queried only after earlier ones return nothing.
            /// Resolving a message with no references at all costs six round-trips before the
            /// exception.
            /// </summary>
            public async Task<ParentContainerDto> Handle(GetParentContainerIdentifierQuery request, CancellationToken cancellationToken)
            {
                // Projecting to an anonymous object holding only the key fetches one column and
                // makes a null result mean "no row". With no ordering, if several jobs reference
                // the same message, which one comes back is not fixed by this query.
                var jobIdentifier = await m_OnSiteCompanionDBContext.Jobs
                    .Where(x => x.MessageReferences.Any(mr => mr.Message.MessageID == request.MessageID))
                    .Select(x => new
                    {
                        x.JobID
                    })
                    .FirstOrDefaultAsync();

                // A non-null projection always carries a key, so the key itself needs no further
                // check.
                if(jobIdentifier!=null)
                    return new ParentContainerDto()
                    {
                        ParentContainerID = jobIdentifier.JobID,
                        ParentContainerType = ParentContainerType.Job
                    };

                // Reached only when no job references the message; activities are matched by their
                // ActivityID.
                var jobActivityIdentifier = await m_OnSiteCompanionDBContext.JobActivities
                    .Where(x => x.MessageReferences.Any(mr => mr.Message.MessageID == request.MessageID))
                    .Select(x => new
                    {
                        x.ActivityID
                    })
                    .FirstOrDefaultAsync();

                if (jobActivityIdentifier != null)
                    return new ParentContainerDto()
                    {
                        ParentContainerID = jobActivityIdentifier.ActivityID,
                        ParentContainerType = ParentContainerType.JobActivity
                    };

                var defectActivityIdentifier = await m_OnSiteCompanionDBContext.DefectActivities
                    .Where(x => x.MessageReferences.Any(mr => mr.Message.MessageID == request.MessageID))
                    .Select(x => new
                    {
                        x.ActivityID
                    })
                    .FirstOrDefaultAsync();

                if (defectActivityIdentifier != null)
                    return new ParentContainerDto()
                    {
                        ParentContainerID = defectActivityIdentifier.ActivityID,
                        ParentContainerType = ParentContainerType.DefectActivity
                    };

                // Variation activities are checked after defect activities, so a message
                // referenced by both resolves to the defect activity.
                var jobVariationActivityIdentifier = await m_OnSiteCompanionDBContext.JobVariationActivities
                    .Where(x => x.MessageReferences.Any(mr => mr.Message.MessageID == request.MessageID))
                    .Select(x => new
                    {
                        x.ActivityID
                    })
                    .FirstOrDefaultAsync();

                if (jobVariationActivityIdentifier != null)
                    return new ParentContainerDto()
                    {
                        ParentContainerID = jobVariationActivityIdentifier.ActivityID,
                        ParentContainerType = ParentContainerType.JobVariationActivity
                    };

                // Clients are checked only after all four job-related sets have come back empty.
                var clientIdentifier = await m_OnSiteCompanionDBContext.Clients
                    .Where(x => x.MessageReferences.Any(mr => mr.Message.MessageID == request.MessageID))
                    .Select(x => new
                    {
                        x.ClientID
                    })
                    .FirstOrDefaultAsync();

                if (clientIdentifier != null)
                    return new ParentContainerDto()
                    {
                        ParentContainerID = clientIdentifier.ClientID,
                        ParentContainerType = ParentContainerType.Client
                    };

                var clientWorkflowActivityIdentifier = await m_OnSiteCompanionDBContext.ClientWorkflowActivities
                    .Where(x => x.MessageReferences.Any(mr => mr.Message.MessageID == request.MessageID))
                    .Select(x => new
                    {
                        x.ActivityID
                    })
                    .FirstOrDefaultAsync();

                if (clientWorkflowActivityIdentifier != null)
                    return new ParentContainerDto()
                    {
                        ParentContainerID = clientWorkflowActivityIdentifier.ActivityID,
                        ParentContainerType = ParentContainerType.ClientWorkflowActivity
                    };

                // Thrown when no set references the message, for example an unknown message key,
                // so callers must handle an exception rather than a null DTO.
                throw new InvalidOperationException("No parent container was found for the message.");
            }
        }
    }
}
