/*
 * Starts the application library the way a caller would, through its own service registration,
 * backed by one SQLite in-memory connection and a temporary document folder. Every context
 * resolved through Db, Get or Send uses that one open connection, so they all see the same
 * database, and each call resolves from a new scope. The Seed and Add helpers write test data
 * through a fresh context and return the entity. Dispose tears down the provider, the connection
 * and the folder.
 */
using FenvoRix.OnSite.Domain.Activities;
using FenvoRix.OnSite.Domain.Clients;
using FenvoRix.OnSite.Domain.Common;
using FenvoRix.OnSite.Domain.Jobs;
using FenvoRix.OnSite.Domain.Messages;
using FenvoRix.OnSite.Domain.Users;
using FenvoRix.OnSite.Infrastructure;
using FenvoRix.OnSite.Persistence;
using MediatR;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace FenvoRix.OnSite.Application.Tests
{
    // The library as a caller starts it: its own registration, on SQLite in memory, with documents in a temporary folder.
    public sealed class TestHost : IDisposable
    {
        /// <summary>
        /// These are static, so each holds one value per test run, shared by every host and handed
        /// to the library through the settings.
        /// </summary>
        public static readonly Guid DefectServiceId = Guid.NewGuid();
        public static readonly Guid ClientPortalUserId = Guid.NewGuid();

        /// <summary>
        /// An in-memory SQLite database lasts only as long as its connection stays open, so this
        /// one connection is opened once and shared by all contexts.
        /// </summary>
        private readonly SqliteConnection m_Connection = new SqliteConnection("DataSource=:memory:");
        private readonly ServiceProvider m_Provider;

        public TestHost(string currentUserName = "Current User")
        {
            // DocumentDirectory and CurrentUserId are set by their initializers before this body
            // runs, so they are ready here and below. The offline subfolder is only named, not
            // created.
            Directory.CreateDirectory(DocumentDirectory);
            m_Connection.Open();
            var _Settings = new OnSiteCompanionSettings
            {
                OnlineDocumentDirectory = DocumentDirectory,
                ActiveDocumentDirectory = DocumentDirectory,
                OfflineDocumentDirectory = Path.Combine(DocumentDirectory, "offline"),
                DefectServiceId = DefectServiceId,
                OscClientPortalUserId = ClientPortalUserId
            };
            m_Provider = new ServiceCollection()
                .AddOnSiteCompanion(o => o.UseSqlite(m_Connection), _Settings, new CurrentUser(CurrentUserId, currentUserName))
                .BuildServiceProvider();
            // Creates the schema from the model on the shared connection, so each host starts with
            // empty tables.
            Db().Database.EnsureCreated();
        }

        public Guid CurrentUserId { get; } = Guid.NewGuid();

        public string DocumentDirectory { get; } = Path.Combine(Path.GetTempPath(), "onsite-tests", Guid.NewGuid().ToString());

        // Each call gets its own scope, as each request of a real caller would.
        public Task<T> Send<T>(IRequest<T> request) => m_Provider.CreateScope().ServiceProvider.GetRequiredService<IMediator>().Send(request);

        /// <summary>
        /// A new scope on each call means Db gives a context with nothing tracked, so reads show
        /// only what has been saved.
        /// </summary>
        public T Get<T>() => m_Provider.CreateScope().ServiceProvider.GetRequiredService<T>();

        public OnSiteCompanionDbContext Db() => Get<OnSiteCompanionDbContext>();

        // Stores the entities through a fresh context and gives the first back.
        public T Seed<T>(T entity, params object[] more) where T : class
        {
            var _Db = Db();
            _Db.Add(entity);
            // With no extra entities, params gives an empty array and AddRange adds nothing.
            _Db.AddRange(more);
            _Db.SaveChanges();
            return entity;
        }

        public User AddUser(string firstName = "Pat", string lastName = "Lee", Guid? userID = null) =>
            Seed(new User { UserID = userID ?? Guid.NewGuid(), FirstName = firstName, LastName = lastName });

        /// <summary>
        /// The client and site address are new objects in the same graph, so adding the job saves
        /// them too.
        /// </summary>
        public Job AddJob(string contractNo = "C-100") => Seed(new Job
        {
            JobID = Guid.NewGuid(),
            ContractNo = contractNo,
            Client = new Client { ClientID = Guid.NewGuid(), ClientName = "Acme Homes" },
            SiteAddress = new Address { AddressID = Guid.NewGuid(), Street = "1 High St", Suburb = "Carlton", State = "VIC", PostCode = "3053" }
        });

        public T AddActivity<T>(Guid jobID, Guid userID, Action<T> setup = null) where T : JobChildActivity, new()
        {
            var _Activity = new T
            {
                ActivityID = Guid.NewGuid(),
                JobID = jobID,
                UserID = userID,
                Service = new Service { ServiceID = Guid.NewGuid(), Description = "Plumbing", ClientFriendlyName = "Plumbing works" }
            };
            // Setup runs before saving, so callers can change or add fields that then get stored.
            setup?.Invoke(_Activity);
            return Seed(_Activity);
        }

        public Message AddMessage(MessageTypeEnum type, Guid fromUserID, Action<Message> setup = null)
        {
            var _Message = new Message { MessageID = Guid.NewGuid(), MessageType = type, FromUserId = fromUserID, Subject = "Subject", MessageText = "Text", CreatedOnUTC = DateTime.UtcNow };
            setup?.Invoke(_Message);
            return Seed(_Message);
        }

        public void Dispose()
        {
            // The provider goes first so that no context still uses the connection. Closing the
            // connection then drops the in-memory database, and the folder is removed with its
            // contents.
            m_Provider.Dispose();
            m_Connection.Dispose();
            Directory.Delete(DocumentDirectory, true);
        }
    }
}
