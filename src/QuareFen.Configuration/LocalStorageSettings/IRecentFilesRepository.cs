/*
 * Contract for per-account storage of three JSON texts: local recents, cloud recents and cloud
 * favorites. Each text is read whole, and it is saved through a callback that edits the current
 * text.
 */
using System;

namespace QuareFen.Configuration.LocalStorageSettings;

public interface IRecentFilesRepository
{
    event EventHandler Changed;

    string GetLocalRecentData(string account);

    string GetCloudRecentData(string account);

    string GetCloudFavoriteData(string account);

    RecentData GetAllData(string account);

    void SaveLocalRecentData(string account, Action<RecentSettings> modify);

    void SaveCloudRecentData(string account, Action<RecentSettings> modify);

    void SaveCloudFavoriteData(string account, Action<RecentSettings> modify);
}
