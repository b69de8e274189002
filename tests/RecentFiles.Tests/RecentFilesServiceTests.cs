/*
 * Exercises RecentFilesService against a real RecentFilesRepository in a fresh temporary folder
 * and an in-memory MSConnectApi. The clock can be set by hand, and the logger collects exceptions.
 * xUnit builds a new instance for each test, so the folder, cloud and clock start fresh, and
 * Dispose deletes the folder afterwards. The main service's filter takes the docs category and the
 * .docx extension. Create builds more services over the same folder, cloud and clock to show what
 * other accounts or a new service see.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage.XmlSerialization;
using MiraLor.RecentFiles.ViewModels;
using OfficeSuite.MSConnect;
using OfficeSuite.MSConnect.Data;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.MSConnect;
using QuareFen.MSConnect.Login;
using QuareFen.RecentFiles.DataFilters;
using QuareFen.RecentFiles.JsonSerialization;
using Xunit;

namespace RecentFiles.Tests;

public class RecentFilesServiceTests : IDisposable
{
    private const string Ann = "ann@example.com";

    /// <summary>
    /// A new random folder for each instance keeps tests from reading each other's stored files.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly MSConnectApi api = new MSConnectApi();
    /// <summary>
    /// A fixed start makes access dates predictable; Tick moves it forward.
    /// </summary>
    private readonly FixedClock clock = new FixedClock { UtcNow = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc) };
    private readonly ListLogger logger = new ListLogger();
    /// <summary>
    /// Sync keeps only cloud recents of this category, and only favorites ending in the extensions
    /// added in the constructor.
    /// </summary>
    private readonly RecentFileFilter filter = new RecentFileFilter("docs");
    private readonly RecentFilesService service;

    public RecentFilesServiceTests()
    {
        filter.AddSupportedExtensions([".docx"]);
        service = Create(Ann);
    }

    /// <summary>
    /// Recursive delete removes the stored JSON files along with the folder.
    /// </summary>
    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// The clock is the last argument; a null account gives a user who is not logged.
    /// </summary>
    private RecentFilesService Create(string account) =>
        new RecentFilesService(new User { Account = account, Token = "token" }, new RecentFilesRepository(folder),
            new MSConnectService(api), filter, logger, clock);

    /// <summary>
    /// Moves the clock one minute ahead and returns the new time, so each later call records a
    /// strictly later access date.
    /// </summary>
    private DateTime Tick() => clock.UtcNow = clock.UtcNow.AddMinutes(1);

    private LocalRecentFiles Local() => service.GetAllRecentFiles().LocalRecentFiles;

    /// <summary>
    /// Adds straight into Ann's cloud recents; the cloud lists them newest date first.
    /// </summary>
    private void PutInCloud(string category, string key, string name, long date) =>
        api.AddRecent(Ann, category, new RecentFileResult
        {
            Result = new FileResult { Account = Ann, Key = key, Name = name, ShareAccessDetails = new ShareAccessDetails { Access = "write" } },
            Owner = new Owner { Name = "Ann" },
            Date = date
        });

    [Fact]
    public void LocalRecentIsRecordedAndItsAccessTimeRefreshed()
    {
        // Trace: a at 00:00, b at 00:01, then a again at 00:02 gives the order [a, b], because the
        // list is most recently opened first, and a's access date becomes 00:02.
        service.AddOrUpdateRecentFile("/a.docx");
        Tick();
        service.AddOrUpdateRecentFile("/b.docx");
        DateTime later = Tick();
        service.AddOrUpdateRecentFile("/a.docx");

        Assert.Equal(["/a.docx", "/b.docx"], Local().Files.Select(f => f.FilePath));
        Assert.Equal(later, Local().Files[0].AccessDateUtc);
    }

    [Fact]
    public void SharedRecentIsRecordedAndItsAccessRefreshed()
    {
        // Arguments are owner account, file key, owner name, file name and access. A second call
        // with the same account and key updates the entry in place, so there is still one entry,
        // now with write access and the later time.
        service.AddOrUpdateRecentFile("bob", "k1", "Bob", "x.docx", "read");
        DateTime later = Tick();
        service.AddOrUpdateRecentFile("bob", "k1", "Bob", "x.docx", "write");

        LocalSharedFile shared = Assert.Single(Local().SharedFiles);
        Assert.Equal(("bob", "k1", "Bob", "x.docx", "write", later),
            (shared.Account, shared.FileKey, shared.OwnerName, shared.FileName, shared.Access, shared.AccessDateUtc));
    }

    [Fact]
    public void TwentyRecentsAtMostTheLeastRecentlyOpenedOfLocalAndSharedGoingFirst()
    {
        // Trace: oldest at 00:00, the shared file at 00:01, then nineteen local files from 00:02
        // to 00:20 make 21 recents. The limit of 20 across both lists drops the least recent,
        // /oldest.docx.
        service.AddOrUpdateRecentFile("/oldest.docx");
        Tick();
        service.AddOrUpdateRecentFile("bob", "k1", "Bob", "x.docx", "read");
        for (int i = 0; i < 19; i++)
        {
            Tick();
            service.AddOrUpdateRecentFile($"/{i}.docx");
        }

        Assert.Equal(20, Local().Files.Count + Local().SharedFiles.Count);
        Assert.DoesNotContain(Local().Files, f => f.FilePath == "/oldest.docx");

        // Adding /19.docx at 00:21 makes 21 again, and now the least recent left is the shared
        // file, so it goes.
        Tick();
        service.AddOrUpdateRecentFile("/19.docx");
        Assert.Empty(Local().SharedFiles);
        Assert.Equal(20, Local().Files.Count);
    }

    [Fact]
    public void LocalRecentIsPinnedAndUnpinned()
    {
        service.AddOrUpdateRecentFile("/a.docx");

        service.PinRecentFile("/a.docx");
        Assert.True(Local().Files[0].IsFavorite);
        service.UnpinRecentFile("/a.docx");
        Assert.False(Local().Files[0].IsFavorite);
    }

    [Fact]
    public void FifteenPinnedAtMost()
    {
        // The clock is not advanced, so all sixteen share one access time; only the pin count
        // matters here.
        for (int i = 0; i < 16; i++)
        {
            service.AddOrUpdateRecentFile($"/{i}.docx");
        }
        for (int i = 0; i < 15; i++)
        {
            service.PinRecentFile($"/{i}.docx");
        }

        // Once fifteen are pinned, a sixteenth pin throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => service.PinRecentFile("/15.docx"));
        Assert.False(Local().Files[15].IsFavorite);
    }

    [Fact]
    public void PinningOrUnpinningAnUnknownRecentIsRefused()
    {
        // Pin and unpin both refuse a path, or an account and key pair, that was never recorded.
        Assert.Throws<InvalidOperationException>(() => service.PinRecentFile("/none.docx"));
        Assert.Throws<InvalidOperationException>(() => service.UnpinRecentFile("/none.docx"));
        Assert.Throws<InvalidOperationException>(() => service.PinRecentFile("bob", "none"));
        Assert.Throws<InvalidOperationException>(() => service.UnpinRecentFile("bob", "none"));
    }

    [Fact]
    public void SharedRecentIsPinnedAndUnpinned()
    {
        service.AddOrUpdateRecentFile("bob", "k1", "Bob", "x.docx", "read");

        service.PinRecentFile("bob", "k1");
        Assert.True(Local().SharedFiles[0].IsFavorite);
        service.UnpinRecentFile("bob", "k1");
        Assert.False(Local().SharedFiles[0].IsFavorite);
    }

    [Fact]
    public void LocalAndSharedRecentsAreRemoved()
    {
        service.AddOrUpdateRecentFile("/a.docx");
        service.AddOrUpdateRecentFile("bob", "k1", "Bob", "x.docx", "read");

        // Local recents are removed by path and shared recents by account and key.
        service.RemoveRecentFile("/a.docx");
        service.RemoveRecentFile("bob", "k1");

        Assert.Empty(Local().Files);
        Assert.Empty(Local().SharedFiles);
    }

    [Fact]
    public async Task AllRecentsAreReadBackByANewServiceOverTheSameFolder()
    {
        service.AddOrUpdateRecentFile("/a.docx");
        PutInCloud("docs", "k1", "c.docx", 1);
        // The recent is favorited in the cloud before the sync, so the stored cloud recent arrives
        // already marked favorite.
        await api.MakeFavorite(Ann, "token", new FileId { Account = Ann, Key = "k1" }, true, CancellationToken.None);
        await service.SyncData(null, null, CancellationToken.None);

        // A second service over the same folder and account reads back all three stored lists.
        RecentFilesData data = Create(Ann).GetAllRecentFiles();

        Assert.Equal("/a.docx", Assert.Single(data.LocalRecentFiles.Files).FilePath);
        Assert.True(Assert.Single(data.CloudRecentFiles.Files).Favorite);
        Assert.Equal("c.docx", Assert.Single(data.CloudFavoriteFiles.Files).File.Name);
    }

    [Fact]
    public void EachAccountKeepsItsOwnRecentsAndANonLoggedUserIsKeptApart()
    {
        service.AddOrUpdateRecentFile("/ann.docx");
        // A null account is stored under the name NonLogged, which the file check below confirms.
        Create(null).AddOrUpdateRecentFile("/guest.docx");

        // bob has its own empty store, while an empty account reads the same NonLogged file as the
        // null one.
        Assert.Empty(Create("bob").GetAllRecentFiles().LocalRecentFiles.Files);
        Assert.Equal("/ann.docx", Assert.Single(Local().Files).FilePath);
        Assert.Equal("/guest.docx", Assert.Single(Create("").GetAllRecentFiles().LocalRecentFiles.Files).FilePath);
        Assert.True(File.Exists(Path.Combine(folder, "NonLogged.local.json")));
    }

    [Fact]
    public async Task SyncStoresRecentsOfTheCategoryAndFavoritesOfTheExtensions()
    {
        // Trace: k1 docs date 1, k2 docs date 3 as .xlsx, k3 sheets date 2; k1 and k2 become
        // favorites. Sync keeps the docs recents newest first, b.xlsx then a.docx, and drops k3
        // for its category. Recents are not filtered by extension, but favorites are, so only
        // a.docx stays a favorite.
        PutInCloud("docs", "k1", "a.docx", 1);
        PutInCloud("docs", "k2", "b.xlsx", 3);
        PutInCloud("sheets", "k3", "c.docx", 2);
        await api.MakeFavorite(Ann, "token", new FileId { Account = Ann, Key = "k1" }, true, CancellationToken.None);
        await api.MakeFavorite(Ann, "token", new FileId { Account = Ann, Key = "k2" }, true, CancellationToken.None);

        Assert.True(await service.SyncData(null, null, CancellationToken.None));

        RecentFilesData data = service.GetAllRecentFiles();
        Assert.Equal(["b.xlsx", "a.docx"], data.CloudRecentFiles.Files.Select(f => f.File.Name));
        Assert.Equal("a.docx", Assert.Single(data.CloudFavoriteFiles.Files).File.Name);
    }

    [Fact]
    public async Task SyncWithTheStoredChangedValuesAnswersFalseAndStoresNothing()
    {
        PutInCloud("docs", "k1", "a.docx", 1);
        await service.SyncData(null, null, CancellationToken.None);
        RecentFilesData data = service.GetAllRecentFiles();
        int changes = 0;
        service.Changed += (sender, e) => changes++;

        // The in-memory cloud bumps its changed values only when something changes. Passing back
        // the stored ones therefore makes sync report false and raise no Changed.
        Assert.False(await service.SyncData(data.CloudFavoriteFiles.Changed, data.CloudRecentFiles.Changed, CancellationToken.None));
        Assert.Equal(0, changes);
    }

    [Fact]
    public async Task CancelledSyncAnswersFalseAndLogs()
    {
        PutInCloud("docs", "k1", "a.docx", 1);

        // An already cancelled token makes sync report false; the cancellation reaches the logger
        // as its only error, and nothing is stored.
        Assert.False(await service.SyncData(null, null, new CancellationToken(true)));

        Assert.IsAssignableFrom<OperationCanceledException>(Assert.Single(logger.Errors));
        Assert.Empty(service.GetAllRecentFiles().CloudRecentFiles.Files);
    }

    [Fact]
    public async Task CloudFileIsMarkedAndUnmarkedAsFavorite()
    {
        PutInCloud("docs", "k1", "a.docx", 1);
        await service.SyncData(null, null, CancellationToken.None);
        CloudRecentFile recent = service.GetAllRecentFiles().CloudRecentFiles.Files[0];
        // Size 10 with no cursor reads the first page; an empty extension list makes the in-memory
        // cloud return every favorite.
        var noOptions = new ListOptions { Size = 10 };

        // Marking updates the cloud and both stored lists; unmarking below undoes all three.
        await service.MarkAsFavorite(new CloudFavoriteFile { File = recent.File, OwnerName = recent.OwnerName }, CancellationToken.None);
        RecentFilesData data = service.GetAllRecentFiles();
        Assert.True(data.CloudRecentFiles.Files[0].Favorite);
        Assert.Equal("k1", Assert.Single(data.CloudFavoriteFiles.Files).File.Key);
        Assert.Single((await api.ListFavorites(Ann, "token", noOptions, [], 0, CancellationToken.None)).Items);

        await service.UnmarkAsFavorite(recent.File, CancellationToken.None);
        data = service.GetAllRecentFiles();
        Assert.False(data.CloudRecentFiles.Files[0].Favorite);
        Assert.Empty(data.CloudFavoriteFiles.Files);
        Assert.Empty((await api.ListFavorites(Ann, "token", noOptions, [], 0, CancellationToken.None)).Items);
    }

    [Fact]
    public async Task CloudRecentIsRemovedInTheCloudAndInStorage()
    {
        PutInCloud("docs", "k1", "a.docx", 1);
        PutInCloud("docs", "k2", "b.docx", 2);
        await service.SyncData(null, null, CancellationToken.None);

        // Removal reaches the cloud as well: listing every category there leaves only k2.
        await service.RemoveRecent(new FileId { Account = Ann, Key = "k1" }, "docs", CancellationToken.None);

        Assert.Equal("k2", Assert.Single(service.GetAllRecentFiles().CloudRecentFiles.Files).File.Key);
        var cloud = await api.ListRecentsOpt(Ann, "token", null, new ListOptions { Size = 10 }, null, CancellationToken.None);
        Assert.Equal("k2", Assert.Single(cloud.Items).Result.Key);
    }

    [Fact]
    public void ImportTakesTheHolderWithinItsLimitLeavingOutAccessWordOwners()
    {
        // Trace: /old 00:00, /new 00:01 pinned, then owners Bob, read, write and none at 00:02 to
        // 00:05 make six entries. The limit of five leaves out /old.docx, and the owners named
        // read, write and none are skipped, so only Bob remains; IsFavourite carries over as
        // IsFavorite.
        var holder = new LocalFilesHolder(5);
        holder.AddOrReplaceLocalRecent("/old.docx", new RecentFile { FilePath = "/old.docx", AccessDateUtc = clock.UtcNow });
        holder.AddOrReplaceLocalRecent("/new.docx", new RecentFile { FilePath = "/new.docx", AccessDateUtc = Tick(), IsFavourite = true });
        foreach (string owner in new[] { "Bob", "read", "write", "none" })
        {
            holder.AddOrReplaceSharedRecent("bob", owner, new SharedRecentFile { Account = "bob", FileKey = owner, OwnerName = owner, AccessDateUtc = Tick() });
        }

        service.ImportFrom(holder);

        LocalRecentFile local = Assert.Single(Local().Files);
        Assert.Equal(("/new.docx", true), (local.FilePath, local.IsFavorite));
        Assert.Equal("Bob", Assert.Single(Local().SharedFiles).OwnerName);
    }

    [Fact]
    public void ListenersAreToldWhenStoredRecentsChange()
    {
        int changes = 0;
        service.Changed += (sender, e) => changes++;

        // One save raises Changed exactly once.
        service.AddOrUpdateRecentFile("/a.docx");

        Assert.Equal(1, changes);
    }

    /// <summary>
    /// Clock whose time the tests set and move by hand.
    /// </summary>
    private class FixedClock : IDateTimeProvider
    {
        public DateTime UtcNow { get; set; }
    }

    /// <summary>
    /// Keeps only the exceptions, so tests can check how many there were and of what type.
    /// </summary>
    private class ListLogger : ILogger
    {
        public List<Exception> Errors { get; } = [];

        public void LogError(string message, Exception exception) => Errors.Add(exception);
    }
}
