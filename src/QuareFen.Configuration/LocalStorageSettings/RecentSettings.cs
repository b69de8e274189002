/*
 * Mutable holder of one stored JSON text, handed to save callbacks.
 */
namespace QuareFen.Configuration.LocalStorageSettings;

public class RecentSettings
{
    public string JsonData { get; set; }
}
