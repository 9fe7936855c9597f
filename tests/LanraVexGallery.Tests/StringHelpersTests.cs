/*
 * Pins the string helpers used for media: reading video ids and sizes from YouTube, Vimeo and
 * Wistia URLs, and naming the service of an embed URL. It also covers spotting markup or script in
 * query keys and values, and escaping text for a JavaScript string literal.
 */
using LanraVex.Modules.LanraVexGallery;
using Xunit;

namespace LanraVexGallery.Tests
{
    public class StringHelpersTests
    {
        /// <summary>
        /// Width and height come from the URL's parameters or the iframe's attributes; when neither
        /// has them, 480 and 360 are returned. A URL without an id gives an empty id.
        /// </summary>
        [Theory]
        [InlineData("https://www.youtube.com/watch?v=dQw4w9WgXcQ&width=560&height=315", "dQw4w9WgXcQ", "560", "315")]
        [InlineData("https://youtu.be/dQw4w9WgXcQ", "dQw4w9WgXcQ", "480", "360")]
        [InlineData("<iframe width=\"640\" height=\"390\" src=\"https://www.youtube.com/embed/dQw4w9WgXcQ\"></iframe>", "dQw4w9WgXcQ", "640", "390")]
        [InlineData("https://www.youtube.com/channel", "", "480", "360")]
        public void YouTubeIdAndSizeFromItsUrlForms(string content, string id, string width, string height)
        {
            VideoIDSize code = StringHelpers.GetYouTubeCode(content);
            Assert.Equal(new[] { id, width, height }, new[] { code.videoID, code.videoWidth, code.videoHeight });
        }

        [Fact]
        public void VimeoAndWistiaIdsAndTheServiceOfAnEmbeddedUrl()
        {
            Assert.Equal("76979871", StringHelpers.GetVimeoCode("https://vimeo.com/76979871").videoID);
            Assert.Equal("76979871", StringHelpers.GetVimeoCode("https://player.vimeo.com/video/76979871").videoID);
            Assert.Equal("abc123xyz", StringHelpers.GetWistiaCode("https://fast.wistia.net/embed/iframe/abc123xyz").videoID);
            Assert.Equal("abc123xyz", StringHelpers.GetWistiaCode("https://home.wistia.com/medias/abc123xyz").videoID);
            Assert.Equal("vimeo", StringHelpers.GetEmbedVideoSource("https://vimeo.com/1"));
            // An unknown host gives an empty string, not null.
            Assert.Equal("", StringHelpers.GetEmbedVideoSource("https://example.org/no-video-here"));
            Assert.Equal("", StringHelpers.VideoIdFromUrl("", "https://example.org/no-video-here"));
        }

        [Fact]
        public void XssKeysAndValuesAreRecognized()
        {
            Assert.True(StringHelpers.IsXSSAttack("x<script>"));
            Assert.True(StringHelpers.IsXSSAttack("javascript:alert(1)"));
            Assert.True(StringHelpers.IsXSSAttack("a\" onmouseover=\"x"));
            Assert.False(StringHelpers.IsXSSAttack("tabid"));
            Assert.False(StringHelpers.IsXSSAttack("hello-world"));
            // Quotes get a backslash, and a newline becomes the two characters backslash and n.
            Assert.Equal("it\\'s \\\"a\\\"\\nline", StringHelpers.escapeJavaScriptString("it's \"a\"\nline"));
        }
    }
}
