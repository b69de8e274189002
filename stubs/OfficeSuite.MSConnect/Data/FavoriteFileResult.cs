// Stand-in for the MSConnect cloud service and its client library, which can't be had here.
namespace OfficeSuite.MSConnect.Data;

public class FavoriteFileResult
{
    public FileResult FileResult { get; set; }

    public Owner Owner { get; set; }

    public long Created { get; set; }
}
