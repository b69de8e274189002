using System.Text.Json.Serialization;

namespace QuareFen.RecentFiles.JsonSerialization
{
    [JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
    [JsonSerializable(typeof(global::QuareFen.RecentFiles.LocalRecentFiles))]
    [JsonSerializable(typeof(global::QuareFen.RecentFiles.CloudRecentFiles))]
    [JsonSerializable(typeof(global::QuareFen.RecentFiles.CloudFavoriteFiles))]
    internal sealed partial class RecentFilesJsonContext : JsonSerializerContext
    {
    }
}
