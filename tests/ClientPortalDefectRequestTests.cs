/*
 * Tests the handlers for client-portal defect requests through a TestHost, which seeds entities
 * and sends requests through the mediator. xUnit builds a new instance, and so a new host, for
 * each test and disposes it afterwards, so seeded rows never carry over from one test to the next.
 * The query test checks filtering by job, by users with activity, and by whether that activity is
 * active. The accept test checks that the response is recorded and a defect is created from the
 * command's fields. The deny test checks the required note and the refusal of closed and unknown
 * requests.
 */
using FenvoRix.OnSite.Application.Common.Exceptions;
using FenvoRix.OnSite.Application.JobClientPortalDefectRequests.Commands.AcceptClientPortalDefectRequest;
using FenvoRix.OnSite.Application.JobClientPortalDefectRequests.Commands.DenyClientPortalDefectRequest;
using FenvoRix.OnSite.Application.JobClientPortalDefectRequests.Queries.GetJobClientPortalDefectRequests;
using FenvoRix.OnSite.Domain.Activities;
using FenvoRix.OnSite.Domain.Codes_and_Domains;
using FenvoRix.OnSite.Domain.Enumerations;
using FenvoRix.OnSite.Domain.Jobs;
using FenvoRix.OnSite.Domain.Jobs.DefectActivities;
using FenvoRix.OnSite.Domain.Jobs.JobVariations;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

namespace FenvoRix.OnSite.Application.Tests
{
    public class ClientPortalDefectRequestTests : IDisposable
    {
        /// <summary>
        /// The host's current user gets this full name. The accept and deny tests expect it in
        /// RespondedBy, and in CreatedBy on the new defect.
        /// </summary>
        private readonly TestHost m_Host = new TestHost("Pat Lee");

        public void Dispose() => m_Host.Dispose();

        /// <summary>
        /// The default is Pending, the state in which accept and deny act on a request. The deny
        /// test passes CLOSED to get a request they must refuse.
        /// </summary>
        private JobClientPortalDefectRequest AddRequest(Guid jobID, ResponseStateEnum state = ResponseStateEnum.Pending) =>
            m_Host.Seed(new JobClientPortalDefectRequest { DefectRequestID = Guid.NewGuid(), JobID = jobID, ResponseState = state });

        /// <summary>
        /// The approval state is a Code whose Boolean1 carries the approved flag. With the active
        /// filter, the query test keeps the job whose variation is approved and drops the job whose
        /// variation is not.
        /// </summary>
        private JobVariationActivity AddVariationActivity(Guid jobID, Guid userID, bool approved) => m_Host.AddActivity<JobVariationActivity>(jobID, userID, x => x.JobVariation = new JobVariation
        {
            JobVariationID = Guid.NewGuid(),
            JobID = jobID,
            VariationAppovalState = new Code { CodeID = Guid.NewGuid(), Boolean1 = approved }
        });

