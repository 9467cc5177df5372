using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using MPO_Editor.Model.IO.JPS;
using Xunit;

namespace StereoImageEditor.Tests.IO
{
    public class StereoJpegImageExportTests
    {
        [Theory]
        [InlineData(true, 20)]
        [InlineData(false, 28)]
        public void StereoLayoutIsOneWholeApp3Segment(bool doubleImage, int size)
        {
            // The constructor needs decoded bitmaps (WPF): start from an uninitialised exporter
            // that holds only the JPS representation the layout is written into.
            var export = (StereoJpegImageExport)RuntimeHelpers.GetUninitializedObject(typeof(StereoJpegImageExport));
            var jps = new StereoJpegImage("pair.jps");
            typeof(StereoJpegImageExport).GetField("_jpsRepresentation", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(export, jps);

            typeof(StereoJpegImageExport).GetMethod("WriteStereoLayout", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(export, new object[] { doubleImage });

            var app3 = jps.APP3Segment;
            Assert.Equal(size, app3.Length);
            Assert.Equal(new byte[] { 0xFF, 0xE3 }, app3.Take(2));
            Assert.Equal(size - 2, app3[2] << 8 | app3[3]);
            Assert.Equal("_JPSJPS_", Encoding.ASCII.GetString(app3, 4, 8));
            // The descriptor block (its length, then the side-by-side stereo descriptor) and
            // after it the empty comment block.
            var descriptorLength = app3[12] << 8 | app3[13];
            Assert.Equal(new byte[] { 0, 0, 2, 1 }, app3.Skip(14).Take(4));
            Assert.Equal(size, 14 + descriptorLength + 2);
            Assert.Equal(new byte[] { 0, 0 }, app3.Skip(size - 2));
        }
    }
}
