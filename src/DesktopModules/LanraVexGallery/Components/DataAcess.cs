/*
 * Reads gallery, media, category, role, blog-mapping and settings rows for a portal from a
 * PostgreSQL database through Npgsql, returning DataSets, DataTables, DataRows or small info
 * objects. Every query goes through Fill, which binds name/value pairs as parameters and fills a
 * new DataSet on a fresh connection from the "SiteSqlServer" connection string. Gallery and media
 * lists share the GalleryVisible role filter, which needs @user bound and the galleries table
 * aliased g, and take their ORDER BY from OrderBy. Localized titles and descriptions come from
 * lvg_localized by kind letter and locale, falling back to the base row's text. CacheController
 * keeps each portal's settings in HttpRuntime.Cache.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;
using Npgsql;

namespace LanraVex.Modules.LanraVexGallery
{
    /// <summary>
    /// Title and description of a gallery.
    /// </summary>
    public class GalleryInfo
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Number of media of each type in a gallery.
    /// </summary>
    public class GalleryMediaCount
    {
        public int ImageCount { get; set; }
        public int VideoCount { get; set; }
        public int EmbededVideoCount { get; set; }
        /// <summary>
        /// Counts media whose media_type is 'Music', as filled by GetNumberOfMediaInGallery.
        /// </summary>
        public int AudioCount { get; set; }
    }

    /// <summary>
    /// Gallery settings of a portal.
    /// </summary>
    public class GalleryPortalSettings
    {
        /// <summary>
        /// False when the portal has no row in lvg_portal_settings.
        /// </summary>
        public bool DisableSharingButtons { get; set; }
    }

    /// <summary>
    /// Caching front for DataAcess.GetGalleryPortalSettings, so most page loads skip the database.
    /// </summary>
    public class CacheController
    {
        /// <summary>
        /// Reads the portal's gallery settings once, then from the cache.
        /// </summary>
        public static void GetGalleryPortalSettingsFromCache(int portalId, ref GalleryPortalSettings galleryPortalSettings)
        {
            // One cache entry per portal, so portals never read each other's settings.
            string key = "LanraVexGallery_PortalSettings_" + portalId;
            // The as cast yields null when the entry is missing, has expired or holds another
            // type, and any of these triggers a reload.
            galleryPortalSettings = HttpRuntime.Cache[key] as GalleryPortalSettings;
            if (galleryPortalSettings == null)
            {
                galleryPortalSettings = DataAcess.GetGalleryPortalSettings(portalId);
                // Absolute expiry: the entry lives twenty minutes from insertion however often it
                // is read, so a changed database row shows within at most twenty minutes. Insert
                // replaces any entry already under the key.
                HttpRuntime.Cache.Insert(key, galleryPortalSettings, null, DateTime.Now.AddMinutes(20), Cache.NoSlidingExpiration);
            }
        }
    }

    /// <summary>
    /// Data access of the gallery module.
    /// </summary>
    public class DataAcess
    {
        /// <summary>
        /// A gallery is seen by a user when one of its view roles is one of the user's roles.
        /// </summary>
        private const string GalleryVisible = @"EXISTS (SELECT 1 FROM lvg_gallery_roles gr WHERE gr.gallery_id = g.gallery_id AND (gr.role_name = 'All Users'
            OR (@user = -1 AND gr.role_name = 'Unauthenticated Users')
            OR gr.role_name IN (SELECT r.rolename FROM roles r JOIN userroles ur ON ur.roleid = r.roleid WHERE ur.userid = @user)))";

        private const string GalleryColumns = @"g.gallery_id AS ""GalleryId"", COALESCE(l.title, g.title) AS ""GalleryTitle"",
            COALESCE(l.description, g.description) AS ""GalleryDescription"", g.sort_order AS ""SortOrder""
            FROM lvg_galleries g LEFT JOIN lvg_localized l ON l.kind = 'G' AND l.item_id = g.gallery_id AND l.locale = @locale";

        private static DataSet Fill(string sql, params object[] nameValues)
        {
            using (var connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["SiteSqlServer"].ConnectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i < nameValues.Length; i += 2)
                    command.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1] ?? DBNull.Value);
                var ds = new DataSet();
                // The adapter opens the closed connection, fills one table per result set and
                // closes it again, so callers read Tables[0].
                new NpgsqlDataAdapter(command).Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// ORDER BY of a sorting setting: only the named columns, never the setting's text.
        /// </summary>
        private static string OrderBy(string sorting, string ascType, Dictionary<string, string> columns, string manual)
        {
            string column;
            // Only keys of columns map to SQL text; a null or unknown sorting falls back to
            // manual. For example "MediaTitle" with "desc" gives ORDER BY "MediaTitle" DESC, and
            // "Rating" with null gives ORDER BY m.sort_order ASC.
            if (!columns.TryGetValue(sorting ?? "", out column)) column = manual;
            return " ORDER BY " + column + (string.Equals(ascType, "DESC", StringComparison.OrdinalIgnoreCase) ? " DESC" : " ASC");
        }

        private static string NestedOrderBy(string sorting, string ascType)
        {
            // The trailing g.gallery_id breaks ties, so galleries with equal titles or sort orders
            // keep a stable order: "GalleryTitle" with "ASC" gives ORDER BY "GalleryTitle" ASC,
            // g.gallery_id.
            return OrderBy(sorting, ascType, new Dictionary<string, string> { { "GalleryTitle", "\"GalleryTitle\"" }, { "GalleryId", "g.gallery_id" } }, "g.sort_order") + ", g.gallery_id";
        }

        public static DataSet GetLocalizedMediaWithPermissions(int portalId, int galleryId, bool randomize, string sorting, string ascType, string locale, int userId)
        {
            // Randomize overrides sorting and ascType; otherwise m.media_id is appended as
            // tie-breaker like NestedOrderBy does for galleries.
            string order = randomize ? " ORDER BY random()" : OrderBy(sorting, ascType, new Dictionary<string, string> {
                { "MediaTitle", "\"MediaTitle\"" }, { "MediaDateUploaded", "m.date_uploaded" } }, "m.sort_order") + ", m.media_id";
            // Rows come only when the gallery belongs to the portal and passes GalleryVisible for
            // the user, where userId -1 also matches 'Unauthenticated Users'. MediaRatingHit is
            // the average rating rounded to one decimal, 0 with no ratings; MediaRatedByUserID is
            // this user's own rating or NULL.
            return Fill(@"SELECT m.media_id AS ""MediaId"", m.media_type AS ""MediaType"", m.content AS ""MediaContent"", m.thumb AS ""MediaThumb"",
                m.preview_thumb AS ""MediaPreviewThumb"", COALESCE(l.title, m.title) AS ""MediaTitle"", COALESCE(l.description, m.description) AS ""MediaDescription"",
                m.pool_name AS ""MediaPoolName"", m.uploader_user_id AS ""MediaUploaderUserId"", m.date_uploaded AS ""MediaDateUploaded"",
                COALESCE((SELECT ROUND(AVG(r.rating), 1) FROM lvg_ratings r WHERE r.media_id = m.media_id), 0)::numeric AS ""MediaRatingHit"",
                (SELECT r.rating::numeric FROM lvg_ratings r WHERE r.media_id = m.media_id AND r.user_id = @user) AS ""MediaRatedByUserID"",
                m.parent_journal_id AS ""MediaParentJournalId"", m.dimensions AS ""MediaDimentions"", m.poster_url AS ""MediaPosterURL""
                FROM lvg_media m JOIN lvg_galleries g ON g.gallery_id = m.gallery_id
                LEFT JOIN lvg_localized l ON l.kind = 'M' AND l.item_id = m.media_id AND l.locale = @locale
                WHERE g.portal_id = @portal AND g.gallery_id = @gallery AND " + GalleryVisible + order,
                "@portal", portalId, "@gallery", galleryId, "@locale", locale, "@user", userId);
        }

        public static GalleryInfo LoadGalleryInfoByGalleryIDTitleAndDescription(int portalId, int galleryId, string locale)
        {
            // The two columns have no aliases and are read by position below.
            DataTable t = Fill(@"SELECT COALESCE(l.title, g.title), COALESCE(l.description, g.description) FROM lvg_galleries g
                LEFT JOIN lvg_localized l ON l.kind = 'G' AND l.item_id = g.gallery_id AND l.locale = @locale
                WHERE g.portal_id = @portal AND g.gallery_id = @gallery", "@portal", portalId, "@gallery", galleryId, "@locale", locale).Tables[0];
            var info = new GalleryInfo();
            // No matching gallery leaves both properties null; a NULL title or description also
            // gives null through the as cast.
            if (t.Rows.Count > 0)
            {
                info.Title = t.Rows[0][0] as string;
                info.Description = t.Rows[0][1] as string;
            }
            return info;
        }

        /// <summary>
        /// The category of a gallery.
        /// </summary>
        public static int SelectCategoryId(int portalId, int galleryId)
        {
            DataTable t = Fill("SELECT category_id FROM lvg_galleries WHERE portal_id = @portal AND gallery_id = @gallery",
                "@portal", portalId, "@gallery", galleryId).Tables[0];
            // 0 when no gallery of this portal has that id.
            return t.Rows.Count > 0 ? (int)t.Rows[0][0] : 0;
        }

        /// <summary>
        /// Columns: CategoryId, CategoryTitle, CategoryDescription.
        /// </summary>
        public static DataSet SelectLocalizedCategoryTitleDescription(int portalId, int categoryId, string locale)
        {
            return Fill(@"SELECT c.category_id AS ""CategoryId"", COALESCE(l.title, c.title) AS ""CategoryTitle"", COALESCE(l.description, c.description) AS ""CategoryDescription""
                FROM lvg_categories c LEFT JOIN lvg_localized l ON l.kind = 'C' AND l.item_id = c.category_id AND l.locale = @locale
                WHERE c.portal_id = @portal AND c.category_id = @category", "@portal", portalId, "@category", categoryId, "@locale", locale);
        }

        public static DataSet SelectCategoryGalleriesWithPermissions(int portalId, int categoryId, string sorting, string ascType, int userId)
        {
            // Galleries of one category that the user may view, ordered by NestedOrderBy.
            return Fill("SELECT " + GalleryColumns + " WHERE g.portal_id = @portal AND g.category_id = @category AND " + GalleryVisible + NestedOrderBy(sorting, ascType),
                "@portal", portalId, "@category", categoryId, "@user", userId, "@locale", "");
        }

        /// <summary>
        /// The galleries of a list of ids, given as "1,2" or as " 1','2".
        /// </summary>
        public static DataSet SelectGalleryListWithPermissions(int portalId, int moduleId, string galleryList, string sorting, string ascType, int userId, string locale)
        {
            // Only digit runs are kept, so "1,2" and " 1','2" both give {1, 2}. An empty string
            // gives an empty array, which ANY matches to no rows; a digit run beyond the int range
            // makes int.Parse throw OverflowException.
            int[] ids = Regex.Matches(galleryList, @"\d+").Cast<Match>().Select(m => int.Parse(m.Value)).ToArray();
            // The int array is bound as a PostgreSQL array, so every id stays a parameter.
            return Fill("SELECT " + GalleryColumns + " WHERE g.portal_id = @portal AND g.gallery_id = ANY(@ids) AND " + GalleryVisible + NestedOrderBy(sorting, ascType),
                "@portal", portalId, "@ids", ids, "@user", userId, "@locale", locale);
        }

        public static DataSet GetUploadRoles(int portalId, int moduleId)
        {
            return Fill("SELECT role_name FROM lvg_upload_roles WHERE portal_id = @portal AND module_id = @module", "@portal", portalId, "@module", moduleId);
        }

        public static DataSet GetApproveRoles(int moduleId)
        {
            // Keyed by module only, unlike the upload roles, which also filter by portal.
            return Fill("SELECT role_name FROM lvg_approve_roles WHERE module_id = @module", "@module", moduleId);
        }

        public static GalleryMediaCount GetNumberOfMediaInGallery(int portalId, int galleryId)
        {
            // An aggregate without GROUP BY always yields one row, so Rows[0] exists and an empty
            // gallery gives four zeros; ::int turns COUNT's bigint into int for the casts below.
            // Media types other than the four listed are not counted.
            DataRow r = Fill(@"SELECT COUNT(*) FILTER (WHERE m.media_type = 'Image')::int, COUNT(*) FILTER (WHERE m.media_type = 'Video')::int,
                COUNT(*) FILTER (WHERE m.media_type = 'EmbedVideo')::int, COUNT(*) FILTER (WHERE m.media_type = 'Music')::int
                FROM lvg_media m JOIN lvg_galleries g ON g.gallery_id = m.gallery_id WHERE g.portal_id = @portal AND g.gallery_id = @gallery",
                "@portal", portalId, "@gallery", galleryId).Tables[0].Rows[0];
            return new GalleryMediaCount { ImageCount = (int)r[0], VideoCount = (int)r[1], EmbededVideoCount = (int)r[2], AudioCount = (int)r[3] };
        }

        /// <summary>
        /// The first media of a gallery; GetGalleryThumbPath reads by position: [4] the gallery's folder, [8] the image,
        /// [9] the picture of other media, [11] the media type in lower case, [13] the thumbnail's file name.
        /// </summary>
        public static DataSet GetImagesFromGalleryTop1(int portalId, int galleryId)
        {
            return Fill(@"SELECT m.media_id AS ""MediaId"", g.gallery_id AS ""GalleryId"", g.portal_id AS ""PortalId"", g.title AS ""GalleryTitle"",
                g.gallery_id::text AS ""GalleryFolder"", m.title AS ""MediaTitle"", m.description AS ""MediaDescription"", m.sort_order AS ""SortOrder"",
                m.content AS ""MediaContent"", m.picture AS ""MediaPicture"", m.pool_name AS ""MediaPoolName"", lower(m.media_type) AS ""MediaType"",
                m.date_uploaded AS ""MediaDateUploaded"",
                regexp_replace(CASE WHEN m.media_type = 'Image' THEN m.content ELSE m.picture END, '^.*/', '') AS ""MediaThumbFile""
                FROM lvg_media m JOIN lvg_galleries g ON g.gallery_id = m.gallery_id WHERE g.portal_id = @portal AND g.gallery_id = @gallery
                ORDER BY m.sort_order, m.media_id LIMIT 1", "@portal", portalId, "@gallery", galleryId);
        }

        /// <summary>
        /// Blog integration: the gallery mapped to a query string key; the gallery id is the fifth column.
        /// </summary>
        public static DataTable SelectBlogGallery(int portalId, int moduleId, string queryKey)
        {
            // An empty table when no mapping exists for the key.
            return Fill(@"SELECT map_id AS ""MapId"", portal_id AS ""PortalId"", module_id AS ""ModuleId"", query_key AS ""QueryKey"", gallery_id AS ""GalleryId""
                FROM lvg_blog_map WHERE portal_id = @portal AND module_id = @module AND query_key = @key",
                "@portal", portalId, "@module", moduleId, "@key", queryKey).Tables[0];
        }

        public static GalleryPortalSettings GetGalleryPortalSettings(int portalId)
        {
            DataTable t = Fill("SELECT disable_sharing_buttons FROM lvg_portal_settings WHERE portal_id = @portal", "@portal", portalId).Tables[0];
            // A missing row gives false rather than an error.
            return new GalleryPortalSettings { DisableSharingButtons = t.Rows.Count > 0 && (bool)t.Rows[0][0] };
        }

        /// <summary>
        /// The module's row of a settings table; null when it has none.
        /// </summary>
        private static DataRow ModuleSettingsRow(string table, int portalId, int moduleId)
        {
            // The table name is concatenated into the SQL, so it must be one of the fixed names
            // passed by the methods below; SELECT * returns whatever columns that table has.
            DataTable t = Fill("SELECT * FROM " + table + " WHERE portal_id = @portal AND module_id = @module", "@portal", portalId, "@module", moduleId).Tables[0];
            return t.Rows.Count > 0 ? t.Rows[0] : null;
        }

        public static DataRow GetSmbLiteSettings(int portalId, int moduleId)
        {
            return ModuleSettingsRow("lvg_smblite_settings", portalId, moduleId);
        }

        public static DataRow GetSmbSettings(int portalId, int moduleId)
        {
            return ModuleSettingsRow("lvg_smb_settings", portalId, moduleId);
        }
    }
}
