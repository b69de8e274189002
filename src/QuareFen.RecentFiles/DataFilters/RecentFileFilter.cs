/*
 * Pairs a category with a set of file extensions that only grows and holds no duplicates.
 * FileOpenExtensions reads that set directly.
 */
using System;
using System.Collections.Generic;
using QuareFen.Core.Contracts.Interfaces;
namespace QuareFen.RecentFiles.DataFilters
{
    public class RecentFileFilter : IRecentFileFilter
    {
        private HashSet<string> _supportedExtensions;
        /// <summary>
        /// Leaves Category null; neither constructor checks the value.
        /// </summary>
        public RecentFileFilter() : this (null)
        {
        }
        
        public RecentFileFilter(string category)
        {
            Category = category;
            _supportedExtensions = new HashSet<string>();
        }

        public string Category { get; }

        /// <summary>
        /// Returns the live set, so extensions added later appear in any enumeration started
        /// afterwards.
        /// </summary>
        public IEnumerable<string> FileOpenExtensions => _supportedExtensions;

        /// <summary>
        /// A null sequence throws before anything is added. Repeated extensions are ignored, and
        /// the default comparer is case-sensitive, so ".txt" and ".TXT" are both kept.
        /// </summary>
        public void AddSupportedExtensions(IEnumerable<string> supportedExtensions)
        {
            if (supportedExtensions == null)
            {
                throw new ArgumentNullException(nameof(supportedExtensions));
            }

            foreach (var extension in supportedExtensions)
            {
                _supportedExtensions.Add(extension);
            }
        }
    }
}
