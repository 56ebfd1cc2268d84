/*
 * Tests the message queries and commands: alerts, the detail of a single message, recipients,
 * container lookup, read and acknowledge, client-portal messages and the user list. Each test gets
 * a new TestHost. The constructor seeds a user row for the host's current user, a second user who
 * sends messages, and one job that every test uses. The helpers build alerts with recipients and
 * attach messages to a job, an activity, a client or a client workflow activity. These are the
 * containers that the handlers describe, filter by and return. Tuples are compared so that one
 * assertion checks several fields of a result together.
 */
using FenvoRix.OnSite.Application.Common.Exceptions;
using FenvoRix.OnSite.Application.Messages.Commands.AcknowledgeClientPortalMessage;
using FenvoRix.OnSite.Application.Messages.Commands.AcknowlegeMessage;
using FenvoRix.OnSite.Application.Messages.Commands.ReadMessage;
using FenvoRix.OnSite.Application.Messages.Queries.GetAlertMessages;
using FenvoRix.OnSite.Application.Messages.Queries.GetMessage;
using FenvoRix.OnSite.Application.Messages.Queries.GetMessageRecipients;
using FenvoRix.OnSite.Application.Messages.Queries.GetMessagesOriginatingFromClientPortal;
using FenvoRix.OnSite.Application.Messages.Queries.GetParentContainerIdentifier;
using FenvoRix.OnSite.Application.Users.Queries.GetUsers;
using FenvoRix.OnSite.Domain;
using FenvoRix.OnSite.Domain.Activities;
using FenvoRix.OnSite.Domain.Clients;
using FenvoRix.OnSite.Domain.Codes_and_Domains;
using FenvoRix.OnSite.Domain.Documents;
using FenvoRix.OnSite.Domain.Jobs;
using FenvoRix.OnSite.Domain.Jobs.DefectActivities;
using FenvoRix.OnSite.Domain.Jobs.JobVariations;
using FenvoRix.OnSite.Domain.Messages;
using FluentValidation;

namespace FenvoRix.OnSite.Application.Tests
{
    public class MessageTests : IDisposable
    {
        /// <summary>
        /// The host's current user gets this full name. The name also appears in recipient strings
        /// and in the user list.
        /// </summary>
        private readonly TestHost m_Host = new TestHost("Pat Lee");

        public void Dispose() => m_Host.Dispose();
        /// <summary>
        /// Holds the host's current user ID. That user's own recipient row therefore decides
        /// GetMessage's CanRead and CanAcknowlege.
        /// </summary>
        private readonly Guid m_Me;
        private readonly Guid m_Sender;
        private readonly Job m_Job;

        public MessageTests()
        {
            // Field initializers run before the constructor body, so m_Host already exists here.
            // Passing CurrentUserId ties the first user row to the current user.
            m_Me = m_Host.AddUser("Pat", "Lee", m_Host.CurrentUserId).UserID;
            m_Sender = m_Host.AddUser("Sam", "Roe").UserID;
            m_Job = m_Host.AddJob("C-100");
        }

        /// <summary>
        /// Every alert built here is sent by m_Sender. Recipients are added before setup runs, so a
        /// setup can change a recipient's dates, as the acknowledged and opened cases below do.
        /// </summary>
        private Message Alert(Action<Message> setup, params Guid[] recipients) => m_Host.AddMessage(MessageTypeEnum.Alert, m_Sender, m =>
        {
            foreach (var _UserID in recipients)
                m.MessageRecipients.Add(new MessageRecipient { UserID = _UserID });
            setup(m);
        });

        /// <summary>
        /// Returns a setup instead of a message. It can then be passed straight to Alert or
        /// AddMessage, or called inside a larger setup.
        /// </summary>
        private static Action<Message> OnJob(Guid jobID) => m => m.JobMessageReferences.Add(new JobMessageReference { JobID = jobID });

        private static Action<Message> OnActivity(Guid activityID) => m => m.JobChildActivityMessageReferences.Add(new JobChildActivityMessageReference { JobChildActivityID = activityID });

