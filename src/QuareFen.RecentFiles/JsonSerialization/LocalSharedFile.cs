/*
 * JSON shape of a file shared by another account and opened here. The owner's account and file key
 * are what pinning and removal look it up by. It also holds the file and owner names, the access
 * level, the last open time in UTC and the pin state.
 */
using System;
using System.Text.Json.Serialization;

namespace QuareFen.RecentFiles.JsonSerialization;

[Serializable]
public class LocalSharedFile
{
    [JsonPropertyName("account")]
    public string Account { get; set; }

    [JsonPropertyName("fileKey")]
    public string FileKey { get; set; }

    [JsonPropertyName("fileName")]
    public string FileName { get; set; }

    [JsonPropertyName("ownerName")]
    public string OwnerName { get; set; }

    [JsonPropertyName("access")]
    public string Access { get; set; }

    [JsonPropertyName("accessDateUtc")]
    public DateTime AccessDateUtc { get; set; }

    [JsonPropertyName("isFavorite")]
    public bool IsFavorite { get; set; }
}
