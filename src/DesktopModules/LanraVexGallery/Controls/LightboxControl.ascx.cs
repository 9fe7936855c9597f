/*
 * Builds the server-side data for a DotNetNuke gallery lightbox view: the server controls, display
 * settings and flags the markup reads, plus helpers that turn media rows into lightbox items,
 * build share links and find cached thumbnails. Share links start from the current request's query
 * string. Keys named imageid, moduleid, parentcatid, catid and key (in any case) are dropped, as
 * are keys or values that StringHelpers.IsXSSAttack flags. The remaining pairs are then turned
 * into a tab URL with module and media parameters appended. GenerateSmbLightItem reports through
 * its ref flags which player scripts the page must load, and GetThumbPath falls back from WebP to
 * the original format and then to a shared cache file.
 */
namespace LanraVex.Modules.LanraVexGallery
{
    using System;
    using System.Linq;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Xml;
    using System.IO;
    using System.Data.OleDb;
    using System.Collections.Generic;
    using DotNetNuke;
    using DotNetNuke.Entities.Modules;
    using DotNetNuke.Security;
    using DotNetNuke.Security.Roles;
    using DotNetNuke.Entities.Modules.Actions;
    using DotNetNuke.Services.Exceptions;
    using DotNetNuke.Services.Localization;
    using System.Web.Configuration;
    using LanraVex.Modules.LanraVexGallery.SocialMediaBox.Light;
    using DotNetNuke.Entities.Host;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Text;
    using DotNetNuke.Entities.Users;
    using Newtonsoft.Json;
    using DotNetNuke.Common;
#pragma warning disable 612, 618
    /// <summary>
    /// Control to dispaly the Lightbox functionality.
    /// </summary>
    public partial class DesktopModules_LanraVexGallery_Controls_LightboxControl : PortalModuleBase
    {
        /// <summary>
        /// Read by GetCurrentPageURL, not by the same-named parameter of GenerateSmbLightItem; left
        /// at its default of false, GetCurrentPageURL takes the Globals.NavigateURL route.
        /// </summary>
        private bool useFriendlyUrls;
        /// <summary>
        /// Casts the current context's profile on every access, with no caching; a profile of
        /// another type raises InvalidCastException.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
        protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }
        protected global::System.Web.UI.WebControls.Literal ltOpenImage;

        /// <summary>
        /// Holder for hidden field to determine if is it nested gallery and in that case do not open lightbox.
        /// </summary>
        protected global::System.Web.UI.WebControls.HiddenField hfNestedOpen;

        /// <summary>
        /// Holder for data required for lightbox.
        /// </summary>
        protected global::System.Web.UI.WebControls.Literal ltedsLightBoxData;
        /// <summary>
        /// ASP.NET fills these protected fields with the server controls in the markup whose IDs
        /// match the field names.
        /// </summary>
        protected global::System.Web.UI.WebControls.LinkButton lbBCTOPGallery;
        protected global::System.Web.UI.WebControls.HyperLink lblBCGallery;
        protected global::System.Web.UI.WebControls.Panel pnlBreadCrumb;
        protected global::System.Web.UI.WebControls.DataList dlNestedCategory;
        protected global::System.Web.UI.WebControls.GridView gvNestedPaging;
        protected global::System.Web.UI.WebControls.Panel pnlNestedGalleries;
        protected global::System.Web.UI.WebControls.Label lblTGTitle;
        protected global::System.Web.UI.WebControls.Label lblTGDescription;
        protected global::System.Web.UI.WebControls.LinkButton btnBackButtonTop;
        protected global::System.Web.UI.WebControls.Panel pnlNestedGalleryBackTop;
        protected global::System.Web.UI.WebControls.Panel pnlTopButton;
        protected global::System.Web.UI.WebControls.DataList dlTableGallery;
        protected global::System.Web.UI.WebControls.GridView gvTGPagination;
        protected global::System.Web.UI.WebControls.LinkButton btnPrev;
        protected global::System.Web.UI.WebControls.LinkButton btnNext;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlUploadQuerstr;
        protected global::System.Web.UI.WebControls.Image Image2;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlApproveMedia;
        protected global::System.Web.UI.WebControls.Panel pnlTGDisplay;
        protected global::System.Web.UI.UpdateProgress upLighbox;
        protected global::System.Web.UI.WebControls.LinkButton btnBack;
        protected global::System.Web.UI.WebControls.Panel pnlNestedGalleryBack;
        protected global::System.Web.UI.WebControls.Panel pnlNestedGalleryBackBottom;
        protected global::System.Web.UI.WebControls.Panel pnlFullscreenlink;
        protected global::System.Web.UI.UpdatePanel upTableGallery;
        protected global::System.Web.UI.WebControls.ObjectDataSource odsIntegrate;
        protected DataSet dsImages;
        protected DataSet dsGalleriesToShow = new DataSet();