        /// <summary>
        /// The workflow belongs to the job's client. The tests expect that client as the EntityName
        /// and ClientName of workflow messages, and the service description as their activity
        /// description.
        /// </summary>
        private ClientWorkflowActivity AddWorkflowActivity() => m_Host.Seed(new ClientWorkflowActivity
        {
            ActivityID = Guid.NewGuid(),
            ClientWorkflow = new ClientWorkflow { ClientWorkflowID = Guid.NewGuid(), Name = "Handover", ClientID = m_Job.ClientID },
            Service = new Service { ServiceID = Guid.NewGuid(), Description = "Cleaning" }
        });

        [Fact]
        public async Task GetAlertMessages_GivesTheUnacknowledgedUnsnoozedAlertsOfEachContainer()
        {
            var _Activity = m_Host.AddActivity<JobActivity>(m_Job.JobID, m_Me);
            var _WorkflowActivity = AddWorkflowActivity();
            var _JobAlert = Alert(m =>
            {
                OnJob(m_Job.JobID)(m);
                m.DocumentReferences.Add(new MessageDocumentReference { Document = new Document { DocumentID = Guid.NewGuid(), DocumentType = new DocumentType { DocumentTypeID = Guid.NewGuid() } } });
            }, m_Me);
            // A reply whose parent is the job alert makes HasReplies true for that alert. The
            // reply is a composed message, so it is not listed itself.
            m_Host.AddMessage(MessageTypeEnum.ComposedMessage, m_Me, m => m.ParentMessageID = _JobAlert.MessageID);
            var _ActivityAlert = Alert(OnActivity(_Activity.ActivityID), m_Me);
            m_Host.AddMessage(MessageTypeEnum.ComposedMessage, m_Me, m => m.ParentMessageID = _ActivityAlert.MessageID);
            var _ClientAlert = Alert(m => m.ClientMessageReferences.Add(new ClientMessageReference { ClientID = m_Job.ClientID }), m_Me);
            var _WorkflowAlert = Alert(m => m.ClientWorkflowActivityMessageReferences.Add(new ClientWorkflowActivityMessageReference { ClientWorkflowActivityID = _WorkflowActivity.ActivityID }), m_Me);
            // The four messages from here on are all left out, each for a different reason. The
            // first is snoozed through the query, the next is already acknowledged by m_Me, the
            // next is addressed only to the sender, and the last is a composed message rather than
            // an alert.
            var _Snoozed = Alert(OnJob(m_Job.JobID), m_Me);
            Alert(m => { OnJob(m_Job.JobID)(m); m.MessageRecipients.Single().AcknowlegedDate = DateTime.UtcNow; }, m_Me);
            Alert(OnJob(m_Job.JobID), m_Sender);
            m_Host.AddMessage(MessageTypeEnum.ComposedMessage, m_Sender, m => { OnJob(m_Job.JobID)(m); m.MessageRecipients.Add(new MessageRecipient { UserID = m_Me }); });
            var _Query = new GetAlertMessagesQuery();
            _Query.UserIdsToLoadFor.Add(m_Me);
            _Query.MessageIdsThatAreSnoozed.Add(_Snoozed.MessageID);

            var _Alerts = (await m_Host.Send(_Query)).ToDictionary(x => x.MessageID);

            // Compared as a sequence, so this checks both which alerts come back and the order the
            // handler returns them in.
            Assert.Equal(new[] { _JobAlert.MessageID, _ActivityAlert.MessageID, _ClientAlert.MessageID, _WorkflowAlert.MessageID }, _Alerts.Keys);
            var _Job = _Alerts[_JobAlert.MessageID];
            // The job alert has a document reference and a reply. Its sender's and recipients'
            // names come back as strings, and the site address comes back as one line.
            Assert.Equal((true, true, "Sam Roe", "Pat Lee", "C-100", "Acme Homes", "1 High St, Carlton, VIC, 3053"),
                (_Job.HasAttatchments, _Job.HasReplies, _Job.FromUserName, _Job.Messagerecipients, _Job.ContractNumber, _Job.EntityName, _Job.SiteAddress));
            var _OnActivity = _Alerts[_ActivityAlert.MessageID];
            // The activity alert gets the contract and client through its activity's job. It has a
            // reply but no documents.
            Assert.Equal((false, true, "Plumbing", "C-100", "Acme Homes"), (_OnActivity.HasAttatchments, _OnActivity.HasReplies, _OnActivity.ActivityDescription, _OnActivity.ContractNumber, _OnActivity.EntityName));
            Assert.Equal("Acme Homes", _Alerts[_ClientAlert.MessageID].EntityName);
            Assert.Equal(("Cleaning", "Acme Homes"), (_Alerts[_WorkflowAlert.MessageID].ActivityDescription, _Alerts[_WorkflowAlert.MessageID].EntityName));
            // A query with no user IDs fails validation.
            await Assert.ThrowsAsync<ValidationException>(() => m_Host.Send(new GetAlertMessagesQuery()));
        }

