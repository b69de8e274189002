// What a host program does with the recent-files module: join its parts, call each job, print what is stored.
// The cloud here is the in-memory stand-in from stubs/OfficeSuite.MSConnect.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using MiraLor.RecentFiles.ViewModels;
using OfficeSuite.MSConnect;
using OfficeSuite.MSConnect.Data;
using QuareFen;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.MSConnect;
using QuareFen.MSConnect.Login;
using QuareFen.RecentFiles.DataFilters;
using QuareFen.RecentFiles.JsonSerialization;

// The first argument is the folder where recents are stored and the rest are files to record; at
// least one file is needed, because the first one is pinned and lends its extension below.
if (args.Length < 2)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- FOLDER FILE...");
    return 1;
}

const string Category = "documents";
// Paths are made absolute against the current directory, so each file is recorded under one full
// path however it was typed.
string[] files = args.Skip(1).Select(Path.GetFullPath).ToArray();
var user = new User { Account = "user@example.com", Token = "token" };
var api = new MSConnectApi();
var filter = new RecentFileFilter(Category);
// The cloud favorites below depend on this: a sync keeps only favorites whose names end in a
// registered extension, and those names take the first file's extension.
filter.AddSupportedExtensions(files.Select(Path.GetExtension));
var service = new RecentFilesService(user, new RecentFilesRepository(args[0]), new MSConnectService(api), filter, new ConsoleLogger());
// Prints once each time the service reports that the stored recents changed.
service.Changed += (sender, e) => Console.WriteLine("(stored recents changed)");

foreach (string file in files)
{
    service.AddOrUpdateRecentFile(file);
}
// Pinning works only on a recent that is already recorded, so it comes after the loop; an unknown
// path throws InvalidOperationException.
service.PinRecentFile(files[0]);
// Records a file shared by another account, given as owner account, file key, owner name, file
// name and access level; the pin below finds it by account and key.
service.AddOrUpdateRecentFile("colleague@example.com", "shared-key", "Colleague", "Shared plan" + Path.GetExtension(files[0]), "write");
service.PinRecentFile("colleague@example.com", "shared-key");

// These recents go straight into the in-memory cloud under the user's account and the filter's
// category, so the sync below picks them up.
foreach (string name in new[] { "Cloud report", "Cloud notes" })
{
    api.AddRecent(user.Account, Category, new RecentFileResult
    {
        Result = new FileResult { Account = user.Account, Key = name, Name = name + Path.GetExtension(files[0]), ShareAccessDetails = new ShareAccessDetails { Access = "write" } },
        Owner = new Owner { Name = "User" },
        Date = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
    });
}
// No earlier changed values are passed, so the sync stores what the cloud lists; the printed value
// says whether anything was stored.
Console.WriteLine($"synced: {await service.SyncData(null, null, CancellationToken.None)}");
// Two cloud recents were added above, so indexes 0 and 1 exist after the sync.
CloudRecentFile[] cloudRecents = service.GetAllRecentFiles().CloudRecentFiles.Files.ToArray();
// Favoriting reaches the cloud and also the stored cloud recents and favorites.
await service.MarkAsFavorite(new CloudFavoriteFile { File = cloudRecents[0].File, OwnerName = cloudRecents[0].OwnerName, Created = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, CancellationToken.None);
// Removes the second recent for this category, both in the cloud and in storage.
await service.RemoveRecent(new FileId { Account = cloudRecents[1].File.Account, Key = cloudRecents[1].File.Key }, Category, CancellationToken.None);

// The data is read again, so the output shows the pin, the favorite and the removal.
RecentFilesData data = service.GetAllRecentFiles();
Console.WriteLine("Local recents:");
foreach (LocalRecentFile file in data.LocalRecentFiles.Files)
{
    // The u format prints the sortable universal form, date then time, ending in Z.
    Console.WriteLine($"  {file.FilePath}  opened {file.AccessDateUtc:u}{(file.IsFavorite ? "  pinned" : "")}");
}
Console.WriteLine("Shared recents:");
foreach (LocalSharedFile file in data.LocalRecentFiles.SharedFiles)
{
    Console.WriteLine($"  {file.FileName} of {file.OwnerName} ({file.Account}), {file.Access}  opened {file.AccessDateUtc:u}{(file.IsFavorite ? "  pinned" : "")}");
}
Console.WriteLine("Cloud recents:");
foreach (CloudRecentFile file in data.CloudRecentFiles.Files)
{
    Console.WriteLine($"  {file.File.Name}{(file.Favorite ? "  favorite" : "")}");
}
Console.WriteLine("Cloud favorites:");
foreach (CloudFavoriteFile file in data.CloudFavoriteFiles.Files)
{
    Console.WriteLine($"  {file.File.Name}");
}
return 0;
