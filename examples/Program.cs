// The example: starts the library with its own registration on a SQLite file, sends a few requests
// through IMediator and prints the layout that the handlers computed from them.
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Application.NotificationWidgets.Commands.ChangeWidgetColumn;
using FenvoRix.OnSite.Application.NotificationWidgets.Commands.CreateAlertNotificationWidget;
using FenvoRix.OnSite.Application.NotificationWidgets.Commands.CreateGuidWidget;
using FenvoRix.OnSite.Application.Users.Commands.UpdateCentralisedNotifcationLayout;
using FenvoRix.OnSite.Application.Users.Queries.GetCentralisedNotifcationLayout;
using FenvoRix.OnSite.Domain.CentralisedNotification;
using FenvoRix.OnSite.Domain.Users;
using FenvoRix.OnSite.Domain.Users.Enumerations;
using FenvoRix.OnSite.Infrastructure;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

// A fixed name under the temp directory means every run uses the same file. The setup block below
// deletes and recreates it, so nothing is left over from an earlier run.
var _DatabaseFile = Path.Combine(Path.GetTempPath(), "onsite-companion-example.db");
// One new ID per run. It is given to the current user, to the seeded User row and to every
// request, so all three refer to the same person.
var _UserID = Guid.NewGuid();
var _Settings = new OnSiteCompanionSettings
{
    OnlineDocumentDirectory = Path.GetTempPath(),
    OfflineDocumentDirectory = Path.GetTempPath(),
    ActiveDocumentDirectory = Path.GetTempPath()
};

// AddOnSiteCompanion takes the EF Core options callback, the settings and the current user. The
// using declaration disposes the provider when the top-level statements end.
using var _Provider = new ServiceCollection()
    .AddOnSiteCompanion(o => o.UseSqlite($"Data Source={_DatabaseFile}"), _Settings, new CurrentUser(_UserID, "Pat Lee"))
    .BuildServiceProvider();

// Each request in a scope of its own, as a caller's request would be.
async Task<T> Send<T>(IRequest<T> request)
{
    // Disposing the scope after the await also ends the scoped services, such as the database
    // context, that this one request used.
    using var _Scope = _Provider.CreateScope();
    return await _Scope.ServiceProvider.GetRequiredService<IMediator>().Send(request);
}

using (var _Scope = _Provider.CreateScope())
{
    var _Db = _Scope.ServiceProvider.GetRequiredService<IOnSiteCompanionDBContext>();
    // EnsureDeleted followed by EnsureCreated gives an empty schema. The user row is saved before
    // any request, because every request below refers to it by ID.
    _Db.Database.EnsureDeleted();
    _Db.Database.EnsureCreated();
    _Db.Users.Add(new User { UserID = _UserID, FirstName = "Pat", LastName = "Lee" });
    await _Db.SaveChangesAsync(CancellationToken.None);
}

await Send(new UpdateCentralisedNotifcationLayoutCommand { UserID = _UserID, Layout = CentralizedNotificationLayout.Right });
await Send(new CreateAlertNotificationWidgetCommand { ForUser = _UserID, Title = "Site alerts" });
// The new widget's ID is kept so that ChangeWidgetColumnCommand can move that widget to column B.
var _JobsWidget = await Send(new CreateGuidWidgetCommand { ForUser = _UserID, Title = "My jobs" });
await Send(new CreateGuidWidgetCommand { ForUser = _UserID, Title = "Defects" });
await Send(new ChangeWidgetColumnCommand { WidgetID = _JobsWidget, NewColumn = ColumnIndex.B });

var _Layout = await Send(new GetCentralisedNotifcationLayoutRequest { ForUser = _UserID });
Console.WriteLine($"Layout: {_Layout.Layout}");
// Sorting by column and then by row prints the widgets in grid order, whatever order the handler
// returned them in.
foreach (var _Widget in _Layout.WidgetInfoDtos.OrderBy(x => x.Column).ThenBy(x => x.Row))
    Console.WriteLine($"  column {_Widget.Column}, row {_Widget.Row}: {_Widget.Title} ({_Widget.WidgetType})");
