// Stand-in for the MSConnect cloud service and its client library, which can't be had here.
using System.Collections.Generic;

namespace OfficeSuite.MSConnect.Data;

public class ChangedListPager<T>
{
    public long Changed { get; set; }

    public string Cursor { get; set; }

    public List<T> Items { get; set; }
}
