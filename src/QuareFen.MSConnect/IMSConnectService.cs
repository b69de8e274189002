/*
 * Hands out the cloud client that recent-files code calls.
 */
using OfficeSuite.MSConnect;

namespace QuareFen.MSConnect;

public interface IMSConnectService
{
    MSConnectApi Api { get; }
}
