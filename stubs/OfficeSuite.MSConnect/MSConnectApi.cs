// Stand-in for the MSConnect cloud service and its client library, which can't be had here.
// It keeps every account's cloud recents and favorites in memory; the token is taken as it comes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.MSConnect.Data;

namespace OfficeSuite.MSConnect;

public class MSConnectApi
{
    private readonly Dictionary<string, List<(string Category, RecentFileResult Recent)>> recents = new();
    private readonly Dictionary<string, List<FavoriteFileResult>> favorites = new();
    private readonly Dictionary<string, long> recentsChanged = new();
    private readonly Dictionary<string, long> favoritesChanged = new();

    public Task<ChangedListPager<RecentFileResult>> ListRecentsOpt(string account, string token, string category,
        ListOptions options, long? lastUpdate, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        List<RecentFileResult> items = Recents(account)
            .Where(it => category == null || it.Category == category)
            .Select(it => it.Recent)
            .OrderByDescending(recent => recent.Date)
            .ToList();
        return Task.FromResult(Page(items, options, recentsChanged.GetValueOrDefault(account)));
    }

    public Task<ChangedListPager<FavoriteFileResult>> ListFavorites(string account, string token, ListOptions options,
        List<string> extensions, long lastUpdate, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        List<FavoriteFileResult> items = Favorites(account)
            .Where(favorite => extensions.Count == 0 || extensions.Any(extension =>
                string.Equals(Path.GetExtension(favorite.FileResult.Name), extension, StringComparison.OrdinalIgnoreCase)))
            .ToList();
        return Task.FromResult(Page(items, options, favoritesChanged.GetValueOrDefault(account)));
    }

    public Task MakeFavorite(string account, string token, FileId fileId, bool favorite, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        List<RecentFileResult> found = Recents(account)
            .Select(it => it.Recent)
            .Where(recent => IsFile(recent.Result, fileId))
            .ToList();
        if (found.Count == 0)
        {
            throw new InvalidOperationException("File not found!");
        }

        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        found.ForEach(recent => recent.Favorite = favorite ? now : null);
        List<FavoriteFileResult> accountFavorites = Favorites(account);
        accountFavorites.RemoveAll(existing => IsFile(existing.FileResult, fileId));
        if (favorite)
        {
            accountFavorites.Add(new FavoriteFileResult { FileResult = found[0].Result, Owner = found[0].Owner, Created = now });
        }

        MoveOn(recentsChanged, account);
        MoveOn(favoritesChanged, account);
        return Task.CompletedTask;
    }

    public Task RemoveRecent(string account, string token, FileId fileId, string category, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        Recents(account).RemoveAll(it => IsFile(it.Recent.Result, fileId) && (category == null || it.Category == category));
        MoveOn(recentsChanged, account);
        return Task.CompletedTask;
    }

    public void AddRecent(string account, string category, RecentFileResult recent)
    {
        Recents(account).Add((category, recent));
        MoveOn(recentsChanged, account);
    }

    private List<(string Category, RecentFileResult Recent)> Recents(string account) => ListOf(recents, account);

    private List<FavoriteFileResult> Favorites(string account) => ListOf(favorites, account);

    private static List<T> ListOf<T>(Dictionary<string, List<T>> lists, string account)
    {
        if (!lists.TryGetValue(account, out List<T> list))
        {
            lists[account] = list = new List<T>();
        }

        return list;
    }

    private static bool IsFile(FileResult file, FileId fileId)
    {
        return file.Account == fileId.Account && file.Key == fileId.Key;
    }

    private static void MoveOn(Dictionary<string, long> stamps, string account)
    {
        stamps[account] = stamps.GetValueOrDefault(account) + 1;
    }

    private static ChangedListPager<T> Page<T>(List<T> items, ListOptions options, long changed)
    {
        int start = options.Cursor == null ? 0 : int.Parse(options.Cursor);
        int next = start + options.Size;
        return new ChangedListPager<T>
        {
            Changed = changed,
            Cursor = next < items.Count ? next.ToString() : null,
            Items = items.Skip(start).Take(options.Size).ToList()
        };
    }
}
