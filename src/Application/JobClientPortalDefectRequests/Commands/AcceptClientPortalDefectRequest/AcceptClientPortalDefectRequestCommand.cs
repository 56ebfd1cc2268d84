/*
 * Carries the answer to one client portal defect request together with every field of the defect
 * activity created on acceptance.
 */
namespace FenvoRix.OnSite.Application.JobClientPortalDefectRequests.Commands.AcceptClientPortalDefectRequest
{
    using System;
    using System.Collections.Generic;
    using FenvoRix.OnSite.Application.Common.Interfaces;
    using MediatR;

    public class AcceptClientPortalDefectRequestCommand : IRequest
    {
        /// <summary>
        /// Identifies the defect request being accepted; the handler throws NotFoundException when
        /// no request has this ID.
        /// </summary>
        public Guid ForRequest { get; set; }
        public string ResponseNote { get; set; }
        /// <summary>
        /// Becomes the new activity's ActivityID and is also stored on the request as
        /// CreatedDefectID, linking the two.
        /// </summary>
        public Guid CreatingDefectID { get; set; }
        public Guid CreatingDefectDefectTypeId { get; set; }
        public Guid CreatingDefectDefectCategoryId { get; set; }
        public DateTime CreatingDefectForecastedStartDate { get; set; }
        public int CreatingDefectDuration { get; set; }
        public Guid? CreatingDefectServiceProviderId { get; set; }
        public string CreatingDefectDescription { get; set; }
        public string CreatingDefectAction { get; set; }
        public string CreatingDefectDetail { get; set; }
        public DateTime CreatingDefectForecastedCompletionDate { get; set; }
        public int CreatingDefectSequence { get; set; }
        /// <summary>
        /// Read-only property holding a ready list; callers add location IDs, and each becomes one
        /// location row on the activity.
        /// </summary>
        public IList<Guid> CreatingDefectLocations { get; } = new List<Guid>();
        public bool CreatingDefectIsBackCharged { get; set; }
        public decimal? CreatingDefectBackChargedAmount { get; set; }
        public Guid? CreatingDefectBackChargedServiceProviderId { get; set; }
    }
}
