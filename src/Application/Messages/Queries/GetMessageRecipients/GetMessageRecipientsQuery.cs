/*
 * Defines a MediatR request for the recipients of one message, with its handler nested inside. The
 * handler first reads the type of the message with the given ID. Only for a composed message does
 * it then project that message's recipient rows into DTOs holding the user ID and the opened and
 * acknowledged dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Domain.Messages;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace FenvoRix.OnSite.Application.Messages.Queries.GetMessageRecipients
{
    public class GetMessageRecipientsQuery : IRequest<IEnumerable<MessageRecipientDto>>
    {
        public Guid MessageID { get; set; }

        public class GetMessageRecipientsQueryHandler :
           IRequestHandler<GetMessageRecipientsQuery, IEnumerable<MessageRecipientDto>>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;

            public GetMessageRecipientsQueryHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext)
            {
                m_OnSiteCompanionDBContext = onSiteCompanionDBContext;
            }

            public async Task<IEnumerable<MessageRecipientDto>> Handle(GetMessageRecipientsQuery request, CancellationToken cancellationToken)
            {
                // Projects the matching message to a true/false flag that says whether it is a
                // ComposedMessage. If no message has the ID, FirstOrDefaultAsync returns false. So
                // an unknown ID and a message of any other type both yield an empty sequence
                // rather than an error.
                if (!await m_OnSiteCompanionDBContext.Messages.Where(x => x.MessageID == request.MessageID)
                                                              .Select(x => x.MessageType == MessageTypeEnum.ComposedMessage)
                                                              .FirstOrDefaultAsync())
                    return Enumerable.Empty<MessageRecipientDto>();

                // Recipients are matched through their Message navigation, and the projection runs
                // inside the query, so only the three DTO fields are read. The resulting list can
                // be empty.
                return await m_OnSiteCompanionDBContext.MessageRecipients.Where(x => x.Message.MessageID == request.MessageID)
                                                                  .Select(x => new MessageRecipientDto
                                                                  {
                                                                      UserID = x.User.UserID,
                                                                      OpenedDate = x.OpenedDate,
                                                                      AcknowlegedDate = x.AcknowlegedDate
                                                                  }).ToListAsync();
            }
        }
    }
}
