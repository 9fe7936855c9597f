/*
 * Registers the gallery's stylesheets and scripts before rendering and binds the nested-gallery
 * list. OnPreRender derives each asset path from the control path and chooses assets from class
 * fields such as isHTML5, loadFlwPlayer5, loadAudioJS, ShowToolTips and the lightbox selection
 * code. LoadNestedGalleries fetches the configured galleries for the current user and locale,
 * sorts them, and binds one page of them to dlNestedCategory, with gvNestedPaging's page index
 * choosing which page is shown.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DotNetNuke.Services.Localization;
using System.Data.SqlClient;
using DotNetNuke.UI.UserControls;
using System.Web.UI.WebControls.Expressions;
using DotNetNuke.Services.FileSystem;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;


namespace LanraVex.Modules.LanraVexGallery
{
    public partial class DesktopModules_LanraVexGallery_Controls_LightboxControl : PortalModuleBase
    {
        protected override void OnPreRender(EventArgs e)
        {
            // One ResourceManager built on the current Page receives every stylesheet and script
            // registration below.
            ResourceManager ResourceManager = new ResourceManager(Page);

            if (isHTML5)
            {
                // Each path removes "/Controls" from ControlPath to reach the module root:
                // "/DesktopModules/LanraVexGallery/Controls/" becomes
                // "/DesktopModules/LanraVexGallery/", then "css/bootstrap.css" is appended.
                // Replace removes every occurrence of "/Controls", not just the last.
                ResourceManager.RegisterStyleSheet(this.ControlPath.Replace("/Controls", "") + "css/bootstrap.css");
            }

            ResourceManager.RegisterStyleSheet(this.ControlPath.Replace("/Controls", "") + "css/styles.css");
            // The two theme file names come straight from the lightbox settings and are appended
            // under "themes/" without any check.
            ResourceManager.RegisterStyleSheet(this.ControlPath.Replace("/Controls", "") + "themes/" + lightboxGallerySettings.TGCSSFile);
            ResourceManager.RegisterStyleSheet(this.ControlPath.Replace("/Controls", "") + "themes/" + lightboxGallerySettings.LightboxFullscreenTheme);

            // Media player and audio styles are added whenever the flags are set, whatever the
            // lightbox selection, while their scripts are added only inside the selection branches
            // below.
            if (loadFlwPlayer5)
            {
                ResourceManager.RegisterStyleSheet(this.ControlPath.Replace("/Controls", "") + "css/flowplayer-5.4.0.css");
            }

            if (loadAudioJS)
            {
                ResourceManager.RegisterStyleSheet(this.ControlPath.Replace("/Controls", "") + "css/audioplayer.css");
            }

            if (ShowToolTips)
            {
                ResourceManager.RegisterStyleSheet(this.ControlPath.Replace("/Controls", "") + "Scripts/powertip/jquery.powertip.css");
                ResourceManager.RegisterScript(this.ControlPath.Replace("/Controls", "") + "Scripts/powertip/jquery.powertip.min.js");
            }

            if (LightboxShowFullscreen)
            {
                ResourceManager.RegisterScript(this.ControlPath.Replace("/Controls", "") + "Scripts/nivo-slider/jquery.nivo.slider.pack.js");
            }

            // The selection code picks one asset set: "lb1", "lb3", or "lb2"/"lb4". Any other
            // value loads only the common assets above and jScript.js below.
            if (lightboxGallerySettings.LightboxSelection == "lb1")
            {
                if (isHTML5)
                {
                    ResourceManager.RegisterScript(this.ControlPath.Replace("/Controls", "") + "Scripts/bootstrap.js");
                }

                ResourceManager.RegisterScript(this.ControlPath.Replace("/Controls", "") + "Scripts/freewall.js");
            }

            else if (lightboxGallerySettings.LightboxSelection == "lb3")
            {
                ResourceManager.RegisterStyleSheet(this.ControlPath.Replace("/Controls", "") + "css/lightcase.css");
                ResourceManager.RegisterStyleSheet(this.ControlPath.Replace("/Controls", "") + "Scripts/prettyphoto/prettyPhoto.css");
                ResourceManager.RegisterScript(this.ControlPath.Replace("/Controls", "") + "Scripts/lightcase/lightcase.js");

                // The sharing scripts are external and protocol-relative, so they load over the
                // page's own scheme. This branch reads socialMediaBox.smbMainSettings without a
                // null check, unlike the smbLiteSettings branch further down.
                if (!galleryPortalSettings.DisableSharingButtons)
                {
                    if (socialMediaBox.smbMainSettings.ShowTwitter)
                    {
                        ResourceManager.ExplicitlyRegisterScript("//platform.twitter.com/widgets.js");
                    }

                    if (socialMediaBox.smbMainSettings.ShowGooglePlus)
                    {
                        ResourceManager.ExplicitlyRegisterScript("//apis.google.com/js/plusone.js");
                    }

                    if (socialMediaBox.smbMainSettings.ShowLinkedin)
                    {
                        ResourceManager.ExplicitlyRegisterScript("//platform.linkedin.com/in.js");
                    }

                    if (socialMediaBox.smbMainSettings.ShowPinterst)
                    {
                        ResourceManager.ExplicitlyRegisterScript("//assets.pinterest.com/js/pinit.js");
                    }
                }

                // Unlike the lb2/lb4 branch, this branch adds the player and audio scripts only
                // when their flags are set.
                if (loadFlwPlayer5)
                {
                    ResourceManager.RegisterScript(this.ControlPath.Replace("/Controls", "") + "Scripts/flowplayer/flowplayer-5.4.0.js");
                }

                if (loadAudioJS)
                {
                    ResourceManager.RegisterScript(this.ControlPath.Replace("/Controls", "") + "Scripts/audioplayer/audiojs/audio.js");
                }

                ResourceManager.RegisterScript(this.ControlPath.Replace("/Controls", "") + "Scripts/prettyphoto/jquery.prettyPhoto.js");
            }

            else if (lightboxGallerySettings.LightboxSelection == "lb2" || lightboxGallerySettings.LightboxSelection == "lb4")
            {
                // The lb2/lb4 set always registers the player and audio scripts, whatever
                // loadFlwPlayer5 and loadAudioJS hold. The query strings are part of the
                // registered paths.
                ResourceManager.RegisterStyleSheet(this.ControlPath.Replace("/Controls", "") + "Scripts/fancybox/jquery.fancybox.css");
                ResourceManager.RegisterScript(this.ControlPath.Replace("/Controls", "") + "Scripts/fancybox/jquery.mousewheel-3.0.6.pack.js");
                ResourceManager.RegisterScript(this.ControlPath.Replace("/Controls", "") + "Scripts/fancybox/jquery.fancybox.js?v=2.1.4");
                ResourceManager.RegisterScript(this.ControlPath.Replace("/Controls", "") + "css/jquery.fancybox-buttons.js?v=1.0.5");
                ResourceManager.RegisterStyleSheet(this.ControlPath.Replace("/Controls", "") + "css/flowplayer-5.4.0.css");
                ResourceManager.RegisterStyleSheet(this.ControlPath.Replace("/Controls", "") + "css/jquery.fancybox-buttons.css?v=1.0.5");
                ResourceManager.RegisterScript(this.ControlPath.Replace("/Controls", "") + "Scripts/flowplayer/flowplayer-5.4.0.js");
                ResourceManager.RegisterScript(this.ControlPath.Replace("/Controls", "") + "Scripts/audioplayer/audiojs/audio.js");

                // The null check on smbLiteSettings skips all sharing scripts when those settings
                // are absent.
                if (!galleryPortalSettings.DisableSharingButtons && smbLiteSettings != null)
                {
                    if (smbLiteSettings.ShowTwitter)
                    {
                        ResourceManager.ExplicitlyRegisterScript("//platform.twitter.com/widgets.js");
                    }

                    if (smbLiteSettings.ShowGooglePlus)
                    {
                        ResourceManager.ExplicitlyRegisterScript("//apis.google.com/js/plusone.js");
                    }

                    if (smbLiteSettings.ShowLinkedin)
                    {
                        ResourceManager.ExplicitlyRegisterScript("//platform.linkedin.com/in.js");
                    }

                    if (smbLiteSettings.ShowPinterst)
                    {
                        ResourceManager.ExplicitlyRegisterScript("//assets.pinterest.com/js/pinit.js");
                    }
                }
            }

            // jScript.js is registered after every branch, so it is added for all selection
            // values.
            ResourceManager.RegisterScript(this.ControlPath.Replace("/Controls", "") + "Scripts/jScript.js");
            jQuery = edsJquery.jQVersion;
        }

        private void LoadNestedGalleries()
        {
            // Clearing first means rows from an earlier load are not kept, before the variable is
            // reassigned below.
            dsGalleriesToShow.Clear();
            // Rebuilds a clean comma list: "3,,7," splits into "3" and "7" and becomes "3,7". An
            // empty setting gives "".
            string[] galleryIds = lightboxGallerySettings.NGGalleriesToShow.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            string concatenatedGalleries = "";

            foreach (string galleryId in galleryIds)
            {
                concatenatedGalleries = concatenatedGalleries + galleryId + ",";
            }

            concatenatedGalleries = concatenatedGalleries.TrimEnd(',');

            // The result depends on PortalId, ModuleId, UserId and localecode, so it holds
            // galleries listed for this user and locale under the given sort settings.
            dsGalleriesToShow = DataAcess.SelectGalleryListWithPermissions(PortalId, ModuleId, concatenatedGalleries, lightboxGallerySettings.NestedSorting, lightboxGallerySettings.NestedSortingAscType, UserId, localecode);
            // The view sort is set as "column direction" from the same settings, for example
            // "Title ASC" if those hold "Title" and "ASC".
            dsGalleriesToShow.Tables[0].DefaultView.Sort = lightboxGallerySettings.NestedSorting + " " + lightboxGallerySettings.NestedSortingAscType;

            // Int32.Parse throws when the "GalleryID" view-state entry is missing or not a number,
            // so it must be stored before this method runs.
            int ParentCategory = DataAcess.SelectCategoryId(PortalId, Int32.Parse(ViewState["GalleryID"] as String));
            DataSet NestedTop = DataAcess.SelectLocalizedCategoryTitleDescription(PortalId, ParentCategory, localecode);
            // Reads the second column of the first row as the breadcrumb text. The query must
            // return at least one row, or the indexer throws.
            lbBCTOPGallery.Text = NestedTop.Tables[0].Rows[0].ItemArray[1].ToString();

            dlNestedCategory.RepeatColumns = NGColumns;

            // The paged source shows only the page at gvNestedPaging.PageIndex, NGCategoryItems
            // rows per page, laid out in NGColumns columns.
            objNestedPageSource.DataSource = dsGalleriesToShow.Tables[0].DefaultView;
            objNestedPageSource.PageSize = NGCategoryItems;
            objNestedPageSource.CurrentPageIndex = gvNestedPaging.PageIndex;
            objNestedPageSource.AllowPaging = true;
            dlNestedCategory.DataSource = objNestedPageSource;
            dlNestedCategory.DataBind();

            // The grid is bound to the whole dataset with the same page size, so its pager counts
            // the same pages as the list.
            gvNestedPaging.PageSize = NGCategoryItems;
            gvNestedPaging.DataSource = dsGalleriesToShow;
            gvNestedPaging.DataBind();

            // The pager is only ever turned on here, never turned off, so with one page it keeps
            // whatever visibility it had before.
            if (objNestedPageSource.PageCount > 1)
            {
                gvNestedPaging.Visible = true;
            }
        }
    }
}
