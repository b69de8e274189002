/*
 * Groups the local recent files, cloud recent files and cloud favorite files into one object whose
 * three references can't be replaced after construction.
 */
using QuareFen.RecentFiles.JsonSerialization;

namespace MiraLor.RecentFiles.ViewModels;

public class RecentFilesData
{
    /// <summary>
    /// Each argument is stored as given, with no checks, so a null passed here is returned by its
    /// property.
    /// </summary>
    public RecentFilesData(LocalRecentFiles localRecentFiles, CloudRecentFiles cloudRecentFiles,
        CloudFavoriteFiles cloudFavoriteFiles)
    {
        LocalRecentFiles = localRecentFiles;
        CloudRecentFiles = cloudRecentFiles;
        CloudFavoriteFiles = cloudFavoriteFiles;
    }

    public LocalRecentFiles LocalRecentFiles { get; }

    public CloudRecentFiles CloudRecentFiles {get;}
    public CloudFavoriteFiles CloudFavoriteFiles {get;}
}
