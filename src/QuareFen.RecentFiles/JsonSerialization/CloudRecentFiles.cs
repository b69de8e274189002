/*
 * Stored list of cloud recents, together with the cloud's changed value and paging cursor. The
 * constructor starts Files empty, so a new object never begins with a null list.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace QuareFen.RecentFiles.JsonSerialization;

[Serializable]
public class CloudRecentFiles
{
    public CloudRecentFiles()
    {
        Files = [];
    }

    [JsonPropertyName("changed")]
    public long? Changed { get; set; }

    [JsonPropertyName("cursor")]
    public string Cursor { get; set; }

    [JsonPropertyName("files")]
    public List<CloudRecentFile> Files { get; set; }
}
