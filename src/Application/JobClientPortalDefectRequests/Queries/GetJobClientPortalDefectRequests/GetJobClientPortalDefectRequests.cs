/*
 * Lists client portal defect requests with their job, the job's client and its site address
 * loaded, optionally narrowed to one job and to jobs where given users hold activities. Each
 * filter is added to the same IQueryable, so all of them are translated into a single database
 * query. The rows are then loaded and mapped to DTOs in memory through the DTO's projection
 * expression.
 */
using FenvoRix.OnSite.Application.JobClientPortalDefectRequests.Models;
using FenvoRix.OnSite.Domain.Jobs.DefectActivities;
using FenvoRix.OnSite.Domain.Jobs.JobVariations;
using Microsoft.EntityFrameworkCore;

namespace FenvoRix.OnSite.Application.JobClientPortalDefectRequests.Queries.GetJobClientPortalDefectRequests;
public class GetJobClientPortalDefectRequestsHandler : IRequestHandler<GetJobClientPortalDefectRequestsQuery, IEnumerable<GetJobClientPortalDefectRequestsDTO>>
{
    private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;

    public GetJobClientPortalDefectRequestsHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext)
    {
        m_OnSiteCompanionDBContext = onSiteCompanionDBContext ?? throw new ArgumentNullException(nameof(onSiteCompanionDBContext));
    }

    public async Task<IEnumerable<GetJobClientPortalDefectRequestsDTO>> Handle(GetJobClientPortalDefectRequestsQuery request, CancellationToken cancellationToken)
    {
        // The query is read-only, so tracking is turned off. Include(x => x.Job) appears twice
        // because each ThenInclude continues only the Include just before it, which is how both
        // Client and SiteAddress get loaded.
        IQueryable<Domain.Jobs.JobClientPortalDefectRequest> l_JobClientPortalDefectRequestQuery = m_OnSiteCompanionDBContext.JobClientPortalDefectRequests.AsNoTracking().Include(x => x.Job).ThenInclude(x => x.Client).Include(x => x.Job).ThenInclude(x => x.SiteAddress);

        if (request.ForJob.HasValue)
        {
            l_JobClientPortalDefectRequestQuery = l_JobClientPortalDefectRequestQuery.Where(j => j.JobID == request.ForJob.Value);
        }


        // An empty user list means no user filter is applied, whatever ForUserActivitiesAreActive
        // says.
        if (request.ForUsersWithActivity.Any())
        {
            // In active mode only activities with no CompletionDate count, and variation
            // activities count only on variations whose approval state has Boolean1 set. In the
            // other mode any job, defect or variation activity for a listed user matches,
            // completed or not.
            if (request.ForUserActivitiesAreActive)
                l_JobClientPortalDefectRequestQuery = l_JobClientPortalDefectRequestQuery.Where(j =>
                        j.Job!.JobActivities!.Where(x => x.CompletionDate == null).Any(ja => request.ForUsersWithActivity.Any(u => ja.UserID == u)) ||
                        j.Job!.DefectActivities!.Where(x => x.CompletionDate == null).Any(da => request.ForUsersWithActivity.Any(u => da.UserID == u)) ||
                        j.Job!.JobVariations!.Where(x => x.VariationAppovalState.Boolean1 == true).Any(jv => jv.JobVariationActivities!.Where(x => x.CompletionDate == null).Any(jva => request.ForUsersWithActivity.Any(u => jva.UserID == u))));
            else
                l_JobClientPortalDefectRequestQuery = l_JobClientPortalDefectRequestQuery.Where(j =>
                        j.Job!.JobActivities!.Any(ja => request.ForUsersWithActivity.Any(u => ja.UserID == u)) ||
                        j.Job!.DefectActivities!.Any(da => request.ForUsersWithActivity.Any(u => da.UserID == u)) ||
                        j.Job!.JobVariations!.Any(jv => jv.JobVariationActivities!.Any(jva => request.ForUsersWithActivity.Any(u => jva.UserID == u))));
        }

        // ToListAsync runs the SQL first, and the compiled Projection is then applied to the
        // loaded entities, so it can read the included Job, Client and SiteAddress. The expression
        // is compiled again on every call.
        return (await l_JobClientPortalDefectRequestQuery.ToListAsync()).Select(GetJobClientPortalDefectRequestsDTO.Projection.Compile()).ToList();
    }
}

public class GetJobClientPortalDefectRequestsQuery : IRequest<IEnumerable<GetJobClientPortalDefectRequestsDTO>>
{
    public Guid? ForJob { get; set; }
    /// <summary>
    /// The list has only a getter and starts empty, so it is never null and callers add IDs to it.
    /// </summary>
    public IList<Guid> ForUsersWithActivity { get; } = new List<Guid>();
    public bool ForUserActivitiesAreActive { get; set; }
}
