using System.Text.Json.Serialization;

namespace QuareFen.RecentFiles.JsonSerialization
{
    [JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
    [JsonSerializable(typeof(LocalRecentFiles))]
    [JsonSerializable(typeof(CloudRecentFiles))]
    [JsonSerializable(typeof(CloudFavoriteFiles))]
    internal sealed partial class RecentFilesJsonContext : JsonSerializerContext
    {
    }
}
