// PENDING: minimal declarations, replaced by the working stand-in.
using System.Collections.Generic;
namespace ExifLibrary
{
    public class ExifProperty { }
    public class ExifPropertyCollection { public IEnumerable<ExifProperty> Values { get { return new ExifProperty[0]; } } public void Add(ExifProperty p) { } }
    public class ImageFile
    {
        public ExifPropertyCollection Properties { get; } = new ExifPropertyCollection();
        public static ImageFile FromFile(string f) { return new ImageFile(); }
        public void Save(string f) { }
    }
}
