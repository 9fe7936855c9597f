/*
 * Checks the rendered gallery grid of the example page over plain HTTP. It covers what each tab
 * shows to anonymous and signed-in visitors, localized text, paging by postback and deep links.
 * Each test builds fresh Visitors, so no test depends on another's state. Postbacks chain on one
 * Visitor because each posts back the hidden fields of the page it last received.
 */
using System.Linq;
using Xunit;

namespace LanraVexGallery.Tests
{
    /// <summary>
    /// The gallery grid of the example page: tab 1 shows gallery 1 (five pictures, two a page), tab 2 is hidden,
    /// tab 3 integrates a blog, tab 9 has no settings file.
    /// </summary>
    [Collection("Site")]
    public class GalleryPageTests
    {
        [Fact]
        public void ModuleWithoutSettingsFileAsksToConfigure()
        {
            var page = new Visitor().Get("tabid=9");
            Assert.Contains("Please configure the gallery in the module's settings.", page.Html);
            // The grid's update panel is absent, so the message replaces the gallery rather than
            // sitting beside it.
            Assert.DoesNotContain("upTableGallery", page.Html);
        }

        [Fact]
        public void ConfiguredModuleShowsTheGalleryAndDownloadsOnlyForDownloadRoles()
        {
            var page = new Visitor().Get("tabid=1");
            Assert.Equal(new[] { "Colours" }, page.Texts("ng-gallery-title"));
            Assert.Equal(new[] { "Five colours" }, page.Texts("ng-gallery-description"));
            // Only two of the five titles appear because the page size is two; Texts returns
            // matches in document order.
            Assert.Equal(new[] { "Red", "Green" }, page.Texts("ng-media-title"));
            Assert.Equal(new[] { "A red picture", "A green picture" }, page.Texts("ng-media-description"));
            Assert.Contains("/Portals/0/LanraVexGallery-10/Lightbox/CacheData/1red.jpg", page.Html);
            // Download hrefs depend on the user cookie: none anonymously and none for the first
            // signed-in user, but one per shown media item, two here, for the second.
            Assert.Empty(page.Hrefs("ng-download"));
            Assert.Empty(new Visitor("bob").Get("tabid=1").Hrefs("ng-download"));
            Assert.Equal(2, new Visitor("alice").Get("tabid=1").Hrefs("ng-download").Length);
        }

        [Fact]
        public void GalleryOfARoleIsShownOnlyToThatRole()
        {
            // For the same gallery query, the anonymous visitor sees no media, while the signed-in
            // one sees the single picture.
            Assert.Empty(new Visitor().Get("tabid=1&ngGalleryId=2&ngModuleId=10").Texts("ng-media-title"));
            Assert.Equal(new[] { "Teal" }, new Visitor("alice").Get("tabid=1&ngGalleryId=2&ngModuleId=10").Texts("ng-media-title"));
        }

        [Fact]
        public void SecondLocaleShowsLocalizedTitlesAndFallsBackToTheDefaultOnes()
        {
            var page = new Visitor().Get("tabid=1&language=de-DE");
            Assert.Equal(new[] { "Farben" }, page.Texts("ng-gallery-title"));
            Assert.Equal(new[] { "Rot", "Grün" }, page.Texts("ng-media-title"));
            // The second picture has no German description, so the default text appears beside the
            // translated first one.
            Assert.Equal(new[] { "Ein rotes Bild", "A green picture" }, page.Texts("ng-media-description"));
        }

        [Fact]
        public void HiddenGalleryShowsItsMessage()
        {
            var page = new Visitor().Get("tabid=2");
            Assert.Contains("The gallery is hidden.", page.Html);
            Assert.Empty(page.Texts("ng-media-title"));
        }

        [Fact]
        public void NextPrevAndPagerMoveThroughThePages()
        {
            var page = new Visitor().Get("tabid=1");
            // Each PostBack continues from the page the previous one returned. With five pictures
            // two to a page, Next moves to page 2 and then to page 3, which holds the last picture
            // alone and renders the next button disabled.
            Assert.Equal(new[] { "Blue", "Orange" }, page.PostBack("ctl02$btnNext").Texts("ng-media-title"));
            // The current pager page is rendered as a span, not a link.
            Assert.Contains("<td><span>2</span></td>", page.Html);
            Assert.Equal(new[] { "Purple" }, page.PostBack("ctl02$btnNext").Texts("ng-media-title"));
            Assert.Contains("class=\"aspNetDisabled ng-next\"", page.Html);
            Assert.Equal(new[] { "Blue", "Orange" }, page.PostBack("ctl02$btnPrev").Texts("ng-media-title"));
            Assert.Contains("<td><span>2</span></td>", page.Html);
            // Pager postbacks use the argument Page$n with a 1-based n.
            Assert.Equal(new[] { "Red", "Green" }, page.PostBack("ctl02$gvTGPagination", "Page$1").Texts("ng-media-title"));
            Assert.Equal(new[] { "Purple" }, page.PostBack("ctl02$gvTGPagination", "Page$3").Texts("ng-media-title"));
        }

        [Fact]
        public void DeepLinkBindsThePageOfTheMediaAndClicksIt()
        {
            // The grid binds the page that holds media 5, here page 3 with Purple alone, and the
            // inline script clicks that media's link once the document is ready.
            var page = new Visitor().Get("tabid=1&mediaId=5&lbmoduleId=10");
            Assert.Equal(new[] { "Purple" }, page.Texts("ng-media-title"));
            Assert.Contains("jQuery.noConflict(); var $ngnz = jQuery.noConflict(); $ngnz(function(){ $ngnz(\".ng-gal-open-img-lng-div_id_10-5 a\").trigger(\"click\");", page.Html);
            Assert.Contains("class='ng-gal-open-img-lng-div_id_10-5 ", page.Html);
            // Only the browser run shows that the click really opens the overlay with the
            // full-size picture.
            Assert.Equal("/Portals/0/LanraVexGallery/purple.jpg", Browser.Run(page.Url, "return jQuery('#lvg-overlay:visible .lvg-image').attr('src');"));
            // Prev and then Next from the deep-linked page lands back on the same page.
            Assert.Equal(new[] { "Purple" }, page.PostBack("ctl02$btnPrev").PostBack("ctl02$btnNext").Texts("ng-media-title"));

            // A non-numeric mediaId is ignored, so page 1 shows without the click script, whereas
            // a non-numeric ngGalleryId makes the module print its error text.
            var notANumber = new Visitor().Get("tabid=1&mediaId=abc&lbmoduleId=10");
            Assert.Equal(new[] { "Red", "Green" }, notANumber.Texts("ng-media-title"));
            Assert.DoesNotContain("noConflict", notANumber.Html);
            Assert.Contains("Error: the module is currently unavailable.", new Visitor().Get("tabid=1&ngGalleryId=abc&ngModuleId=10").Html);
        }

        [Fact]
        public void BlogIntegrationShowsTheGalleryOfTheKey()
        {
            // The post query value selects the gallery; an unknown key leaves the grid empty.
            Assert.Equal(new[] { "Post picture" }, new Visitor().Get("tabid=3&post=hello-world").Texts("ng-media-title"));
            Assert.Empty(new Visitor().Get("tabid=3&post=unknown").Texts("ng-media-title"));
        }
    }
}
