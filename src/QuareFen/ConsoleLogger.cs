/*
 * Writes the message and the exception's text, joined without a separator, to standard error.
 */
using System;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen;

public class ConsoleLogger : ILogger
{
    public void LogError(string message, Exception exception)
    {
        Console.Error.WriteLine(message + exception);
    }
}
