/*
 * Base layout DTO for one widget: its ID, title, layout widget type and grid cell as a column
 * index and row; subclasses add per-type settings.
 */
using System;
using FenvoRix.OnSite.Domain.CentralisedNotification;

namespace FenvoRix.OnSite.Application.Users.Queries.GetCentralisedNotifcationLayout
{
    public class LayoutWidgetInfoDto
    {
        public LayoutWidgetInfoDto()
        {
        }

        public Guid WidgetID { get; set; }
        public string Title { get; set; }
        public LayoutWidgetType WidgetType { get; set; }

        public ColumnIndex Column { get; set; }
        public int Row { get; set; }
    }
}
