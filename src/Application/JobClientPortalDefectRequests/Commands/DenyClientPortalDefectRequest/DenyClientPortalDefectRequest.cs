/*
 * Gates a command that denies a client portal defect request: the regulator looks up the request's
 * response state and refuses the command only when that state is CLOSED, while the command carries
 * the request ID and an optional response note.
 */
using FenvoRix.OnSite.Domain.Enumerations;

namespace FenvoRix.OnSite.Application.JobClientPortalDefectRequests.Commands.DenyClientPortalDefectRequest;
public class DenyClientPortalDefectRequestBusinessRuleRegulator : IBusinessRuleRegulator<DenyClientPortalDefectRequestCommand, Unit>
{
    private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;

    public DenyClientPortalDefectRequestBusinessRuleRegulator(IOnSiteCompanionDBContext onSiteCompanionDBContext)
    {
        m_OnSiteCompanionDBContext = onSiteCompanionDBContext ?? throw new ArgumentNullException(nameof(onSiteCompanionDBContext));
    }

    public bool CanUserRaiseInteractor(Guid userWithId, DenyClientPortalDefectRequestCommand request)
    {
        // When no request matches the ID, FirstOrDefault yields the enum's default value, so an
        // unknown ID is allowed unless that default happens to be CLOSED.
        ResponseStateEnum l_ResponseState = m_OnSiteCompanionDBContext.JobClientPortalDefectRequests.Where(x => x.DefectRequestID == request.ForRequest).Select(x => x.ResponseState).FirstOrDefault();
        if (l_ResponseState == ResponseStateEnum.CLOSED)
            return false;

        return true;
    }
}

public class DenyClientPortalDefectRequestCommand : IRequest
{
    public Guid ForRequest { get; set; }
    public string? ResponseNote { get; set; }
}
