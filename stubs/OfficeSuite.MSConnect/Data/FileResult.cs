// Stand-in for the MSConnect cloud service and its client library, which can't be had here.
namespace OfficeSuite.MSConnect.Data;

public class FileResult
{
    public string Account { get; set; }

    public string Key { get; set; }

    public string Name { get; set; }

    public FileId Parent { get; set; }

    public bool PubliclyShared { get; set; }

    public ShareAccessDetails ShareAccessDetails { get; set; }

    public ShareInformation ShareInformation { get; set; }
}
