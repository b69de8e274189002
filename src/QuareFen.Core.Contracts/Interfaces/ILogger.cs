/*
 * Reports an error message together with the exception that caused it.
 */
using System;

namespace QuareFen.Core.Contracts.Interfaces;

public interface ILogger
{
    void LogError(string message, Exception exception);
}
