/*
 * JSON shape of one cloud recent entry: owner name, a numeric date, the file and a favorite flag,
 * filled by ToCloudRecentFile.
 */
using System;
using System.Text.Json.Serialization;

namespace QuareFen.RecentFiles.JsonSerialization;

[Serializable]
public class CloudRecentFile
{
    [JsonPropertyName("ownerName")]
    public string OwnerName { get; set; }

    [JsonPropertyName("date")]
    public long Date { get; set; }

    [JsonPropertyName("file")]
    public CloudFile File { get; set; }

    [JsonPropertyName("favorite")]
    public bool Favorite { get; set; }
}
