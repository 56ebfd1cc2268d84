/*
 * Supplies the fixed service ID that identifies defect work.
 */
using System;

namespace FenvoRix.OnSite.Application.Interfaces
{
    public interface IServiceConstantFactory
    {
        Guid DefectServiceId { get; }
    }

}
