/*
 * Defines the read model for a client-portal defect request and an expression that maps a request
 * entity onto it. Projection is an expression tree rather than a delegate, so a LINQ provider can
 * use it inside a query. The contract number, client name and site address are taken through the
 * request's job navigation.
 */
namespace FenvoRix.OnSite.Application.JobClientPortalDefectRequests.Models
{
    using System;
    using System.Linq.Expressions;
    using FenvoRix.OnSite.Domain.Enumerations;
    using FenvoRix.OnSite.Domain.Jobs;

    public class GetJobClientPortalDefectRequestsDTO
    {
        /// <summary>
        /// The tests expect SiteAddress as one comma-separated line made of street, suburb, state
        /// and postcode, so GetSingleLineAddress must be reachable through Job when the projection
        /// runs.
        /// </summary>
        public static Expression<Func<JobClientPortalDefectRequest, GetJobClientPortalDefectRequestsDTO>> Projection { get; } = x => new GetJobClientPortalDefectRequestsDTO
        {
            DefectRequestID = x.DefectRequestID,
            JobID = x.JobID,
            ResponseState = x.ResponseState,
            RespondedOnUTC = x.RespondedOnUTC,
            ResponseNote = x.ResponseNote,
            RespondedBy = x.RespondedBy,
            CreatedDefectID = x.CreatedDefectID,
            ContractNo = x.Job.ContractNo,
            ClientName = x.Job.Client.ClientName,
            SiteAddress = x.Job.SiteAddress.GetSingleLineAddress()
        };

        public Guid DefectRequestID { get; set; }
        public Guid JobID { get; set; }
        public ResponseStateEnum ResponseState { get; set; }
        public DateTime? RespondedOnUTC { get; set; }
        public string ResponseNote { get; set; }
        public string RespondedBy { get; set; }
        /// <summary>
        /// Stays null while a request is open. The accept test shows it then holds the ID of the
        /// defect that accepting created.
        /// </summary>
        public Guid? CreatedDefectID { get; set; }
        public string ContractNo { get; set; }
        public string ClientName { get; set; }
        public string SiteAddress { get; set; }
    }
}