        [Fact]
        public async Task GetMessage_GivesTheConversationDocumentsContainerAndTheCurrentUsersState()
        {
            var _Original = m_Host.AddMessage(MessageTypeEnum.ComposedMessage, m_Sender, m => m.MessageText = "Is the slab poured?");
            // The reply is attached to the job and carries a document. The original message has no
            // container, so everything in the description comes from the reply.
            var _Reply = m_Host.AddMessage(MessageTypeEnum.ComposedMessage, m_Me, m =>
            {
                OnJob(m_Job.JobID)(m);
                m.ParentMessageID = _Original.MessageID;
                m.MessageText = "Yes.";
                m.DocumentReferences.Add(new MessageDocumentReference { Document = new Document { DocumentID = Guid.NewGuid(), Description = "Photo", DocumentPath = "slab.jpg", DocumentType = new DocumentType { DocumentTypeID = Guid.NewGuid() } } });
            });

            var _Message = await m_Host.Send(new GetMessageQuery { MessageID = _Reply.MessageID });

            Assert.Equal("Composed Message", _Message.MessageType);
            // The text is the reply, a blank line, a dashed separator, a blank line, the parent's
            // text and then a final line break. Split gives an empty last entry for that final
            // break.
            Assert.Equal(new[] { "Yes.", "", "------------------------------------", "", "Is the slab poured?", "" }, _Message.MessageText.Split(Environment.NewLine));
            Assert.Equal(("Photo", "slab.jpg"), _Message.MessageDocuments.Select(x => (x.Description, x.FilePath)).Single());
            // The container is described as pairs of field name and value, here the job's contract
            // number, client name and one-line address.
            Assert.Equal(new[] { ("ContractNo", "C-100"), ("ClientName", "Acme Homes"), ("SiteAddress", "1 High St, Carlton, VIC, 3053") }, _Message.MessageContainerDescription);
            // Recipients is null for this composed message. The alert test below gets a string of
            // names instead.
            Assert.Null(_Message.Recipients);
            await Assert.ThrowsAsync<NotFoundException>(() => m_Host.Send(new GetMessageQuery { MessageID = Guid.NewGuid() }));
        }

