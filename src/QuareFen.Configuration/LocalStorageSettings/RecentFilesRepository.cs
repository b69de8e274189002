/*
 * Keeps each account's local recents, cloud recents and cloud favorites as three JSON text files
 * in one folder. A read gives the file's text, or null when the file is absent. A save loads the
 * current text into a RecentSettings, lets the caller's callback change it, writes it back and
 * then raises Changed. One lock covers every read and write on an instance, so a read-modify-write
 * save cannot interleave with another call on the same instance.
 */
using System;
using System.IO;

namespace QuareFen.Configuration.LocalStorageSettings;

public class RecentFilesRepository : IRecentFilesRepository
{
    private const string LocalKind = "local";
    private const string RecentsKind = "recents";
    private const string FavoritesKind = "favorites";

    private readonly object sync = new object();
    private readonly string folder;

    public RecentFilesRepository(string folder)
    {
        this.folder = folder;
        Directory.CreateDirectory(folder);
    }

    public event EventHandler Changed;

    public string GetLocalRecentData(string account) => Read(account, LocalKind);

    public string GetCloudRecentData(string account) => Read(account, RecentsKind);

    public string GetCloudFavoriteData(string account) => Read(account, FavoritesKind);

    public RecentData GetAllData(string account)
    {
        // The lock is held across all three reads so they come from one moment; Read takes the
        // same lock again, which is allowed because Monitor locks are reentrant on the same
        // thread.
        lock (sync)
        {
            return new RecentData
            {
                LocalRecents = Read(account, LocalKind),
                CloudRecents = Read(account, RecentsKind),
                CloudFavorites = Read(account, FavoritesKind)
            };
        }
    }

    public void SaveLocalRecentData(string account, Action<RecentSettings> modify) => Save(account, LocalKind, modify);

    public void SaveCloudRecentData(string account, Action<RecentSettings> modify) => Save(account, RecentsKind, modify);

    public void SaveCloudFavoriteData(string account, Action<RecentSettings> modify) => Save(account, FavoritesKind, modify);

    private string Read(string account, string kind)
    {
        lock (sync)
        {
            string path = GetPath(account, kind);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }

    private void Save(string account, string kind, Action<RecentSettings> modify)
    {
        lock (sync)
        {
            // A missing file gives JsonData null, so the callback has to cope with null on an
            // account's first save.
            RecentSettings settings = new RecentSettings { JsonData = Read(account, kind) };
            modify(settings);
            File.WriteAllText(GetPath(account, kind), settings.JsonData);
        }

        // Raised after the lock is released, so slow handlers do not keep other callers waiting;
        // it fires on every save, even when the callback changed nothing.
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private string GetPath(string account, string kind)
    {
        return Path.Combine(folder, $"{account}.{kind}.json");
    }
}
