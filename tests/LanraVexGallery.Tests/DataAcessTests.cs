/*
 * Checks DataAcess queries against the example database that the shared "Site" collection fixture
 * loads. The tests cover which galleries and media each user may see, how localized titles and
 * descriptions fall back to the default text, and how sort columns, directions and gallery id
 * lists are accepted. The Column helper turns one column of the first table into a string array,
 * so orders can be compared directly.
 */
using System.Data;
using System.Linq;
using LanraVex.Modules.LanraVexGallery;
using Xunit;

namespace LanraVexGallery.Tests
{
    /// <summary>
    /// DataAcess against the example database (loaded by the site fixture): permissions, locales, lists and sorting.
    /// </summary>
    [Collection("Site")]
    public class DataAcessTests
    {
        /// <summary>
        /// Values go through ToString, so ids compare as text, e.g. "5"; a DBNull value becomes "".
        /// </summary>
        private static string[] Column(DataSet ds, string column)
        {
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        [Fact]
        public void GalleriesAndMediaFollowTheUsersRoles()
        {
            // anonymous (-1), alice (1: Members), bob (2: Uploaders)
            Assert.Empty(DataAcess.GetLocalizedMediaWithPermissions(0, 2, false, "Manual", "ASC", "", -1).Tables[0].Rows);
            // bob, in Uploaders, sees no media of gallery 2 either, while alice sees exactly one
            // item, so gallery 2 needs a role alice has.
            Assert.Empty(DataAcess.GetLocalizedMediaWithPermissions(0, 2, false, "Manual", "ASC", "", 2).Tables[0].Rows);
            Assert.Single(DataAcess.GetLocalizedMediaWithPermissions(0, 2, false, "Manual", "ASC", "", 1).Tables[0].Rows);
            // Anonymous users get galleries 1 and 5 of category 1; alice also gets 2, in the same
            // manual order.
            Assert.Equal(new[] { "1", "5" }, Column(DataAcess.SelectCategoryGalleriesWithPermissions(0, 1, "Manual", "ASC", -1), "GalleryId"));
            Assert.Equal(new[] { "1", "2", "5" }, Column(DataAcess.SelectCategoryGalleriesWithPermissions(0, 1, "Manual", "ASC", 1), "GalleryId"));
            // another portal's gallery is not seen
            Assert.Empty(DataAcess.GetLocalizedMediaWithPermissions(1, 1, false, "Manual", "ASC", "", 1).Tables[0].Rows);
        }

        [Fact]
        public void LocalizedTitlesFallBackToTheDefaultOnes()
        {
            DataSet media = DataAcess.GetLocalizedMediaWithPermissions(0, 1, false, "Manual", "ASC", "de-DE", -1);
            // The first two titles have German text; the other three keep their default titles, so
            // the fallback applies row by row.
            Assert.Equal(new[] { "Rot", "Grün", "Blue", "Orange", "Purple" }, Column(media, "MediaTitle"));
            // The title of this row is translated, but its description falls back to the default
            // text.
            Assert.Equal("A green picture", media.Tables[0].Rows[1]["MediaDescription"]);
            Assert.Equal("Farben", DataAcess.LoadGalleryInfoByGalleryIDTitleAndDescription(0, 1, "de-DE").Title);
            // fr-FR has no translation here, so the default title is returned.
            Assert.Equal("Colours", DataAcess.LoadGalleryInfoByGalleryIDTitleAndDescription(0, 1, "fr-FR").Title);
            // ItemArray[1] reads the second column by position, not by name.
            Assert.Equal("Natur", DataAcess.SelectLocalizedCategoryTitleDescription(0, 1, "de-DE").Tables[0].Rows[0].ItemArray[1]);
        }

        [Fact]
        public void SortingTakesOnlyKnownColumnsAndListsTakeBothForms()
        {
            // With locale "", MediaTitle ascending sorts the default titles alphabetically.
            Assert.Equal(new[] { "Blue", "Green", "Orange", "Purple", "Red" },
                Column(DataAcess.GetLocalizedMediaWithPermissions(0, 1, false, "MediaTitle", "ASC", "", -1), "MediaTitle"));
            // Descending upload date gives the ids in reverse, so in the example data the upload
            // dates rise with the id.
            Assert.Equal(new[] { "5", "4", "3", "2", "1" },
                Column(DataAcess.GetLocalizedMediaWithPermissions(0, 1, false, "MediaDateUploaded", "DESC", "", -1), "MediaId"));
            // A sort expression that is not a known column is not used; the rows come back in
            // manual order, ids 1 to 5.
            Assert.Equal(new[] { "1", "2", "3", "4", "5" },
                Column(DataAcess.GetLocalizedMediaWithPermissions(0, 1, false, "m.media_id; DROP TABLE lvg_media", "ASC", "", -1), "MediaId"));
            // The comma list "3,4" selects both galleries; sorting by title puts 4 first.
            Assert.Equal(new[] { "4", "3" }, Column(DataAcess.SelectGalleryListWithPermissions(0, 50, "3,4", "GalleryTitle", "ASC", -1, ""), "GalleryId"));
            // The quoted form with a leading space, " 3','4", selects the same two, here ordered
            // by id.
            Assert.Equal(new[] { "3", "4" }, Column(DataAcess.SelectGalleryListWithPermissions(0, 50, " 3','4", "GalleryId", "ASC", -1, ""), "GalleryId"));
        }
    }
}