        /// <summary>
        /// Light Box Gallery Settings.
        /// </summary>
        public SSSettings lightboxGallerySettings = new SSSettings();
        protected XmlDocument xmlDocument = new XmlDocument();
        /// <summary>
        /// Two separate PagedDataSource instances, so each keeps its own page index and page size.
        /// </summary>
        protected PagedDataSource objPageSource = new PagedDataSource();
        protected PagedDataSource objNestedPageSource = new PagedDataSource();
        protected string CSSFile;
        private bool generateWebp;
        public string urlScheme;
        public string MyFlashPath;

        /// <summary>
        /// Current Page QueryStrings for Sharing TO Social Media Websites such as Facebook. Google+.
        /// </summary>
        public string CurrentPageQueryStrings;
        public string ModuleNBR;
        public string OpenLinkText;
        public string strOpenMedia;
        public string strUserUpload;
        public string strApprove;
        public string strDownloadImage;
        public string strAll;
        public string ShowFullscreen;
        public string EmailText;
        public string EmailTextSubject;
        public string PrintImageText;
        public string PreloaderBackground;
        public string PreloaderClass;
        public string PreloaderImage;
        public string LightboxFullscreenTheme;
        public string CssClass;
        public string percentWidth;
        public string maxwidth;
        public string FixedResponsiveClass;
        public string FixedResponsiveNestedClass;
        public string NGThumbWidthPercent;
        public string HostPath;
        public string nestedmaxwidth;
        public string localecode;

        /// <summary>
        ///  Animation speed when next and previous buttons are clicked.
        /// </summary>
        public string AnimSpeed;
        public string LightBoxSlideShow;
        public string PlayOnLoadLB;
        public string PlayOnLoad;
        public string LightboxType;
        public string PortfolioArrowFile;
        public string ProtfolioDDMFile;
        public string ShowDownloadLinkLightbox;
        /// <summary>
        /// Copied from edsJquery.jQVersion once, when the control instance is created.
        /// </summary>
        public string jQuery = edsJquery.jQVersion;
        /// <summary>
        /// Held as strings with the same 480 by 360 size that GenerateSmbLightItem falls back to
        /// for videos.
        /// </summary>
        public string PlayerWidthH5 = "480";
        public string PlayerHeightH5 = "360";
        public int IdNameCounter;
        public int NGCategoryItems;
        public int NGColumns;
        public bool idNameIssued;
        public bool CanUpload;
        public bool isHTML5;

        /// <summary>
        /// Only variable storing data. This data is Lightbox required data. E.g. Title, Description...
        /// </summary>
        public StringBuilder edsLightboxData = new StringBuilder();
        public StringBuilder edsLightboxItemJavaScript = new StringBuilder();
        SocialMediaBoxController socialMediaBox;
        SmbLiteSettings smbLiteSettings;
        bool isPortalLoaded;
        protected GalleryPortalSettings galleryPortalSettings;
        /// <summary>
        /// These two flags have the same names as the ref parameters of GenerateSmbLightItem; that
        /// method only ever sets them to true, so once any row needs a player the flag stays set.
        /// </summary>
        public bool loadAudioJS;
        public bool loadFlwPlayer5;
        public bool showLightboxTitle;
        public bool showMediaTitle;
        public bool showMediaDescription;
        public bool showLightboxDescription;
        public bool showDownloadLink;
        public bool showSmbComments;
        public bool showSmbRating;
        public bool showLightboxThumbnails;
        public bool showSmbSocialSharing;
        public bool enableLocalization;
        public bool ShowToolTips;
        public bool AudioPlayOnLoad;
        public bool LightboxShowFullscreen;
        public bool UseFlowPlayer;
        public bool GalleryInfo;
        public bool MovInFlash;
        public bool NGShowName;
        public bool NGShowdescription;
        public bool NestedGalleries;

