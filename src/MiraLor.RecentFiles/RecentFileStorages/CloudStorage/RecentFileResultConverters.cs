/*
 * Extension methods turn the service's favorite, recent and file results into the
 * JSON-serializable cloud types. Favorite and recent entries both hand their file part to
 * ToCloudFile, which copies the file fields and turns the parent chain into a chain of
 * CloudRecentId objects through the recursive GetParent.
 */
using QuareFen.RecentFiles.JsonSerialization;
using OfficeSuite.MSConnect.Data;

namespace MiraLor.RecentFiles.RecentFileStorages.CloudStorage;

public static class RecentFileResultConverters
{
    public static CloudFavoriteFile ToCloudFavoriteFile(this FavoriteFileResult favoriteFile)
    {
        return new CloudFavoriteFile { Created = favoriteFile.Created, OwnerName = favoriteFile.Owner?.Name, File = ToCloudFile(favoriteFile.FileResult) };
    }

    public static CloudRecentFile ToCloudRecentFile(this RecentFileResult recentFile)
    {
        // Favorite is set from whether recentFile.Favorite has a value at all, not from what that
        // value is.
        return new CloudRecentFile { OwnerName = recentFile.Owner?.Name, File = ToCloudFile(recentFile.Result), Date = recentFile.Date, Favorite = recentFile.Favorite.HasValue };
    }

    public static CloudFile ToCloudFile(this FileResult fileResult)
    {
        return new CloudFile
        {
            Account = fileResult.Account,
            Key = fileResult.Key,
            Name = fileResult.Name,
            Access = fileResult.ShareAccessDetails.Access,
            PubliclyShared = fileResult.PubliclyShared,
            ShareInfo = new ShareInfo { IsShared = fileResult.ShareInformation?.IsShared ?? false },
            Parent = GetParent(fileResult.Parent)
        };
    }

    private static CloudRecentId GetParent(FileId parent)
    {
        if (parent is null)
        {
            // A null parent ends the recursion, so the top of the chain has Parent null.
            return null;
        }

        // Example: a parent A whose parent is B, whose parent is null, becomes {Name A, Parent
        // {Name B, Parent null}}.
        return new CloudRecentId { Name = parent.Name, Parent = GetParent(parent.Parent) };
    }
}
