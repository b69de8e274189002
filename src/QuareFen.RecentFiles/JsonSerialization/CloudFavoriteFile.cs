/*
 * JSON shape of one stored cloud favorite: its creation time as a long, the owner's name and the
 * file.
 */
using System;
using System.Text.Json.Serialization;

namespace QuareFen.RecentFiles.JsonSerialization;

[Serializable]
public class CloudFavoriteFile
{
    [JsonPropertyName("created")]
    public long Created { get; set; }

    [JsonPropertyName("ownerName")]
    public string OwnerName { get; set; }

    [JsonPropertyName("file")]
    public CloudFile File { get; set; }
}