        /// <summary>
        /// Generate Social Media Box Light Item
        /// </summary>
        /// <param name="drMediaRow">Media Row</param>
        /// <param name="smbLightSettings">SMB Light Settings</param>
        /// <param name="currentPageQueryStrings">Current Page Query Strings</param>
        /// <param name="useFriendlyUrls">Use Friendloy URLs</param>
        /// <param name="portalId">Portal Id</param>
        /// <param name="tabId">Tab Id</param>
        /// <param name="loadFlwPlayer5">Load FLW Player 5 Boolean</param>
        /// <param name="loadAudioJS">Load Audio JS Boolean</param>
        /// <returns>SMB Light Item</returns>
        protected LanraVex.Modules.LanraVexGallery.SocialMediaBox.Light.Item GenerateSmbLightItem(DataRow drMediaRow, SmbLiteSettings smbLightSettings, string currentPageQueryStrings, bool useFriendlyUrls,
            int portalId, int tabId, ref bool loadFlwPlayer5, ref bool loadAudioJS)
        {
            // Returns null for an unknown MediaType and for an embedded video with no recognisable
            // id, so callers must skip null results.
            SocialMediaBox.Light.Item smi = new SocialMediaBox.Light.Item();
            smi.id = drMediaRow["MediaId"].ToString();

            // Title is filled only when the settings allow it and the column is non-empty;
            // otherwise it keeps the Item default.
            if (smbLightSettings.ShowTitle && !string.IsNullOrEmpty(drMediaRow["MediaTitle"].ToString()))
                smi.title = drMediaRow["MediaTitle"].ToString();

            // The share URL is built only when at least one social network is enabled.
            if (smbLightSettings.ShowFacbook || smbLightSettings.ShowGooglePlus || smbLightSettings.ShowLinkedin
                || smbLightSettings.ShowPinterst || smbLightSettings.ShowTwitter)
            {
                // With current query "page=2&", module 5 and media 7, GetCurrentPageURL builds the
                // tab URL for page=2 and appends "mo=5&pid=7" after "?" or "&". This line then
                // adds "&mid=5&key=7".
                smi.socialUrl = string.Concat(GetCurrentPageURL(currentPageQueryStrings, "&mo=" + smbLightSettings.ModuleID.ToString() + "&pid=" + smi.id.ToString()), "&mid=", smbLightSettings.ModuleID.ToString(), "&key=", smi.id.ToString());
            }

            // Matching is exact and case-sensitive, so "image" would fall to the default branch
            // and return null.
            switch (drMediaRow["MediaType"].ToString())
            {
                case "Image":
                    smi.type = "image";
                    smi.src = drMediaRow["MediaContent"].ToString();
                    break;
                case "Music":
                    {
                        loadAudioJS = true;
                        smi.type = "audio";
                        smi.src = drMediaRow["MediaContent"].ToString();
                    }
                    break;
                case "Video":
                    // Signals the caller that the Flowplayer script is needed.
                    loadFlwPlayer5 = true;
                    smi.type = "video";
                    // Video items are always tagged as HLS streams, whatever file the content
                    // points to.
                    smi.source = "application/x-mpegURL";
                    smi.src = drMediaRow["MediaContent"].ToString();
                    // Cuts from the first ".mp4" onward, so "media/clip.mp4" becomes "media/clip".
                    // The match is case-sensitive, so ".MP4" is left in place.
                    if (smi.src.Contains(".mp4"))
                        smi.src = smi.src.Substring(0, smi.src.IndexOf(".mp4"));
                    // When the stored dimensions cannot be applied, the player falls back to 480
                    // by 360.
                    if (!smi.setFlowplayerDimensions(drMediaRow["MediaDimentions"].ToString()))
                    {
                        smi.width = 480;
                        smi.height = 360;
                    }
                    break;
                case "EmbedVideo":
                    smi.type = "video";
                    // The source is detected from the lowercased poster URL, but the video id is
                    // read from the URL in its original casing.
                    smi.source = StringHelpers.GetEmbedVideoSource(drMediaRow["MediaPosterURL"].ToString().ToLower());
                    smi.videoId = StringHelpers.VideoIdFromUrl(smi.source, drMediaRow["MediaPosterURL"].ToString());
                    // Without a video id the row cannot be embedded, so no item is produced.
                    if (string.IsNullOrEmpty(smi.videoId)) return null;
                    if (!smi.setEmbeddedVideoDimensions(drMediaRow["MediaDimentions"].ToString()))
                    {
                        smi.width = 480;
                        smi.height = 360;
                    }
                    break;
                default:
                    return null;
            }
            return smi;
        }

