/*
 * Extends the supported-extensions contract with a category label for filtering recent files.
 */
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.RecentFiles.DataFilters
{
    public interface IRecentFileFilter : ISupportedExtensions
    {
        string Category { get; }
    }
}
