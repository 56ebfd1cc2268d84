/*
 * Loads one message by ID through MediatR and builds a MessageDto for display. The handler reads
 * the message without change tracking and throws NotFoundException when it is missing. If the
 * message has a parent, it follows the parent chain and appends each ancestor's text to the
 * message text. It then fills in the attached documents and container description lines. For
 * alerts only, it sets whether the current user can acknowledge or read the message, and who the
 * recipients are.
 */
using FenvoRix.OnSite.Application.Common.Exceptions;
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Domain.Extensions;
using FenvoRix.OnSite.Domain.Messages;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FenvoRix.OnSite.Domain.Users;

namespace FenvoRix.OnSite.Application.Messages.Queries.GetMessage
{
    /// <summary>
    /// Carries only the ID of the message to load; MediatR routes it to the nested handler below.
    /// </summary>
    public class GetMessageQuery : IRequest<MessageDto>
    {
        public Guid MessageID { get; set; }

        public class GetMessageQueryHandler : IRequestHandler<GetMessageQuery, MessageDto>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;
            private readonly IMessageContainerDescriber m_MessageContainerDescriber;
            /// <summary>
            /// Supplies the user ID that recipient rows are matched against when alert flags are
            /// worked out.
            /// </summary>
            private readonly ICurrentUser m_CurrentUser;

            public GetMessageQueryHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext,
                IMessageContainerDescriber messageContainerDescriber,
                ICurrentUser currentUser)
            {
                this.m_OnSiteCompanionDBContext = onSiteCompanionDBContext;
                this.m_MessageContainerDescriber = messageContainerDescriber;
                this.m_CurrentUser = currentUser;
            }

