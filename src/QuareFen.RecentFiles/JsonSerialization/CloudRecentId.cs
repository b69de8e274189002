/*
 * A folder name linked to its own parent, forming a chain upward.
 */
using System;
using System.Text.Json.Serialization;

namespace QuareFen.RecentFiles.JsonSerialization;

[Serializable]
public class CloudRecentId
{
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("parent")]
    public CloudRecentId Parent { get; set; }
}
