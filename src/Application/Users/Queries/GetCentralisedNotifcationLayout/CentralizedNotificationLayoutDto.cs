/*
 * Pairs a centralized notification layout value with a list of widget info entries.
 */
using FenvoRix.OnSite.Domain.Users.Enumerations;
using System.Collections.Generic;

namespace FenvoRix.OnSite.Application.Users.Queries.GetCentralisedNotifcationLayout
{
    public class CentralizedNotificationLayoutDto
    {
        public CentralizedNotificationLayout Layout { get; set; }

        /// <summary>
        /// Get-only and initialized empty, so it is never null; callers fill it by adding items
        /// rather than assigning a new list.
        /// </summary>
        public List<LayoutWidgetInfoDto> WidgetInfoDtos { get; } = new List<LayoutWidgetInfoDto>();
    }
}