        [Fact]
        public async Task GetMessage_ForAnAlertGivesRecipientsAndWhetherTheCurrentUserCanReadAndAcknowledge()
        {
            var _Activity = m_Host.AddActivity<JobActivity>(m_Job.JobID, m_Me);
            var _Alert = Alert(m =>
            {
                OnActivity(_Activity.ActivityID)(m);
                // PersistentAlert makes the type read "Persistent Alert". m_Me has opened the
                // message but not acknowledged it, which gives CanRead false and CanAcknowlege
                // true.
                m.PersistentAlert = true;
                // The description shows the provider's PreferredName, not its OrganisationName.
                m.ServiceProvider = new ServiceProvider { ServiceProviderID = Guid.NewGuid(), OrganisationName = "Pipes Pty Ltd", PreferredName = "Pipes" };
                m.MessageRecipients.Single(x => x.UserID == m_Me).OpenedDate = DateTime.UtcNow;
            }, m_Me, m_Sender);
            // This alert has no recipient rows and NotifyEveryone is set. Recipients then reads
            // "Everyone", and the current user may both read and acknowledge.
            var _ForEveryone = Alert(m => { OnJob(m_Job.JobID)(m); m.NotifyEveryone = true; });

            var _Message = await m_Host.Send(new GetMessageQuery { MessageID = _Alert.MessageID });
            var _Everyone = await m_Host.Send(new GetMessageQuery { MessageID = _ForEveryone.MessageID });

            Assert.Equal(("Persistent Alert", true, false), (_Message.MessageType, _Message.CanAcknowlege, _Message.CanRead));
            // Recipients is one comma-separated string. Splitting and sorting it keeps its order
            // out of the check.
            Assert.Equal(new[] { "Pat Lee", "Sam Roe" }, _Message.Recipients.Split(", ").OrderBy(x => x));
            // Skip(3) passes over the three job pairs. An activity adds its description and its
            // service provider.
            Assert.Equal(new[] { ("ActivityDescription", "Plumbing"), ("ServiceProvider", "Pipes") }, _Message.MessageContainerDescription.Skip(3));
            Assert.Equal(("Alert", "Everyone", true, true), (_Everyone.MessageType, _Everyone.Recipients, _Everyone.CanAcknowlege, _Everyone.CanRead));
        }

        [Fact]
        public async Task GetMessage_DescribesDefectVariationClientAndWorkflowContainers()
        {
            var _Defect = m_Host.AddActivity<DefectActivity>(m_Job.JobID, m_Me, x => x.DefectDescription = "Cracked tile");
            var _Variation = m_Host.AddActivity<JobVariationActivity>(m_Job.JobID, m_Me, x => x.JobVariation = new JobVariation { JobVariationID = Guid.NewGuid(), JobID = m_Job.JobID, VariationNumber = 3, Description = "Extra window" });
            var _Workflow = AddWorkflowActivity();

            // Seeds a new composed message with the given container, fetches it through GetMessage
            // and returns only its description pairs.
            async Task<IEnumerable<(string, string)>> Describe(Action<Message> setup) =>
                (await m_Host.Send(new GetMessageQuery { MessageID = m_Host.AddMessage(MessageTypeEnum.ComposedMessage, m_Sender, setup).MessageID })).MessageContainerDescription;

            // A defect is described by its DefectDescription. No provider is set, so the provider
            // value is null.
            Assert.Equal(new[] { ("ActivityDescription", "Cracked tile"), ("ServiceProvider", null) }, (await Describe(OnActivity(_Defect.ActivityID))).Skip(3));
            // A variation adds a VariationReference that joins the number and the description as
            // "number: description".
            Assert.Equal(("VariationReference", "3: Extra window"), (await Describe(OnActivity(_Variation.ActivityID))).ElementAt(3));
            // A client container gives only the client name. A client workflow activity adds the
            // workflow name and the service description after it.
            Assert.Equal(new[] { ("ClientName", "Acme Homes") }, await Describe(m => m.ClientMessageReferences.Add(new ClientMessageReference { ClientID = m_Job.ClientID })));
            Assert.Equal(new[] { ("ClientName", "Acme Homes"), ("WorkflowName", "Handover"), ("ActivityDescription", "Cleaning") },
                await Describe(m => m.ClientWorkflowActivityMessageReferences.Add(new ClientWorkflowActivityMessageReference { ClientWorkflowActivityID = _Workflow.ActivityID })));
        }

