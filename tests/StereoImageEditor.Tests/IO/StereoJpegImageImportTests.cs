using System;
using System.IO;
using MPO_Editor.Model.IO.JPS;
using Xunit;

namespace StereoImageEditor.Tests.IO
{
    public class StereoJpegImageImportTests
    {
        [Fact]
        public void MissingStereoJpegIsInvalid()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jps");

            Assert.Throws<InvalidOperationException>(() => new StereoJpegImageImport(path).LoadJPS(false));
            Assert.Null(new StereoJpegImageImport(path).TryLoadJPS());
        }
    }
}
