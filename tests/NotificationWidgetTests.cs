/*
 * Exercises the notification widget commands and queries end to end through TestHost, checking
 * where widgets land in the column-and-row grid and what gets stored or returned. Each test builds
 * its own host, so the SQLite database starts empty. The helpers seed widgets straight into the
 * database, or the tests make them through commands, and then read them back through a fresh
 * context with Place or Db. Placement checks compare (column, row) pairs in the order the widgets
 * were created, and most tests also confirm that an unknown ID raises NotFoundException.
 */
using FenvoRix.OnSite.Application.Common.Exceptions;
using FenvoRix.OnSite.Application.NotificationWidgets.Commands;
using FenvoRix.OnSite.Application.NotificationWidgets.Commands.ChangeWidgetColumn;
using FenvoRix.OnSite.Application.NotificationWidgets.Commands.ChangeWidgetRow;
using FenvoRix.OnSite.Application.NotificationWidgets.Commands.CreateAlertNotificationWidget;
using FenvoRix.OnSite.Application.NotificationWidgets.Commands.CreateGuidWidget;
using FenvoRix.OnSite.Application.NotificationWidgets.Commands.DeleteWidget;
using FenvoRix.OnSite.Application.NotificationWidgets.Queries.GetNotificationWidget;
using FenvoRix.OnSite.Application.Users.Commands.UpdateCentralisedNotifcationLayout;
using FenvoRix.OnSite.Application.Users.Queries.GetCentralisedNotifcationLayout;
using FenvoRix.OnSite.Domain.CentralisedNotification;
using FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget;
using FenvoRix.OnSite.Domain.CentralisedNotification.MyAlertsNotificationWidget;
using FenvoRix.OnSite.Domain.Users.Enumerations;
using Microsoft.EntityFrameworkCore;

