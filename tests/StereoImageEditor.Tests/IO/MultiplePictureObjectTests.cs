/*
 * Writes a two-picture MPO file from hand-built segments and reads it back. Checks that the
 * importer refuses missing or malformed files and that GenericIO.FindAllJpegTags finds where the
 * pictures start. Byte helpers build the picture pieces, while Field and Parse reach the
 * importer's private state and parsing through reflection. Each test works in a temporary folder
 * that the constructor creates and Dispose deletes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using MPO_Editor.Model.IO;
using MPO_Editor.Model.IO.MPO;
using Xunit;

namespace StereoImageEditor.Tests.IO
{
    public class MultiplePictureObjectTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "mpo-tests-" + Guid.NewGuid().ToString("N"));

        public MultiplePictureObjectTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        // A picture as the exporter's splitter leaves it: SOI with the APP0 segment, and the data
        // from the first other marker to EOI.
        private static byte[] App1Segment(byte mark)
        {
            // Nine bytes: SOI (FF D8), then an APP0 marker (FF E0) with length 5, which covers its
            // two length bytes and three payload bytes.
            return new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x05, mark, 0x4A, 0x46 };
        }

        private static byte[] DataSegment(byte mark, int length)
        {
            // The first two bytes become a DQT marker and the last two EOI, so a length below 4
            // would make them overlap. The mark byte fills the rest.
            var data = Enumerable.Repeat(mark, length).ToArray();
            data[0] = 0xFF;
            data[1] = 0xDB;
            data[length - 2] = 0xFF;
            data[length - 1] = 0xD9;
            return data;
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void Parse(MultiplePictureObjectImport import)
        {
            try
            {
                typeof(MultiplePictureObjectImport).GetMethod("ParseMultiPicureFormat", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(import, null);
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps anything the parser throws in TargetInvocationException.
                // Rethrowing the inner exception lets Assert.Throws see the real type.
                throw e.InnerException;
            }
        }

        [Fact]
        public void ExportedFileIsReadBackByTheImporter()
        {
            // The constructor needs decoded bitmaps (WPF): start from an uninitialised exporter
            // that holds the segments its splitter would have cut.
            var path = Path.Combine(_folder, "pair.MPO");
            var mpo = new MultiplePictureObject(path)
            {
                FirstImageAPP1Segment = App1Segment(0x11), FirstImageDataSegment = DataSegment(0x21, 300),
                SecondImageAPP1Segment = App1Segment(0x12), SecondImageDataSegment = DataSegment(0x22, 200)
            };
            var export = (MultiplePictureObjectExport)RuntimeHelpers.GetUninitializedObject(typeof(MultiplePictureObjectExport));
            typeof(MultiplePictureObjectExport).GetField("_multiplePictureObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(export, mpo);
            // Both MP extensions are built before the encoder writes the file at path, which the
            // test then reads back.
            export.CreateFirstMPExtension();
            export.CreateSecondMPExtension();
            mpo.EncodeMultiplePictureObject();

            var file = File.ReadAllBytes(path);
            // The second picture starts at 9 + 192 + 300 + 24 = 525. That is after the first
            // picture's opening bytes, its 192-byte APP2 segment, its 300 data bytes and 24
            // further bytes.
            var secondStart = 9 + 192 + 300 + 24;
            // At offset 9 the APP2 segment has length 190 (192 with its marker), followed by the
            // MP format identifier and a little-endian TIFF header.
            Assert.Equal(new byte[] { 0xFF, 0xE2, 0x00, 190, 0x4D, 0x50, 0x46, 0x00, 0x49, 0x49, 0x2A, 0x00 }, file.Skip(9).Take(12));
            Assert.Equal(new byte[] { 0xFF, 0xE2, 0x00, 126 }, file.Skip(secondStart + 9).Take(4));
            // MP entries (CIPA DC-007): sizes from SOI to EOI, the second offset counted from the
            // first picture's endian field.
            var entries = 9 + 8 + 50;
            // Entries start 50 bytes past the endian field at 9 + 8 = 17. The first entry has size
            // 501 and offset 0. The second has size 337, and its offset 508 plus 17 gives 525.
            Assert.Equal(9 + 192 + 300, BitConverter.ToInt32(file, entries + 4));
            Assert.Equal(0, BitConverter.ToInt32(file, entries + 8));
            Assert.Equal(9 + 128 + 200, BitConverter.ToInt32(file, entries + 20));
            Assert.Equal(secondStart, 9 + 8 + BitConverter.ToInt32(file, entries + 24));
            Assert.Equal(file.Length, secondStart + 9 + 128 + 200);
            // The loader that the importer falls back to finds both pictures.
            Assert.Equal(new[] { 0, secondStart }, GenericIO.FindAllJpegTags(file));

            var import = new MultiplePictureObjectImport(path);
            Parse(import);
            var read = Field<MultiplePictureObject>(import, "_multiplePictureObject");
            Assert.Equal(DataSegment(0x21, 300), read.FirstImageDataSegment.Take(300));
            Assert.Equal(DataSegment(0x22, 200), read.SecondImageDataSegment.Take(200));
        }

        [Fact]
        public void MissingOrCorruptFilesAreRefused()
        {
            // A missing file is refused by the constructor itself, before any parsing.
            Assert.Throws<InvalidOperationException>(() => new MultiplePictureObjectImport(Path.Combine(_folder, "missing.mpo")));

            // A plain JPEG has no MP extension.
            var plain = Path.Combine(_folder, "plain.mpo");
            File.WriteAllBytes(plain, App1Segment(1).Concat(DataSegment(2, 100)).ToArray());
            Assert.Throws<InvalidOperationException>(() => Parse(new MultiplePictureObjectImport(plain)));

            // An MP extension whose first picture is larger than the file.
            var cut = Path.Combine(_folder, "cut.mpo");
            var header = new byte[] { 0xFF, 0xE2, 0x00, 0x30, 0x4D, 0x50, 0x46, 0x00, 0x02, 0xB0 };
            var entry = new byte[40];
            entry[18] = 0xFF;
            entry[19] = 0x7F;
            File.WriteAllBytes(cut, App1Segment(1).Concat(header).Concat(entry).Concat(DataSegment(2, 100)).ToArray());
            Assert.Throws<InvalidOperationException>(() => Parse(new MultiplePictureObjectImport(cut)));
        }

        [Fact]
        public void FindAllJpegTagsSkipsTheExifThumbnail()
        {
            // Picture one carries an Exif thumbnail (SOI then DQT) inside its APP1 segment.
            var first = new byte[] { 0xFF, 0xD8, 0xFF, 0xE1, 0x00, 0x08, 0xFF, 0xD8, 0xFF, 0xDB, 0xFF, 0xD9 }.Concat(DataSegment(3, 50));
            var second = App1Segment(4).Concat(DataSegment(5, 40));
            var file = first.Concat(second).ToArray();

            // The APP1 length of 8 covers its two length bytes and the six thumbnail bytes. The
            // nested SOI at offset 6 therefore lies inside the segment and is not reported. The
            // first picture is 12 + 50 = 62 bytes long, which is where the second starts.
            Assert.Equal(new[] { 0, 62 }, GenericIO.FindAllJpegTags(file));
        }
    }
}
