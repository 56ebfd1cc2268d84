/*
 * Describes a message's container as name and value pairs, looked up by message ID.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenvoRix.OnSite.Application.Common.Interfaces
{
    public interface IMessageContainerDescriber
    {
        Task<IEnumerable<(string ItemName, string ItemValue)>> GetMessageContainerDescriptionAsync(Guid forMessageID);
    }
}