namespace FenvoRix.OnSite.Application.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test and calls Dispose after it, so every test gets its
    /// own host, database and document folder.
    /// </summary>
    public class NotificationWidgetTests : IDisposable
    {
        private readonly TestHost m_Host = new TestHost();

        public void Dispose() => m_Host.Dispose();

        /// <summary>
        /// Seeds one Guid widget per given column, in order, and returns their IDs in the same
        /// order. The row is the number of earlier entries in the same column, so columns A, A, B,
        /// A get rows 0, 1, 0, 2. The title is the column name plus the position, giving A0, A1,
        /// B2, A3.
        /// </summary>
        private Guid[] AddGuidWidgets(Guid userID, params ColumnIndex[] columns) =>
            columns.Select((column, i) => m_Host.Seed<NotificationWidgetInfo>(new GuidWidgetInfo
            {
                UserID = userID,
                ColumnIndex = column,
                RowIndex = columns.Take(i).Count(x => x == column),
                Title = $"{column}{i}"
            }).WidgetID).ToArray();

        /// <summary>
        /// Reads a widget's current place from a new context, so it sees what the handlers saved
        /// rather than stale tracked entities; Single throws if the widget is gone. The placement
        /// checks pass it to Select as a method group.
        /// </summary>
        private (ColumnIndex, int) Place(Guid widgetID)
        {
            var _Widget = m_Host.Db().NotificationWidgetInfos.Single(x => x.WidgetID == widgetID);
            return (_Widget.ColumnIndex, _Widget.RowIndex);
        }

        [Fact]
        public async Task CreateAlertNotificationWidget_PutsAnAlertWidgetLastInTheLeftColumn()
        {
            var _User = m_Host.AddUser();
            // Column A holds one widget at row 0 and column B holds one more. The new widget is
            // expected at A row 1, so only column A's count sets its row.
            AddGuidWidgets(_User.UserID, ColumnIndex.A, ColumnIndex.B);

            var _WidgetID = await m_Host.Send(new CreateAlertNotificationWidgetCommand { ForUser = _User.UserID, Title = "Alerts" });

            var _Widget = m_Host.Db().NotificationWidgetInfos.Single(x => x.WidgetID == _WidgetID);
            Assert.IsType<AlertNotificationWidgetInfo>(_Widget);
            Assert.Equal((ColumnIndex.A, 1, "Alerts"), (_Widget.ColumnIndex, _Widget.RowIndex, _Widget.Title));
            // An unknown user ID is expected to fail with NotFoundException.
            await Assert.ThrowsAsync<NotFoundException>(() => m_Host.Send(new CreateAlertNotificationWidgetCommand { ForUser = Guid.NewGuid() }));
        }

        [Fact]
        public async Task CreateGuidWidget_PutsAGuidWidgetLastInTheLeftColumn()
        {
            var _User = m_Host.AddUser();
            AddGuidWidgets(_User.UserID, ColumnIndex.A);

            var _WidgetID = await m_Host.Send(new CreateGuidWidgetCommand { ForUser = _User.UserID, Title = "Jobs" });

            Assert.IsType<GuidWidgetInfo>(m_Host.Db().NotificationWidgetInfos.Single(x => x.WidgetID == _WidgetID));
            Assert.Equal((ColumnIndex.A, 1), Place(_WidgetID));
            await Assert.ThrowsAsync<NotFoundException>(() => m_Host.Send(new CreateGuidWidgetCommand { ForUser = Guid.NewGuid() }));
        }

        [Fact]
        public async Task SetAlertNotificationWidgetUsers_MakesTheFilterUsersExactlyThoseGiven()
        {
            var _Users = new[] { m_Host.AddUser(), m_Host.AddUser(), m_Host.AddUser() }.Select(x => x.UserID).ToArray();
            var _WidgetID = await m_Host.Send(new CreateAlertNotificationWidgetCommand { ForUser = _Users[0], Title = "Alerts" });
            // The same command object is sent twice with a different list, so the second send must
            // replace the filter users rather than add to them.
            var _Command = new SetAlertNotificationWidgetUsersCommand { WidgetID = _WidgetID };
            _Command.UserIDs.AddRange(_Users.Take(2));
            await m_Host.Send(_Command);

            _Command.UserIDs.Clear();
            _Command.UserIDs.AddRange(_Users.Skip(1));
            await m_Host.Send(_Command);

            // Users 1 and 2 must remain and user 0 must be gone. Both sides are sorted because the
            // stored order is not fixed.
            var _Stored = m_Host.Db().AlertNotificationWidgetInfoFilterUser.Where(x => x.WidgetID == _WidgetID).Select(x => x.UserID).ToList();
            Assert.Equal(_Users.Skip(1).OrderBy(x => x), _Stored.OrderBy(x => x));
        }

        [Fact]
        public async Task SetAlertNofiticationWidgetColumns_MakesTheColumnsExactlyThoseGiven()
        {
            var _WidgetID = await m_Host.Send(new CreateAlertNotificationWidgetCommand { ForUser = m_Host.AddUser().UserID, Title = "Alerts" });
            var _Command = new SetAlertNofiticationWidgetColumnsCommand { WidgetID = _WidgetID };
            _Command.AlertNotificationProperties.AddRange(new[] { AlertNotificationProperty.Subject, AlertNotificationProperty.ContractNumber });
            await m_Host.Send(_Command);

            // The second set is ContractNumber and SiteAddress, so Subject must be dropped and
            // ContractNumber kept only once.
            _Command.AlertNotificationProperties.Remove(AlertNotificationProperty.Subject);
            _Command.AlertNotificationProperties.Add(AlertNotificationProperty.SiteAddress);
            await m_Host.Send(_Command);

            var _Stored = m_Host.Db().AlertNotificationColumns.Where(x => x.WidgetID == _WidgetID).Select(x => x.Column).ToList();
            // Assert.Equal compares in sequence, so the expected array has to be written in the
            // order that sorting the enum values gives.
            Assert.Equal(new[] { AlertNotificationProperty.ContractNumber, AlertNotificationProperty.SiteAddress }, _Stored.OrderBy(x => x));
            await Assert.ThrowsAsync<NotFoundException>(() => m_Host.Send(new SetAlertNofiticationWidgetColumnsCommand { WidgetID = Guid.NewGuid() }));
        }

        [Fact]
        public async Task UpdateAlertNotificationWidget_StoresTitleAndRefreshInterval()
        {
            var _WidgetID = await m_Host.Send(new CreateAlertNotificationWidgetCommand { ForUser = m_Host.AddUser().UserID, Title = "Alerts" });

            await m_Host.Send(new UpdateAlertNotificationWidgetCommand { WidgetID = _WidgetID, Title = "Site alerts", RefreshInterval = 30 });

            // OfType and Single work here because this test's database holds exactly one widget.
            var _Widget = m_Host.Db().NotificationWidgetInfos.OfType<AlertNotificationWidgetInfo>().Single();
            Assert.Equal(("Site alerts", 30), (_Widget.Title, _Widget.RefreshInterval));
            await Assert.ThrowsAsync<NotFoundException>(() => m_Host.Send(new UpdateAlertNotificationWidgetCommand { WidgetID = Guid.NewGuid() }));
        }

        [Fact]
        public async Task DeleteWidget_RemovesTheWidgetAndRenumbersItsColumn()
        {
            // Three widgets in column A, at rows 0, 1 and 2.
            var _Widgets = AddGuidWidgets(m_Host.AddUser().UserID, ColumnIndex.A, ColumnIndex.A, ColumnIndex.A);

            await m_Host.Send(new DeleteWidgetCommand { WidgetID = _Widgets[0] });

            Assert.False(m_Host.Db().NotificationWidgetInfos.Any(x => x.WidgetID == _Widgets[0]));
            // Deleting the row 0 widget should shift the other two up to rows 0 and 1, leaving no
            // gap.
            Assert.Equal(new[] { (ColumnIndex.A, 0), (ColumnIndex.A, 1) }, _Widgets.Skip(1).Select(Place));
        }

        [Fact]
        public async Task ChangeWidgetColumn_PutsTheWidgetLastInTheNewColumnAndRenumbersTheOld()
        {
            // Column A holds rows 0 to 2 and column B holds one widget at row 0.
            var _Widgets = AddGuidWidgets(m_Host.AddUser().UserID, ColumnIndex.A, ColumnIndex.A, ColumnIndex.A, ColumnIndex.B);

            await m_Host.Send(new ChangeWidgetColumnCommand { WidgetID = _Widgets[0], NewColumn = ColumnIndex.B });

            // The moved widget goes after B's existing widget, at row 1. The two widgets left in A
            // close the gap to rows 0 and 1.
            Assert.Equal(new[] { (ColumnIndex.B, 1), (ColumnIndex.A, 0), (ColumnIndex.A, 1), (ColumnIndex.B, 0) }, _Widgets.Select(Place));
        }

        [Fact]
        public async Task ChangeWidgetRow_MovesTheWidgetAndRenumbersItsColumn()
        {
            var _Widgets = AddGuidWidgets(m_Host.AddUser().UserID, ColumnIndex.A, ColumnIndex.A, ColumnIndex.A, ColumnIndex.B);

            // Moving A's row 2 widget to the top pushes the former rows 0 and 1 down to 1 and 2,
            // while column B is untouched.
            await m_Host.Send(new ChangeWidgetRowCommand { WidgetID = _Widgets[2], NewRow = 0 });

            Assert.Equal(new[] { (ColumnIndex.A, 1), (ColumnIndex.A, 2), (ColumnIndex.A, 0), (ColumnIndex.B, 0) }, _Widgets.Select(Place));
            // Moving it back to row 2 should restore the first order exactly, which checks
            // renumbering in the downward direction too.
            await m_Host.Send(new ChangeWidgetRowCommand { WidgetID = _Widgets[2], NewRow = 2 });
            Assert.Equal(new[] { (ColumnIndex.A, 0), (ColumnIndex.A, 1), (ColumnIndex.A, 2) }, _Widgets.Take(3).Select(Place));
        }

        /// <summary>
        /// Seeds a MyAlerts widget straight into the database in column C, with refresh interval 5
        /// and Subject as its only displayed column. The tests use no command to create this kind.
        /// </summary>
        private Guid AddMyAlertsWidget(Guid userID)
        {
            var _Widget = new MyAlertsNotificationWidgetInfo { UserID = userID, ColumnIndex = ColumnIndex.C, Title = "Mine", RefreshInterval = 5 };
            _Widget.Columns.Add(new MyAlertsNotificationWidgetColumn { Column = MyAlertNotificationProperty.Subject });
            return m_Host.Seed(_Widget).WidgetID;
        }

        /// <summary>
        /// Builds a fully set up alert widget through the commands in turn: create it, set one
        /// filter user, set EntityName as the only column, then set the refresh interval to 60 with
        /// the same title.
        /// </summary>
        private async Task<Guid> AddAlertWidget(Guid userID, Guid filterUserID)
        {
            var _WidgetID = await m_Host.Send(new CreateAlertNotificationWidgetCommand { ForUser = userID, Title = "Alerts" });
            var _Users = new SetAlertNotificationWidgetUsersCommand { WidgetID = _WidgetID };
            _Users.UserIDs.Add(filterUserID);
            await m_Host.Send(_Users);
            var _Columns = new SetAlertNofiticationWidgetColumnsCommand { WidgetID = _WidgetID };
            _Columns.AlertNotificationProperties.Add(AlertNotificationProperty.EntityName);
            await m_Host.Send(_Columns);
            await m_Host.Send(new UpdateAlertNotificationWidgetCommand { WidgetID = _WidgetID, Title = "Alerts", RefreshInterval = 60 });
            return _WidgetID;
        }

        [Fact]
        public async Task GetNotificationWidget_GivesTheDtoOfEachKind()
        {
            var _User = m_Host.AddUser();
            // The user filters on their own alerts, so the filter list and the owner hold the same
            // ID.
            var _AlertID = await AddAlertWidget(_User.UserID, _User.UserID);
            var _GuidID = AddGuidWidgets(_User.UserID, ColumnIndex.B)[0];
            var _MyAlertsID = AddMyAlertsWidget(_User.UserID);

            var _Alert = Assert.IsType<AlertWidgetDto>(await m_Host.Send(new GetNotificationWidgetRequest { WidgetID = _AlertID }));
            // No type check is made on the Guid result; only the fields shared by every widget DTO
            // are read.
            var _Guid = await m_Host.Send(new GetNotificationWidgetRequest { WidgetID = _GuidID });
            var _MyAlerts = Assert.IsType<MyAlertWidgetDto>(await m_Host.Send(new GetNotificationWidgetRequest { WidgetID = _MyAlertsID }));

            Assert.Equal((NotificationWidgetType.AlertNotification, 60, _User.UserID), (_Alert.WidgetType, _Alert.RefreshInterval, _Alert.UserID));
            Assert.Equal(new[] { _User.UserID }, _Alert.FilterUserIDs);
            Assert.Equal(new[] { AlertNotificationProperty.EntityName }, _Alert.AlertNotificationProperties);
            // B0 is the title AddGuidWidgets gives the first widget when it is in column B.
            Assert.Equal((NotificationWidgetType.Guid, ColumnIndex.B, "B0"), (_Guid.WidgetType, _Guid.Column, _Guid.Title));
            Assert.Equal((NotificationWidgetType.MyAlerts, 5, ColumnIndex.C), (_MyAlerts.WidgetType, _MyAlerts.RefreshInterval, _MyAlerts.Column));
            Assert.Equal(new[] { MyAlertNotificationProperty.Subject }, _MyAlerts.DisplayedColumns);
            await Assert.ThrowsAsync<NotFoundException>(() => m_Host.Send(new GetNotificationWidgetRequest { WidgetID = Guid.NewGuid() }));
        }

        [Fact]
        public async Task GetCentralisedNotifcationLayout_GivesTheLayoutAndEveryWidget()
        {
            var _User = m_Host.AddUser();
            var _Other = m_Host.AddUser();
            var _AlertID = await AddAlertWidget(_User.UserID, _Other.UserID);
            var _GuidID = AddGuidWidgets(_User.UserID, ColumnIndex.B)[0];
            var _MyAlertsID = AddMyAlertsWidget(_User.UserID);
            // The other user's widget must not show up in the first user's layout, which the count
            // of 3 checks.
            AddGuidWidgets(_Other.UserID, ColumnIndex.A);

            var _Layout = await m_Host.Send(new GetCentralisedNotifcationLayoutRequest { ForUser = _User.UserID });

            // This user's layout was never set, so Left is what a new user is expected to get.
            Assert.Equal(CentralizedNotificationLayout.Left, _Layout.Layout);
            Assert.Equal(3, _Layout.WidgetInfoDtos.Count);
            var _Alert = Assert.IsType<LayoutAlertWidgetInfoDto>(_Layout.WidgetInfoDtos.Single(x => x.WidgetID == _AlertID));
            // The alert widget was the user's first and went in through the create command, so it
            // sits at column A row 0.
            Assert.Equal((LayoutWidgetType.AlertNotification, "Alerts", 60, ColumnIndex.A, 0), (_Alert.WidgetType, _Alert.Title, _Alert.RefreshInterval, _Alert.Column, _Alert.Row));
            Assert.Equal(new[] { _Other.UserID }, _Alert.FilterUserIDs);
            Assert.Equal(new[] { AlertNotificationProperty.EntityName }, _Alert.AlertNotificationProperties);
            var _MyAlerts = Assert.IsType<LayoutMyAlertWidgetDto>(_Layout.WidgetInfoDtos.Single(x => x.WidgetID == _MyAlertsID));
            Assert.Equal((LayoutWidgetType.MyAlerts, 5), (_MyAlerts.WidgetType, _MyAlerts.RefreshInterval));
            Assert.Equal(new[] { MyAlertNotificationProperty.Subject }, _MyAlerts.AlertNotificationProperties);
            Assert.Equal((LayoutWidgetType.Guid, ColumnIndex.B), _Layout.WidgetInfoDtos.Where(x => x.WidgetID == _GuidID).Select(x => (x.WidgetType, x.Column)).Single());
            await Assert.ThrowsAsync<NotFoundException>(() => m_Host.Send(new GetCentralisedNotifcationLayoutRequest { ForUser = Guid.NewGuid() }));
        }

        [Fact]
        public async Task UpdateCentralisedNotifcationLayout_LeftMergesAllColumnsIntoTheFirstRightKeepsThem()
        {
            var _User = m_Host.AddUser();
            // The widgets start at C0, B0, A0 and B1.
            var _Widgets = AddGuidWidgets(_User.UserID, ColumnIndex.C, ColumnIndex.B, ColumnIndex.A, ColumnIndex.B);

            await m_Host.Send(new UpdateCentralisedNotifcationLayoutCommand { UserID = _User.UserID, Layout = CentralizedNotificationLayout.Right });
            // Right keeps every widget where it was and only stores the layout on the user.
            Assert.Equal(new[] { (ColumnIndex.C, 0), (ColumnIndex.B, 0), (ColumnIndex.A, 0), (ColumnIndex.B, 1) }, _Widgets.Select(Place));
            Assert.Equal(CentralizedNotificationLayout.Right, m_Host.Db().Users.Single(x => x.UserID == _User.UserID).CentralizedNotificationLayout);

            await m_Host.Send(new UpdateCentralisedNotifcationLayoutCommand { UserID = _User.UserID, Layout = CentralizedNotificationLayout.Left });
            // Left moves every widget into column A, ordered by old column and then by row. The A
            // widget takes row 0, B0 row 1, B1 row 2 and C0 row 3.
            Assert.Equal(new[] { (ColumnIndex.A, 3), (ColumnIndex.A, 1), (ColumnIndex.A, 0), (ColumnIndex.A, 2) }, _Widgets.Select(Place));
            Assert.Equal(CentralizedNotificationLayout.Left, m_Host.Db().Users.Single(x => x.UserID == _User.UserID).CentralizedNotificationLayout);
        }
    }
}