        [Fact]
        public async Task GetMessageRecipients_GivesTheRecipientsOfAComposedMessageOnly()
        {
            var _Opened = DateTime.UtcNow.AddHours(-1);
            var _Composed = m_Host.AddMessage(MessageTypeEnum.ComposedMessage, m_Sender, m =>
            {
                m.MessageRecipients.Add(new MessageRecipient { UserID = m_Me, OpenedDate = _Opened });
                m.MessageRecipients.Add(new MessageRecipient { UserID = m_Sender });
            });
            // This alert has a recipient. GetMessageRecipients still returns an empty list for it,
            // because recipients are listed only for composed messages.
            var _Alert = Alert(m => { }, m_Me);

            var _Recipients = (await m_Host.Send(new GetMessageRecipientsQuery { MessageID = _Composed.MessageID })).ToDictionary(x => x.UserID);

            // OpenedDate comes back unchanged, and AcknowlegedDate stays null because it was never
            // set.
            Assert.Equal((_Opened, (DateTime?)null), (_Recipients[m_Me].OpenedDate, _Recipients[m_Me].AcknowlegedDate));
            Assert.Null(_Recipients[m_Sender].OpenedDate);
            Assert.Empty(await m_Host.Send(new GetMessageRecipientsQuery { MessageID = _Alert.MessageID }));
        }

        [Fact]
        public async Task GetParentContainerIdentifier_GivesTheContainerOfEachKind()
        {
            var _Activity = m_Host.AddActivity<JobActivity>(m_Job.JobID, m_Me);
            var _Defect = m_Host.AddActivity<DefectActivity>(m_Job.JobID, m_Me);
            var _Variation = m_Host.AddActivity<JobVariationActivity>(m_Job.JobID, m_Me, x => x.JobVariation = new JobVariation { JobVariationID = Guid.NewGuid(), JobID = m_Job.JobID });
            var _Workflow = AddWorkflowActivity();

            // Seeds a composed message with the given container and returns the ID and kind
            // reported for it.
            async Task<(Guid, ParentContainerType)> Container(Action<Message> setup)
            {
                var _Result = await m_Host.Send(new GetParentContainerIdentifierQuery { MessageID = m_Host.AddMessage(MessageTypeEnum.ComposedMessage, m_Sender, setup).MessageID });
                return (_Result.ParentContainerID, _Result.ParentContainerType);
            }

            Assert.Equal((m_Job.JobID, ParentContainerType.Job), await Container(OnJob(m_Job.JobID)));
            Assert.Equal((_Activity.ActivityID, ParentContainerType.JobActivity), await Container(OnActivity(_Activity.ActivityID)));
            // Defect and variation activities report their own container kinds, not JobActivity,
            // even though all three hang off the same job.
            Assert.Equal((_Defect.ActivityID, ParentContainerType.DefectActivity), await Container(OnActivity(_Defect.ActivityID)));
            Assert.Equal((_Variation.ActivityID, ParentContainerType.JobVariationActivity), await Container(OnActivity(_Variation.ActivityID)));
            Assert.Equal((m_Job.ClientID, ParentContainerType.Client), await Container(m => m.ClientMessageReferences.Add(new ClientMessageReference { ClientID = m_Job.ClientID })));
            Assert.Equal((_Workflow.ActivityID, ParentContainerType.ClientWorkflowActivity),
                await Container(m => m.ClientWorkflowActivityMessageReferences.Add(new ClientWorkflowActivityMessageReference { ClientWorkflowActivityID = _Workflow.ActivityID })));
            // A message with no container makes the query throw InvalidOperationException rather
            // than NotFoundException.
            await Assert.ThrowsAsync<InvalidOperationException>(() => Container(m => { }));
        }

        [Fact]
        public async Task ReadMessage_SetsTheOpenedDateOnceAndAddsARecipientForANotifyEveryoneMessage()
        {
            // This message has no recipient rows. The first read adds a row for the reader.
            var _ForEveryone = Alert(m => m.NotifyEveryone = true);

            await m_Host.Send(new ReadMessageCommand { MessageID = _ForEveryone.MessageID, UserID = m_Me });
            var _First = m_Host.Db().MessageRecipients.Single().OpenedDate;
            // A second read neither changes the opened date nor adds another row, as Single below
            // confirms.
            await m_Host.Send(new ReadMessageCommand { MessageID = _ForEveryone.MessageID, UserID = m_Me });

            var _Recipient = m_Host.Db().MessageRecipients.Single();
            Assert.NotNull(_First);
            Assert.Equal((m_Me, _First), (_Recipient.UserID, _Recipient.OpenedDate));
            await Assert.ThrowsAsync<NotFoundException>(() => m_Host.Send(new ReadMessageCommand { MessageID = Guid.NewGuid(), UserID = m_Me }));
            // Reading an alert that has other recipients and is not for everyone gives
            // NotFoundException, the same result as an unknown message ID.
            await Assert.ThrowsAsync<NotFoundException>(() => m_Host.Send(new ReadMessageCommand { MessageID = Alert(m => { }, m_Sender).MessageID, UserID = m_Me }));
        }