        /// <summary>
        /// Get Media URL Back Link for sharing URL to  Social Networks
        /// </summary>
        /// <param name="oPictureID">Picture ID </param>
        /// <returns>Media URL Back</returns>
        protected string GetMediaURLBackLink(object oPictureID)
        {
            // Collects "key=value&" pairs; each kept pair ends with '&', so the image and module
            // pair can be appended directly.
            string queryStrings = "";
            string value;
            // Sometimes there is data in key1==value1 . We want to take it and combine it with ImageID to created LanraVexGallery shareable URL.
            foreach (string key1 in Request.QueryString.Keys)
            {
                // ASP.NET reports a query item with no '=' (such as "?foo") under a null key, so
                // such items are dropped here.
                if (key1 != null)
                {
                    // Do not use XSS attack key or value in url.
                    if (!StringHelpers.IsXSSAttack(key1) && key1.ToLowerInvariant() != "imageid"
                        && key1.ToLowerInvariant() != "moduleid" && key1.ToLowerInvariant() != "parentcatid"
                        && key1.ToLowerInvariant() != "catid" && key1.ToLowerInvariant() != "key")
                    {
                        // For a key repeated in the query, NameValueCollection returns all its
                        // values joined by commas.
                        value = Request.QueryString[key1];
                        if (!StringHelpers.IsXSSAttack(value))
                            queryStrings += key1 + "=" + value + "&";
                    }
                }
            }
            // Convert.ToInt32 gives 0 for null and throws for non-numeric text or DBNull.
            int PictureID = Convert.ToInt32(oPictureID);
            // Request "?tab=3&imageid=9" with picture 40 and module 12 gives
            // "tab=3&imageID=40&moduleid=12".
            queryStrings += "imageID=" + PictureID.ToString() + "&moduleid=" + base.ModuleId.ToString();
            // The URL of the current tab, with no control key or extra parameters.
            string tabUrl = DotNetNuke.Common.Globals.NavigateURL("", "");
            var mediaURL = tabUrl + "?" + queryStrings;
            return mediaURL;
        }

        /// <summary>
        /// Get Current Page Query Strings to create URL for SharingURL back.
        /// </summary>
        /// <returns>Current Page Query Strings</returns>
        protected string GetCurrentPageQueryStrings()
        {
            // Same filter as GetMediaURLBackLink, but with no image and module pair added. The
            // result is empty or ends with '&', which GetCurrentPageURL relies on when it trims
            // the last character.
            string queryStrings = "";
            string value;
            foreach (string key1 in Request.QueryString.Keys)
            {
                if (key1 != null)
                {
                    if (!StringHelpers.IsXSSAttack(key1) && key1.ToLowerInvariant() != "imageid"
                        && key1.ToLowerInvariant() != "moduleid" && key1.ToLowerInvariant() != "parentcatid"
                        && key1.ToLowerInvariant() != "catid" && key1.ToLowerInvariant() != "key")
                    {
                        value = Request.QueryString[key1];
                        if (!StringHelpers.IsXSSAttack(value))
                            queryStrings += key1 + "=" + value + "&";
                    }
                }
            }
            return queryStrings;
        }

        /// <summary>
        /// The first argument is the "k=v&amp;" list from GetCurrentPageQueryStrings and becomes
        /// part of the tab path. The second holds extra parameters that are always appended after
        /// '?' or '&amp;'.
        /// </summary>
        protected string GetCurrentPageURL(string mediaURL, string outQueryStrings)
        {

            if (useFriendlyUrls)
            {
                if (!string.IsNullOrEmpty(mediaURL))
                {
                    // "page=2&sort=asc&" becomes "/page=2&sort=asc" and then "/page=2/sort=asc".
                    // Dropping the last character assumes the trailing '&'.
                    mediaURL = "/" + mediaURL.Remove(mediaURL.Length - 1);
                    mediaURL = mediaURL.Replace('&', '/');
                }
                // The provider receives the tab (read with caching allowed) and a path such as
                // "tabid/42/page=2/sort=asc".
                mediaURL = DotNetNuke.Services.Url.FriendlyUrl.FriendlyUrlProvider.Instance().FriendlyUrl(
                    new DotNetNuke.Entities.Tabs.TabController().GetTab(this.TabId, this.PortalId, false), "tabid/" + this.TabId.ToString() + mediaURL);
            }
            else if (!string.IsNullOrEmpty(mediaURL))
            {
                // Splitting with RemoveEmptyEntries drops the empty piece after the trailing '&';
                // each "k=v" becomes an extra NavigateURL parameter.
                string[] param = mediaURL.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                mediaURL = Globals.NavigateURL(this.TabId, "", param);
            }
            else mediaURL = Globals.NavigateURL(this.TabId, "");
            outQueryStrings = outQueryStrings.TrimStart('&'); // callers give "&mo=..."; the separator is added here
            // Uses '&' when the built URL already has a query, otherwise starts one with '?'.
            if (mediaURL.Contains("?"))
                mediaURL = mediaURL + "&" + outQueryStrings;
            else
                mediaURL = mediaURL + "?" + outQueryStrings;
            return mediaURL;
        }

