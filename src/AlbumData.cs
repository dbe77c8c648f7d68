using System.Collections.Generic;

namespace PhotoSync
{
    /// <summary>
    /// An album or PhotoKit collection on the phone. roll: 1 standard album, 0 newly created
    /// collection, 32768 new named album, -1 "create new album" entry, -2 "change album selection"
    /// entry. The combo boxes show the objects themselves, so ToString gives the name.
    /// </summary>
    public class AlbumData
    {
        public string id { get; set; }
        public string name { get; set; }
        public int roll { get; set; }
        public bool photokit { get; set; }
        public string type { get; set; }
        public string address { get; set; }

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>Sorts albums by name, ignoring case.</summary>
    public class AlbumDataComparer : IComparer<AlbumData>
    {
        public int Compare(AlbumData x, AlbumData y)
        {
            return string.Compare(x.name, y.name, System.StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