        [Fact]
        public async Task AcknowlegeMessage_SetsTheAcknowledgedDateOfTheRecipientOnce()
        {
            var _Alert = Alert(m => { }, m_Me, m_Sender);

            await m_Host.Send(new AcknowlegeMessageCommand { MessageID = _Alert.MessageID, UserID = m_Me });
            var _First = m_Host.Db().MessageRecipients.Single(x => x.UserID == m_Me).AcknowlegedDate;
            // A second acknowledgement keeps the first date. The other recipient's row is not
            // touched by either call.
            await m_Host.Send(new AcknowlegeMessageCommand { MessageID = _Alert.MessageID, UserID = m_Me });

            Assert.NotNull(_First);
            Assert.Equal(_First, m_Host.Db().MessageRecipients.Single(x => x.UserID == m_Me).AcknowlegedDate);
            Assert.Null(m_Host.Db().MessageRecipients.Single(x => x.UserID == m_Sender).AcknowlegedDate);
            await Assert.ThrowsAsync<NotFoundException>(() => m_Host.Send(new AcknowlegeMessageCommand { MessageID = Guid.NewGuid(), UserID = m_Me }));
            // Acknowledging an alert the user was not sent gives NotFoundException, just as an
            // unknown message does.
            await Assert.ThrowsAsync<NotFoundException>(() => m_Host.Send(new AcknowlegeMessageCommand { MessageID = Alert(m => { }, m_Sender).MessageID, UserID = m_Me }));
        }

