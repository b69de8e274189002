// Stand-in for the MSConnect cloud service and its client library, which can't be had here.
namespace OfficeSuite.MSConnect.Data;

public class RecentFileResult
{
    public FileResult Result { get; set; }

    public Owner Owner { get; set; }

    public long Date { get; set; }

    public long? Favorite { get; set; }
}
