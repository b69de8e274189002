/*
 * Keeps per-account lists of recently used files. Local and shared entries are stored as JSON
 * through a repository, and cloud recents and favorites are fetched from a remote API and cached
 * in the same repository. Every local edit goes through Save, which hands the repository a
 * callback that parses the stored JSON (or starts empty), applies the change and writes the JSON
 * back. SyncData fetches favorites and recents at the same time and overwrites each cached list
 * only when the server's changed stamp differs from the one the caller passed. Cloud favorite
 * changes call the API first, then update the cached favorites and the favorite flag on a matching
 * cached recent.
 */
using QuareFen;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.MSConnect;
using QuareFen.MSConnect.Login;
using QuareFen.RecentFiles.DataFilters;
using QuareFen.RecentFiles.JsonSerialization;
using MiraLor.RecentFiles.RecentFileStorages.CloudStorage;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage;
using OfficeSuite.MSConnect.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.RecentFiles.ViewModels
{
    public class RecentFilesService
    {
        /// <summary>
        /// Cap on pinned entries. Both pin overloads count only the IsFavorite entries in Files
        /// against it, not those in SharedFiles.
        /// </summary>
        public const int LocalFavouriteFilesMaxNumber = 15;
        /// <summary>
        /// Cap on Files plus SharedFiles together. For example, 12 files plus 8 shared entries
        /// makes 20; adding a 21st entry exceeds the cap, so the single oldest entry is evicted.
        /// </summary>
        public const int LocalRecentFilesMaxNumber = 20;

        /// <summary>
        /// Page sizes sent with each sync request. Only the first page is fetched, because every
        /// sync starts from the Cursor constant below.
        /// </summary>
        private const int RecentChunkSize = 30;
        private const int FavoritesChunkSize = 10;
        /// <summary>
        /// Storage key used when no user is logged in, so all non-logged sessions share one set of
        /// lists.
        /// </summary>
        private const string NonLoggedUser = "NonLogged";
        /// <summary>
        /// A null cursor makes each sync request start from the first page.
        /// </summary>
        private const string Cursor = null;

        /// <summary>
        /// Holds the JSON for each account and raises the Changed event that this service exposes.
        /// </summary>
        private readonly IRecentFilesRepository repository;
        private readonly IMSConnectService msConnectService;
        private readonly IRecentFileFilter filter;
        private readonly ILogger logger;
        /// <summary>
        /// Supplies UtcNow for access dates, so the timestamps come from a replaceable clock.
        /// </summary>
        private readonly IDateTimeProvider dateTimeProvider;

        /// <summary>
        /// Convenience constructor that uses a default DateTimeProvider as the clock.
        /// </summary>
        public RecentFilesService(User user, IRecentFilesRepository repository,
            IMSConnectService msConnectService, IRecentFileFilter filter, ILogger logger)
            : this(user,
                  repository,
                  msConnectService,
                  filter,
                  logger,
                  new DateTimeProvider()) { }

        public RecentFilesService(User user, IRecentFilesRepository repository,
            IMSConnectService msConnectService, IRecentFileFilter filter, ILogger logger,
            IDateTimeProvider dateTimeProvider)
        {
            this.User = user;
            this.repository = repository;
            this.msConnectService = msConnectService;
            this.filter = filter;
            this.logger = logger;
            this.dateTimeProvider = dateTimeProvider;
        }

        /// <summary>
        /// Handlers are attached straight to the repository's event. This service never raises the
        /// event itself.
        /// </summary>
        public event EventHandler Changed
        {
            add { repository.Changed += value; }
            remove { repository.Changed -= value; }
        }

        public User User { get; }

        /// <summary>
        /// Key for every repository read and write. The API calls use User.Account and User.Token
        /// instead.
        /// </summary>
        private string Account
        {
            get
            {
                return User.IsLogged ? User.Account : NonLoggedUser;
            }
        }

        /// <summary>
        /// Reads only the local JSON. Null or empty data gives a new empty LocalRecentFiles rather
        /// than null.
        /// </summary>
        internal LocalRecentFiles GetLocalRecentFiles()
        {
            string localFilesJson = repository.GetLocalRecentData(Account);
            LocalRecentFiles result = !string.IsNullOrEmpty(localFilesJson) ?
                JsonSerializer.Deserialize(localFilesJson, RecentFilesJsonContext.Default.LocalRecentFiles) :
                new LocalRecentFiles();
            return result;
        }

        /// <summary>
        /// One repository read returns all three JSON parts. Any part that is missing or empty
        /// becomes a fresh default instance.
        /// </summary>
        public RecentFilesData GetAllRecentFiles()
        {
            RecentData data = repository.GetAllData(Account);

            LocalRecentFiles localRecentFiles = GetOrDefault(data.LocalRecents, RecentFilesJsonContext.Default.LocalRecentFiles);
            CloudRecentFiles cloudRecentFiles = GetOrDefault(data.CloudRecents, RecentFilesJsonContext.Default.CloudRecentFiles);
            CloudFavoriteFiles cloudFavoriteFiles = GetOrDefault(data.CloudFavorites, RecentFilesJsonContext.Default.CloudFavoriteFiles);

            return new RecentFilesData(localRecentFiles, cloudRecentFiles, cloudFavoriteFiles);
        }

        /// <summary>
        /// Both requests start before either is awaited, so they run at the same time. WhenAll
        /// rethrows if either fails.
        /// </summary>
        public async Task<bool> SyncData(long? favoritesLastUpdate, long? recentsLastUpdate, CancellationToken ct)
        {
            bool changed = false;

            try
            {
                Task<bool> favoritesChanged = SyncFavorites(favoritesLastUpdate, ct);
                Task<bool> recentsChanged = SyncRecents(recentsLastUpdate, ct);
                await Task.WhenAll(favoritesChanged, recentsChanged);

                // Both tasks have already finished here, so these awaits only read their results.
                changed |= await favoritesChanged;
                changed |= await recentsChanged;
            }
#pragma warning disable
            catch (Exception e)
            {
                // Any failure, including cancellation, is logged and reported as no change. A sync
                // that finished before the other failed has already saved its data.
                logger.LogError("Fetch recent files failed: ", e);
                changed = false;
            }
#pragma warning restore
            return changed;
        }

        /// <summary>
        /// Paths are matched with ordinal string equality. A known path only gets a new access
        /// date, while a new path is appended and then the size cap is enforced.
        /// </summary>
        public void AddOrUpdateRecentFile(string filePath)
        {
            ThrowIfNull(filePath);

            // Do NOT replace localRecentFiles with new entries when a list already exists in local or data is corrupt!
            // localRecentFiles and all entries in Files must not be null!!!
            Save(localRecentFiles =>
            {
                LocalRecentFile local = localRecentFiles.Files.FirstOrDefault(local =>
                    local.FilePath == filePath);
                if (local != null)
                {
                    local.AccessDateUtc = dateTimeProvider.UtcNow;
                    return;
                }

                LocalRecentFile localRecentFile = new LocalRecentFile
                {
                    FilePath = filePath,
                    AccessDateUtc = dateTimeProvider.UtcNow,
                };
                localRecentFiles.Files.Add(localRecentFile);
                ProtectLimitSizeIfOverflow(localRecentFiles);
            });
        }

        /// <summary>
        /// Entries are matched on account and file key. On a match only the access date and the
        /// access value are refreshed, and the file name and owner are kept.
        /// </summary>
        public void AddOrUpdateRecentFile(string account, string fileKey, string ownerName, string fileName, string access)
        {
            ThrowIfNull(account);
            ThrowIfNull(fileKey);
            ThrowIfNull(fileName);

            // Do NOT replace localRecentFiles with new entries when a list already exists in local or data is corrupt!
            // localRecentFiles and all entries in SharedFiles must not be null!!!
            Save(localRecentFiles =>
            {
                LocalSharedFile local = localRecentFiles.SharedFiles.FirstOrDefault(local =>
                    local.Account == account &&
                    local.FileKey == fileKey);
                if (local != null)
                {
                    local.AccessDateUtc = dateTimeProvider.UtcNow;
                    local.Access = access;
                    return;
                }

                LocalSharedFile localRecentFile = new LocalSharedFile
                {
                    Account = account,
                    FileKey = fileKey,
                    FileName = fileName,
                    AccessDateUtc = dateTimeProvider.UtcNow,
                    OwnerName = ownerName,
                    Access = access
                };
                localRecentFiles.SharedFiles.Add(localRecentFile);
                ProtectLimitSizeIfOverflow(localRecentFiles);
            });
        }

        /// <summary>
        /// The cap check runs before the lookup, so once the cap is reached this throws even for an
        /// entry that does not exist.
        /// </summary>
        public void PinRecentFile(string account, string fileKey)
        {
            ThrowIfNull(account);
            ThrowIfNull(fileKey);

            Save(recentFiles =>
            {
                if (recentFiles.Files.Count(file => file.IsFavorite) >= LocalFavouriteFilesMaxNumber)
                {
                    throw new InvalidOperationException("pinned max size has already been reached");
                }

                GetLocalSharedFile(recentFiles, account, fileKey).IsFavorite = true;
            });
        }

        /// <summary>
        /// GetLocalSharedFile already throws when the entry is missing, so the null check below
        /// never sees null.
        /// </summary>
        public void UnpinRecentFile(string account, string fileKey)
        {
            ThrowIfNull(account);
            ThrowIfNull(fileKey);

            Save(recentFiles =>
            {
                LocalSharedFile localRecentFileExisting = GetLocalSharedFile(recentFiles, account, fileKey);
                if (localRecentFileExisting == null)
                {
                    throw new InvalidOperationException("Shared file not found!");
                }

                localRecentFileExisting.IsFavorite = false;
            });
        }

        /// <summary>
        /// Throws InvalidOperationException from inside the Save callback if the path is not
        /// stored.
        /// </summary>
        public void UnpinRecentFile(string filePath)
        {
            ThrowIfNull(filePath);

            Save(recentFiles =>
            {
                GetLocalRecentFile(recentFiles, filePath).IsFavorite = false;
            });
        }

        /// <summary>
        /// The cap check comes first, so once 15 files are pinned, pinning an already pinned path
        /// still throws.
        /// </summary>
        public void PinRecentFile(string filePath)
        {
            ThrowIfNull(filePath);

            Save(recentFiles =>
            {
                if (recentFiles.Files.Count(file => file.IsFavorite) >= LocalFavouriteFilesMaxNumber)
                {
                    throw new InvalidOperationException("pinned max size has already been reached");
                }

                GetLocalRecentFile(recentFiles, filePath).IsFavorite = true;
            });
        }

        /// <summary>
        /// Removing a path that is not stored does nothing, unlike the pin methods, which throw.
        /// </summary>
        public void RemoveRecentFile(string filePath)
        {
            ThrowIfNull(filePath);

            Save(recentFiles =>
            {
                LocalRecentFile localRecentFileExisting = recentFiles.Files.FirstOrDefault(
                    file => file.FilePath == filePath);

                if (localRecentFileExisting != null)
                {
                    recentFiles.Files.Remove(localRecentFileExisting);
                }
            });
        }

        /// <summary>
        /// Matching is on account and file key. A missing entry is ignored.
        /// </summary>
        public void RemoveRecentFile(string account, string fileKey)
        {
            ThrowIfNull(account);
            ThrowIfNull(fileKey);

            Save(recentFiles =>
            {
                LocalSharedFile localRecentFileExisting = recentFiles.SharedFiles
                    .FirstOrDefault(shared => shared.Account == account && shared.FileKey == fileKey);
                if (localRecentFileExisting != null)
                {
                    recentFiles.SharedFiles.Remove(localRecentFileExisting);
                }
            });
        }

        /// <summary>
        /// Replaces both lists wholesale instead of merging them. Shared entries whose OwnerName is
        /// exactly "read", "write" or "none" are dropped. The size cap is not applied, so imported
        /// lists can exceed 20.
        /// </summary>
        public void ImportFrom(LocalFilesHolder holder)
        {
            Guard.ArgumentIsNotNull(holder, "holder");

            Save(localRecentFiles =>
            {
                localRecentFiles.Files = holder.RecentFiles
                    .Select(rf => new LocalRecentFile
                    {
                        FilePath = rf.FilePath,
                        AccessDateUtc = rf.AccessDateUtc,
                        IsFavorite = rf.IsFavourite
                    }).ToList();
                localRecentFiles.SharedFiles = holder.SharedRecentFiles
                    .Where(sf => sf.OwnerName != "read" &&
                        sf.OwnerName != "write" &&
                        sf.OwnerName != "none")
                    .Select(sf => new LocalSharedFile
                    {
                        FileKey = sf.FileKey,
                        Access = sf.Access,
                        AccessDateUtc = sf.AccessDateUtc,
                        Account = sf.Account,
                        FileName = sf.FileName,
                        IsFavorite = sf.IsFavourite,
                        OwnerName = sf.OwnerName
                    }).ToList();
            });
        }

        /// <summary>
        /// The API call comes first, so if it throws nothing is cached. The favorite is appended
        /// without checking for an existing entry with the same file.
        /// </summary>
        public async Task MarkAsFavorite(CloudFavoriteFile favorite, CancellationToken ct)
        {
            FileId fileId = new FileId { Account = favorite.File.Account, Key = favorite.File.Key };
            await MakeFavorite(fileId, true, ct);
            CloudFavoriteFiles favorites = GetFavorites();
            favorites.Files.Add(favorite);
            SaveFavorites(favorites);
            UpdateCloudRecents(fileId, true);
        }

        /// <summary>
        /// After the API call, the cached favorite with the same account and key is removed if
        /// present, and the favorites are saved either way.
        /// </summary>
        public async Task UnmarkAsFavorite(CloudFile cloudFile, CancellationToken ct)
        {
            FileId fileId = new FileId { Account = cloudFile.Account, Key = cloudFile.Key };
            await MakeFavorite(fileId, false, ct);
            CloudFavoriteFiles favorites = GetFavorites();
            CloudFavoriteFile existing = favorites.Files.FirstOrDefault(f => f.File.Account == fileId.Account && f.File.Key == fileId.Key);
            if (existing != null)
                favorites.Files.Remove(existing);
            SaveFavorites(favorites);
            UpdateCloudRecents(fileId, false);
        }

        /// <summary>
        /// The server removal happens first. The cached recents are rewritten only when a matching
        /// entry was actually removed.
        /// </summary>
        public async Task RemoveRecent(FileId fileId, string category, CancellationToken ct)
        {
            await msConnectService.Api.RemoveRecent(User.Account, User.Token, fileId, category, ct);
            CloudRecentFiles recentFiles = GetOrDefault(repository.GetCloudRecentData(Account), RecentFilesJsonContext.Default.CloudRecentFiles);
            CloudRecentFile existing = recentFiles.Files.FirstOrDefault(f => f.File.Account == fileId.Account && f.File.Key == fileId.Key);
            if (existing != null)
            {
                recentFiles.Files.Remove(existing);
                SaveRecents(recentFiles);
            }
        }

        /// <summary>
        /// Shared lookup for the pin and unpin methods. It throws instead of returning null.
        /// </summary>
        private LocalRecentFile GetLocalRecentFile(LocalRecentFiles recentFiles, string filePath)
        {
            LocalRecentFile localRecentFileExisting = recentFiles.Files.FirstOrDefault(
                file => file.FilePath == filePath);
            if (localRecentFileExisting == null)
            {
                throw new InvalidOperationException("FilePath was not found!");
            }
            return localRecentFileExisting;
        }

        /// <summary>
        /// Same lookup for shared entries, matched on account and file key.
        /// </summary>
        private LocalSharedFile GetLocalSharedFile(LocalRecentFiles recentFiles, string account, string fileKey)
        {
            LocalSharedFile localRecentFileExisting = recentFiles.SharedFiles
                .FirstOrDefault(shared => shared.Account == account && shared.FileKey == fileKey);
            if (localRecentFileExisting == null)
            {
                throw new InvalidOperationException("Shared file not found!");
            }

            return localRecentFileExisting;
        }

        /// <summary>
        /// Whichever argument is null, the exception's parameter name is always the literal
        /// "parameter".
        /// </summary>
        private void ThrowIfNull(string parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
        }

        /// <summary>
        /// Evicts at most one entry per call. That is enough because each add grows the total by
        /// exactly one.
        /// </summary>
        private void ProtectLimitSizeIfOverflow(LocalRecentFiles localRecentFiles)
        {
            if (localRecentFiles.Files.Count + localRecentFiles.SharedFiles.Count > LocalRecentFilesMaxNumber)
            {
                RemoveLastAccessedItem(localRecentFiles);
            }
        }

        /// <summary>
        /// Takes the oldest entry of each list, drops a list that is empty (its date is null), and
        /// removes whichever candidate is older. For example, with the oldest local entry at 10:00
        /// and the oldest shared entry at 09:00, the shared one goes. On equal dates the local
        /// entry wins, because OrderBy is stable.
        /// </summary>
        private void RemoveLastAccessedItem(LocalRecentFiles files)
        {
            var oldestLocal = files.Files
                .OrderBy(r => r.AccessDateUtc)
                .FirstOrDefault();
            var oldestShared = files.SharedFiles
                .OrderBy(sh => sh.AccessDateUtc)
                .FirstOrDefault();

            var tuples = new[] {
                (action: (Action)(() => files.Files.Remove(oldestLocal)), date: oldestLocal?.AccessDateUtc),
                (action: (Action)(() => files.SharedFiles.Remove(oldestShared)), date: oldestShared?.AccessDateUtc)
            }.Where(it => it.date != null);

            // If both lists are empty, FirstOrDefault returns a default tuple with a null action,
            // and ?.Invoke does nothing.
            tuples.OrderBy(it => it.date).FirstOrDefault().action?.Invoke();
        }

        /// <summary>
        /// The category comes from the filter. A null lastUpdate is passed through as is.
        /// </summary>
        private Task<ChangedListPager<RecentFileResult>> FetchRecentFiles(string cursor, int size, long? lastUpdate, CancellationToken ct)
        {
            var options = new ListOptions { Cursor = cursor, Size = size };
            return msConnectService
                .Api.ListRecentsOpt(User.Account, User.Token, filter.Category, options, lastUpdate, ct);
        }

        /// <summary>
        /// The extension list comes from the filter. A null lastUpdate is sent as 0.
        /// </summary>
        private Task<ChangedListPager<FavoriteFileResult>> FetchFavoritesFiles(string cursor, int size, long? lastUpdate, CancellationToken ct)
        {
            var options = new ListOptions { Cursor = cursor, Size = size };
            var extensions = filter.FileOpenExtensions.ToList();
            return msConnectService.Api.ListFavorites(User.Account, User.Token, options, extensions, lastUpdate ?? 0, ct);
        }

        /// <summary>
        /// Empty or null JSON gives new T(). A stored JSON literal null deserializes to null.
        /// </summary>
        private static T GetOrDefault<T>(string jsonData, JsonTypeInfo<T> typeInfo) where T : new()
        {
            if (!string.IsNullOrEmpty(jsonData))
            {
                return JsonSerializer.Deserialize(jsonData, typeInfo);
            }

            return new T();
        }

        // the only save assertion utility that will persist data of a new user/account and saves repository storage,
        // so nothing has to be done outside this method, otherwise data will be lost.
        private void Save(Action<LocalRecentFiles> modify)
        {
            // The repository passes its stored settings for the account into the callback. The
            // list is rebuilt from that JSON, modified and serialized back into the same object,
            // so each change applies on top of the current stored state rather than on a copy read
            // earlier.
            repository.SaveLocalRecentData(Account, (RecentSettings oldData) =>
            {
                LocalRecentFiles localRecentFiles = GetLocalRecentFiles(oldData.JsonData);
                modify.Invoke(localRecentFiles);
                var freshJsonData = JsonSerializer.Serialize(localRecentFiles, RecentFilesJsonContext.Default.LocalRecentFiles);
                oldData.JsonData = freshJsonData;
            });
        }

        /// <summary>
        /// Same parsing as GetLocalRecentFiles, but it works on JSON handed over by the repository
        /// instead of reading it.
        /// </summary>
        private LocalRecentFiles GetLocalRecentFiles(string jsonData)
        {
            LocalRecentFiles localRecentFiles = !string.IsNullOrEmpty(jsonData) ?
                    JsonSerializer.Deserialize(jsonData, RecentFilesJsonContext.Default.LocalRecentFiles) :
                    new LocalRecentFiles();
            return localRecentFiles;
        }

        /// <summary>
        /// The comparison is between nullable longs. For example, stored 5 and server 5 means no
        /// save and false, while server 7 replaces the cache with the first page of up to 10
        /// favorites. A null stamp from the caller differs from any non-null server stamp.
        /// </summary>
        private async Task<bool> SyncFavorites(long? favoriteLastUpdate, CancellationToken ct)
        {
            bool changed = false;

            ChangedListPager<FavoriteFileResult> favoritesData = await FetchFavoritesFiles(
                Cursor, FavoritesChunkSize, favoriteLastUpdate, ct);
            if (favoriteLastUpdate != favoritesData.Changed)
            {
                // The last changed value is different, so we need to refresh the favorites
                CloudFavoriteFiles cloudFavoriteFiles = new CloudFavoriteFiles
                {
                    Changed = favoritesData.Changed,
                    Cursor = favoritesData.Cursor,
                    Files = favoritesData.Items?.Select(favorite => favorite.ToCloudFavoriteFile()).ToList()
                };
                SaveFavorites(cloudFavoriteFiles);
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// The JSON is built outside the callback, which only replaces the stored text wholesale.
        /// </summary>
        private void SaveFavorites(CloudFavoriteFiles favorites)
        {
            var newFavoritesJson = JsonSerializer.Serialize(favorites, RecentFilesJsonContext.Default.CloudFavoriteFiles);
            repository.SaveCloudFavoriteData(Account, (favoriteData) =>
            {
                favoriteData.JsonData = newFavoritesJson;
            });
        }

        /// <summary>
        /// Works like SyncFavorites but for recents, with pages of up to 30 and the filter's
        /// category.
        /// </summary>
        private async Task<bool> SyncRecents(long? recentLastUpdate, CancellationToken ct)
        {
            bool changed = false;

            ChangedListPager<RecentFileResult> recentsData = await FetchRecentFiles(
                Cursor, RecentChunkSize, recentLastUpdate, ct);

            if (recentLastUpdate != recentsData.Changed)
            {
                // The last changed value is different, so we need to refresh the recents
                CloudRecentFiles cloudRecentFiles = new CloudRecentFiles
                {
                    Changed = recentsData.Changed,
                    Cursor = recentsData.Cursor,
                    Files = recentsData.Items?.Select(
                        recent => recent.ToCloudRecentFile()).ToList()
                };
                SaveRecents(cloudRecentFiles);
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Overwrites the cached cloud recents for the account with the given list.
        /// </summary>
        private void SaveRecents(CloudRecentFiles recents)
        {
            var cloudRecentJson = JsonSerializer.Serialize(recents, RecentFilesJsonContext.Default.CloudRecentFiles);
            repository.SaveCloudRecentData(Account, (recentData) =>
            {
                recentData.JsonData = cloudRecentJson;
            });
        }

        /// <summary>
        /// Returns an empty CloudFavoriteFiles when nothing is cached.
        /// </summary>
        private CloudFavoriteFiles GetFavorites()
        {
            return GetOrDefault(repository.GetCloudFavoriteData(Account), RecentFilesJsonContext.Default.CloudFavoriteFiles);
        }

        /// <summary>
        /// Returns the same fileId it was given once the server call has completed.
        /// </summary>
        private async Task<FileId> MakeFavorite(FileId fileId, bool favorite, CancellationToken ct)
        {
            await msConnectService.Api.MakeFavorite(User.Account,
                User.Token, fileId, favorite, ct);
            return fileId;
        }

        /// <summary>
        /// Matches on key only, not on account. The recents are saved even when no entry matched.
        /// </summary>
        private void UpdateCloudRecents(FileId fileId, bool favorite)
        {
            CloudRecentFiles recents = GetOrDefault(repository.GetCloudRecentData(Account), RecentFilesJsonContext.Default.CloudRecentFiles);
            CloudRecentFile existing = recents.Files.FirstOrDefault(rf => rf.File.Key == fileId.Key);
            if (existing != null)
            {
                existing.Favorite = favorite;
            }

            SaveRecents(recents);
        }
    }
}
