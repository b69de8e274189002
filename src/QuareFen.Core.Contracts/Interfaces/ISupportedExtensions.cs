/*
 * Exposes the file extensions that may be opened, as a sequence.
 */
using System.Collections.Generic;

namespace QuareFen.Core.Contracts.Interfaces;

public interface ISupportedExtensions
{
    IEnumerable<string> FileOpenExtensions { get; }
}