        [Fact]
        public async Task GetJobClientPortalDefectRequests_GivesTheRequestsOfTheJobOrOfTheUsersJobs()
        {
            // Four user IDs, one for each kind of activity seeded below. None of them is the
            // host's current user.
            var (_Finished, _Defect, _Approved, _Unapproved) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            // Five jobs, C-1 to C-5, each with one pending request. Job 0 gets no activity, so its
            // request can be reached only by the job filter or by the unfiltered query.
            var _Jobs = Enumerable.Range(1, 5).Select(i => m_Host.AddJob($"C-{i}").JobID).ToArray();
            var _Requests = _Jobs.Select(x => AddRequest(x).DefectRequestID).ToArray();
            // Job 1's activity has a completion date. Job 2 has a defect, job 3 an approved
            // variation and job 4 an unapproved one. These four cases decide what the active
            // filter keeps.
            m_Host.AddActivity<JobActivity>(_Jobs[1], _Finished, x => x.CompletionDate = DateTime.UtcNow);
            m_Host.AddActivity<DefectActivity>(_Jobs[2], _Defect);
            AddVariationActivity(_Jobs[3], _Approved, true);
            AddVariationActivity(_Jobs[4], _Unapproved, false);

            // Builds the query from an optional job, the active flag and the user IDs. It returns
            // the request IDs sorted, so the assertions do not depend on the order the handler
            // uses.
            async Task<IEnumerable<Guid>> Get(Guid? job, bool active, params Guid[] users)
            {
                var _Query = new GetJobClientPortalDefectRequestsQuery { ForJob = job, ForUserActivitiesAreActive = active };
                foreach (var _UserID in users)
                    _Query.ForUsersWithActivity.Add(_UserID);
                return (await m_Host.Send(_Query)).Select(x => x.DefectRequestID).OrderBy(x => x);
            }

            // Filtered by job 0, exactly one request comes back. Its contract number, client name
            // and one-line address come from the job through the DTO projection.
            var _ForJob = (await m_Host.Send(new GetJobClientPortalDefectRequestsQuery { ForJob = _Jobs[0] })).Single();
            Assert.Equal((_Requests[0], ResponseStateEnum.Pending, "C-1", "Acme Homes", "1 High St, Carlton, VIC, 3053"),
                (_ForJob.DefectRequestID, _ForJob.ResponseState, _ForJob.ContractNo, _ForJob.ClientName, _ForJob.SiteAddress));
            // With the four users and no active filter, the requests of jobs 1 to 4 come back,
            // because each of those jobs has an activity for one of the users. Job 0's request
            // does not come back.
            Assert.Equal(_Requests.Skip(1).OrderBy(x => x), await Get(null, false, _Finished, _Defect, _Approved, _Unapproved));
            // With the active filter, the completed job activity and the unapproved variation drop
            // out, which leaves jobs 2 and 3.
            Assert.Equal(new[] { _Requests[2], _Requests[3] }.OrderBy(x => x), await Get(null, true, _Finished, _Defect, _Approved, _Unapproved));
            // With no job and no users, every request is returned, so an empty user list applies
            // no filter.
            Assert.Equal(_Requests.OrderBy(x => x), await Get(null, false));
        }