        /// <summary>
        /// Get Facebook Iframe Like Button.
        /// </summary>
        /// <param name="oPictureID">Picture ID</param>
        /// <returns>Facebook Iframe Like Button</returns>
        protected string GetFacbookIframeLikeButton(object oPictureID)
        {
            string faceBook = "";
            // Both settings must equal "Yes" exactly; otherwise an empty string is returned.
            if (lightboxGallerySettings.SocialSharingButtons == "Yes" && lightboxGallerySettings.ShowFacebook == "Yes")
            {
                int PictureID = Convert.ToInt32(oPictureID);
                // TAB_BACK_LINK is a token replaced below with the encoded back link.
                faceBook = "http://www.facebook.com/plugins/like.php?app_id=YOUR_FACEBOOK_APP_ID&href=TAB_BACK_LINK&send=false&layout=button_count&amp;show_faces=true&width=450&action=like&font&amp;height=21&amp;appId=YOUR_FACEBOOK_APP_ID";
                string mediaURL = GetMediaURLBackLink(oPictureID);


                // The back link is URL-encoded so its own '?' and '&' stay inside the href value.
                // Encoding the extra parameters separately and concatenating them gives the same
                // text as encoding the whole string.
                string strMediaURL = Server.UrlEncode(mediaURL);
                strMediaURL = strMediaURL + Server.UrlEncode("&mo=" + base.ModuleId.ToString() + "&pid=" + PictureID.ToString() + "&key=");
                faceBook = faceBook.Replace("TAB_BACK_LINK", strMediaURL);
            }
            return faceBook;
        }

        /// <summary>
        /// Get Google Plus 1 Button
        /// </summary>
        /// <param name="oPictureID">Picture ID</param>
        /// <returns>Google Plus 1 Button</returns>
        protected string GetGooglePlusButton(object oPictureID)
        {
            string googlePlus = "";
            // Same "Yes" checks as the Facebook builder, using the Google Plus setting.
            if (lightboxGallerySettings.SocialSharingButtons == "Yes" && lightboxGallerySettings.ShowGooglePlus == "Yes")
            {
                int PictureID = Convert.ToInt32(oPictureID);

                googlePlus = "https://plus.google.com/share?url=TAB_BACK_LINK";
                string mediaURL = GetMediaURLBackLink(oPictureID);

                // Unlike the Facebook and Pinterest builders, the back link and extra parameters
                // are inserted here without URL encoding.
                string strMediaURL = mediaURL;
                strMediaURL = strMediaURL + ("&mo=" + base.ModuleId.ToString() + "&pid=" + PictureID.ToString() + "&key=");
                googlePlus = googlePlus.Replace("TAB_BACK_LINK", strMediaURL);
            }
            return googlePlus;
        }

        /// <summary>
        /// Get Twitter Button
        /// </summary>
        /// <param name="oPictureID">Picture ID</param>
        /// <returns>Twitter Button</returns>
        protected string GetTwitterButton(object oPictureID)
        {
            string twitter = "";
            // Same "Yes" checks, using the Twitter setting; the link is inserted unencoded, as for
            // Google Plus.
            if (lightboxGallerySettings.SocialSharingButtons == "Yes" && lightboxGallerySettings.ShowTwitter == "Yes")
            {
                int PictureID = Convert.ToInt32(oPictureID);

                twitter = @"http://twitter.com/share?url=TAB_BACK_LINK";
                string mediaURL = GetMediaURLBackLink(oPictureID);

                string strMediaURL = mediaURL;
                strMediaURL = strMediaURL + ("&mo=" + base.ModuleId.ToString() + "&pid=" + PictureID.ToString() + "&key=");
                twitter = twitter.Replace("TAB_BACK_LINK", strMediaURL);
            }
            return twitter;
        }

