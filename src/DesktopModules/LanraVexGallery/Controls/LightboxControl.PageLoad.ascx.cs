/*
 * Reads a per-module XML settings file and portal-level gallery settings into the fields that the
 * lightbox gallery markup and scripts use, and then decides what the control renders. The method
 * first finds the resource file, adds an IE10 compatibility meta tag, loads the localized strings
 * and the locale state, and takes the portal settings from the cache. If the XML file is missing,
 * it hides the gallery, shows a configure message and stops. Otherwise it reads each node, with
 * defaults through null checks or try/catch, then applies the portal sharing override, the WebP
 * choice, the mobile lightbox switch and an optional query-string lookup of the gallery id. Unless
 * DisplayType is "Thumbnails", it then works out layout and download strings, loads either the
 * nested gallery list or the lightbox gallery, and for a deep link to a media item moves the pager
 * to the page that holds it. Any exception ends up in ProcessModuleLoadException.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using DotNetNuke;
using DotNetNuke.Security.Roles;
using DotNetNuke.Entities.Users;
using DotNetNuke.Common;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Host;
using System.Data;
using DotNetNuke.Security;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Web.UI.WebControls.WebParts;
using DotNetNuke.Services.Localization;
using DotNetNuke.Entities.Modules.Actions;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace LanraVex.Modules.LanraVexGallery
{
    /// <summary>
    /// LanraVexGallery Lightbox Control
    /// </summary>
    public partial class DesktopModules_LanraVexGallery_Controls_LightboxControl : PortalModuleBase
    {


        #region Event Handlers



        /// <summary>
        /// Page_Load runs when the control is loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            string sLocalResourceFile;
            // If ControlPath contains "Controls/LightboxControl.ascx", that segment becomes
            // "LightboxControl.ascx", so strings come from the resource file one folder up.
            // Otherwise the path is used unchanged.
            sLocalResourceFile = base.ControlPath.Replace("Controls/LightboxControl.ascx", "LightboxControl.ascx");

            // Everything below runs inside this try, so an exception part way through the settings
            // leaves the fields set so far and passes the error to ProcessModuleLoadException at
            // the end.
            try
            {




            HttpBrowserCapabilities MyBrowser = Request.Browser;

            // IE10 is detected in two ways: the browser capabilities type "ie10" with major
            // version 10, or a user agent containing "MSIE 10". A null UserAgent is replaced by an
            // empty string because Regex.IsMatch does not accept null input.
            if ((MyBrowser.Type.ToLower() == "ie10" && MyBrowser.MajorVersion == 10) || Regex.IsMatch(Request.UserAgent ?? "", "MSIE 10"))
            {
                // If no control with id "innerhead" is found, nothing is added. Otherwise the meta
                // literal goes in at index 0, so it comes before anything else already in that
                // container.
                HtmlGenericControl innerhead = (HtmlGenericControl)Page.FindControl("innerhead");
                Literal meta = new Literal();
                meta.Text = "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=EmulateIE9\">";
                if (innerhead != null)
                {
                    innerhead.Controls.AddAt(0, meta);
                }
            }

            // Per-module prefix, for example ModuleId 412 gives "div_id_412". The deep-link script
            // at 880 builds its selector from it, so two modules on one page target different
            // elements.
            ModuleNBR = "div_id_" + ModuleId.ToString();
            // Every UI string is looked up by key in the resource file worked out above, once per
            // load, and held in fields for the markup.
            OpenLinkText = DotNetNuke.Services.Localization.Localization.GetString("OpenMediaInNew", sLocalResourceFile);
            strOpenMedia = DotNetNuke.Services.Localization.Localization.GetString("lblOpenMedia.Text", sLocalResourceFile);
            strUserUpload = DotNetNuke.Services.Localization.Localization.GetString("lblUserUpload.Text", sLocalResourceFile);
            strApprove = DotNetNuke.Services.Localization.Localization.GetString("lblApprove.Text", sLocalResourceFile);
            strDownloadImage = DotNetNuke.Services.Localization.Localization.GetString("lblDownload.Text", sLocalResourceFile);
            strAll = DotNetNuke.Services.Localization.Localization.GetString("Ngshowall.Text", sLocalResourceFile);
            ShowFullscreen = DotNetNuke.Services.Localization.Localization.GetString("ShowFullscreen", sLocalResourceFile);
            EmailText = DotNetNuke.Services.Localization.Localization.GetString("Email.Text", sLocalResourceFile);
            EmailTextSubject = DotNetNuke.Services.Localization.Localization.GetString("EmailTextSubject.Text", sLocalResourceFile);
            PrintImageText = DotNetNuke.Services.Localization.Localization.GetString("PrintImageText.Text", sLocalResourceFile);
            
            // Scheme of the current request, such as "http" or "https".
            urlScheme = HttpContext.Current.Request.Url.Scheme;

            LocaleController lc = new LocaleController();
            // The page locale is only recorded when the portal has more than one locale and the
            // page locale is not the portal default. With one or no locales, localization is
            // turned off and "en-US" is used. With several locales and the default (or a null)
            // page locale, neither branch runs and both fields keep their earlier values.
            Dictionary<string, Locale> li = lc.GetLocales(PortalId);
            if (li.Count > 1)
            {
                var CurrentLocale = DotNetNuke.Services.Localization.Localization.GetPageLocale(PortalSettings);

                if (CurrentLocale != null && CurrentLocale.Name != PortalSettings.DefaultLanguage)
                {
                    enableLocalization = true;
                    localecode = CurrentLocale.Name;
                }
            }
            else
            {
                enableLocalization = false;
                localecode = "en-US";
            }

            // Fills galleryPortalSettings by ref. Its DisableSharingButtons flag is applied at 252
            // on top of the module's own sharing settings.
            CacheController.GetGalleryPortalSettingsFromCache(PortalId, ref galleryPortalSettings);

            HostPath = HttpContext.Current.Request.Url.Scheme + Uri.SchemeDelimiter + HttpContext.Current.Request.ServerVariables["HTTP_HOST"].ToString();

            // The user agent is lower-cased once per test, so matching ignores case. Any of
            // iphone, ipod, opera mini or ipad sets isHTML5. Other agents leave it at its current
            // value.
            if (Request.UserAgent != null && (Request.UserAgent.ToLowerInvariant().Contains("iphone")
                || Request.UserAgent.ToLowerInvariant().Contains("ipod")
                || Request.UserAgent.ToLowerInvariant().Contains("opera mini")
                || Request.UserAgent.ToLowerInvariant().Contains("ipad")))
            {
                isHTML5 = true;
            }

            // The settings file name puts ModuleId ({1}) before the control path with
            // "LightboxControl.ascx" removed ({0}). The same string is built again at 121, so the
            // two must stay in step.
            if (!File.Exists(Server.MapPath(String.Format(@"~/Data/lightbox_main_{1}_{0}.xml", base.ControlPath.Replace("LightboxControl.ascx", ""), ModuleId))))
            {
                // With no settings file, the gallery update panel is hidden and the
                // ConfigureGallery text is shown in ltOpenImage. The early return skips every
                // setting below.
                upTableGallery.Visible = false;
                ltOpenImage.Text = DotNetNuke.Services.Localization.Localization.GetString("ConfigureGallery", sLocalResourceFile);
                return;
            }
            else
            {
                xmlDocument.Load(Server.MapPath(String.Format(@"~/Data/lightbox_main_{1}_{0}.xml", base.ControlPath.Replace("LightboxControl.ascx", ""), ModuleId)));
                // SelectSingleNode with a plain name looks only at direct children of the root
                // element. Nodes read without a null check, such as GalleryID, must exist and hold
                // a text child, or the NullReferenceException goes to the outer catch.
                var root = xmlDocument.DocumentElement;
                lightboxGallerySettings.GalleryID = root.SelectSingleNode("GalleryID").ChildNodes[0].Value.ToString();

                // A nested-gallery deep link is honoured only on the first GET and only when
                // ngModuleId equals this module's id, so other modules on the page ignore it.
                // hfNestedOpen then holds a gallery id instead of "0", which makes the test at 843
                // skip the nested list.
                if (!IsPostBack && Request.QueryString["ngGalleryId"] != null && Request.QueryString["ngModuleId"] != null)
                {
                    if (Request.QueryString["ngModuleId"] == ModuleId.ToString())
                    {
                        lightboxGallerySettings.GalleryID = Request.QueryString["ngGalleryId"];
                        hfNestedOpen.Value = lightboxGallerySettings.GalleryID;
                        ViewState["NGCategoryID"] = lightboxGallerySettings.GalleryID;
                    }
                }
                // Kept in ViewState so postbacks can recover the gallery in use. It is written
                // again at 698, 720 and 817 after later overrides.
                ViewState["GalleryID"] = lightboxGallerySettings.GalleryID;

                // DisplayType is required. Any value other than "Thumbnails" leads to the full
                // rendering branch at 728. "Thumbnails" hides the gallery panel at 921.
                lightboxGallerySettings.DisplayType = root.SelectSingleNode("DisplayType").ChildNodes[0].Value.ToString();
                // Optional nodes are read only when present and non-empty, so a missing node
                // leaves the field at its declared value.
                if (root.SelectSingleNode("LightboxType") != null && root.SelectSingleNode("LightboxType").HasChildNodes)
                {
                    LightboxType = root.SelectSingleNode("LightboxType").ChildNodes[0].Value.ToString();
                }

                if (root.SelectSingleNode("showLightboxTitle")!= null && root.SelectSingleNode("showLightboxTitle").HasChildNodes)
                {
                    // bool.TryParse sets its out argument to false when parsing fails, so a
                    // present but unreadable value such as "yes" turns the flag off rather than
                    // keeping its earlier value. The same holds for every TryParse into a field
                    // below.
                    bool.TryParse(root.SelectSingleNode("showLightboxTitle").ChildNodes[0].Value, out showLightboxTitle);
                }

                // These are required. TGColumns and TGImageWidth are later turned into integers
                // for the responsive layout at 822. TGCSSFile loses its last four characters at
                // 818.
                lightboxGallerySettings.TGColumns = root.SelectSingleNode("TGColumns").ChildNodes[0].Value.ToString();
                lightboxGallerySettings.TGImageHeight = root.SelectSingleNode("TGImageHeight").ChildNodes[0].Value.ToString();
                lightboxGallerySettings.TGImageWidth = root.SelectSingleNode("TGImageWidth").ChildNodes[0].Value.ToString();
                lightboxGallerySettings.TGItemsPerPage = root.SelectSingleNode("TGItemsPerPage").ChildNodes[0].Value.ToString();
                lightboxGallerySettings.TGCSSFile = root.SelectSingleNode("TGCSSFile").ChildNodes[0].Value.ToString();
                lightboxGallerySettings.ShowTitle = root.SelectSingleNode("ShowTitle").ChildNodes[0].Value.ToString();


                if (root.SelectSingleNode("showMediaTitle") != null && root.SelectSingleNode("showMediaTitle").HasChildNodes)
                {
                    bool.TryParse(root.SelectSingleNode("showMediaTitle").ChildNodes[0].Value, out showMediaTitle);
                }

                if (root.SelectSingleNode("showMediaDescription") != null && root.SelectSingleNode("showMediaDescription").HasChildNodes)
                {
                    bool.TryParse(root.SelectSingleNode("showMediaDescription").ChildNodes[0].Value, out showMediaDescription);
                }


                lightboxGallerySettings.ShowDescription = root.SelectSingleNode("ShowDescription").ChildNodes[0].Value.ToString();

                lightboxGallerySettings.VGSkin = root.SelectSingleNode("VGSkin").ChildNodes[0].Value.ToString();
                lightboxGallerySettings.InfoButton = root.SelectSingleNode("InfoButton").ChildNodes[0].Value.ToString();

                
                if (root.SelectSingleNode("showLbDescription") != null && root.SelectSingleNode("showLbDescription").HasChildNodes)
                {
                    bool.TryParse(root.SelectSingleNode("showLbDescription").ChildNodes[0].Value, out showLightboxDescription);
                }


                lightboxGallerySettings.AllowFullscren = root.SelectSingleNode("AllowFullscren").ChildNodes[0].Value.ToString();
                // Lower-cased so that later string comparisons don't depend on how the value was
                // written in the file.
                lightboxGallerySettings.TGSmartResize = root.SelectSingleNode("TGSmartResize").ChildNodes[0].Value.ToString().ToLowerInvariant();

                if (root.SelectSingleNode("showDownloadLink") != null && root.SelectSingleNode("showDownloadLink").HasChildNodes)
                {
                    bool.TryParse(root.SelectSingleNode("showDownloadLink").ChildNodes[0].Value, out showDownloadLink);
                }

                // Try/catch reads give a fixed fallback when the node is missing or has no child.
                // Because the catch catches everything, the fallback also covers any other failure
                // on that line.
                try
                {
                    lightboxGallerySettings.EbnableUserUpload = root.SelectSingleNode("EbnableUserUpload").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    lightboxGallerySettings.EbnableUserUpload = "false";
                }

                try
                {
                    lightboxGallerySettings.JpegQuality = root.SelectSingleNode("JpegQuality").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    // Fallback JPEG quality "30" when the node cannot be read.
                    lightboxGallerySettings.JpegQuality = "30";
                }

                try
                {
                    lightboxGallerySettings.LbNestedbackButtonPos = root.SelectSingleNode("LbNestedbackButtonPos").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    lightboxGallerySettings.LbNestedbackButtonPos = "left";
                }
                // Both sorting values share one try. If NestedSortingAscType is missing,
                // NestedSorting is overwritten with "Manual" even though it was read successfully
                // a line earlier.
                try
                {
                    lightboxGallerySettings.NestedSorting = root.SelectSingleNode("NestedSorting").ChildNodes[0].Value.ToString(); ;
                    lightboxGallerySettings.NestedSortingAscType = root.SelectSingleNode("NestedSortingAscType").ChildNodes[0].Value.ToString(); 
                }
                catch
                {
                    lightboxGallerySettings.NestedSorting = "Manual";
                    lightboxGallerySettings.NestedSortingAscType = "false";
                }
                // The four sharing values fall back together: one missing node resets all four to
                // "false", including those already read.
                try
                {
                    lightboxGallerySettings.SocialSharingButtons = root.SelectSingleNode("SocialSharingButtons").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.ShowTwitter = root.SelectSingleNode("ShowTwitter").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.ShowFacebook = root.SelectSingleNode("ShowFacebook").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.ShowGooglePlus = root.SelectSingleNode("ShowGooglePlus").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    lightboxGallerySettings.SocialSharingButtons = "false";
                    lightboxGallerySettings.ShowTwitter = "false";
                    lightboxGallerySettings.ShowFacebook = "false";
                    lightboxGallerySettings.ShowGooglePlus = "false";


                }
                // Print, email and lightbox sharing values are lower-cased and all fall back to
                // "false" together.
                try
                {

                    lightboxGallerySettings.LightboxShowPrint = root.SelectSingleNode("LightboxShowPrint").ChildNodes[0].Value.ToString().ToLowerInvariant();
                    lightboxGallerySettings.LightboxShowEmail = root.SelectSingleNode("LightboxShowEmail").ChildNodes[0].Value.ToString().ToLowerInvariant();
                    lightboxGallerySettings.LightboxSocialSharing = root.SelectSingleNode("LightboxSocialSharing").ChildNodes[0].Value.ToString().ToLowerInvariant();
                }
                catch
                {
                    lightboxGallerySettings.LightboxShowPrint = "false";
                    lightboxGallerySettings.LightboxShowEmail = "false";
                    lightboxGallerySettings.LightboxSocialSharing = "false";
                }

                // The portal-wide switch is applied after the module values have been read, so it
                // wins over them. ShowPinterest is read after this point and is not affected by
                // it.
                if (galleryPortalSettings.DisableSharingButtons)
                {
                    lightboxGallerySettings.SocialSharingButtons = "false";
                    lightboxGallerySettings.ShowTwitter = "false";
                    lightboxGallerySettings.ShowFacebook = "false";
                    lightboxGallerySettings.ShowGooglePlus = "false";
                    lightboxGallerySettings.LightboxSocialSharing = "false";
                }

                

                // Here a missing or empty node gets an explicit "false" rather than keeping the
                // earlier value.
                if (root.SelectSingleNode("ShowPinterest") != null && root.SelectSingleNode("ShowPinterest").HasChildNodes)
                {
                    lightboxGallerySettings.ShowPinterest = root.SelectSingleNode("ShowPinterest").ChildNodes[0].Value.ToString();
                }
                else
                {
                    lightboxGallerySettings.ShowPinterest = "false";
                }

                if (root.SelectSingleNode("NGGalResizeProportionally") != null && root.SelectSingleNode("NGGalResizeProportionally").HasChildNodes)
                {
                    lightboxGallerySettings.NGGalResizeProportionally = root.SelectSingleNode("NGGalResizeProportionally").ChildNodes[0].Value.ToString();
                }
                else
                {
                    lightboxGallerySettings.NGGalResizeProportionally = "false";
                }

                try
                {
                    lightboxGallerySettings.RandomizeMedia = root.SelectSingleNode("RandomizeMedia").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    lightboxGallerySettings.RandomizeMedia = "false";
                }
                try
                {
                    lightboxGallerySettings.MediaSorting = root.SelectSingleNode("MediaSorting").ChildNodes[0].Value.ToString(); 
                }
                catch
                {
                    lightboxGallerySettings.MediaSorting = "Manual";
                }
                try
                {
                    lightboxGallerySettings.MediaSortingAscType = root.SelectSingleNode("MediaSortingAscType").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    lightboxGallerySettings.MediaSortingAscType = "false";
                }

                // Lower-cased for the exact comparison at 730. Only "lanravexloader" selects that
                // preloader, and any other value selects the bubbling one.
                try
                {
                    lightboxGallerySettings.PreloaderType = root.SelectSingleNode("PreloaderType").ChildNodes[0].Value.ToString().ToLowerInvariant();
                }
                catch
                {
                    lightboxGallerySettings.PreloaderType = "lanravexloader";
                }
                try
                {
                    // Fallback "All Galleries". The node is read again at 576, where a failure
                    // keeps whatever this block set.
                    lightboxGallerySettings.NestedCategory = root.SelectSingleNode("NestedCategory").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    lightboxGallerySettings.NestedCategory = "All Galleries";
                }
                try
                {
                    lightboxGallerySettings.ApproveMedia = root.SelectSingleNode("ApproveMedia").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    lightboxGallerySettings.ApproveMedia = "false";
                }

                // When this ends up false, pnlFullscreenlink is hidden at 746.
                if (root.SelectSingleNode("LightboxShowFullscreen") != null && root.SelectSingleNode("LightboxShowFullscreen").HasChildNodes)
                {
                    bool.TryParse(root.SelectSingleNode("LightboxShowFullscreen").ChildNodes[0].Value, out LightboxShowFullscreen);
                }

                try
                {
                    lightboxGallerySettings.PortfolioMenuType = root.SelectSingleNode("PortfolioMenuType").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    lightboxGallerySettings.PortfolioMenuType = "Simple";
                }
                try
                {
                    lightboxGallerySettings.PortfolioShowArrows = root.SelectSingleNode("PortfolioShowArrows").ChildNodes[0].Value.ToString().ToLowerInvariant();
                }
                catch
                {
                    lightboxGallerySettings.PortfolioShowArrows = "false";
                }
                try
                {
                    lightboxGallerySettings.PortfolioAutoHideArrows = root.SelectSingleNode("PortfolioAutoHideArrows").ChildNodes[0].Value.ToString().ToLowerInvariant();
                }
                catch
                {
                    lightboxGallerySettings.PortfolioAutoHideArrows = "false";
                }

                // Only the file names are stored here. At 743–744 they are prefixed with the
                // module's PortfolioDDMenu folder paths.
                if (root.SelectSingleNode("ProtfolioDDMFile") != null && root.SelectSingleNode("ProtfolioDDMFile").HasChildNodes)
                {
                    ProtfolioDDMFile = root.SelectSingleNode("ProtfolioDDMFile").ChildNodes[0].Value.ToString();
                }

                if (root.SelectSingleNode("PortfolioArrowFile") != null && root.SelectSingleNode("PortfolioArrowFile").HasChildNodes)
                {
                    PortfolioArrowFile = root.SelectSingleNode("PortfolioArrowFile").ChildNodes[0].Value.ToString();
                }

                if (root.SelectSingleNode("AudioPlayOnLoad") != null && root.SelectSingleNode("AudioPlayOnLoad").HasChildNodes)
                {
                    bool.TryParse(root.SelectSingleNode("AudioPlayOnLoad").ChildNodes[0].Value, out AudioPlayOnLoad);
                }

                try
                {
                    
                    lightboxGallerySettings.PortfolioDisplayTitle = root.SelectSingleNode("PortfolioDisplayTitle").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    lightboxGallerySettings.PortfolioDisplayTitle = "";
                }

                try
                {
                    // The setting is stored under the node name GalleryDisplayType. It and
                    // NGShowAllGalleries fall back to "false" together and drive the
                    // nested-versus-lightbox choice at 843.
                    lightboxGallerySettings.DisplayNestedGalleries = root.SelectSingleNode("GalleryDisplayType").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.NGShowAllGalleries = root.SelectSingleNode("NGShowAllGalleries").ChildNodes[0].Value.ToString();
                    
                }
                catch
                {
                    lightboxGallerySettings.DisplayNestedGalleries = "false";
                    lightboxGallerySettings.NGShowAllGalleries = "false";
                }
                if (root.SelectSingleNode("NGCategoryItems") != null && root.SelectSingleNode("NGCategoryItems").HasChildNodes)
                {
                    // int.TryParse sets the field to 0 when the text is not an integer.
                    int.TryParse(root.SelectSingleNode("NGCategoryItems").ChildNodes[0].Value, out NGCategoryItems);
                }
                if (root.SelectSingleNode("LightBoxSlideShow") != null && root.SelectSingleNode("LightBoxSlideShow").HasChildNodes)
                {
                    // Lower-cased. The value "false" is replaced at 812 by the slideshow interval
                    // string.
                    LightBoxSlideShow = root.SelectSingleNode("LightBoxSlideShow").ChildNodes[0].Value.ToString().ToLowerInvariant();
                }

                try
                {

                    lightboxGallerySettings.LightBoxSlideShowInterval = root.SelectSingleNode("LightBoxSlideShowInterval").ChildNodes[0].Value.ToString().ToLowerInvariant();
                }
                catch
                { 
                    // Fallback interval "4500" as a string.
                    lightboxGallerySettings.LightBoxSlideShowInterval = "4500";
                }

                if (root.SelectSingleNode("showLightboxThumbnails") != null && root.SelectSingleNode("showLightboxThumbnails").HasChildNodes)
                {
                    bool.TryParse(root.SelectSingleNode("showLightboxThumbnails").ChildNodes[0].Value, out showLightboxThumbnails);
                }
                try
                {
                    // Lower-cased switch with a "false" fallback.
                    lightboxGallerySettings.LightBoxSSAP = root.SelectSingleNode("LightBoxSSAP").ChildNodes[0].Value.ToString().ToLowerInvariant();
                }
                catch
                {
                    lightboxGallerySettings.LightBoxSSAP = "false";
                }

                if (root.SelectSingleNode("AnimSpeed") != null && root.SelectSingleNode("AnimSpeed").HasChildNodes)
                {
                    AnimSpeed = root.SelectSingleNode("AnimSpeed").ChildNodes[0].Value.ToString();
                }


                try
                {
                    // Empty fallback. At 780 the split then gives a single empty role name.
                    lightboxGallerySettings.DownloadRoles = root.SelectSingleNode("DownloadRoles").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    lightboxGallerySettings.DownloadRoles = "";
                }
                try
                {

                    lightboxGallerySettings.UseViewAsDownload = root.SelectSingleNode("UseViewAsDownload").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    lightboxGallerySettings.UseViewAsDownload = "false";
                }
                try
                {
                    // OpenMediaUrl and NewWindow share one try, so one missing node resets both to
                    // "false".
                    lightboxGallerySettings.OpenMediaUrl = root.SelectSingleNode("OpenMediaUrl").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.NewWindow = root.SelectSingleNode("NewWindow").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    lightboxGallerySettings.OpenMediaUrl = "false";
                    lightboxGallerySettings.NewWindow = "false";
                }


                try
                {
                    lightboxGallerySettings.LightBoxSSAP = root.SelectSingleNode("LightBoxSSAP").ChildNodes[0].Value.ToString().ToLowerInvariant(); ;
                }
                catch
                {
                    lightboxGallerySettings.LightBoxSSAP = "false";
                }

                if (root.SelectSingleNode("PlayOnLoadLB") != null && root.SelectSingleNode("PlayOnLoadLB").HasChildNodes)
                {
                    // One node feeds both fields. PlayOnLoad is later turned into "{}" or "false"
                    // at 768, while PlayOnLoadLB keeps the lower-cased text.
                    PlayOnLoadLB = root.SelectSingleNode("PlayOnLoadLB").ChildNodes[0].Value.ToString().ToLowerInvariant();
                    PlayOnLoad = root.SelectSingleNode("PlayOnLoadLB").ChildNodes[0].Value.ToString().ToLowerInvariant();
                }

                try
                {
                    lightboxGallerySettings.LightboxFullscreenTheme = root.SelectSingleNode("LightboxFullscreenTheme").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    // Fallback theme file "dark_rounded.css". At 810 the part after the last dot
                    // is removed to get the theme name "dark_rounded".
                    lightboxGallerySettings.LightboxFullscreenTheme = "dark_rounded.css";
                }



                // The WebP switch is compared with the exact text "true" at 507, so "True" here
                // does not turn WebP on.
                if (root.SelectSingleNode("EnableWebpImages") != null && root.SelectSingleNode("EnableWebpImages").HasChildNodes)
                {
                    lightboxGallerySettings.EnableWebpImages = root.SelectSingleNode("EnableWebpImages").ChildNodes[0].Value.ToString();
                }
                else
                {
                    lightboxGallerySettings.EnableWebpImages = "false";
                }

                if (root.SelectSingleNode("WebpImageQuality") != null && root.SelectSingleNode("WebpImageQuality").HasChildNodes)
                {
                    lightboxGallerySettings.WebpImageQuality = root.SelectSingleNode("WebpImageQuality").ChildNodes[0].Value.ToString();
                }
                else
                {
                    lightboxGallerySettings.WebpImageQuality = "85";
                }
                // AcceptTypes holds the comma-separated Accept entries, and LINQ Contains needs an
                // exact element. So "image/webp" must appear as its own entry, and an entry
                // carrying parameters such as ";q=0.8" does not match.
                if (Request.AcceptTypes != null && lightboxGallerySettings.EnableWebpImages == "true" && Request.AcceptTypes.Contains("image/webp"))
                {
                    generateWebp = true;
                }
                if (generateWebp)
                {
                    // Recording "webp" in ViewState lets a later postback keep generateWebp true
                    // even if that request's accept types lack image/webp. Once set during a
                    // page's life, it stays set for the rest of it.
                    ViewState["ImageType"] = "webp";
                }
                if (!string.IsNullOrEmpty(ViewState["ImageType"] as string) && ViewState["ImageType"].ToString() == "webp")
                {
                    generateWebp = true;
                }

                // All nine tooltip values share one try, so one missing node replaces all of them
                // with the defaults in the catch. Those defaults are quoted script literals, such
                // as "'bottom left'", because they are written straight into script.
                try
                {
                    lightboxGallerySettings.TooltipPosition = root.SelectSingleNode("TooltipPosition").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.TargetPosition = root.SelectSingleNode("TargetPosition").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.ShowEffect = root.SelectSingleNode("ShowEffect").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.ShowEffectDuration = root.SelectSingleNode("ShowEffectDuration").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.HideEffect = root.SelectSingleNode("HideEffect").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.HideEffectDuration = root.SelectSingleNode("HideEffectDuration").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.TooltipBorder = root.SelectSingleNode("TooltipBorder").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.TooltipRadius = root.SelectSingleNode("TooltipRadius").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.TooltipTheme = root.SelectSingleNode("TooltipTheme").ChildNodes[0].Value.ToString();

                    // Both effects become script object text with the duration inserted as it
                    // stands. For example, ShowEffectDuration "400" gives { effect: "fadeIn",
                    // duration: 400 }, so the duration must be numeric text for the script to
                    // parse.
                    if (lightboxGallerySettings.ShowEffect == "FadeIn" || lightboxGallerySettings.ShowEffect == "SlideIn")
                    {
                        lightboxGallerySettings.ShowEffect = "{ effect: \"fadeIn\", duration: " + lightboxGallerySettings.ShowEffectDuration + " }";
                    }
                    else
                    {
                        lightboxGallerySettings.ShowEffect = "{ effect: \"fadeIn\", duration: " + lightboxGallerySettings.ShowEffectDuration + " }";
                    }

                    if (lightboxGallerySettings.HideEffect == "FadeIn" || lightboxGallerySettings.HideEffect == "SlideIn")
                    {
                        lightboxGallerySettings.HideEffect = "{ effect: \"fadeOut\", duration: " + lightboxGallerySettings.HideEffectDuration + " }";
                    }
                    else
                    {
                        lightboxGallerySettings.HideEffect = "{ effect: \"fadeOut\", duration: " + lightboxGallerySettings.HideEffectDuration + " }";
                    }

                }
                catch
                {
                    lightboxGallerySettings.TooltipPosition = "'bottom left'";
                    lightboxGallerySettings.TargetPosition = "'top right'";
                    lightboxGallerySettings.ShowEffectDuration = "400";
                    lightboxGallerySettings.HideEffectDuration = "400";
                    lightboxGallerySettings.TooltipBorder = "'2px solid #222'";
                    lightboxGallerySettings.TooltipRadius = "'0em 2em 2em 2em'";
                    lightboxGallerySettings.TooltipTheme = "'tooltipster-shadow'";
                    // The fallback effects are built after their durations are set to "400", which
                    // yields the same fadeIn and fadeOut objects as above.
                    lightboxGallerySettings.ShowEffect = "{ effect: \"fadeIn\", duration: " + lightboxGallerySettings.ShowEffectDuration + " }";
                    lightboxGallerySettings.HideEffect = "{ effect: \"fadeOut\", duration: " + lightboxGallerySettings.HideEffectDuration + " }";

                }
                if (root.SelectSingleNode("UseFlowPlayer") != null && root.SelectSingleNode("UseFlowPlayer").HasChildNodes)
                {
                    bool.TryParse(root.SelectSingleNode("UseFlowPlayer").ChildNodes[0].Value, out UseFlowPlayer);
                }

                if (root.SelectSingleNode("GalleryInfo") != null && root.SelectSingleNode("GalleryInfo").HasChildNodes)
                {
                    bool.TryParse(root.SelectSingleNode("GalleryInfo").ChildNodes[0].Value, out GalleryInfo);
                }

                try
                {
                    // The empty catch keeps the NestedCategory value from 316 if this read fails.
                    lightboxGallerySettings.NestedCategory = root.SelectSingleNode("NestedCategory").ChildNodes[0].Value.ToString();
                }
                catch (Exception)
                {
                }

                if (root.SelectSingleNode("MovInFlash") != null && root.SelectSingleNode("MovInFlash").HasChildNodes)
                {
                    bool.TryParse(root.SelectSingleNode("MovInFlash").ChildNodes[0].Value, out MovInFlash);
                }

                if (root.SelectSingleNode("NGColumns") != null && root.SelectSingleNode("NGColumns").HasChildNodes)
                {
                    // NGColumns becomes 0 on unreadable text and is used as a divisor at 837.
                    int.TryParse(root.SelectSingleNode("NGColumns").ChildNodes[0].Value, out NGColumns);
                }
              
                if (root.SelectSingleNode("NGShowName") != null && root.SelectSingleNode("NGShowName").HasChildNodes)
                {
                    bool.TryParse(root.SelectSingleNode("NGShowName").ChildNodes[0].Value, out NGShowName);
                }
                if (root.SelectSingleNode("NGShowdescription") != null && root.SelectSingleNode("NGShowdescription").HasChildNodes)
                {
                    bool.TryParse(root.SelectSingleNode("NGShowdescription").ChildNodes[0].Value, out NGShowdescription);
                }

                
                try
                {
                    // NGGalleriesToShow falls back to "0" and SSTNProportionally to "false", both
                    // together.
                    lightboxGallerySettings.NGGalleriesToShow = root.SelectSingleNode("NGGalleriesToShow").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.SSTNProportionally = root.SelectSingleNode("SSTNProportionally").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    lightboxGallerySettings.NGGalleriesToShow = "0";
                    lightboxGallerySettings.SSTNProportionally = "false";
                }

                if (root.SelectSingleNode("ShowToolTips") != null && root.SelectSingleNode("ShowToolTips").HasChildNodes)
                {
                    bool.TryParse(root.SelectSingleNode("ShowToolTips").ChildNodes[0].Value, out ShowToolTips);
                }

                try
                {
                    lightboxGallerySettings.LightboxFullscreenShowNavigation = root.SelectSingleNode("LightboxFullscreenShowNavigation").ChildNodes[0].Value.ToString().ToLowerInvariant();
                }
                catch
                {
                    lightboxGallerySettings.LightboxFullscreenShowNavigation = "false";
                }

                try
                {
                    // Nested thumbnail sizes fall back to "125" together. NGThumbWidth is
                    // converted to an integer at 838, so it must be integer text.
                    lightboxGallerySettings.NGThumbHeight = root.SelectSingleNode("NGThumbHeight").ChildNodes[0].Value.ToString();
                    lightboxGallerySettings.NGThumbWidth = root.SelectSingleNode("NGThumbWidth").ChildNodes[0].Value.ToString();
                }
                catch (Exception)
                {
                    lightboxGallerySettings.NGThumbHeight = "125";
                    lightboxGallerySettings.NGThumbWidth = "125";
                }

                if (root.SelectSingleNode("FixedResponsiveLayoutTypeSelect") != null && root.SelectSingleNode("FixedResponsiveLayoutTypeSelect").HasChildNodes)
                {
                    // Lower-cased with a "fixed" fallback. Any value other than "fixed" selects
                    // the responsive sizing at 820.
                    lightboxGallerySettings.FixedResponsiveLayoutTypeSelect = root.SelectSingleNode("FixedResponsiveLayoutTypeSelect").ChildNodes[0].Value.ToString().ToLowerInvariant();
                }
                else
                {
                    lightboxGallerySettings.FixedResponsiveLayoutTypeSelect = "fixed";
                }
				try
                {
                    lightboxGallerySettings.LbNestedbackButtonPos = root.SelectSingleNode("LbNestedbackButtonPos").ChildNodes[0].Value.ToString();
                }
                catch
                {
                    lightboxGallerySettings.LbNestedbackButtonPos = "left";
                }
                if (root.SelectSingleNode("LightboxSelection") != null && root.SelectSingleNode("LightboxSelection").HasChildNodes)
                {
                    // Fallback lightbox "magnificpopup". The name is later compared exactly, both
                    // at 663 and at 875.
                    lightboxGallerySettings.LightboxSelection = root.SelectSingleNode("LightboxSelection").ChildNodes[0].Value.ToString();
                }
                else
                {
                    lightboxGallerySettings.LightboxSelection = "magnificpopup";
                }

                // Both spellings are accepted. On a mobile device the selection is switched to
                // "ng-gal-lightcase". A device counts as mobile when browser capabilities say so
                // or, failing that, when the user agent matches ipod or iphone regardless of case.
                // iPad agents are not matched here.
                if (lightboxGallerySettings.LightboxSelection == "magnificpopup" || lightboxGallerySettings.LightboxSelection == "magnific") // added for compatibility
                {

                    var IsMobileDevice = Request.Browser.IsMobileDevice;
                    if (!IsMobileDevice && !string.IsNullOrEmpty(Request.UserAgent))
                    {
                        //Create the regular exprssion object with the device to match
                        RegexOptions ops = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled;
                        IsMobileDevice = new System.Text.RegularExpressions.Regex("ipod|iphone", ops).IsMatch(Request.UserAgent);
                    }
                    //Check for Iphone or Ipod
                    if (IsMobileDevice)
                    {
                        lightboxGallerySettings.LightboxSelection = "ng-gal-lightcase";
                    }

                }

                // Hiding the gallery only hides the panel and shows the message. There is no
                // return, so the rest of the settings processing still runs.
                bool HideLightBoxGallery = false;

                if (root.SelectSingleNode("HideLightBoxGallery") != null && root.SelectSingleNode("HideLightBoxGallery").HasChildNodes)
                {
                    bool.TryParse(root.SelectSingleNode("HideLightBoxGallery").ChildNodes[0].Value, out HideLightBoxGallery);
                }

                if (HideLightBoxGallery)
                {
                    upTableGallery.Visible = false;
                    ltOpenImage.Text = DotNetNuke.Services.Localization.Localization.GetString("HideLightBoxGallery.Text", sLocalResourceFile);
                }

                // Only the exact value "false" is swapped for an HTML comment, so markup that
                // writes this field out emits a comment instead of the word.
                if (lightboxGallerySettings.SocialSharingButtons == "false") // for compatibli
                {
                    lightboxGallerySettings.SocialSharingButtons = "<!-- No Social Sharing -->";
                }
                ViewState["GalleryID"] = lightboxGallerySettings.GalleryID.ToString();
                ViewState["NestedCategory"] = lightboxGallerySettings.NestedCategory;
                // The host-level friendly-URL switch is copied so the markup can build links to
                // match.
                useFriendlyUrls = Host.UseFriendlyUrls;

                // IntegrateBlog is required. When it is "true", QueryString is also required.
                lightboxGallerySettings.IntegrateBlog = root.SelectSingleNode("IntegrateBlog").ChildNodes[0].Value.ToString();

                if (lightboxGallerySettings.IntegrateBlog == "true")
                {
                    lightboxGallerySettings.QueryString = root.SelectSingleNode("QueryString").ChildNodes[0].Value.ToString();
                    // DisplayType is forced to "Thumbnails" first, so it goes back to the XML
                    // value only when a matching row is found. With no query parameter or no
                    // matching row, the "Thumbnails" path at 921 hides the gallery.
                    lightboxGallerySettings.DisplayType = "Thumbnails";

                    if (Request.QueryString[lightboxGallerySettings.QueryString] != null)
                    {
                        // A throwaway GridView runs the ObjectDataSource select when DataBind is
                        // called. The positional parameters are filled before that call: 0 is the
                        // portal, 1 the module and 2 the query-string value.
                        GridView gvIntegrate = new GridView();
                        gvIntegrate.DataSource = odsIntegrate;
                        odsIntegrate.SelectParameters[0].DefaultValue = PortalId.ToString();
                        odsIntegrate.SelectParameters[1].DefaultValue = ModuleId.ToString();
                        odsIntegrate.SelectParameters[2].DefaultValue = Request.QueryString[lightboxGallerySettings.QueryString];
                        gvIntegrate.DataBind();
                        if (gvIntegrate.Rows.Count > 0)
                        {
                            // The gallery id comes from the fifth cell (index 4) of the first
                            // returned row, so the column order of the data source's result
                            // matters here.
                            lightboxGallerySettings.GalleryID = gvIntegrate.Rows[0].Cells[4].Text.ToString();
                            ViewState["GalleryID"] = lightboxGallerySettings.GalleryID;
                            lightboxGallerySettings.DisplayType = root.SelectSingleNode("DisplayType").ChildNodes[0].Value.ToString();
                        }
                        gvIntegrate.Dispose();
                    }

                }

                if (lightboxGallerySettings.DisplayType != "Thumbnails")
                {
                    // The preloader style, class and inner markup are chosen together. The
                    // bubbling loader needs three spans with the ids its styles use.
                    if (lightboxGallerySettings.PreloaderType == "lanravexloader")
                    {
                        PreloaderBackground = "background:rgba(255,255,255,.9);";
                        PreloaderClass = "lanravexloader";
                        PreloaderImage = "";
                    }
                    else
                    {
                        PreloaderBackground = "background:rgba(255,255,255,.15);";
                        PreloaderClass = "bubblingG";
                        PreloaderImage = "<span id=\"bubblingG_1\"></span><span id=\"bubblingG_2\"></span><span id=\"bubblingG_3\"></span>";
                    }

                    // The module root comes from the control path with
                    // "Controls/LightboxControl.ascx" removed, and the stored file names are
                    // appended under the PortfolioDDMenu folders.
                    PortfolioArrowFile = base.ControlPath.Replace("Controls/LightboxControl.ascx", "") + @"Libraries/PortfolioDDMenu/Images/" + PortfolioArrowFile;
                    ProtfolioDDMFile = base.ControlPath.Replace("Controls/LightboxControl.ascx", "") + @"Libraries/PortfolioDDMenu/" + ProtfolioDDMFile;

                    if (!LightboxShowFullscreen)
                    {
                        pnlFullscreenlink.Visible = false;
                    }

                    // These switches are turned into script option text: only the exact "true"
                    // becomes "{}", and anything else, including "True", becomes "false".
                    if (lightboxGallerySettings.AllowFullscren == "true")
                    {
                        lightboxGallerySettings.AllowFullscren = "{}";
                    }
                    else
                    {
                        lightboxGallerySettings.AllowFullscren = "false";
                    }
                    if (lightboxGallerySettings.InfoButton == "true")
                    {
                        lightboxGallerySettings.InfoButton = "{}";
                    }
                    else
                    {
                        lightboxGallerySettings.InfoButton = "false";
                    }

                    if (PlayOnLoad == "true")
                    {
                        PlayOnLoad = "{}";
                    }
                    else
                    {
                        PlayOnLoad = "false";
                    }


                    //Start download option
                    bool HasDownloadRole = false;
                    // Each semicolon-separated role name is checked against the current user. For
                    // example, "Editors;Subscribers" grants download to a member of either role.
                    foreach (string str in lightboxGallerySettings.DownloadRoles.Split(';'))
                    {
                        if (base.UserInfo.IsInRole(str))
                        {
                            HasDownloadRole = true;
                        }
                    }

                    if (base.UserId == -1 && lightboxGallerySettings.DownloadRoles.Contains("All Users"))
                    {

                        HasDownloadRole = true;

                    }

                    // Any DownloadRoles text containing "All Users" grants download whether or not
                    // the user is logged in.
                    if (lightboxGallerySettings.DownloadRoles.Contains("All Users"))
                    {

                        HasDownloadRole = true;

                    }
                    // The download page URL is set only when the user has a role and the node
                    // enabled the link. Otherwise showDownloadLink is forced false, so markup can
                    // rely on that one flag.
                    if (HasDownloadRole && showDownloadLink)
                    {
                        ShowDownloadLinkLightbox = base.ControlPath.Replace("Controls/LightboxControl.ascx", "") + @"Controls/DownloadFile.aspx";
                    }
                    else
                    {
                        showDownloadLink = false;
                    }

                    // Keeps the text before the last dot, for example "dark_rounded.css" becomes
                    // "dark_rounded".
                    LightboxFullscreenTheme = lightboxGallerySettings.LightboxFullscreenTheme.Substring(0, lightboxGallerySettings.LightboxFullscreenTheme.LastIndexOf('.')); ;

                    // When the slideshow switch is "false", the field carries the interval text
                    // instead, for example "4500".
                    if (LightBoxSlideShow == "false")
                    {
                        LightBoxSlideShow = lightboxGallerySettings.LightBoxSlideShowInterval; // if type false, then still set to incase not editing in edit mode of settings
                    }

                    ViewState["GalleryID"] = lightboxGallerySettings.GalleryID;
                    // Removes the last four characters, meant for a ".css" suffix. For example,
                    // "classic.css" gives the class "classic".
                    CssClass = lightboxGallerySettings.TGCSSFile.Remove((lightboxGallerySettings.TGCSSFile.Length - 4));

                    if (lightboxGallerySettings.FixedResponsiveLayoutTypeSelect != "fixed")
                    {
                        // Responsive mode uses integer percentages and a pixel cap. For example,
                        // TGColumns "3" and TGImageWidth "200" give 100/3 = 33 percent and 3 ×
                        // (200 + 20) = 660. Fixed mode uses "auto" for both values and empty
                        // classes.
                        int columnWidthPercent = 100 / Convert.ToInt32(lightboxGallerySettings.TGColumns);
                        percentWidth = columnWidthPercent.ToString();
                        maxwidth = ((Convert.ToInt32(lightboxGallerySettings.TGColumns) * (Convert.ToInt32(lightboxGallerySettings.TGImageWidth) + 20)).ToString());
                        FixedResponsiveClass = "responsivelightboxclass";
                        FixedResponsiveNestedClass = "nestedresponsivelightboxclass";

                    }
                    else
                    {
                        percentWidth = "auto";
                        maxwidth = "auto";
                        FixedResponsiveClass = "";
                        FixedResponsiveNestedClass = "";
                    }

                    // The same sizing is worked out for nested thumbnails in both layout modes.
                    // For example, NGColumns 4 and NGThumbWidth "125" give 25 percent and 4 × 145
                    // = 580. An NGColumns of 0 throws DivideByZeroException, which the outer catch
                    // handles.
                    NGThumbWidthPercent = ((100 / NGColumns).ToString());
                    nestedmaxwidth = ((NGColumns * (Convert.ToInt32(lightboxGallerySettings.NGThumbWidth) + 20)).ToString());
                    // All nested panels are hidden first, and the branch below shows only what it
                    // needs.
                    pnlNestedGalleries.Visible = false;
                    pnlNestedGalleryBack.Visible = false;
                    pnlNestedGalleryBackTop.Visible = false;

                    // The nested list is shown only when nested display is "true" and no nested
                    // gallery is open (hfNestedOpen is "0"). The thumbnail panel is hidden while
                    // the list is shown. NGShowAllGalleries picks between BindNestedGalleries and
                    // LoadNestedGalleries. Otherwise the lightbox gallery is loaded.
                    if (lightboxGallerySettings.DisplayNestedGalleries == "true" && hfNestedOpen.Value == "0")
                    {
                        NestedGalleries = true;
                        pnlNestedGalleries.Visible = true;
                        pnlNestedGalleryBack.Visible = false;
                        pnlNestedGalleryBackTop.Visible = false;
                        pnlTGDisplay.Visible = false;  // hides only the thumbnail display, not the zoom display 


                        if (lightboxGallerySettings.NGShowAllGalleries == "true")
                        {
                            BindNestedGalleries();
                        }
                        else
                        {
                            LoadNestedGalleries();
                        }

                    }
                    else
                    {
                        LoadLightboxGallery();
                    }

                    // A media deep link is honoured only on the first GET, only for a matching
                    // lbmoduleId and only when mediaId is an integer.
                    int NoOfItems = gvTGPagination.PageSize;
                    int value = 0;
                    if (!IsPostBack && Request.QueryString["mediaId"] != null && Request.QueryString["lbmoduleId"] != null)
                    {
                        if (Request.QueryString["lbmoduleId"] == ModuleId.ToString())
                        {
                            if (int.TryParse(Request.QueryString["mediaId"], out value))
                            {
                                // For any selection other than the exact "magnificpopup", a
                                // startup script clicks the anchor inside the item's element. For
                                // example, module 412 and media 57 target
                                // ".ng-gal-open-img-lng-div_id_412-57 a".
                                if (lightboxGallerySettings.LightboxSelection != "magnificpopup")
                                {
                                    StringBuilder sb = new StringBuilder();
                                    sb.Append("<script type=\"text/javascript\">");
                                    sb.Append(jQuery + ".noConflict(); var $ngnz = jQuery.noConflict();");
                                    sb.Append(" $ngnz(function(){ $ngnz(\".ng-gal-open-img-lng-" + ModuleNBR + "-" + value.ToString() + " a\").trigger(\"click\");");
                                    sb.Append(" });");
                                    sb.Append("</script>");
                                    ltOpenImage.Text = sb.ToString();
                                }

                                // Finds the 1-based position of the row whose first column equals
                                // mediaId. The loop does not stop at a match, so if ids repeat,
                                // the last match wins.
                                int position = 0;
                                int currPagePos = -1;
                                foreach (DataRow dr in dsImages.Tables[0].Rows)
                                {
                                    if (dr.ItemArray[0].ToString() == value.ToString())
                                    {
                                        currPagePos = position + 1;
                                    }
                                    position++;
                                }

                                if (currPagePos != -1 && gvTGPagination.Visible == true)
                                {
                                    // Works out a zero-based page index from the position. With
                                    // PageSize 12, position 25 gives 2.083, which truncates to 2,
                                    // so page index 2 (rows 25–36). Position 24 gives exactly 2,
                                    // which is decremented to page index 1 (rows 13–24).
                                    decimal num = (decimal)currPagePos / NoOfItems;
                                    int currPageNo = Convert.ToInt32(decimal.Truncate(num));

                                    if (currPageNo == num)
                                    {
                                        currPageNo--;
                                        gvTGPagination.PageIndex = currPageNo;
                                    }
                                    else
                                    {
                                        gvTGPagination.PageIndex = currPageNo;
                                    }

                                    // The page-changed handler is called directly so the grid
                                    // rebinds for the new PageIndex.
                                    GridView1_PageIndexChanged(new object(), new System.EventArgs());
                                }
                            }
                        }
                    }

                }
                else
                {
                    // The "Thumbnails" display type hides the whole gallery update panel.
                    upTableGallery.Visible = false;
                }
                }
            }
            catch (Exception exc) //Module failed to load
            {
                // Module load failures are handed to the platform's module exception handling
                // instead of being thrown to the page.
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }







        #endregion




    }
}
