/*
 * Checks the nested-gallery lists: both list modes, opening a gallery with Show all, the
 * breadcrumb and back controls, and the upload and approval links shown by role. Navigation uses
 * chained postbacks on one Visitor, so each step posts the hidden fields of the page before it.
 * Deep links enter a gallery directly with ngGalleryId and ngModuleId. Some checks also read the
 * thumbnail files the requests leave under the repository root.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace LanraVexGallery.Tests
{
    /// <summary>
    /// Nested galleries: tab 4 lists the galleries of category 1 (two a page, uploads and approvals on, back buttons top and bottom),
    /// tab 5 the galleries 1, 3, 4 and 5 (two a page), tab 13 an empty list of galleries (",") whose media open in a new window.
    /// </summary>
    [Collection("Site")]
    public class NestedGalleryTests
    {
        /// <summary>
        /// UniqueID of the Show all button in the first row of the nested list; on whichever list
        /// page is current, it opens that page's first gallery.
        /// </summary>
        private const string FirstShowAll = "ctl02$dlNestedCategory$ctl00$lbShowAll";

        [Fact]
        public void BothListModesShowTheirGalleriesWithThumbnailsAndCounts()
        {
            var category = new Visitor().Get("tabid=4");
            Assert.Equal(new[] { "Colours", "Sunsets" }, category.Texts("ng-gallery-title"));
            Assert.Equal(new[] { "Five colours", "Evening skies" }, category.Texts("ng-gallery-description"));
            // Counts per media kind are rendered as list items; this gallery holds five pictures.
            Assert.Contains("<ul></li><li>Pictures - 5</li></ul>", category.Html);
            Assert.Contains("<img src='/Portals/0/swsuperslidemedia/40/Lightbox/1/red.jpg'", category.Html);
            // The request leaves the thumbnail file on disk under the site's src/Portals folder.
            Assert.True(File.Exists(Path.Combine(ExampleSite.Root, "src/Portals/0/swsuperslidemedia/40/Lightbox/1/red.jpg")));

            // Accepting image/webp makes the list link .webp thumbnails instead of .jpg ones.
            var webp = new Visitor(null, "image/webp,*/*").Get("tabid=4");
            Assert.Contains("<img src='/Portals/0/swsuperslidemedia/40/Lightbox/5/orange.webp'", webp.Html);
            Assert.True(File.Exists(Path.Combine(ExampleSite.Root, "src/Portals/0/swsuperslidemedia/40/Lightbox/5/orange.webp")));

            var list = new Visitor().Get("tabid=5");
            Assert.Equal(new[] { "Colours", "Videos" }, list.Texts("ng-gallery-title"));
            Assert.Contains("<li>Pictures - 1</li><li>Videos - 1</li><li>Embedded videos - 3</li><li>Audio - 1</li>", list.Html);
            // With four galleries two to a page, Page$2 shows the third and fourth.
            Assert.Equal(new[] { "Blog pictures", "Sunsets" }, list.PostBack("ctl02$gvNestedPaging", "Page$2").Texts("ng-gallery-title"));
        }

        [Fact]
        public void ShowAllOpensTheGalleryWithBreadcrumbBackAndTheLinksOfTheUsersRoles()
        {
            // The anonymous visitor gets the full gallery, the category breadcrumb and both back
            // buttons, but neither the upload nor the approval link.
            var anonymous = new Visitor().Get("tabid=4").PostBack(FirstShowAll);
            Assert.Equal(new[] { "Red", "Green", "Blue", "Orange", "Purple" }, anonymous.Texts("ng-media-title"));
            Assert.Contains(">Nature</a>", anonymous.Html);
            Assert.Contains("href=\"/Default.aspx?tabid=4&amp;ngGalleryId=1&amp;ngModuleId=40\">Colours</a>", anonymous.Html);
            Assert.Contains("id=\"ctl02_btnBack\"", anonymous.Html);
            Assert.Contains("id=\"ctl02_btnBackButtonTop\"", anonymous.Html);
            Assert.DoesNotContain("hlUploadQuerstr", anonymous.Html);
            Assert.DoesNotContain("hlApproveMedia", anonymous.Html);

            var uploader = new Visitor("bob").Get("tabid=4").PostBack(FirstShowAll);
            // The upload link carries the module, category and mid in its query.
            Assert.Contains("id=\"ctl02_hlUploadQuerstr\" href=\"/Default.aspx?tabid=4&amp;ctl=queryUpload&amp;ModuleID=40&amp;tabid=4&amp;catID=1&amp;mid=40&amp;SkinSrc=", uploader.Html);
            Assert.DoesNotContain("hlApproveMedia", uploader.Html);

            var approver = new Visitor("alice").Get("tabid=4").PostBack(FirstShowAll);
            Assert.Contains("id=\"ctl02_hlApproveMedia\" href=\"/Default.aspx?tabid=4&amp;ctl=queryApproveMedia&amp;ModuleID=40&amp;catID=1&amp;mid=40&amp;SkinSrc=", approver.Html);
            Assert.DoesNotContain("hlUploadQuerstr", approver.Html);
        }

        [Fact]
        public void ShowAllOnTheSecondPageOpensTheClickedGallery()
        {
            // Show all on the second page opens the gallery in that page's first row, not the
            // first gallery of the whole list.
            var page = new Visitor().Get("tabid=5").PostBack("ctl02$gvNestedPaging", "Page$2").PostBack(FirstShowAll);
            Assert.Equal(new[] { "Blog pictures" }, page.Texts("ng-gallery-title"));
            Assert.Equal(new[] { "Post picture" }, page.Texts("ng-media-title"));
        }

        [Fact]
        public void BackAndTopLinkReturnToTheListAndRedirectWithoutGalleryParameters()
        {
            Assert.Equal(new[] { "Colours", "Sunsets" }, new Visitor().Get("tabid=4").PostBack(FirstShowAll).PostBack("ctl02$btnBack").Texts("ng-gallery-title"));
            var top = new Visitor().Get("tabid=5").PostBack(FirstShowAll).PostBack("ctl02$lbBCTOPGallery");
            Assert.Equal(new[] { "Colours", "Videos" }, top.Texts("ng-gallery-title"));
            Assert.Empty(top.Texts("ng-media-title"));

            // After entering by deep link, the top back button still leads to the list, and its
            // first Show all opens gallery 1.
            var deepLinked = new Visitor().Get("tabid=5&ngGalleryId=3&ngModuleId=50").PostBack("ctl02$btnBackButtonTop");
            Assert.Equal(new[] { "Colours", "Videos" }, deepLinked.Texts("ng-gallery-title"));
            Assert.Equal(new[] { "Blog pictures", "Sunsets" }, new Visitor().Get("tabid=5&ngGalleryId=3&ngModuleId=50").PostBack("ctl02$lbBCTOPGallery").PostBack("ctl02$gvNestedPaging", "Page$2").Texts("ng-gallery-title"));
            Assert.Equal(new[] { "Red", "Green", "Blue", "Orange", "Purple" }, deepLinked.PostBack(FirstShowAll).Texts("ng-media-title"));

            var empty = new Visitor().Get("tabid=13");
            Assert.Contains(">Travel</a>", empty.Html);
            Assert.Empty(empty.Texts("ng-gallery-title"));
            var opened = new Visitor().Get("tabid=13&ngGalleryId=3&ngModuleId=130");
            // Six links open in a new window, one for each media item of gallery 3 on this tab.
            Assert.Equal(6, Regex.Matches(opened.Html, "target='_blank'").Count);
            // Going back from a gallery of the empty list still answers 200 and shows the category
            // breadcrumb.
            Assert.Equal(HttpStatusCode.OK, opened.PostBack("ctl02$btnBackButtonTop").Response.StatusCode);
            Assert.Contains(">Travel</a>", opened.Html);
            Assert.Equal(HttpStatusCode.OK, new Visitor().Get("tabid=13&ngGalleryId=3&ngModuleId=130").PostBack("ctl02$lbBCTOPGallery").Response.StatusCode);

            // When entered with mid and galid in the query, the top back button answers 302 to the
            // same tab. The redirect drops those two gallery parameters and keeps the others, such
            // as foo=bar.
            var linked = new Visitor().Get("tabid=4&mid=40&galid=1&foo=bar").PostBack(FirstShowAll).PostBack("ctl02$btnBackButtonTop");
            Assert.Equal(HttpStatusCode.Found, linked.Response.StatusCode);
            Assert.Equal("/Default.aspx?tabid=4&foo=bar", linked.Response.Headers.Location.OriginalString);
        }
    }
}
