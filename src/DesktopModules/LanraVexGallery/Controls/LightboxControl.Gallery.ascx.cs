/*
 * Loads one lightbox gallery into the table view. The gallery id comes from the hidden
 * nested-gallery field or the module settings, and it is kept in ViewState for later postbacks.
 * The method fetches the media rows and adds computed display columns to the first table. It fills
 * those columns row by row and, depending on LightboxSelection, builds either SMB item scripts or
 * a JSON item array for the lite lightbox, which it registers as a startup script. It then binds
 * the paged data list and pagination grid, and sets the gallery title, description, nested
 * breadcrumb and back-button panels. The flags loadFlwPlayer5 and loadAudioJS are set here while
 * rows are processed, so they must be read only after this method runs.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DotNetNuke;
using System.Net.Mail;
using System.Xml;
using LanraVex.Modules.LanraVexGallery;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Portals;
using System.Web.UI.WebControls.Expressions;
using DotNetNuke.Security.Roles;
using LanraVex.Modules.LanraVexGallery.Common;
using DotNetNuke.Entities.Host;
using System.Collections.Generic;
using DotNetNuke.Services.FileSystem;
using DotNetNuke.Common.Utilities.Internal;
using System.Globalization;
using LanraVex.Modules.LanraVexGallery.SocialMediaBox.Light;
using Newtonsoft.Json;
using System.Text;
using DotNetNuke.Framework.JavaScriptLibraries;
using System.Web.Caching;
using DotNetNuke.Services.ClientCapability;

namespace LanraVex.Modules.LanraVexGallery
{
    public partial class DesktopModules_LanraVexGallery_Controls_LightboxControl : DotNetNuke.Entities.Modules.PortalModuleBase
    {
        /// <summary>
        /// The order inside matters: the gallery id must be settled before media is loaded, the
        /// rows must be filled before the script and the data binding, and the breadcrumb reads the
        /// ViewState ids written at the start.
        /// </summary>
        private void LoadLightboxGallery()
        {
            // Switches the module from the nested-gallery list to the table gallery view.
            pnlNestedGalleries.Visible = false;
            pnlTGDisplay.Visible = true;
            // A hidden field value of "0" means no nested gallery was picked. Any other value
            // replaces the configured GalleryID, so the gallery info and breadcrumb further down
            // also use the nested gallery.
            if (hfNestedOpen.Value != "0")
            {
                ViewState["NestedGalleryIDToOpen"] = hfNestedOpen.Value;

                lightboxGallerySettings.GalleryID = hfNestedOpen.Value;
            }
            else ViewState["NestedGalleryIDToOpen"] = lightboxGallerySettings.GalleryID;
            // Writes the chosen id back to the hidden field so it survives the next postback. For
            // example, with GalleryID "12" and the field at "0", ViewState gets "12" and the field
            // becomes "12", so the next call takes the first branch.
            hfNestedOpen.Value = ViewState["NestedGalleryIDToOpen"] as string;
            // Kept separately for the breadcrumb, which looks up the category of this gallery.
            ViewState["PrevGalleryIDToOpen"] = ViewState["NestedGalleryIDToOpen"] as string;

            // int.Parse throws if the stored id is not numeric, so the id must be an integer
            // string by this point.
            dsImages = DataAcess.GetLocalizedMediaWithPermissions(PortalId, int.Parse(ViewState["NestedGalleryIDToOpen"] as string), Convert.ToBoolean(lightboxGallerySettings.RandomizeMedia), lightboxGallerySettings.MediaSorting, lightboxGallerySettings.MediaSortingAscType, localecode, UserId);

            // Locks the DataSet instance, so two requests that hold the same object do not add
            // columns or write row values at the same time.
            lock (dsImages)
            {
                // This check stops the columns from being added twice when the same DataSet
                // instance already has them. Columns added without a type hold strings, and the
                // three Boolean columns can bind straight to Visible properties.
                if (!dsImages.Tables[0].Columns.Contains("MediaLinks"))
                {
                    dsImages.Tables[0].Columns.Add("MediaLinks");
                    dsImages.Tables[0].Columns.Add("MediaDownloadLink");
                    dsImages.Tables[0].Columns.Add("MediaTargetWin");
                    dsImages.Tables[0].Columns.Add("MediaNestedLink");

                    dsImages.Tables[0].Columns.Add("MediaToolTip");
                    dsImages.Tables[0].Columns.Add("MediaRel");
                    dsImages.Tables[0].Columns.Add("ThumbNailsPath");
                    dsImages.Tables[0].Columns.Add("MediaAlt");
                    dsImages.Tables[0].Columns.Add("TitleClass");
                    dsImages.Tables[0].Columns.Add("ShowMediaTitle", Type.GetType("System.Boolean"));
                    dsImages.Tables[0].Columns.Add("ShowMediaDescription", Type.GetType("System.Boolean"));

                    dsImages.Tables[0].Columns.Add("DisplayDownloadIcon");
                    dsImages.Tables[0].Columns.Add("DownLoadVisible", Type.GetType("System.Boolean"));

                    dsImages.Tables[0].Columns.Add("ImageFacbook");
                    dsImages.Tables[0].Columns.Add("ImageGooglePlus");
                    dsImages.Tables[0].Columns.Add("ImageTwitter");
                    dsImages.Tables[0].Columns.Add("RowNumber");

                    dsImages.Tables[0].Columns.Add("ImagePinterest");
                    // Commits the schema change before the rows are edited.
                    dsImages.AcceptChanges();
                }
                // These buffers are shared members, so they are emptied before the new gallery's
                // script is built.
                edsLightboxData.Remove(0, edsLightboxData.Length);
                edsLightboxItemJavaScript.Remove(0, edsLightboxItemJavaScript.Length);

                JsonSerializerSettings settingsJson = new JsonSerializerSettings();
                // Null item properties are left out of the JSON instead of being written as null.
                settingsJson.NullValueHandling = NullValueHandling.Ignore;
                settingsJson.StringEscapeHandling = StringEscapeHandling.EscapeHtml; // the items stand in an inline script

                SmbItemInitOptions seItem = new SmbItemInitOptions();
                SmbScriptInitOptions seScript = null;

                // This stays None for any LightboxSelection other than "0", "1" or "2". In that
                // case no item script is built and the data literal is hidden further down.
                LightBoxType currentLightboxType = LightBoxType.None;


                // "0" selects the SMB lightbox, which uses the socialMediaBox helper for data and
                // script generation.
                if (lightboxGallerySettings.LightboxSelection == "0")
                {
                    //SMB
                    string pluginPath = ControlPath.Replace("DesktopModules", "Providers");
                    // Passes admin status (superuser or portal administrator) and the locale, or
                    // an empty locale when localization is off.
                    socialMediaBox.loadSettingsAndPermissions(PortalId, ModuleId, UserId, UserInfo.IsSuperUser || UserInfo.IsInRole(PortalSettings.AdministratorRoleName), (enableLocalization ? localecode : ""), pluginPath);
                    socialMediaBox.pageURL = Request.Url.AbsoluteUri;

                    // The SMB data init goes into the data literal, separate from the script
                    // buffer.
                    edsLightboxData.Append(socialMediaBox.GenerateDataInit(ModuleId));
                    //Script
                    seScript = new SmbScriptInitOptions();
                    seScript.moduleID = ModuleId;
                    seScript.containerID = dlTableGallery.ClientID;
                    // Anonymous visitors (UserId -1) are asked for author info.
                    if (UserId == -1) seScript.requireAuthorInfo = true; else seScript.requireAuthorInfo = false;
                    // TryParse leaves autoplayVideo false when PlayOnLoadLB is not a boolean
                    // string.
                    bool.TryParse(PlayOnLoadLB, out seScript.autoplayVideo);

                    //Appping
                    seItem.moduleID = ModuleId;
                    seItem.portalID = PortalId;
                    seItem.tabID = TabId;
                    seItem.userIDVisitor = UserId;

                    //signal starting
                    edsLightboxItemJavaScript.Append(socialMediaBox.GenerateScriptInit(seScript, galleryPortalSettings.DisableSharingButtons, null));
                    // The query strings are read once here and reused for each item's back URL.
                    CurrentPageQueryStrings = GetCurrentPageQueryStrings();
                    currentLightboxType = LightBoxType.SMB;

                }
                else if (lightboxGallerySettings.LightboxSelection == "1" || lightboxGallerySettings.LightboxSelection == "2") //Photoswipe, Smb-Lite
                {
                    // Both "1" and "2" use the lite path. "2" is passed on to the script later as
                    // the smbType flag.
                    currentLightboxType = LightBoxType.SMBLite;
                    smbLiteSettings = SmbLiteSettingsDataDB.GetSmbLiteSettings(PortalId, ModuleId);

                    // Opens the JSON array of items, which is closed after the loop.
                    edsLightboxItemJavaScript.Append("[");
                }

                // Zero-based row position, used for RowNumber, the SMB mediaPosition and deciding
                // whether a comma separator is needed.
                int RepeatIndexCounter = 0;

                foreach (DataRow item in dsImages.Tables[0].Rows)
                {
                    item["MediaLinks"] = LinkOrLightbox(item["MediaContent"], item["MediaType"], item["MediaId"]);
                    item["MediaDownloadLink"] = GetLighboxImageDownURL(item["MediaPreviewThumb"], item["MediaContent"]);
                    item["MediaTargetWin"] = TargetWin();
                    item["MediaNestedLink"] = GetLighboxNestedURL();
                    item["MediaToolTip"] = GetDescription3(item["MediaDescription"], item["MediaId"]);
                    item["MediaRel"] = RelLink(item["MediaType"]);
                    item["ThumbNailsPath"] = GetThumbPath(item["MediaThumb"], item["MediaId"], generateWebp);
                    item["MediaAlt"] = MediaMethods.GetAlt(item["MediaTitle"].ToString(), item["MediaType"].ToString());
                    // When neither title nor description is shown, the caption gets the hiding
                    // style without inspecting the text.
                    if (showMediaTitle || showMediaDescription)
                    {
                        item["TitleClass"] = TitleClass(item["MediaTitle"], item["MediaDescription"]);
                    }
                    else
                    {
                        item["TitleClass"] = "TitleHideStyle";
                    }

                    //test if we show title?
                    if (showMediaTitle)
                    {
                        item["MediaTitle"] = item["MediaTitle"].ToString();
                        item["ShowMediaTitle"] = TitleToDisplay(item["MediaTitle"]);
                    } 
                    else
                    {
                        item["MediaTitle"] = "";
                        item["ShowMediaTitle"] = false;
                    }
                    

                    //test if we  show description?
                    if (showMediaDescription)
                    {
                        item["MediaDescription"] = item["MediaDescription"].ToString();
                        item["ShowMediaDescription"] = DescriptionToDisplay(item["MediaDescription"]);
                    }
                    else
                    {
                        item["MediaDescription"] = "";
                        item["ShowMediaDescription"] = false;
                    }


                    item["DisplayDownloadIcon"] = GetImageDownURL(item["MediaPreviewThumb"], item["MediaContent"]);
                    item["DownLoadVisible"] = GetDownloadVisible(item["MediaPreviewThumb"]);
                    // Share buttons are generated only for the exact value "Yes". Otherwise these
                    // columns stay DBNull.
                    if (lightboxGallerySettings.SocialSharingButtons == "Yes")
                    {
                        item["ImageFacbook"] = GetFacbookIframeLikeButton(item["MediaId"]);
                        item["ImageGooglePlus"] = GetGooglePlusButton(item["MediaId"]);
                        item["ImageTwitter"] = GetTwitterButton(item["MediaId"]);
                        item["ImagePinterest"] = GetPinterestButton(item["MediaId"], item["MediaContent"], item["MediaThumb"], item["MediaType"], item["MediaDescription"]);
                    }


                    item["RowNumber"] = RepeatIndexCounter;

                    #region [Create Json]
                    if (currentLightboxType == LightBoxType.SMB)
                    {
                        #region [SMB CASE]

                        // A new object for each row keeps fields set for the previous row, such as
                        // downloadUrl, videoType or journaID, from carrying over. Only the four
                        // shared ids are copied.
                        seItem = new SmbItemInitOptions { moduleID = seItem.moduleID, portalID = seItem.portalID, tabID = seItem.tabID, userIDVisitor = seItem.userIDVisitor };
                        seItem.mediaID = Convert.ToInt32(item["MediaId"]);
                        seItem.userIDUploader = Convert.ToInt32(item["MediaUploaderUserId"]);
                        seItem.mediaPosition = RepeatIndexCounter;
                        seItem.thumbnailPath = item["ThumbNailsPath"].ToString();
                        if (socialMediaBox.smbMainSettings.ShowTitle) seItem.title = item["MediaTitle"].ToString();
                        if (socialMediaBox.smbMainSettings.ShowDescription) seItem.description = item["MediaDescription"].ToString();
                        // A missing upload date falls back to the current server time.
                        if (socialMediaBox.smbMainSettings.ShowUploaderInfo) seItem.DateUploaded = (item["MediaDateUploaded"] == DBNull.Value) ? DateTime.Now : Convert.ToDateTime(item["MediaDateUploaded"]);


                        // Media types that match none of the four branches leave type and
                        // itemResource unset.
                        if (item["MediaType"].ToString() == MediaMethods._MediaMedia)
                        {
                            //Media
                            if (socialMediaBox.smbPermissions.AllowToDownload)
                                seItem.downloadUrl = item["DisplayDownloadIcon"].ToString();

                            seItem.itemResource = item["MediaContent"].ToString();
                            seItem.type = socialMediaBox._SmbMediaType;

                        }
                        else if (item["MediaType"].ToString() == MediaMethods._MediaVideo) //Video
                        {
                            seItem.type = socialMediaBox._SmbVideoType;
                            seItem.videoType = socialMediaBox._SmbHtml5VideoType;

                            var mediaContent = item["MediaContent"].ToString();
                            string tmpWidth = PlayerWidthH5;
                            string tmpHeight = PlayerHeightH5;

                            // Width and height can be passed as query parameters on the media URL.
                            // The parse expects width to be followed by "&" and height to be last.
                            // Example: "clip.mp4?width=640&height=360" gives width "640" (+6 skips
                            // "width="), height "360" (+7 skips "height=") and resource
                            // "clip.mp4". Without these parameters the HTML5 player defaults are
                            // used.
                            if (mediaContent.Contains("?") && mediaContent.Contains("width") && mediaContent.Contains("height"))
                            {
                                tmpWidth = mediaContent.Substring(mediaContent.IndexOf("width") + 6);
                                tmpWidth = tmpWidth.Substring(0, tmpWidth.IndexOf('&'));

                                tmpHeight = mediaContent.Substring(mediaContent.IndexOf("height") + 7);
                                mediaContent = mediaContent.Substring(0, mediaContent.IndexOf('?'));
                            }
                            seItem.mWidth = tmpWidth;
                            seItem.mHeight = tmpHeight;
                            seItem.itemResource = mediaContent;
                            // Records that an HTML5 video is present, for code that loads the
                            // player script.
                            loadFlwPlayer5 = true;

                        }
                        else if (item["MediaType"].ToString() == MediaMethods._MediaServicedVideo) //Video External Service
                        {
                            // Pools that match no branch (the DailyMotion case) skip parsing, so
                            // their size and id are whatever a new VideoIDSize holds.
                            VideoIDSize SizeAndVideoID = new VideoIDSize();
                            if (item["MediaPoolName"].ToString() == VideoSvc.YOUTUBE)//Youtube
                            {
                                seItem.videoType = socialMediaBox._SmbYoutubeVideoType;
                                SizeAndVideoID = StringHelpers.GetYouTubeCode(item["MediaContent"].ToString());
                            }
                            else if (item["MediaPoolName"].ToString() == VideoSvc.VIMEO)//Vimeo
                            {
                                seItem.videoType = socialMediaBox._SmbVimeoVideoType;
                                SizeAndVideoID = StringHelpers.GetVimeoCode(item["MediaContent"].ToString());
                            }
                            else if (item["MediaPoolName"].ToString().StartsWith(VideoSvc.WISTIA))//Wistia
                            {
                                seItem.videoType = socialMediaBox._SmbWistiaVideoType;
                                SizeAndVideoID = StringHelpers.GetWistiaCode(item["MediaContent"].ToString());
                            }
                            else
                            {
                                seItem.videoType = socialMediaBox._SmbDailyMotionVideoType;
                            }
                            seItem.mWidth = SizeAndVideoID.videoWidth;
                            seItem.mHeight = SizeAndVideoID.videoHeight;
                            seItem.itemResource = SizeAndVideoID.videoID;
                            seItem.type = socialMediaBox._SmbVideoType;
                        }
                        else if (item["MediaType"].ToString() == MediaMethods._MediaAudio) //Audio
                        {
                            seItem.itemResource = item["MediaContent"].ToString();
                            seItem.type = socialMediaBox._SmbAudioType;
                            // Records that audio is present, for code that loads the audio script.
                            loadAudioJS = true;

                        }

                        // The cast requires a decimal column. Invariant culture keeps "." as the
                        // decimal separator, so 4.5 becomes "4.5" in every site culture.
                        seItem.ratingValue = ((decimal)item["MediaRatingHit"]).ToString(CultureInfo.InvariantCulture);
                        if (item["MediaParentJournalId"] != DBNull.Value)
                            seItem.journaID = Convert.ToInt32(item["MediaParentJournalId"]);
                        // The back URL is built from the current page's query strings plus the
                        // module/media pair, and then gets the module id and media id parameters
                        // appended, so the shared link can reopen this item.
                        seItem.mediaBackURL = GetCurrentPageURL(CurrentPageQueryStrings, MediaHelper._ModuleId + ModuleId.ToString() + MediaHelper._MediaId + item["MediaId"].ToString()) + MediaMethods._MidParameter + ModuleId.ToString() + MediaMethods._KeyParameter + item["MediaId"].ToString();


                        // Item scripts are joined with commas, so every item except the first gets
                        // a leading separator.
                        if (RepeatIndexCounter != 0) edsLightboxItemJavaScript.Append(",");

                        // "-1" marks an item the current user has not rated.
                        seItem.isRatedByCurrentUser = (item["MediaRatedByUserID"] == DBNull.Value) ? "-1" : ((decimal)item["MediaRatedByUserID"]).ToString(CultureInfo.InvariantCulture); ;


                        edsLightboxItemJavaScript.Append(socialMediaBox.GenerateItemScript(seItem));

                        #endregion
                    }
                    else if (currentLightboxType == LightBoxType.SMBLite || currentLightboxType == LightBoxType.PhotoSwipe)
                    {
                        // This can set the two player-loading flags through ref. Rows for which it
                        // returns null are left out of the array.
                        Item photoSwipeItem = GenerateSmbLightItem(item, smbLiteSettings, CurrentPageQueryStrings, useFriendlyUrls, PortalId, TabId, ref loadFlwPlayer5, ref loadAudioJS);
                        if (photoSwipeItem != null)
                        {
                            if (RepeatIndexCounter != 0) edsLightboxItemJavaScript.Append(",");

                            edsLightboxItemJavaScript.Append(JsonConvert.SerializeObject(photoSwipeItem, Newtonsoft.Json.Formatting.None, settingsJson));
                        }
                    }
                    #endregion

                    RepeatIndexCounter++;
                }

                // Commits the computed values, so every row is unchanged before binding.
                dsImages.AcceptChanges();
                if (currentLightboxType == LightBoxType.SMB)
                {
                    #region [End SMB Script]
                    edsLightboxItemJavaScript.Append(socialMediaBox.GenerateScriptEnd(seScript));

                    ltedsLightBoxData.Text = edsLightboxData.ToString();

                    // The key includes ModuleId, so several gallery modules on one page register
                    // separate scripts. Passing false adds no script tags around the text.
                    System.Web.UI.ScriptManager.RegisterStartupScript(upTableGallery, upTableGallery.GetType(), "key_" + ModuleId.ToString(), edsLightboxItemJavaScript.ToString(),false);
                    #endregion
                }
                else if (currentLightboxType == LightBoxType.SMBLite || currentLightboxType == LightBoxType.PhotoSwipe)
                {
                    edsLightboxItemJavaScript.Append("]");

                    ltedsLightBoxData.Text = edsLightboxData.ToString();

                    // Maps the resize speed to milliseconds: slow is 200, slowest is 500, and any
                    // other value is 0.
                    int transitionMs = 0;
                    switch (smbLiteSettings.WrapperResizeDuration)
                    {
                        case WrapperResizeDurationValues.slow :
                            transitionMs = 200;
                            break;
                        case WrapperResizeDurationValues.slowest:
                            transitionMs = 500;
                            break;
                    }


                    // Trimming the trailing slash turns a root path "/" into "" and "/site/" into
                    // "/site", so galleryPath never ends with "/".
                    string appPath = Request.ApplicationPath.TrimEnd('/');
                    string resourceFile = appPath + MediaMethods._SharedResourceFile;
                    string nl = Environment.NewLine;
                    // The plugin gets three objects: options, localized texts, and the item array.
                    // PlayOnLoadLB is inserted unquoted, so it must be a JavaScript boolean word.
                    // Each share button is off when the portal disables sharing. The texts are
                    // escaped because they sit inside single-quoted literals.
                    string finalJS = "jQuery(document).ready(function () {" + nl +
                        "jQuery(\"#" + dlTableGallery.ClientID + "\").PhotoSwipeFramework3Clite(" + nl +
                        "{" + nl +
                        "standAlonePhotoSwipe : false," + nl +
                        "allowUserResize : false," + nl +

                        "bUseFlowPlayer: false," + nl +
                        "bUseWistia: false," + nl +
                        "bUsePhotoswipe : false," + nl +
                        "bOnLoadPlay : " + PlayOnLoadLB.ToLower() + "," + nl +
                        "transationTimeMS : " + transitionMs.ToString() + "," + nl +
                        "galleryPath : '" + appPath + "'," + nl +
                        "smbType : " + ((lightboxGallerySettings.LightboxSelection == "2").ToString().ToLower()) + "," + nl + //Smb-Lite
                        "showSocialButtons : true, " + nl +
                        "showFacbookLikeButton : " + ((!galleryPortalSettings.DisableSharingButtons && smbLiteSettings.ShowFacbook).ToString().ToLower()) + "," + nl +
                        "showTwitterLikeButton : " + ((!galleryPortalSettings.DisableSharingButtons && smbLiteSettings.ShowTwitter).ToString().ToLower()) + "," + nl +
                        "showGooglePlusLikeButton : " + ((!galleryPortalSettings.DisableSharingButtons && smbLiteSettings.ShowGooglePlus).ToString().ToLower()) + "," + nl +
                        "showLinkedinLikeButton : " + ((!galleryPortalSettings.DisableSharingButtons && smbLiteSettings.ShowLinkedin).ToString().ToLower()) + "," + nl +
                        "showPinterestLikeButton : " + ((!galleryPortalSettings.DisableSharingButtons && smbLiteSettings.ShowPinterst).ToString().ToLower()) + "" + nl +


                        //end social button
                        "}," + nl +
                        "{" + nl +
                        "text1 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText1.Text", resourceFile)) + "'," + nl +
                        "text2 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText2.Text", resourceFile)) + "'," + nl +
                        "text3 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText3.Text", resourceFile)) + "'," + nl +
                        "text4 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText4.Text", resourceFile)) + "'," + nl +
                        "text5 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText5.Text", resourceFile)) + "'," + nl +
                        "text6 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText6.Text", resourceFile)) + "'," + nl +
                        "text7 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText7.Text", resourceFile)) + "'," + nl +
                        "text8 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText8.Text", resourceFile)) + "'," + nl +
                        "text9 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText9.Text", resourceFile)) + "'," + nl +
                        "text10 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText10.Text", resourceFile)) + "'," + nl +
                        "text11 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText11.Text", resourceFile)) + "'," + nl +
                        "text12 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText12.Text", resourceFile)) + "'," + nl +
                        "text13 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText13.Text", resourceFile)) + "'," + nl +
                        "text14 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText14.Text", resourceFile)) + "'," + nl +
                        "text15 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText15.Text", resourceFile)) + "'," + nl +
                        "text16 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText16.Text", resourceFile)) + "'," + nl +
                        "text17 : '" + StringHelpers.escapeJavaScriptString(DotNetNuke.Services.Localization.Localization.GetString("LightboxText17.Text", resourceFile)) + "'" + nl +
                        "}," + nl +
                        "{" + nl +
                        "items : " + edsLightboxItemJavaScript.ToString() + "," + nl +
                        "}" + nl +
                        ");" + nl +
                        "});";

                    // Passing true wraps the generated code in script tags. The per-module key
                    // matches the SMB branch.
                    System.Web.UI.ScriptManager.RegisterStartupScript(upTableGallery, upTableGallery.GetType(), "key_" + ModuleId.ToString(), finalJS,true);
                }
                else
                {
                    // With no lightbox type selected, nothing is registered and the data literal
                    // is not rendered.
                    ltedsLightBoxData.Visible = false;
                }

            }


            // This parse is outside the try block, so a non-numeric column setting throws.
            dlTableGallery.RepeatColumns = int.Parse(lightboxGallerySettings.TGColumns);
            // Any exception during the paging setup is caught and dropped, and the data list is
            // still bound with whatever state was reached.
            try
            {
                objPageSource.DataSource = dsImages.Tables[0].DefaultView;
                objPageSource.AllowPaging = true;
                objPageSource.PageSize = int.Parse(lightboxGallerySettings.TGItemsPerPage);
                dlTableGallery.DataSource = objPageSource;

                gvTGPagination.DataSource = dsImages.Tables[0].DefaultView;
                gvTGPagination.PageSize = int.Parse(lightboxGallerySettings.TGItemsPerPage);
                gvTGPagination.Width = dlTableGallery.Width;

                // Next is enabled only when there are more rows than fit on one page.
                if (objPageSource.Count > int.Parse(lightboxGallerySettings.TGItemsPerPage))
                {
                    btnNext.Enabled = true;
                }

                // ViewState "NextInt" holds the current page index as a string. On the first load
                // it is set to "0". On later loads, a value such as "2" opens the third page.
                objPageSource.CurrentPageIndex = 0;
                if (ViewState["NextInt"] == null)
                {
                    ViewState["NextInt"] = "0";
                    objPageSource.CurrentPageIndex = 0;
                }
                else
                {
                    objPageSource.CurrentPageIndex = Convert.ToInt32(ViewState["NextInt"] as string);
                }
                gvTGPagination.DataBind();
            }
            catch { }
            dlTableGallery.DataBind();
            // Previous is disabled on the first page. Both buttons are hidden when everything fits
            // on one page.
            btnPrev.Enabled = !objPageSource.IsFirstPage;
            if (objPageSource.PageCount < 2)
            {
                btnNext.Visible = false;
                btnPrev.Visible = false;
            }

            #region [ Gallery (Title/Description) ]
            // GalleryID may already hold the nested gallery id that was set at the start.
            GalleryInfo galleryInfo = DataAcess.LoadGalleryInfoByGalleryIDTitleAndDescription(PortalId, int.Parse(lightboxGallerySettings.GalleryID), localecode);
            //Display title,description for a particular gallery selected
            if (lightboxGallerySettings.ShowDescription == "1" || lightboxGallerySettings.ShowTitle == "1")
            {
                // The description is shown only when it is enabled and not null. The title below
                // is shown whenever it is enabled.
                if (lightboxGallerySettings.ShowDescription == "1" && galleryInfo.Description != null)
                {
                    lblTGDescription.Visible = true;
                    lblTGDescription.Text = galleryInfo.Description;
                }
                else
                {
                    lblTGDescription.Visible = false;
                }

                if (lightboxGallerySettings.ShowTitle == "1")
                {
                    lblTGTitle.Visible = true;
                    lblTGTitle.Text = galleryInfo.Title;
                }
                else
                {
                    lblTGTitle.Visible = false;
                }
            }
            #endregion
            #region [ Nested Gallery Breadcrumb ]
            // Only the exact lowercase string "true" turns on the breadcrumb.
            if (lightboxGallerySettings.DisplayNestedGalleries == "true")
            {
                // The breadcrumb's top entry is the category of the opened gallery. The code reads
                // the second column of the first row, so the category query must return at least
                // one row.
                int categoryId = DataAcess.SelectCategoryId(PortalId, int.Parse(ViewState["PrevGalleryIDToOpen"] as string));

                DataSet dsCategory = DataAcess.SelectLocalizedCategoryTitleDescription(PortalId, categoryId, localecode);

                lbBCTOPGallery.Text = dsCategory.Tables[0].Rows[0].ItemArray[1].ToString();
                dsCategory.Dispose();
                lblBCGallery.Text = galleryInfo.Title;


                // The breadcrumb link reopens this gallery through the ngGalleryId and ngModuleId
                // parameters.
                string[] nestedParams = new string[2];
                nestedParams[0] = "ngGalleryId=" + ViewState["NestedGalleryIDToOpen"];
                nestedParams[1] = "ngModuleId=" + this.ModuleId.ToString();

                lblBCGallery.NavigateUrl = DotNetNuke.Common.Globals.NavigateURL("", nestedParams);
                // "1" shows the back buttons at top and bottom, "2" only at the top, and "3" only
                // at the bottom. Any other value leaves the panels as they were.
                switch (lightboxGallerySettings.LbNestedbackButtonPos)
                {
                    case "3":
                        pnlNestedGalleryBack.Visible = true;
                        pnlNestedGalleryBackBottom.Visible = true;
                        pnlTopButton.Visible = false;
                        pnlNestedGalleryBackTop.Visible = false;
                        break;
                    case "2":
                        pnlNestedGalleryBack.Visible = false;
                        pnlNestedGalleryBackBottom.Visible = false;
                        pnlTopButton.Visible = true;
                        pnlNestedGalleryBackTop.Visible = true;
                        break;
                    case "1":
                        pnlNestedGalleryBack.Visible = true;
                        pnlNestedGalleryBackBottom.Visible = true;
                        pnlTopButton.Visible = true;
                        pnlNestedGalleryBackTop.Visible = true;
                        break;
                }


            }
            else
            {
                pnlBreadCrumb.Visible = false;
            }

            #endregion
        }
    }
}
