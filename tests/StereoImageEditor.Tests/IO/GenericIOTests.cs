using MPO_Editor.Model.IO;
using Xunit;

namespace StereoImageEditor.Tests.IO
{
    public class GenericIOTests
    {
        [Theory]
        [InlineData(@"C:\pics\pic_left", @"C:\pics\pic")]
        [InlineData("pic_right", "pic")]
        [InlineData("pic.mpo", "pic")]
        [InlineData("pic.jps", "pic")]
        public void NormalizeImgNameStripsTheEyePostfixOrExtension(string name, string expected)
        {
            Assert.Equal(expected, GenericIO.NormalizeImgName(name));
        }
    }
}
