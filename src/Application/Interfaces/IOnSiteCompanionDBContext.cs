/*
 * Entity Framework Core context contract for the application layer, exposing the job, activity,
 * variation, defect request, service and message tables plus the database facade. Handlers query
 * and change entities through these DbSets, then call SaveChangesAsync to persist the pending
 * changes in one step.
 */
using FenvoRix.OnSite.Domain;
using FenvoRix.OnSite.Domain.Activities;
using FenvoRix.OnSite.Domain.Enumerations;
using FenvoRix.OnSite.Domain.Jobs;
using FenvoRix.OnSite.Domain.Jobs.DefectActivities;
using FenvoRix.OnSite.Domain.Jobs.JobVariations;
using FenvoRix.OnSite.Domain.Messages;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System.Threading;
using System.Threading.Tasks;

namespace FenvoRix.OnSite.Application.Interfaces
{
    public interface IOnSiteCompanionDBContext
    {
        /// <summary>
        /// Gives access to database-level operations such as transactions that the DbSets alone do
        /// not offer.
        /// </summary>
        DatabaseFacade Database { get; }

        DbSet<JobClientPortalDefectRequest> JobClientPortalDefectRequests { get; set; }

        DbSet<Job> Jobs { get; set; }

        DbSet<JobActivity> JobActivities { get; set; }

        DbSet<DefectActivity> DefectActivities { get; set; }

        DbSet<JobVariation> JobVariations { get; set; }

        DbSet<JobVariationActivity> JobVariationActivities { get; set; }

        DbSet<Service> Services { get; set; }
        DbSet<Message> Message { get; set; }

        /// <summary>
        /// Writes all tracked changes and returns the number of affected rows.
        /// </summary>
        Task<int> SaveChangesAsync(CancellationToken cancellationToken);


    }
}
