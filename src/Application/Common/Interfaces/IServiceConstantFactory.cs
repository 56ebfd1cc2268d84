/*
 * Supplies the fixed ID of the service used for defects.
 */
using System;

namespace FenvoRix.OnSite.Application.Common.Interfaces
{
    public interface IServiceConstantFactory
    {
        Guid DefectServiceId { get; }
    }
}
