/*
 * Carries an account's three stored JSON texts, read together in one call.
 */
namespace QuareFen.Configuration.LocalStorageSettings;

public class RecentData
{
    public string LocalRecents { get; set; }

    public string CloudRecents { get; set; }

    public string CloudFavorites { get; set; }
}
