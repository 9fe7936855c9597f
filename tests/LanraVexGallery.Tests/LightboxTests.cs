/*
 * Checks what each lightbox setting writes into the page and, for some, what a click does in a
 * real browser. The item lists are JSON arrays inside inline scripts, cut out with regular
 * expressions and parsed with JArray. The tests therefore depend on the exact script text around
 * them, such as "items : [...]," or the LanraVexSmb.init call. Browser.Run is used where the
 * overlay's content exists only after the page's script has run.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LanraVexGallery.Tests
{
    /// <summary>
    /// Lightbox output: tab 1 SMB-Lite (gallery 1), tab 7 PhotoSwipe and tab 6 Social Media Box (gallery 3: picture, video,
    /// YouTube, Vimeo, an embedded video without id, song), tab 8 a portal that disables sharing, tabs 11 and 12 lb3 and lb2.
    /// </summary>
    [Collection("Site")]
    public class LightboxTests
    {
        private static JArray LiteItems(Visitor page)
        {
            // The greedy .* runs to the last "]," on the same line, so the array must sit on one
            // line and be followed by a comma. With no match the captured text is empty and
            // JArray.Parse throws.
            return JArray.Parse(Regex.Match(page.Html, @"items : (\[.*\]),").Groups[1].Value);
        }

        [Fact]
        public void SmbLiteAndPhotoSwipeCarryOneItemPerMediaAndOpenOnClick()
        {
            JArray lite = LiteItems(new Visitor().Get("tabid=1"));
            // Unlike the grid, the item list carries all five media, not just the current page.
            Assert.Equal(new[] { "Red", "Green", "Blue", "Orange", "Purple" }, lite.Select(i => (string)i["title"]));
            Assert.Equal("/Portals/0/LanraVexGallery/red.jpg", (string)lite[0]["src"]);
            Assert.Equal("image", (string)lite[0]["type"]);

            var photoSwipe = new Visitor().Get("tabid=7");
            Assert.Contains("smbType : false", photoSwipe.Html);
            JArray items = LiteItems(photoSwipe);
            // Five items for the six media of gallery 3; there is no item with id 11.
            Assert.Equal(new[] { "7", "8", "9", "10", "12" }, items.Select(i => (string)i["id"]));
            Assert.Equal(new[] { "image", "video", "video", "video", "audio" }, items.Select(i => (string)i["type"]));
            Assert.Equal("dQw4w9WgXcQ", (string)items[2]["videoId"]);
            Assert.Equal(560, (int)items[2]["width"]);
            Assert.Equal(315, (int)items[2]["height"]);
            Assert.Equal("76979871", (string)items[3]["videoId"]);

            // Opens the item with data-id 9, records the overlay, then presses Next. This checks
            // that a YouTube embed is swapped for a Vimeo one and that a title containing
            // </script> arrives intact as overlay text.
            string opened = Browser.Run(Visitor.PageUrl("tabid=7"), "jQuery('a[data-id=9]').click(); var o = jQuery('#lvg-overlay');" +
                "var first = o.find('.lvg-media').html() + '|' + o.find('.lvg-title').text(); o.find('.lvg-next').click(); return first + '|' + o.find('.lvg-media').html() + '|' + o.find('.lvg-title').text();");
            Assert.Matches("src=\"https://www.youtube.com/embed/dQw4w9WgXcQ\".*\\|On YouTube\\|.*src=\"https://player.vimeo.com/video/76979871\".*\\|On Vimeo: the </script> tag$", opened);
        }

        [Fact]
        public void SocialMediaBoxCarriesRatingUploaderDateAndDownloadsOnlyForDownloadRoles()
        {
            var page = new Visitor().Get("tabid=6");
            Assert.Contains("var smbData60 = {", page.Html);
            // The items are the third argument of LanraVexSmb.init, after smbData60 and an options
            // object that has no nested braces.
            JArray items = JArray.Parse(Regex.Match(page.Html, @"LanraVexSmb\.init\(smbData60, \{[^}]*\}, (\[.*\])\); \}\);</script>").Groups[1].Value);
            Assert.Equal(6, items.Count);
            Assert.Equal("5.0", (string)items[0]["ratingValue"]);
            // Checked as raw text to pin the exact property order and values the script writes.
            Assert.Contains("\"mediaID\":7,\"userIDUploader\":2,\"mediaPosition\":0,", page.Html);
            Assert.Contains("\"DateUploaded\":\"2026-03-01T10:00:00\"", page.Html);
            Assert.Equal("dQw4w9WgXcQ", (string)items[2]["itemResource"]);
            Assert.DoesNotContain("downloadUrl", page.Html);
            string members = new Visitor("alice").Get("tabid=6").Html;
            Assert.Contains("\"downloadUrl\":\"/DesktopModules/LanraVexGallery/Controls/getmdia.ashx?fp=", members);
            items = JArray.Parse(Regex.Match(members, @"LanraVexSmb\.init\(smbData60, \{[^}]*\}, (\[.*\])\); \}\);</script>").Groups[1].Value);
            // For the signed-in user only the first item, the picture, gets a download URL; the
            // video, embeds and song do not.
            Assert.Equal(new[] { true, false, false, false, false, false }, items.Select(i => i["downloadUrl"] != null));
            // The song item has no videoType property at all.
            Assert.Null(items[5]["videoType"]);

            string opened = Browser.Run(Visitor.PageUrl("tabid=6"), "jQuery('a[data-id=7]').click(); var o = jQuery('#lvg-overlay');" +
                "return o.find('.lvg-media').html() + '|' + o.find('.lvg-title').text() + '|' + o.find('.lvg-rating').text();");
            Assert.Equal("<img class=\"lvg-image\" src=\"/Portals/0/LanraVexGallery/navy.jpg\" alt=\"\">|Harbour|\u2605 5.0", opened);
        }

        [Fact]
        public void StyleSheetsAndScriptsOfTheSelectionAreRegisteredOnce()
        {
            string plain = new Visitor().Get("tabid=1").Html;
            // Assert.Single shows that the shared stylesheet and script are registered once, not
            // once per control that needs them.
            Assert.Single(Regex.Matches(plain, "href=\"/DesktopModules/LanraVexGallery/css/styles.css\""));
            Assert.Single(Regex.Matches(plain, "src=\"/DesktopModules/LanraVexGallery/Scripts/jScript.js\""));
            Assert.Contains("href=\"/DesktopModules/LanraVexGallery/themes/default.css\"", plain);
            Assert.DoesNotContain("flowplayer", plain);
            Assert.DoesNotContain("bootstrap.css", plain);

            string mixedMedia = new Visitor().Get("tabid=7").Html;
            Assert.Contains("href=\"/DesktopModules/LanraVexGallery/css/flowplayer-5.4.0.css\"", mixedMedia);
            Assert.Contains("href=\"/DesktopModules/LanraVexGallery/css/audioplayer.css\"", mixedMedia);

            string lb3 = new Visitor().Get("tabid=11").Html;
            Assert.Contains("src=\"/DesktopModules/LanraVexGallery/Scripts/lightcase/lightcase.js\"", lb3);
            Assert.Contains("src=\"/DesktopModules/LanraVexGallery/Scripts/powertip/jquery.powertip.min.js\"", lb3);
            Assert.Contains("src=\"/DesktopModules/LanraVexGallery/Scripts/nivo-slider/jquery.nivo.slider.pack.js\"", lb3);
            Assert.Single(Regex.Matches(lb3, "src=\"/DesktopModules/LanraVexGallery/Scripts/jScript.js\""));

            string lb2 = new Visitor().Get("tabid=12").Html;
            // The dot and ? are escaped in the pattern, and the versioned fancybox script must
            // appear exactly once.
            Assert.Single(Regex.Matches(lb2, "src=\"/DesktopModules/LanraVexGallery/Scripts/fancybox/jquery.fancybox.js\\?v=2.1.4\""));
            Assert.Contains("src=\"/DesktopModules/LanraVexGallery/Scripts/audioplayer/audiojs/audio.js\"", lb2);
            Assert.DoesNotContain("lightcase", lb2);
        }

        [Fact]
        public void ShareLinksLeadBackToTheMediaUnlessThePortalDisablesThem()
        {
            // x%3Cy=1 decodes to a key containing '<'. The share links leave that pair out but
            // keep foo=bar, and each link adds its own imageID and the module id.
            var page = new Visitor().Get("tabid=1&foo=bar&x%3Cy=1");
            string[] twitter = page.Hrefs("ng-share-twitter");
            Assert.Equal(2, twitter.Length);
            Assert.Contains("foo=bar&imageID=1&moduleid=10", twitter[0]);
            Assert.Contains("imageID=2&moduleid=10", twitter[1]);
            Assert.DoesNotContain("x<y", twitter[0]);
            // The Facebook link carries the page URL encoded, so = and & appear as %3d and %26.
            Assert.Single(page.Hrefs("ng-share-facebook").Where(h => h.Contains("imageID%3d1%26moduleid%3d10")));
            Assert.Empty(page.Hrefs("ng-share-googleplus"));
            Assert.Contains("showTwitterLikeButton : true", page.Html);

            // The portal of tab 8 turns off both the share links and the like buttons.
            var disabled = new Visitor().Get("tabid=8");
            Assert.Equal(new[] { "Blue sea" }, disabled.Texts("ng-media-title"));
            Assert.Empty(disabled.Hrefs("ng-share-twitter"));
            Assert.Contains("showTwitterLikeButton : false", disabled.Html);
            Assert.Contains("showFacbookLikeButton : false", disabled.Html);
        }

        [Fact]
        public void DownloadLinksAreEncryptedPerFile()
        {
            var page = new Visitor("alice").Get("tabid=1");
            string[] links = page.Hrefs("ng-download");
            Assert.Equal(2, links.Length);
            Assert.All(links, l => Assert.StartsWith("/DesktopModules/LanraVexGallery/Controls/getmdia.ashx?fp=", l));
            // Each file gets its own fp value, and the plain file name does not appear in it.
            Assert.NotEqual(links[0], links[1]);
            Assert.DoesNotContain("red.jpg", links[0]);
        }
    }
}
