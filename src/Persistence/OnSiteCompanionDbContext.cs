/*
 * The EF Core model maps the job child activity and widget hierarchies to one table each, using
 * the default table-per-hierarchy mapping with a discriminator column. It also gives composite
 * keys to the join rows. Entities with no DbSet, such as document references and defect locations,
 * are still mapped because they are configured in OnModelCreating or reached through navigations.
 * Keys are set explicitly where the key name does not follow EF Core's "ID" or type-name-plus-"ID"
 * convention, as for WidgetID, ActivityID and DefectRequestID.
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

namespace FenvoRix.OnSite.Persistence
{
    // One context serves both the local and the central ("online") database; the caller gives the provider and connection.
    public class OnSiteCompanionDbContext : DbContext, IOnSiteCompanionDBContext, IOnSiteCompanionOnlineDBContext
    {
        /// <summary>
        /// The options carry the provider and connection chosen by the configureDatabase delegate
        /// given at registration.
        /// </summary>
        public OnSiteCompanionDbContext(DbContextOptions<OnSiteCompanionDbContext> options) : base(options)
        {
        }

        public DbSet<JobClientPortalDefectRequest> JobClientPortalDefectRequests { get; set; }
        public DbSet<Job> Jobs { get; set; }
        public DbSet<JobActivity> JobActivities { get; set; }
        public DbSet<DefectActivity> DefectActivities { get; set; }
        public DbSet<JobVariation> JobVariations { get; set; }
        public DbSet<JobVariationActivity> JobVariationActivities { get; set; }
        public DbSet<Service> Services { get; set; }
        public DbSet<Message> Messages { get; set; }
        public DbSet<MessageRecipient> MessageRecipients { get; set; }
        public DbSet<Document> Documents { get; set; }
        public DbSet<DocumentTemplate> DocumentTemplates { get; set; }
        public DbSet<DocumentHistoricFile> DocumentHistoricFiles { get; set; }
        public DbSet<Code> Codes { get; set; }
        public DbSet<User> Users { get; set; }
        /// <summary>
        /// One set holds every widget kind; OfType narrows a query to one kind.
        /// </summary>
        public DbSet<NotificationWidgetInfo> NotificationWidgetInfos { get; set; }
        public DbSet<AlertNotificationWidgetInfoFilterUser> AlertNotificationWidgetInfoFilterUser { get; set; }
        public DbSet<AlertNotificationColumn> AlertNotificationColumns { get; set; }
        public DbSet<MyAlertsNotificationWidgetColumn> MyAlertsNotificationWidgetColumn { get; set; }
        public DbSet<Client> Clients { get; set; }
        public DbSet<ClientWorkflowActivity> ClientWorkflowActivities { get; set; }
        public DbSet<ServiceProvider> ServiceProviders { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Widgets: one table for the whole hierarchy.
            modelBuilder.Entity<NotificationWidgetInfo>().HasKey(x => x.WidgetID);
            // No navigation points to GuidWidgetInfo, so it must be named here to join the widget
            // hierarchy; the two alert widget kinds are found through their column and filter
            // rows.
            modelBuilder.Entity<GuidWidgetInfo>();
            // A user can appear only once in a widget's filter. The relationship is stated
            // explicitly, with WidgetID as the foreign key to the alert widget.
            modelBuilder.Entity<AlertNotificationWidgetInfoFilterUser>().HasKey(x => new { x.WidgetID, x.UserID });
            modelBuilder.Entity<AlertNotificationWidgetInfoFilterUser>().HasOne(x => x.AlertNotificationWidgetInfo).WithMany(x => x.FilterUsers).HasForeignKey(x => x.WidgetID);
            // Keying on the enum value lets each property be a column of a widget at most once.
            modelBuilder.Entity<AlertNotificationColumn>().HasKey(x => new { x.WidgetID, x.Column });
            modelBuilder.Entity<MyAlertsNotificationWidgetColumn>().HasKey(x => new { x.WidgetID, x.Column });

            // Job child activities: one table; the Job relationship is mapped on each derived type, so the Job's collections fill.
            modelBuilder.Entity<JobChildActivity>().HasKey(x => x.ActivityID);
            // These two relationships fill Job's JobActivities and DefectActivities, which both
            // user filters on Job query.
            modelBuilder.Entity<JobActivity>().HasOne(x => x.Job).WithMany(x => x.JobActivities).HasForeignKey(x => x.JobID);
            modelBuilder.Entity<DefectActivity>().HasOne(x => x.Job).WithMany(x => x.DefectActivities).HasForeignKey(x => x.JobID);
            // Variation activities map to no Job collection; Job reaches them only through
            // JobVariations, as its filters do.
            modelBuilder.Entity<JobVariationActivity>().HasOne(x => x.Job).WithMany().HasForeignKey(x => x.JobID);
            // A location can be recorded only once per defect.
            modelBuilder.Entity<DefectActivityLocation>().HasKey(x => new { x.DefectActivityID, x.LocationId });
            // The key names here do not follow the naming convention, so they have to be declared.
            modelBuilder.Entity<JobClientPortalDefectRequest>().HasKey(x => x.DefectRequestID);
            modelBuilder.Entity<ClientWorkflowActivity>().HasKey(x => x.ActivityID);

            // Join rows have no single ID, so each pair of IDs forms the key and can be stored
            // only once.
            modelBuilder.Entity<MessageRecipient>().HasKey(x => new { x.MessageID, x.UserID });
            modelBuilder.Entity<MessageDocumentReference>().HasKey(x => new { x.MessageID, x.DocumentID });
            modelBuilder.Entity<JobMessageReference>().HasKey(x => new { x.JobID, x.MessageID });
            modelBuilder.Entity<JobChildActivityMessageReference>().HasKey(x => new { x.JobChildActivityID, x.MessageID });
            modelBuilder.Entity<ClientMessageReference>().HasKey(x => new { x.ClientID, x.MessageID });
            modelBuilder.Entity<ClientWorkflowActivityMessageReference>().HasKey(x => new { x.ClientWorkflowActivityID, x.MessageID });
        }
    }
}
