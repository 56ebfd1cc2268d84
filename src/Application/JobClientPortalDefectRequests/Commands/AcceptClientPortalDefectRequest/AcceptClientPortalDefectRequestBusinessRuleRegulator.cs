/*
 * Gates acceptance of a client portal defect request by reading that request's stored response
 * state.
 */
namespace FenvoRix.OnSite.Application.JobClientPortalDefectRequests.Commands.AcceptClientPortalDefectRequest
{
    using System;
    using System.Linq;
    using FenvoRix.OnSite.Application.Common.Interfaces;
    using FenvoRix.OnSite.Domain.Enumerations;
    using MediatR;

    public class AcceptClientPortalDefectRequestBusinessRuleRegulator : IBusinessRuleRegulator<AcceptClientPortalDefectRequestCommand, Unit>
    {
        private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;

        public AcceptClientPortalDefectRequestBusinessRuleRegulator(IOnSiteCompanionDBContext onSiteCompanionDBContext)
        {
            m_OnSiteCompanionDBContext = onSiteCompanionDBContext ?? throw new ArgumentNullException(nameof(onSiteCompanionDBContext));
        }

        /// <summary>
        /// Returns false only when the request is already Accepted, so denied or unanswered
        /// requests can still be accepted. If no row matches, FirstOrDefault yields the enum's
        /// default value, which is compared the same way.
        /// </summary>
        public bool CanUserRaiseInteractor(Guid userWithId, AcceptClientPortalDefectRequestCommand request)
        {
            var _Existing = m_OnSiteCompanionDBContext
                .JobClientPortalDefectRequests
                .Where(x => x.DefectRequestID == request.ForRequest)
                .Select(x => x.ResponseState)
                .FirstOrDefault();

            if (_Existing == ResponseStateEnum.Accepted)
            {
                return false;
            }

            return true;
        }
    }
}
