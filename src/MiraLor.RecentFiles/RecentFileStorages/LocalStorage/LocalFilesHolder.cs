/*
 * Keeps recent entries in memory in two maps: local entries keyed by file path and shared entries
 * keyed by a FileId built from account and file key. Both maps share one size limit. Each add or
 * replace checks the combined count and, if it is over the limit, evicts the single entry with the
 * earliest AccessDateUtc from either map. Every public method first checks its arguments through
 * ThrowIf, which throws ArgumentNullException for a null argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiraLor.Cloud;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage.XmlSerialization;

namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage;

public class LocalFilesHolder
{
    private readonly Dictionary<string, RecentFile> localRecents;

    private readonly Dictionary<FileId, SharedRecentFile> sharedRecents;

    /// <summary>
    /// Bounds the sum of both map counts, not each map on its own; the constructor rejects values
    /// below 1.
    /// </summary>
    private readonly int limit;

    public IEnumerable<RecentFile> RecentFiles => localRecents.Values;
    public IEnumerable<SharedRecentFile> SharedRecentFiles => sharedRecents.Values;

    public LocalFilesHolder(int limit)
    {
        if (limit < 1)
        {
            throw new ArgumentException("limit should be positive");
        }

        this.limit = limit;
        localRecents = new Dictionary<string, RecentFile>();
        sharedRecents = new Dictionary<FileId, SharedRecentFile>();
    }

    public void AddOrReplaceLocalRecent(string filePath, RecentFile recentFile)
    {
        ThrowIf(filePath == null, nameof(filePath));
        ThrowIf(recentFile == null, nameof(recentFile));
        // The indexer overwrites an entry with the same path, so a replace does not raise the
        // count.
        localRecents[filePath] = recentFile;
        // Only one entry is evicted per call; since an add raises the total by at most one, this
        // brings it back to the limit. Example: limit 2, two entries, a third added gives 3 > 2,
        // so one oldest entry is removed.
        ProtectLimitSizeIfOverflow();
    }

    public void AddOrReplaceSharedRecent(string account, string fileKey, SharedRecentFile recentFile)
    {
        ThrowIf(account == null, nameof(account));
        ThrowIf(fileKey == null, nameof(fileKey));
        ThrowIf(recentFile == null, nameof(recentFile));
        var fileId = new FileId(account, fileKey);
        sharedRecents[fileId] = recentFile;
        ProtectLimitSizeIfOverflow();
    }

    public bool RemoveLocalRecent(string filePath)
    {
        ThrowIf(filePath == null, nameof(filePath));
        return localRecents.Remove(filePath);
    }

    public bool RemoveSharedRecent(string account, string fileKey)
    {
        ThrowIf(account == null, nameof(account));
        ThrowIf(fileKey == null, nameof(fileKey));
        var fileId = new FileId(account, fileKey);
        return sharedRecents.Remove(fileId);
    }

    public bool TryGetLocalRecent(string filePath, out RecentFile recentFile)
    {
        ThrowIf(filePath == null, nameof(filePath));
        return localRecents.TryGetValue(filePath, out recentFile);
    }

    public bool TryGetSharedRecent(string account, string fileKey, out SharedRecentFile recentFile)
    {
        ThrowIf(account == null, nameof(account));
        ThrowIf(fileKey == null, nameof(fileKey));
        var fileId = new FileId(account, fileKey);
        return sharedRecents.TryGetValue(fileId, out recentFile);
    }

    private void ProtectLimitSizeIfOverflow()
    {
        if (localRecents.Count + sharedRecents.Count > limit)
        {
            RemoveLastAccessedItem();
        }
    }

    private void RemoveLastAccessedItem()
    {
        // On an empty map FirstOrDefault returns a default pair whose Value is null, so its date
        // below becomes null.
        var oldestLocal = localRecents.OrderBy(kvp => kvp.Value.AccessDateUtc).FirstOrDefault();
        var oldestShared = sharedRecents.OrderBy(kvp => kvp.Value.AccessDateUtc).FirstOrDefault();

        var mightRemove = new List<(Action, DateTime?)>
        {
            (() => localRecents.Remove(oldestLocal.Key), oldestLocal.Value?.AccessDateUtc),
            (() => sharedRecents.Remove(oldestShared.Key), oldestShared.Value?.AccessDateUtc),
        };
        // Candidates with a null date, which come from empty maps, are dropped, and the earliest
        // date wins. OrderBy is stable, so on equal dates the local entry, listed first, is the
        // one removed.
        var olderInHistoryByDate = mightRemove.Where(it => it.Item2.HasValue).OrderBy(it => it.Item2).FirstOrDefault();
        // If both maps are empty, the default tuple has a null action and nothing is invoked.
        olderInHistoryByDate.Item1?.Invoke();
    }

    private void ThrowIf(bool condition, string paramName)
    {
        if (condition)
        {
            throw new ArgumentNullException(paramName);
        }
    }
}
