/*
 * Maps the JSON boolean "isShared" onto IsShared, which stays false when the key is absent.
 */
using System;
using System.Text.Json.Serialization;

namespace QuareFen.RecentFiles.JsonSerialization
{
    [Serializable]
    public class ShareInfo
    {
        [JsonPropertyName("isShared")]
        public bool IsShared { get; set; }
    }
}
