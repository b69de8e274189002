/*
 * Declares a serializable type that holds no data.
 */
using System;

namespace QuareFen.RecentFiles.JsonSerialization;

[Serializable]
public class RecentFolder
{
}
