/*
 * Holds the parameters for the client-portal message query: an optional job or set of users to
 * scope by, whether user activities must be active, and whether to return only unacknowledged
 * messages.
 */
using System;
using System.Collections.Generic;
using MediatR;

namespace FenvoRix.OnSite.Application.Messages.Queries.GetMessagesOriginatingFromClientPortal
{
    public class GetMessagesOriginatingFromClientPortalQuery : IRequest<IEnumerable<MessagesFromClientPortalDTO>>
    {
        public IList<Guid> ForUsersWithActivity { get; } = new List<Guid>();

        public bool ForUserActivitiesAreActive { get; set; }

        public Guid? ForJob { get; set; }

        public bool OnlyIncludeUnAcknowledged { get; set; }

    }
}
