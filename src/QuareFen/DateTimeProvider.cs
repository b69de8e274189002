/*
 * Real clock: reads the system's current UTC time on every access.
 */
using System;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen;

public class DateTimeProvider : IDateTimeProvider
{
    public DateTime UtcNow => DateTime.UtcNow;
}