        [Fact]
        public async Task GetMessagesOriginatingFromClientPortal_GivesThePortalMessagesOfTheJobsSelected()
        {
            var _OtherJob = m_Host.AddJob("C-200");
            // m_Me's completed activity on the first job and m_Sender's open defect on the second
            // job drive the user filters below.
            var _Done = m_Host.AddActivity<JobActivity>(m_Job.JobID, m_Me, x => x.CompletionDate = DateTime.UtcNow);
            var _Defect = m_Host.AddActivity<DefectActivity>(_OtherJob.JobID, m_Sender, x => x.DefectDescription = "Cracked tile");
            // Portal messages are identified by this sender together with the ClientPortal type.
            // The composed message from the portal user and the portal-type message from m_Sender
            // are both left out below.
            m_Host.AddUser("Client", "Portal", TestHost.ClientPortalUserId);
            Message FromPortal(Action<Message> setup) => m_Host.AddMessage(MessageTypeEnum.ClientPortal, TestHost.ClientPortalUserId, m =>
            {
                m.ClientPortalFromName = "Jo Client";
                m.ClientPortalFromEmail = "jo@example.com";
                setup(m);
            });
            var _OnJob = FromPortal(OnJob(m_Job.JobID));
            // This message is already acknowledged, so the unacknowledged filter drops it.
            var _OnActivity = FromPortal(m => { OnActivity(_Done.ActivityID)(m); m.ClientPortalAcknowledgedOnUTC = DateTime.UtcNow; });
            var _OnDefect = FromPortal(OnActivity(_Defect.ActivityID));
            m_Host.AddMessage(MessageTypeEnum.ComposedMessage, TestHost.ClientPortalUserId, OnJob(m_Job.JobID));
            m_Host.AddMessage(MessageTypeEnum.ClientPortal, m_Sender, OnJob(m_Job.JobID));

            async Task<Dictionary<Guid, MessagesFromClientPortalDTO>> Get(GetMessagesOriginatingFromClientPortalQuery query, params Guid[] users)
            {
                foreach (var _UserID in users)
                    query.ForUsersWithActivity.Add(_UserID);
                return (await m_Host.Send(query)).ToDictionary(x => x.MessageID);
            }

            var _All = await Get(new GetMessagesOriginatingFromClientPortalQuery());
            // Only the three portal-type messages from the portal user are returned.
            Assert.Equal(new[] { _OnJob.MessageID, _OnActivity.MessageID, _OnDefect.MessageID }.OrderBy(x => x), _All.Keys.OrderBy(x => x));
            Assert.Equal(("Job", "C-100", "Acme Homes", "1 High St, Carlton, VIC, 3053", "Jo Client", "jo@example.com"),
                (_All[_OnJob.MessageID].Container, _All[_OnJob.MessageID].ContractNo, _All[_OnJob.MessageID].ClientName, _All[_OnJob.MessageID].SiteAddress, _All[_OnJob.MessageID].ClientPortalFromName, _All[_OnJob.MessageID].ClientPortalFromEmail));
            // For an activity or a defect, Container is the activity's description. The defect's
            // contract number comes from the second job.
            Assert.Equal(("Plumbing works", "Cracked tile", "C-200"), (_All[_OnActivity.MessageID].Container, _All[_OnDefect.MessageID].Container, _All[_OnDefect.MessageID].ContractNo));
            // Filtering by the first job and by unacknowledged leaves only the message on the job
            // itself.
            Assert.Equal(new[] { _OnJob.MessageID }, (await Get(new GetMessagesOriginatingFromClientPortalQuery { ForJob = m_Job.JobID, OnlyIncludeUnAcknowledged = true })).Keys);
            // m_Me has an activity only on the first job, so both portal messages on that job come
            // back.
            Assert.Equal(2, (await Get(new GetMessagesOriginatingFromClientPortalQuery(), m_Me)).Count);
            // With the active filter, m_Me's only activity is completed, so nothing is returned.
            // m_Sender's open defect keeps the defect's message.
            Assert.Empty(await Get(new GetMessagesOriginatingFromClientPortalQuery { ForUserActivitiesAreActive = true }, m_Me));
            Assert.Equal(new[] { _OnDefect.MessageID }, (await Get(new GetMessagesOriginatingFromClientPortalQuery { ForUserActivitiesAreActive = true }, m_Sender)).Keys);
        }

        [Fact]
        public async Task AcknowledgeClientPortalMessage_RecordsWhoAndWhenOnceOnly()
        {
            var _Message = m_Host.AddMessage(MessageTypeEnum.ClientPortal, m_Sender, OnJob(m_Job.JobID));

            // The acknowledgement is stored on the message itself, as a time and the acknowledging
            // user's ID, not on a recipient row.
            await m_Host.Send(new AcknowledgeClientPortalMessageCommand { MessageID = _Message.MessageID, UserID = m_Me });

            var _Stored = m_Host.Db().Messages.Single(x => x.MessageID == _Message.MessageID);
            Assert.NotNull(_Stored.ClientPortalAcknowledgedOnUTC);
            Assert.Equal(m_Me, _Stored.ClientPortalAcknowledgedByID);
            // A second acknowledgement gives a business-rule error, even from a different user.
            await Assert.ThrowsAsync<BusinessRuleViolationException>(() => m_Host.Send(new AcknowledgeClientPortalMessageCommand { MessageID = _Message.MessageID, UserID = m_Sender }));
            await Assert.ThrowsAsync<NotFoundException>(() => m_Host.Send(new AcknowledgeClientPortalMessageCommand { MessageID = Guid.NewGuid(), UserID = m_Me }));
        }

        [Fact]
        public async Task GetUsers_GivesEveryUserWithTheInternalFullName()
        {
            // Every seeded user is returned, and UserName joins the first and last names with a
            // space.
            var _Users = await m_Host.Send(new GetUsersQuery());

            Assert.Equal(new[] { (m_Me, "Pat Lee"), (m_Sender, "Sam Roe") }.OrderBy(x => x.Item1), _Users.Select(x => (x.UserID, x.UserName)).OrderBy(x => x.Item1));
        }
    }
}
