/*
 * Wraps a given MSConnectApi instance and hands it out unchanged.
 */
using OfficeSuite.MSConnect;

namespace QuareFen.MSConnect;

public class MSConnectService : IMSConnectService
{
    public MSConnectService(MSConnectApi api)
    {
        Api = api;
    }

    public MSConnectApi Api { get; }
}
