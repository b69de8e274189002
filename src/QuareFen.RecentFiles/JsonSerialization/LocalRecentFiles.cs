/*
 * JSON container for the local and shared recent lists, keyed "files" and "sharedFiles".
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace QuareFen.RecentFiles.JsonSerialization;

[Serializable]
public class LocalRecentFiles
{
    /// <summary>
    /// Both lists start empty, so they stay non-null when the JSON leaves them out.
    /// </summary>
    public LocalRecentFiles()
    {
        Files = [];
        SharedFiles = [];
    }

    [JsonPropertyName("files")]
    public List<LocalRecentFile> Files { get; set; }

    [JsonPropertyName("sharedFiles")]
    public List<LocalSharedFile> SharedFiles { get; set; }
}
