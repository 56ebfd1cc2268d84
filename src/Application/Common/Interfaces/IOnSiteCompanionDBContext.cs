/*
 * Exposes the entity sets that the application reads and writes as EF Core DbSets. These cover
 * jobs with their activities, defects and variations, services, messages and recipients,
 * documents, templates and historic files, codes, users, clients, service providers and
 * notification widget layout. Adding, changing or removing entities through these sets only marks
 * them in the change tracker. Nothing reaches the database until SaveChangesAsync runs.
 */
using FenvoRix.OnSite.Domain;
using FenvoRix.OnSite.Domain.Activities;
using FenvoRix.OnSite.Domain.CentralisedNotification;
using FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget;
using FenvoRix.OnSite.Domain.CentralisedNotification.MyAlertsNotificationWidget;
using FenvoRix.OnSite.Domain.Clients;
using FenvoRix.OnSite.Domain.Codes_and_Domains;
using FenvoRix.OnSite.Domain.Documents;
using FenvoRix.OnSite.Domain.Jobs;
using FenvoRix.OnSite.Domain.Jobs.DefectActivities;
using FenvoRix.OnSite.Domain.Jobs.JobVariations;
using FenvoRix.OnSite.Domain.Messages;
using FenvoRix.OnSite.Domain.Users;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System.Threading;
using System.Threading.Tasks;

namespace FenvoRix.OnSite.Application.Common.Interfaces
{
    public interface IOnSiteCompanionDBContext
    {
        /// <summary>
        /// Gives database-level operations, such as transactions and raw SQL, through EF Core's
        /// facade.
        /// </summary>
        DatabaseFacade Database { get; }
        DbSet<JobClientPortalDefectRequest> JobClientPortalDefectRequests { get; set; }
        DbSet<Job> Jobs { get; set; }
        DbSet<JobActivity> JobActivities { get; set; }
        DbSet<DefectActivity> DefectActivities { get; set; }
        DbSet<JobVariation> JobVariations { get; set; }
        DbSet<JobVariationActivity> JobVariationActivities { get; set; }
        DbSet<Service> Services { get; set; }
        DbSet<Message> Messages { get; set; }
        DbSet<MessageRecipient> MessageRecipients { get; set; }
        DbSet<Document> Documents { get; set; }
        DbSet<DocumentTemplate> DocumentTemplates { get; set; }
        DbSet<DocumentHistoricFile> DocumentHistoricFiles { get; set; }
        DbSet<Code> Codes { get; set; }
        DbSet<User> Users { get; set; }
        DbSet<NotificationWidgetInfo> NotificationWidgetInfos { get; set; }
        DbSet<AlertNotificationWidgetInfoFilterUser> AlertNotificationWidgetInfoFilterUser { get; set; }
        DbSet<AlertNotificationColumn> AlertNotificationColumns { get; set; }
        DbSet<MyAlertsNotificationWidgetColumn> MyAlertsNotificationWidgetColumn { get; set; }
        DbSet<Client> Clients { get; set; }
        DbSet<ClientWorkflowActivity> ClientWorkflowActivities { get; set; }
        DbSet<ServiceProvider> ServiceProviders { get; set; }
        /// <summary>
        /// Writes all pending tracked changes in one call and returns the number of state entries
        /// written.
        /// </summary>
        Task<int> SaveChangesAsync(CancellationToken cancellationToken);
    }
}
