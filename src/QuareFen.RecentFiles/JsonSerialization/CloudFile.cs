/*
 * JSON shape of a cloud file: the owning account and its key, the name, the access level, whether
 * it is publicly shared, its sharing details and a chain of parent folders built from
 * CloudRecentId.
 */
using System;
using System.Text.Json.Serialization;

namespace QuareFen.RecentFiles.JsonSerialization;

[Serializable]
public class CloudFile
{
    [JsonPropertyName("account")]
    public string Account { get; set; }

    [JsonPropertyName("key")]
    public string Key { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("access")]
    public string Access { get; set; }

    [JsonPropertyName("publiclyShared")]
    public bool PubliclyShared { get; set; }

    [JsonPropertyName("shareInfo")]
    public ShareInfo ShareInfo { get; set; }

    [JsonPropertyName("parent")]
    public CloudRecentId Parent { get; set; }
}
