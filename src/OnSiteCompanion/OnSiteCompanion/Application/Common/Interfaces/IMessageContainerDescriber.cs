using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenvoRix.OnSite.Application.Common.Interfaces
{
    public interface IMessageContainerDescriber
    {
        Task<IEnumerable<(string parentName, string parentDescription)>> GetMessageContainerDescriptionAsync(Guid forMessageID);
    }
}
