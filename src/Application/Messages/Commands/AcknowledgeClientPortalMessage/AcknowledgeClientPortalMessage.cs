/*
 * Records that a message was acknowledged from the client portal. The regulator allows the command
 * only while the message has not yet been acknowledged by the portal. The handler then loads the
 * tracked message, stamps the current UTC time and the acting user on it, and saves the change.
 */
using FenvoRix.OnSite.Application.Common.Exceptions;
using FenvoRix.OnSite.Domain.Messages;
using Microsoft.EntityFrameworkCore;

namespace FenvoRix.OnSite.Application.Messages.Commands.AcknowledgeClientPortalMessage;
internal class AcknowledgeClientPortalMessageBusinessRuleRegulator : IBusinessRuleRegulator<AcknowledgeClientPortalMessageCommand, Unit>
{
    private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;

    public AcknowledgeClientPortalMessageBusinessRuleRegulator(IOnSiteCompanionDBContext onSiteCompanionDBContext)
    {
        m_OnSiteCompanionDBContext = onSiteCompanionDBContext;
    }

    public bool CanUserRaiseInteractor(Guid userWithId, AcknowledgeClientPortalMessageCommand request)
    {
        //Only if we have not acknowledged.

        //We dont count the Back Office as Acknowledging.
        Message? message = m_OnSiteCompanionDBContext.Messages.AsNoTracking().Where(m => m.MessageID == request.MessageID).FirstOrDefault();
        // Returning the inverse of the acknowledgement check means a second portal acknowledgement
        // of the same message is refused.
        return !message.IsClientPortalAcknowledged();
    }
}

public class AcknowledgeClientPortalMessageCommand : IRequest
{
    public Guid MessageID { get; set; }
    public Guid UserID { get; set; }
}

public class AcknowledgeClientPortalMessageHandler : IRequestHandler<AcknowledgeClientPortalMessageCommand>
{
    private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;
    private readonly IDateTime m_DateTime;

    public AcknowledgeClientPortalMessageHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext,
        IDateTime dateTime)
    {
        m_OnSiteCompanionDBContext = onSiteCompanionDBContext;
        m_DateTime = dateTime;
    }

    public async Task<Unit> Handle(AcknowledgeClientPortalMessageCommand request, CancellationToken cancellationToken)
    {
        // The query is tracked here, unlike the regulator's, so the field changes below are picked
        // up by SaveChangesAsync.
        Message entity = m_OnSiteCompanionDBContext.Messages.Where(x => x.MessageID == request.MessageID).FirstOrDefault();
        if (entity == null)
        {
            // An unknown message ID stops the command before anything is written.
            throw new NotFoundException(typeof(Message), request.MessageID);
        }
        // The time comes from the injected IDateTime clock, so it is always stored in UTC and can
        // be fixed in tests.
        entity.ClientPortalAcknowledgedOnUTC = m_DateTime.NowUtc;
        // The acknowledger is the UserID supplied on the command, not derived here.
        entity.ClientPortalAcknowledgedByID = request.UserID;

        await m_OnSiteCompanionDBContext.SaveChangesAsync(cancellationToken);

        return Unit.Value;
    }
}
