/*
 * Shapes one message for display: its parent link, text, type, recipients, permission flags,
 * container descriptions and attached documents.
 */
using System;
using System.Collections.Generic;

namespace FenvoRix.OnSite.Application.Messages.Queries.GetMessage
{
    public class MessageDto
    {
        public Guid MessageID { get; set; }

        public Guid? ParentMessageID { get; set; }

        public string Subject { get; set; }

        public string MessageText { get; set; }

        public string MessageType { get; set; }

        /// <summary>
        /// This is get-only and starts empty, so callers add (type, description) pairs to it rather
        /// than assign a new list.
        /// </summary>
        public IList<(string type, string description)> MessageContainerDescription { get; } = new List<(string type, string description)>();

        public string Recipients { get; set; }

        public bool CanAcknowlege { get; set; }

        public bool CanRead { get; set; }

        /// <summary>
        /// Like the container list, this starts empty and is filled by adding to it.
        /// </summary>
        public IList<MessageDocumentDto> MessageDocuments { get; } = new List<MessageDocumentDto>();
    }
}
