/*
 * Root JSON object holding the recent-folder array under the key "Folders".
 */
using System;
using System.Text.Json.Serialization;

namespace QuareFen.RecentFiles.JsonSerialization
{
    [Serializable]
    public class RecentFolderData 
    {
        [JsonPropertyName("Folders")]
        public RecentFolder[] Folders { get; set; }
    }
}