            /// <summary>
            /// Builds the DTO in a fixed order. The base fields come first, then the conversation
            /// text, documents, container description and alert data. The alert step reads the
            /// formatted MessageType that was set earlier, so that step must stay after the DTO is
            /// created.
            /// </summary>
            public async Task<MessageDto> Handle(GetMessageQuery request, CancellationToken cancellationToken)
            {
                // Read-only lookup that also pulls each document reference with its document and
                // document type; null when no row has this ID.
                var message = await this.m_OnSiteCompanionDBContext.Messages.AsNoTracking()
                                                                      .Include(x => x.DocumentReferences)
                                                                      .ThenInclude(x => x.Document.DocumentType)
                                                                      .Where(x => x.MessageID == request.MessageID)
                                                                      .FirstOrDefaultAsync();

                // A missing message ends the query here with the entity type and the requested ID,
                // so no later step runs.
                if (message == null)
                {
                    throw new NotFoundException(typeof(Message), request.MessageID);
                }

                // MessageType is set from the enum name after ToSpaceSeparatedPascalCase
                // formatting. The alert branch later prefixes this formatted string.
                var _Output = new MessageDto
                {
                    MessageID = message.MessageID,
                    ParentMessageID = message.ParentMessageID,
                    MessageType = message.MessageType.ToString().ToSpaceSeparatedPascalCase(),
                    Subject = message.Subject,
                    MessageText = message.MessageText
                };

                //
                // Grab all parent message data
                // so we can show the whole conversation within the message content
                //
                if (message.ParentMessageID != null)
                {
                    // Walks upward from the direct parent until a message with no parent is
                    // reached. Message C, whose parent is B, whose parent is A, yields C's text, a
                    // separator, B's text, a separator, then A's text. The child comes first and
                    // the oldest ancestor last.
                    var _CurrentParentMessage = message.ParentMessageID;
                    var messageTextBuilder = new StringBuilder();

                    messageTextBuilder.AppendLine(_Output.MessageText);

                    while (_CurrentParentMessage != null)
                    {
                        // Each ancestor costs one database query that fetches only its text and
                        // its own parent ID. FirstAsync throws if a parent ID names no existing
                        // message.
                        var parentMessageData = await this.m_OnSiteCompanionDBContext.Messages.Where(x => x.MessageID == _CurrentParentMessage.Value)
                                                                                            .Select(x => new
                                                                                            {
                                                                                                NextParentMessage = x.ParentMessage == null ? (Guid?)null : x.ParentMessage.MessageID,
                                                                                                x.MessageText
                                                                                            })
                                                                                            .FirstAsync();

                        // Each ancestor is set off by a blank line, a dashed rule and another
                        // blank line.
                        messageTextBuilder.AppendLine();
                        messageTextBuilder.AppendLine("------------------------------------");
                        messageTextBuilder.AppendLine();
                        messageTextBuilder.AppendLine(parentMessageData.MessageText);

                        _CurrentParentMessage = parentMessageData.NextParentMessage;
                    }

                    // Text is replaced only when a parent exists. Because AppendLine was used, the
                    // combined text ends with a line break, while a message with no parent keeps
                    // its stored text unchanged.
                    _Output.MessageText = messageTextBuilder.ToString();
                }

                (await this.m_OnSiteCompanionDBContext.Messages.AsNoTracking()
                                                             .Where(x => x.MessageID == request.MessageID)
                                                             .SelectMany(x => x.DocumentReferences.Select(dr => dr.Document))
                                                             .Select(x => new MessageDocumentDto
                                                             {
                                                                 DocumentID = x.DocumentID,
                                                                 Description = x.Description,
                                                                 Version = x.Version,
                                                                 FilePath = x.DocumentPath,
                                                                 DocumentTypeID = x.DocumentType.DocumentTypeID,
                                                                 AttachedOn = x.AttachedOn,
                                                                 AttachedBy = x.AttachedBy,
                                                                 CreatedOn = x.FileCreatedOn,
                                                                 AvailableOffline = x.AvailableOffline,
                                                                 Note = x.Note,
                                                                 LastAccessed = x.FileLastAccessed,
                                                                 LastAccessedBy = x.FileLastAccessedBy,
                                                             })
                                                             .ToListAsync())
                                                             .ForEach(x => _Output.MessageDocuments.Add(x));

                // The describer is asked by message ID; a null result simply leaves the container
                // description empty.
                var messageContainerDescription = await this.m_MessageContainerDescriber.GetMessageContainerDescriptionAsync(message.MessageID);

                if (messageContainerDescription != null)
                {
                    // Each description entry is copied in the order the describer returned it.
                    messageContainerDescription.ToList().ForEach(x => _Output.MessageContainerDescription.Add(x));
                }

                // Non-alert messages skip this block, so CanAcknowlege, CanRead and Recipients
                // keep whatever defaults MessageDto gives them.
                if (message.MessageType == MessageTypeEnum.Alert)
                {
                    // Persistent alerts get "Persistent " placed in front of the already formatted
                    // type name.
                    _Output.MessageType = (message.PersistentAlert ? "Persistent " : "") + _Output.MessageType;

                    // Looks for the current user's own recipient row for this message; null means
                    // the user has no row.
                    var recipientData = await this.m_OnSiteCompanionDBContext.MessageRecipients
                                                                           .Where(x => x.User.UserID == m_CurrentUser.CurrentUserId &&
                                                                                       x.Message.MessageID == request.MessageID)
                                                                           .Select(x => new
                                                                           {
                                                                               MessageID = x.MessageID,
                                                                               AcknowlegedDate = x.AcknowlegedDate,
                                                                               OpenedDate = x.OpenedDate
                                                                           })
                                                                           .FirstOrDefaultAsync();

                    // When the alert goes to everyone, a missing row counts as not yet
                    // acknowledged or opened, so a user without a row can do both. For example,
                    // with no row both flags are true; a row with OpenedDate set and
                    // AcknowlegedDate empty gives CanRead false and CanAcknowlege true.
                    if (message.NotifyEveryone)
                    {
                        _Output.CanAcknowlege = recipientData == null || recipientData.AcknowlegedDate == null;
                        _Output.CanRead = recipientData == null || recipientData.OpenedDate == null;
                        _Output.Recipients = "Everyone";
                    }
                    else
                    {
                        // For targeted alerts the user must have a row to act at all. With no row
                        // both flags are false; otherwise each flag is true only while its date is
                        // still empty.
                        _Output.CanAcknowlege = recipientData != null && recipientData.AcknowlegedDate == null;
                        _Output.CanRead = recipientData != null && recipientData.OpenedDate == null;

                        //
                        // Grab all recipients
                        //
                        var recipients = await this.m_OnSiteCompanionDBContext.MessageRecipients
                                                                    .Where(x => x.Message.MessageID == request.MessageID)
                                                                    .Select(x => x.User)
                                                                    .Select(User.GetUserInternalFullNameExpression())
                                                                    .ToListAsync();

                        // Every recipient's name comes from GetUserInternalFullNameExpression and
                        // the names are joined with a comma and space.
                        _Output.Recipients = recipients.ToSeperatorDelimited(", ");
                    }
                }

                // The DTO is returned after every applicable step has filled it.
                return _Output;
            }
        }
    }
}
