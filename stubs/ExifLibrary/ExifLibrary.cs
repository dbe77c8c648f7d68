// Stand-in for the ExifLibrary image metadata library, written from its one caller
// (TransferWindow.ResizeImage): it reads a JPEG's APP1 metadata segments (EXIF, XMP) and writes
// them into another JPEG, so a resized copy keeps the original's metadata.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ExifLibrary
{
    /// <summary>One APP1 metadata block of a JPEG, marker and length included.</summary>
    public class ExifProperty
    {
        internal readonly byte[] Segment;

        internal ExifProperty(byte[] segment)
        {
            Segment = segment;
        }

        /// <summary>The block's identifier, e.g. "Exif"; a file holds at most one block per identifier.</summary>
        internal string Name
        {
            get
            {
                int end = Array.IndexOf(Segment, (byte)0, 4);
                return Encoding.ASCII.GetString(Segment, 4, (end < 0 ? Segment.Length : end) - 4);
            }
        }
    }

    public class ExifPropertyCollection
    {
        private readonly List<ExifProperty> properties = new List<ExifProperty>();

        public IEnumerable<ExifProperty> Values
        {
            get { return properties; }
        }

        /// <summary>Adds the property, replacing one of the same kind.</summary>
        public void Add(ExifProperty property)
        {
            properties.RemoveAll(p => p.Name == property.Name);
            properties.Add(property);
        }
    }

    /// <summary>A JPEG file split into its header segments, its metadata and the rest.</summary>
    public class ImageFile
    {
        private const byte APP0 = 0xE0, APP1 = 0xE1, SOS = 0xDA;

        private readonly List<byte[]> jfif = new List<byte[]>();
        private readonly List<byte[]> segments = new List<byte[]>();
        private byte[] scan;

        public ExifPropertyCollection Properties { get; } = new ExifPropertyCollection();

        /// <summary>Reads a JPEG file; throws InvalidDataException for anything else.</summary>
        public static ImageFile FromFile(string filename)
        {
            byte[] data = File.ReadAllBytes(filename);
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
            {
                throw new InvalidDataException("Not a JPEG file: " + filename);
            }
            ImageFile image = new ImageFile();
            int pos = 2;
            while (true)
            {
                if (pos + 4 > data.Length || data[pos] != 0xFF)
                {
                    throw new InvalidDataException("Not a JPEG file: " + filename);
                }
                byte marker = data[pos + 1];
                if (marker == SOS)
                {
                    image.scan = new byte[data.Length - pos];
                    Array.Copy(data, pos, image.scan, 0, image.scan.Length);
                    return image;
                }
                int length = 2 + (data[pos + 2] << 8 | data[pos + 3]);
                if (pos + length > data.Length)
                {
                    throw new InvalidDataException("Not a JPEG file: " + filename);
                }
                byte[] segment = new byte[length];
                Array.Copy(data, pos, segment, 0, length);
                if (marker == APP1)
                {
                    image.Properties.Add(new ExifProperty(segment));
                }
                else
                {
                    (marker == APP0 ? image.jfif : image.segments).Add(segment);
                }
                pos += length;
            }
        }

        /// <summary>Writes the JPEG with its metadata after the JFIF header, where readers look for it.</summary>
        public void Save(string filename)
        {
            using (FileStream file = File.Create(filename))
            {
                file.WriteByte(0xFF);
                file.WriteByte(0xD8);
                foreach (byte[] segment in jfif)
                {
                    file.Write(segment, 0, segment.Length);
                }
                foreach (ExifProperty property in Properties.Values)
                {
                    file.Write(property.Segment, 0, property.Segment.Length);
                }
                foreach (byte[] segment in segments)
                {
                    file.Write(segment, 0, segment.Length);
                }
                file.Write(scan, 0, scan.Length);
            }
        }
    }
}