        [Fact]
        public async Task AcceptClientPortalDefectRequest_AcceptsTheRequestAndCreatesTheDefect()
        {
            var _Job = m_Host.AddJob();
            var _Request = AddRequest(_Job.JobID);
            // The test expects the created defect's ServiceID to be TestHost.DefectServiceId, so a
            // Service row with that ID is seeded first.
            m_Host.Seed(new Service { ServiceID = TestHost.DefectServiceId, Description = "Defects" });
            var _Command = new AcceptClientPortalDefectRequestCommand
            {
                ForRequest = _Request.DefectRequestID,
                ResponseNote = "We will fix it",
                CreatingDefectID = Guid.NewGuid(),
                CreatingDefectDefectTypeId = Guid.NewGuid(),
                CreatingDefectDefectCategoryId = Guid.NewGuid(),
                CreatingDefectForecastedStartDate = new DateTime(2026, 12, 14),
                CreatingDefectForecastedCompletionDate = new DateTime(2026, 12, 16),
                CreatingDefectDuration = 2,
                CreatingDefectServiceProviderId = Guid.NewGuid(),
                CreatingDefectDescription = "Cracked tile",
                CreatingDefectAction = "Replace",
                CreatingDefectDetail = "Kitchen floor",
                CreatingDefectSequence = 4,
                CreatingDefectIsBackCharged = true,
                CreatingDefectBackChargedAmount = 120.50m,
                CreatingDefectBackChargedServiceProviderId = Guid.NewGuid()
            };
            // Two locations. They are checked later against the defect's location IDs, in any
            // order.
            _Command.CreatingDefectLocations.Add(Guid.NewGuid());
            _Command.CreatingDefectLocations.Add(Guid.NewGuid());

            await m_Host.Send(_Command);

            var _Stored = m_Host.Db().JobClientPortalDefectRequests.Single();
            // Accepting sets the state to Accepted and stores the note. It also stores the current
            // user's full name as RespondedBy and the command's CreatingDefectID as
            // CreatedDefectID.
            Assert.Equal((ResponseStateEnum.Accepted, "We will fix it", "Pat Lee", (Guid?)_Command.CreatingDefectID), (_Stored.ResponseState, _Stored.ResponseNote, _Stored.RespondedBy, _Stored.CreatedDefectID));
            Assert.NotNull(_Stored.RespondedOnUTC);
            // Include loads the locations so they can be compared. The defect's JobID comes from
            // the request, its UserID from the current user and its ServiceID from the configured
            // defect service; none of these three is taken from the command.
            var _Defect = m_Host.Db().DefectActivities.Include(x => x.Locations).Single(x => x.ActivityID == _Command.CreatingDefectID);
            Assert.Equal((_Job.JobID, m_Host.CurrentUserId, TestHost.DefectServiceId, "Pat Lee"), (_Defect.JobID, _Defect.UserID, _Defect.ServiceID, _Defect.CreatedBy));
            Assert.Equal((_Command.CreatingDefectDefectTypeId, _Command.CreatingDefectDefectCategoryId, _Command.CreatingDefectServiceProviderId, _Command.CreatingDefectBackChargedServiceProviderId),
                (_Defect.DefectTypeId, _Defect.DefectCategoryId, _Defect.ServiceProviderID, _Defect.BackChargedServiceProviderId));
            Assert.Equal((new DateTime(2026, 12, 14), new DateTime(2026, 12, 16), 2, 4), (_Defect.ForecastedStartDate, _Defect.ForecastedCompletionDate, _Defect.Duration, _Defect.Sequence));
            Assert.Equal(("Cracked tile", "Replace", "Kitchen floor", true, (decimal?)120.50m), (_Defect.DefectDescription, _Defect.DefectAction, _Defect.DefectDetail, _Defect.IsBackCharged, _Defect.BackChargedAmount));
            Assert.Equal(_Command.CreatingDefectLocations.OrderBy(x => x), _Defect.Locations.Select(x => x.LocationId).OrderBy(x => x));
            // Sending the same command again, now that the request is Accepted, gives a
            // business-rule error. A request ID that does not exist gives NotFoundException.
            await Assert.ThrowsAsync<BusinessRuleViolationException>(() => m_Host.Send(_Command));
            await Assert.ThrowsAsync<NotFoundException>(() => m_Host.Send(new AcceptClientPortalDefectRequestCommand { ForRequest = Guid.NewGuid() }));
        }

        [Fact]
        public async Task DenyClientPortalDefectRequest_DeniesAnOpenRequestWithANote()
        {
            var _Job = m_Host.AddJob();
            var _Request = AddRequest(_Job.JobID);
            // A second request that is already CLOSED. It is used below to show that deny refuses
            // a request that is not open.
            var _Closed = AddRequest(_Job.JobID, ResponseStateEnum.CLOSED);

            await m_Host.Send(new DenyClientPortalDefectRequestCommand { ForRequest = _Request.DefectRequestID, ResponseNote = "Not a defect" });

            var _Stored = m_Host.Db().JobClientPortalDefectRequests.Single(x => x.DefectRequestID == _Request.DefectRequestID);
            Assert.Equal((ResponseStateEnum.Denied, "Not a defect", "Pat Lee"), (_Stored.ResponseState, _Stored.ResponseNote, _Stored.RespondedBy));
            Assert.NotNull(_Stored.RespondedOnUTC);
            // The original request is Denied by now, yet an empty note still gives
            // ValidationException, so validation runs before the state check. The closed request
            // gives a business-rule error, and an unknown ID gives NotFoundException.
            await Assert.ThrowsAsync<ValidationException>(() => m_Host.Send(new DenyClientPortalDefectRequestCommand { ForRequest = _Request.DefectRequestID, ResponseNote = "" }));
            await Assert.ThrowsAsync<BusinessRuleViolationException>(() => m_Host.Send(new DenyClientPortalDefectRequestCommand { ForRequest = _Closed.DefectRequestID, ResponseNote = "No" }));
            await Assert.ThrowsAsync<NotFoundException>(() => m_Host.Send(new DenyClientPortalDefectRequestCommand { ForRequest = Guid.NewGuid(), ResponseNote = "No" }));
        }
    }
}
