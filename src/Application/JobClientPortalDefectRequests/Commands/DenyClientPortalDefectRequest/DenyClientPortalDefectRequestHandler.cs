/*
 * Denies a client portal defect request. The row is found by ForRequest, or NotFoundException is
 * thrown. It is then stamped with the current UTC time, the command's note, the Denied state and
 * the current user's full name, and saved. Unlike acceptance, no defect activity is created and
 * CreatedDefectID is left as it was.
 */
namespace FenvoRix.OnSite.Application.JobClientPortalDefectRequests.Commands.DenyClientPortalDefectRequest
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using FenvoRix.OnSite.Application.Common.Exceptions;
    using FenvoRix.OnSite.Application.Common.Interfaces;
    using FenvoRix.OnSite.Domain.Enumerations;
    using FenvoRix.OnSite.Domain.Jobs;
    using MediatR;
    using Microsoft.EntityFrameworkCore;

    public class DenyClientPortalDefectRequestHandler :
        IRequestHandler<DenyClientPortalDefectRequestCommand, Unit>
    {
        private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;
        private readonly IDateTime m_DateTime;
        private readonly ICurrentUser m_CurrentUser;
        private readonly IServiceConstantFactory m_ServiceConstantFactory;

        public DenyClientPortalDefectRequestHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext, IDateTime dateTime, ICurrentUser currentUser, IServiceConstantFactory serviceConstantFactory)
        {
            m_OnSiteCompanionDBContext = onSiteCompanionDBContext ?? throw new ArgumentNullException(nameof(onSiteCompanionDBContext));
            m_DateTime = dateTime ?? throw new ArgumentNullException(nameof(dateTime));
            m_CurrentUser = currentUser ?? throw new ArgumentException(nameof(currentUser));
            m_ServiceConstantFactory = serviceConstantFactory ?? throw new ArgumentNullException(nameof(serviceConstantFactory));
        }

        public async Task<Unit> Handle(DenyClientPortalDefectRequestCommand request, CancellationToken cancellationToken)
        {
            // Get the associated Defect Request.
            var _JobClientPortalDefectRequest = await m_OnSiteCompanionDBContext
                .JobClientPortalDefectRequests
                .FirstOrDefaultAsync(x => x.DefectRequestID == request.ForRequest);

            // Thrown before any field changes, so a missing request leaves nothing to save.
            if (_JobClientPortalDefectRequest == null)
            {
                throw new NotFoundException(typeof(JobClientPortalDefectRequest), request.ForRequest);
            }

            // Previous response values on the row, including an earlier Accepted state, are
            // overwritten.
            _JobClientPortalDefectRequest.RespondedOnUTC = m_DateTime.NowUtc;
            _JobClientPortalDefectRequest.ResponseNote = request.ResponseNote;
            _JobClientPortalDefectRequest.ResponseState = ResponseStateEnum.Denied;
            _JobClientPortalDefectRequest.RespondedBy = m_CurrentUser.CurrentUserFullName;

            // The save persists the four response fields set above.
            await m_OnSiteCompanionDBContext.SaveChangesAsync(cancellationToken);

            return Unit.Value;
        }
    }
}
