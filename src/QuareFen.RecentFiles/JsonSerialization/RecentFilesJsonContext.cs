using System.Text.Json.Serialization;

namespace QuareFen.RecentFiles.JsonSerialization
{
    [JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
    [JsonSerializable(typeof(global::QuareFen.RecentFiles.JsonSerialization.LocalRecentFiles))]
    [JsonSerializable(typeof(global::QuareFen.RecentFiles.JsonSerialization.CloudRecentFiles))]
    [JsonSerializable(typeof(global::QuareFen.RecentFiles.JsonSerialization.CloudFavoriteFiles))]
    internal sealed partial class RecentFilesJsonContext : JsonSerializerContext
    {
    }
}
