/*
 * Accepts a client portal defect request and creates the defect activity it asks for. The request
 * row is looked up by ForRequest, stamped with the response time, note, Accepted state and
 * responder, and linked to the new activity through CreatedDefectID. The activity is built from
 * the command's fields plus the request's JobID, the current user and the defect service ID. It
 * gets one location row per listed location and is added before a single save.
 */
namespace FenvoRix.OnSite.Application.JobClientPortalDefectRequests.Commands.AcceptClientPortalDefectRequest
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using FenvoRix.OnSite.Application.Common.Exceptions;
    using FenvoRix.OnSite.Application.Common.Interfaces;
    using FenvoRix.OnSite.Domain.Enumerations;
    using FenvoRix.OnSite.Domain.Jobs;
    using FenvoRix.OnSite.Domain.Jobs.DefectActivities;
    using MediatR;
    using Microsoft.EntityFrameworkCore;

    public class AcceptClientPortalDefectRequestHandler :
        IRequestHandler<AcceptClientPortalDefectRequestCommand, Unit>
    {
        private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;
        private readonly IDateTime m_DateTime;
        private readonly ICurrentUser m_CurrentUser;
        private readonly IServiceConstantFactory m_ServiceConstantFactory;

        public AcceptClientPortalDefectRequestHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext, IDateTime dateTime, ICurrentUser currentUser, IServiceConstantFactory serviceConstantFactory)
        {
            m_OnSiteCompanionDBContext = onSiteCompanionDBContext ?? throw new ArgumentNullException(nameof(onSiteCompanionDBContext));
            m_DateTime = dateTime ?? throw new ArgumentNullException(nameof(dateTime));
            m_CurrentUser = currentUser ?? throw new ArgumentException(nameof(currentUser));
            m_ServiceConstantFactory = serviceConstantFactory ?? throw new ArgumentNullException(nameof(serviceConstantFactory));
        }

        public async Task<Unit> Handle(AcceptClientPortalDefectRequestCommand request, CancellationToken cancellationToken)
        {
            // Get the associated Defect Request.
            var _JobClientPortalDefectRequest = await m_OnSiteCompanionDBContext
                .JobClientPortalDefectRequests
                .FirstOrDefaultAsync(x => x.DefectRequestID == request.ForRequest);

            // No matching request stops the command before anything is changed or saved.
            if (_JobClientPortalDefectRequest == null)
            {
                throw new NotFoundException(typeof(JobClientPortalDefectRequest), request.ForRequest);
            }

            // Overwrites any earlier response fields on the row; the time comes from the injected
            // IDateTime.
            _JobClientPortalDefectRequest.RespondedOnUTC = m_DateTime.NowUtc;
            _JobClientPortalDefectRequest.ResponseNote = request.ResponseNote;
            _JobClientPortalDefectRequest.ResponseState = ResponseStateEnum.Accepted;
            _JobClientPortalDefectRequest.RespondedBy = m_CurrentUser.CurrentUserFullName;
            _JobClientPortalDefectRequest.CreatedDefectID = request.CreatingDefectID;

            // ActivityID reuses CreatingDefectID so the request's CreatedDefectID points at this
            // activity; JobID is taken from the request row, not the command, and ServiceID is the
            // factory's defect service ID.
            var _DefectActivity = new DefectActivity
            {
                ActivityID = request.CreatingDefectID,
                Sequence = request.CreatingDefectSequence,
                DefectTypeId = request.CreatingDefectDefectTypeId,
                UserID = m_CurrentUser.CurrentUserId,
                DefectCategoryId = request.CreatingDefectDefectCategoryId,
                ForecastedStartDate = request.CreatingDefectForecastedStartDate,
                Duration = request.CreatingDefectDuration,
                ServiceProviderID = request.CreatingDefectServiceProviderId,
                DefectDescription = request.CreatingDefectDescription,
                DefectAction = request.CreatingDefectAction,
                DefectDetail = request.CreatingDefectDetail,
                IsBackCharged = request.CreatingDefectIsBackCharged,
                BackChargedAmount = request.CreatingDefectBackChargedAmount,
                BackChargedServiceProviderId = request.CreatingDefectBackChargedServiceProviderId,
                JobID = _JobClientPortalDefectRequest.JobID,
                CreatedBy = m_CurrentUser.CurrentUserFullName,
                ForecastedCompletionDate = request.CreatingDefectForecastedCompletionDate,
                ServiceID = m_ServiceConstantFactory.DefectServiceId,
            };

            // Each location ID becomes a DefectActivityLocation pointing back at this activity, so
            // two IDs add two rows; an empty list leaves the activity with no locations.
            request.CreatingDefectLocations.Select(x => new DefectActivityLocation
            {
                DefectActivity = _DefectActivity,
                LocationId = x,
            })
            .ToList()
            .ForEach(x => _DefectActivity.Locations.Add(x));

            // Adding the activity marks it and its attached location rows as new; nothing is
            // written until the save below.
            await m_OnSiteCompanionDBContext.DefectActivities.AddAsync(_DefectActivity);

            // One save writes the updated request and the new activity together.
            await m_OnSiteCompanionDBContext.SaveChangesAsync(cancellationToken);

            return Unit.Value;
        }
    }
}
