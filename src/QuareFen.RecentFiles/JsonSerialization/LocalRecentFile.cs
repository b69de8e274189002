/*
 * JSON shape of one local recent: its path, its last open time in UTC, and whether it is pinned.
 */
using System;
using System.Text.Json.Serialization;

namespace QuareFen.RecentFiles.JsonSerialization;

[Serializable]
public class LocalRecentFile
{
    [JsonPropertyName("filePath")]
    public string FilePath { get; set; }

    [JsonPropertyName("accessDateUtc")]
    public DateTime AccessDateUtc { get; set; }

    [JsonPropertyName("isFavorite")]
    public bool IsFavorite { get; set; }
}
