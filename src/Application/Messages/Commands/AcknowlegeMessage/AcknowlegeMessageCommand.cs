/*
 * Records a user's acknowledgement of a message through a MediatR command and its nested handler.
 * The handler first confirms the message exists, reading only its ID and NotifyEveryone flag. It
 * then finds the user's recipient row, creating one only for messages sent to everyone; otherwise
 * it throws NotFoundException. The time comes from the injected IDateTime in UTC and is written
 * once, so repeat calls keep the first value and skip saving.
 */
using MediatR;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Application.Common.Exceptions;
using Microsoft.EntityFrameworkCore;
using FenvoRix.OnSite.Domain.Messages;

namespace FenvoRix.OnSite.Application.Messages.Commands.AcknowlegeMessage
{
    public class AcknowlegeMessageCommand : IRequest
    {
        public Guid UserID { get; set; }
        public Guid MessageID { get; set; }

        public class AcknowlegeMessageHandler : IRequestHandler<AcknowlegeMessageCommand>
        {
            private readonly IDateTime m_DateTime;
            private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;

            public AcknowlegeMessageHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext, IDateTime dateTime)
            {
                this.m_DateTime = dateTime ?? throw new ArgumentNullException(nameof(dateTime));
                this.m_OnSiteCompanionDBContext = onSiteCompanionDBContext ?? throw new ArgumentNullException(nameof(onSiteCompanionDBContext));
            }

            public async Task<Unit> Handle(AcknowlegeMessageCommand request, CancellationToken cancellationToken)
            {
                // The anonymous projection fetches just the two needed columns; result is null
                // when no message has this ID.
                var result = await m_OnSiteCompanionDBContext.Messages.Select(x => new { x.MessageID, x.NotifyEveryone })
                   .FirstOrDefaultAsync(x => x.MessageID == request.MessageID, cancellationToken);

                if (result == null)
                {
                    throw new NotFoundException(typeof(Message), request.MessageID);
                }

                // Matching through both navigation IDs means the row must belong to this message
                // and this user at once.
                var entity = await m_OnSiteCompanionDBContext.MessageRecipients.Where(x => x.Message.MessageID == request.MessageID)
                    .FirstOrDefaultAsync(x => x.User.UserID == request.UserID, cancellationToken);

                // Broadcast messages may lack a per-user row, so one is made and tracked, and
                // SaveChangesAsync below inserts it.
                if (result.NotifyEveryone && entity == null)
                {
                    entity = new MessageRecipient();
                    entity.UserID = request.UserID;
                    entity.MessageID = result.MessageID;
                    m_OnSiteCompanionDBContext.MessageRecipients.Add(entity);
                }

                if (entity == null)
                {
                    throw new NotFoundException(typeof(MessageRecipient), request.UserID);
                }

                // Only the first acknowledgement is stored; if a date is already set, nothing is
                // written.
                if (!entity.AcknowlegedDate.HasValue)
                {
                    entity.AcknowlegedDate = m_DateTime.NowUtc;

                    await this.m_OnSiteCompanionDBContext.SaveChangesAsync(cancellationToken);
                }

                return Unit.Value;
            }
        }
    }
}
