// Stand-in for the MSConnect cloud service and its client library, which can't be had here.
namespace OfficeSuite.MSConnect.Data;

public class ListOptions
{
    public string Cursor { get; set; }

    public int Size { get; set; }
}