        /// <summary>
        /// Get Pinterest Button
        /// </summary>
        /// <param name="oPictureID">Picture ID</param>
        /// <param name="oFileNme">File Name</param>
        /// <param name="ThumbURl">Thumb URL</param>
        /// <param name="MediaType">Media Type</param>
        /// <param name="Description">Media Description</param>
        /// <returns>Pinterest Button</returns>
        protected string GetPinterestButton(object oPictureID, object oFileNme, object ThumbURl, object MediaType, object Description)
        {
            string Pinterest = "";
            if (lightboxGallerySettings.SocialSharingButtons == "Yes" && lightboxGallerySettings.ShowPinterest == "Yes")
            {
                int PictureID = Convert.ToInt32(oPictureID);
                // Description is added through its ToString value, as passed in.
                Pinterest = "http://pinterest.com/pin/create/link/?description=" + Description + "&url=TAB_BACK_LINK&media=MEDIA_URL";
                string mediaURL = GetMediaURLBackLink(oPictureID);


                string strMediaURL = Server.UrlEncode(mediaURL);
                strMediaURL = strMediaURL + Server.UrlEncode("&mo=" + base.ModuleId.ToString() + "&pid=" + PictureID.ToString() + "&key=");
                string strMedia = "";
                if (MediaType.ToString() == "Image") strMedia = HttpContext.Current.Request.Url.Scheme + "://" +
                       HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath + oFileNme.ToString();
                else strMedia = HttpContext.Current.Request.Url.Scheme + "://" +
                       HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath + ThumbURl.ToString();
                // The encoded media address is added after the encoded back link, and the whole
                // string then replaces TAB_BACK_LINK.
                strMediaURL = strMediaURL + "&media=" + Server.UrlEncode(strMedia);
                Pinterest = Pinterest.Replace("TAB_BACK_LINK", strMediaURL);
            }
            return Pinterest;
        }

        /// <summary>
        /// Get Thumb Path Where Media Thumbnails are saved Together.
        /// </summary>
        /// <param name="ViewerThumb">ViewerThumb</param>
        /// <param name="pictureId">Picture ID</param>
        /// <param name="supportWebp">Support WebP File Type</param>
        /// <returns>Thumb Path</returns>
        protected string GetThumbPath(object ViewerThumb, object pictureId, bool supportWebp)
        {
            // Stays empty when ViewerThumb is null or DBNull.
            string thumbPath = "";
            string ThumbPathCommon = "";
            if (ViewerThumb != null && ViewerThumb != System.DBNull.Value)
            {
                if (supportWebp)
                {
                    // HomeDirectory "/Portals/0/", module 12, DisplayType "Lightbox", picture 40
                    // and thumb "cat.jpg" give
                    // "/Portals/0/LanraVexGallery-12/Lightbox/CacheData/40cat.webp".
                    thumbPath = base.PortalSettings.HomeDirectory.ToString() + @"LanraVexGallery-" + base.ModuleId.ToString() + @"/" + lightboxGallerySettings.DisplayType + @"/CacheData/" + pictureId.ToString() + Path.GetFileNameWithoutExtension(ViewerThumb.ToString()) + ".webp";
                }
                else
                {
                    // Same path with the original name kept, for example
                    // ".../CacheData/40cat.jpg".
                    thumbPath = base.PortalSettings.HomeDirectory.ToString() + @"LanraVexGallery-" + base.ModuleId.ToString() + @"/" + lightboxGallerySettings.DisplayType + @"/CacheData/" + pictureId.ToString() + ViewerThumb.ToString();

                }
            }

            // An existing per-picture file is used as is, without copying.
            if (File.Exists(Server.MapPath(thumbPath)))
                return thumbPath;
            if (supportWebp) return GetThumbPath(ViewerThumb, pictureId, false); // no WebP of it: the original format, not copied under a .webp name

            // The shared cache file has no picture id prefix, for example ".../CacheData/cat.jpg".
            ThumbPathCommon = base.PortalSettings.HomeDirectory.ToString() + @"LanraVexGallery-" + base.ModuleId.ToString() + @"/" + lightboxGallerySettings.DisplayType + @"/CacheData/" + ViewerThumb.ToString();
            if (File.Exists(Server.MapPath(ThumbPathCommon)))
            {
                // Copies the shared thumbnail to the per-picture name, overwriting any file
                // already there, so later calls find it at the first check.
                File.Copy(Server.MapPath(ThumbPathCommon), Server.MapPath(thumbPath), true);
            }
            // Returned even when neither file exists, so the caller may get a path with no file
            // behind it.
            return thumbPath;
        }
    }
}
