/*
 * Holds a parent container's Guid identifier and its container type as settable properties.
 */
using System;

namespace FenvoRix.OnSite.Application.Messages.Queries.GetParentContainerIdentifier
{
    public class ParentContainerDto
    {
        public Guid ParentContainerID { get; set; }
        public ParentContainerType ParentContainerType { get; set; }
    }
}
