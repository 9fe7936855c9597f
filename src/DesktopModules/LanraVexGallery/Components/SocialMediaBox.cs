/*
 * Builds the client-side data and script for the gallery lightboxes. SocialMediaBoxController
 * first reads a module's settings row and the user's download right. It then produces four strings
 * in order: a global smbData{moduleId} JSON object, the opening of a jQuery ready handler that
 * calls LanraVexSmb.init with that object and the script options, the JSON of each media item, and
 * the closing brackets. The item strings must be joined with commas between the opening and
 * closing strings so the script parses. The Light namespace reads the SMB-Lite and PhotoSwipe
 * settings from their own row, with defaults, and defines the item model that parses "WxH" sizes.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanraVex.Modules.LanraVexGallery
{
    public enum LightBoxType { None, SMB, SMBLite, PhotoSwipe }

    /// <summary>
    /// Options of one Social Media Box item.
    /// </summary>
    public class SmbItemInitOptions
    {
        /// <summary>
        /// JObject.FromObject uses the member names as JSON keys, so renaming a field changes the
        /// key the script receives.
        /// </summary>
        public int moduleID;
        public int portalID;
        public int tabID;
        public int userIDVisitor;
        public int mediaID;
        public int userIDUploader;
        public int mediaPosition;
        public string thumbnailPath;
        public string title;
        public string description;
        /// <summary>
        /// Nullable, so an item without an upload date has no DateUploaded key, because
        /// GenerateItemScript drops nulls.
        /// </summary>
        public DateTime? DateUploaded;
        public string downloadUrl;
        public string itemResource;
        public string type;
        public string videoType;
        public string mWidth;
        public string mHeight;
        public string ratingValue;
        public int? journaID;
        public string mediaBackURL;
        public string isRatedByCurrentUser;
    }

    /// <summary>
    /// Options of the Social Media Box start-up script.
    /// </summary>
    public class SmbScriptInitOptions
    {
        /// <summary>
        /// moduleID also forms the smbData variable name that GenerateScriptInit refers to.
        /// </summary>
        public int moduleID;
        public string containerID;
        public bool requireAuthorInfo;
        public bool autoplayVideo;
    }

    public class SmbMainSettings
    {
        public bool ShowTitle;
        public bool ShowDescription;
        public bool ShowUploaderInfo;
        public bool ShowTwitter;
        public bool ShowGooglePlus;
        public bool ShowLinkedin;
        public bool ShowPinterst;
        /// <summary>
        /// JsonIgnore keeps the role list out of the smbData JSON; loadSettingsAndPermissions still
        /// uses it for the download check.
        /// </summary>
        [JsonIgnore]
        public string DownloadRoles = "";
    }

    public class SmbPermissions
    {
        public bool AllowToDownload;
    }

    /// <summary>
    /// Social Media Box: generates the data block and start-up script of the lightbox that jScript.js runs.
    /// </summary>
    public class SocialMediaBoxController
    {
        public readonly string _SmbMediaType = "image";
        public readonly string _SmbVideoType = "video";
        public readonly string _SmbAudioType = "audio";
        public readonly string _SmbHtml5VideoType = "html5";
        public readonly string _SmbYoutubeVideoType = "youtube";
        public readonly string _SmbVimeoVideoType = "vimeo";
        public readonly string _SmbWistiaVideoType = "wistia";
        public readonly string _SmbDailyMotionVideoType = "dailymotion";

        /// <summary>
        /// The defaults, all flags false and an empty role list, remain in effect when the module
        /// has no settings row.
        /// </summary>
        public SmbMainSettings smbMainSettings = new SmbMainSettings();
        public SmbPermissions smbPermissions = new SmbPermissions();
        public string pageURL;
        private readonly string installPath;
        private readonly string portalUrl;
        private string locale;
        /// <summary>
        /// locale and pluginPath are set only by loadSettingsAndPermissions; if GenerateDataInit
        /// runs first, they serialize as null.
        /// </summary>
        private string pluginPath;

        public SocialMediaBoxController(string installPath, string portalUrl)
        {
            this.installPath = installPath;
            this.portalUrl = portalUrl;
        }

        /// <summary>
        /// Reads the module's Social Media Box settings and what the user may do.
        /// </summary>
        public void loadSettingsAndPermissions(int portalId, int moduleId, int userId, bool isAdmin, string locale, string pluginPath)
        {
            this.locale = locale;
            this.pluginPath = pluginPath;
            DataRow row = DataAcess.GetSmbSettings(portalId, moduleId);
            if (row != null)
            {
                // Each column is cast directly, so a DBNull value or a column of another type
                // throws InvalidCastException.
                smbMainSettings.ShowTitle = (bool)row["show_title"];
                smbMainSettings.ShowDescription = (bool)row["show_description"];
                smbMainSettings.ShowUploaderInfo = (bool)row["show_uploader_info"];
                smbMainSettings.ShowTwitter = (bool)row["show_twitter"];
                smbMainSettings.ShowGooglePlus = (bool)row["show_googleplus"];
                smbMainSettings.ShowLinkedin = (bool)row["show_linkedin"];
                smbMainSettings.ShowPinterst = (bool)row["show_pinterest"];
                smbMainSettings.DownloadRoles = (string)row["download_roles"];
            }
            // With no row, DownloadRoles is "" and IsInRoles finds no role, so only admins may
            // download. A value such as "Uploaders;Members" lets a user in either role download.
            smbPermissions.AllowToDownload = isAdmin || DotNetNuke.Security.PortalSecurity.IsInRoles(smbMainSettings.DownloadRoles);
        }

        public string GenerateDataInit(int moduleId)
        {
            // Anonymous type: the JSON keys come from the variable names. pageURL must be set on
            // the field before this call, or it is sent as null.
            var data = new { moduleID = moduleId, installPath, portalUrl, pluginPath, locale, pageURL, settings = smbMainSettings };
            // The variable name includes the id, e.g. 412 declares smbData412, so each module on a
            // page keeps its own data.
            return "<script type=\"text/javascript\">var smbData" + moduleId + " = " + JsonConvert.SerializeObject(data) + ";</script>";
        }

        public string GenerateScriptInit(SmbScriptInitOptions options, bool disableSharingButtons, string texts)
        {
            var init = JObject.FromObject(options);
            // Added after the options are converted, so showSharing is the opposite of the
            // argument, e.g. true when disableSharingButtons is false.
            init["showSharing"] = !disableSharingButtons;
            // Leaves the init call and the item array open after "["; the item JSON and then
            // GenerateScriptEnd must follow in the same output.
            return "<script type=\"text/javascript\">jQuery(function () { LanraVexSmb.init(smbData" + options.moduleID + ", " + init.ToString(Formatting.None) + ", [";
        }

        public string GenerateItemScript(SmbItemInitOptions item)
        {
            // NullValueHandling.Ignore drops null fields, e.g. an item with no videoType or
            // journaID has neither key.
            var json = JObject.FromObject(item, JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            // userIDUploader is an int, so it is always written; this removes it when uploader
            // info is hidden.
            if (!smbMainSettings.ShowUploaderInfo) json.Remove("userIDUploader");
            return JsonConvert.SerializeObject(json, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml });
        }

        public string GenerateScriptEnd(SmbScriptInitOptions options)
        {
            // Closes, in order, the item array, the init call, the ready function and the script
            // tag opened by GenerateScriptInit.
            return "]); });</script>";
        }
    }
}

namespace LanraVex.Modules.LanraVexGallery.SocialMediaBox.Light
{
    public enum WrapperResizeDurationValues { fast, slow, slowest }

    /// <summary>
    /// Settings of the SMB-Lite / PhotoSwipe lightbox of a module.
    /// </summary>
    public class SmbLiteSettings
    {
        public int ModuleID;
        /// <summary>
        /// Only ShowTitle defaults to true; the sharing flags default to false and the resize
        /// duration to fast.
        /// </summary>
        public bool ShowTitle = true;
        public bool ShowFacbook;
        public bool ShowTwitter;
        public bool ShowGooglePlus;
        public bool ShowLinkedin;
        public bool ShowPinterst;
        public WrapperResizeDurationValues WrapperResizeDuration = WrapperResizeDurationValues.fast;
    }

    public class SmbLiteSettingsDataDB
    {
        /// <summary>
        /// The module's settings; the defaults when it has none.
        /// </summary>
        public static SmbLiteSettings GetSmbLiteSettings(int portalId, int moduleId)
        {
            // ModuleID is set before the lookup, so the defaults returned for a module without a
            // row still carry its id.
            var settings = new SmbLiteSettings { ModuleID = moduleId };
            DataRow row = DataAcess.GetSmbLiteSettings(portalId, moduleId);
            if (row != null)
            {
                settings.ShowTitle = (bool)row["show_title"];
                settings.ShowFacbook = (bool)row["show_facebook"];
                settings.ShowTwitter = (bool)row["show_twitter"];
                settings.ShowGooglePlus = (bool)row["show_googleplus"];
                settings.ShowLinkedin = (bool)row["show_linkedin"];
                settings.ShowPinterst = (bool)row["show_pinterest"];
                // Enum.Parse is case-sensitive here: "fast", "slow" and "slowest" parse, while
                // "Fast" or another word throws ArgumentException.
                settings.WrapperResizeDuration = (WrapperResizeDurationValues)Enum.Parse(typeof(WrapperResizeDurationValues), (string)row["wrapper_resize_duration"]);
            }
            return settings;
        }
    }

    /// <summary>
    /// One item of the SMB-Lite / PhotoSwipe lightbox, serialized to JSON.
    /// </summary>
    public class Item
    {
        public string id;
        public string title;
        public string socialUrl;
        public string type;
        public string src;
        public string source;
        public string videoId;
        public int? width;
        public int? height;

        /// <summary>
        /// Reads "640x360" from the media's dimensions; false when they hold no usable size.
        /// </summary>
        private bool setDimensions(string dimensions)
        {
            // Accepts forms such as "640x360" or " 640 X 360 "; a null value is treated as "" and
            // does not match.
            Match m = Regex.Match(dimensions ?? "", @"^\s*(\d+)\s*[xX]\s*(\d+)\s*$");
            // A zero side counts as no size, e.g. "0x360" returns false and leaves width and
            // height as they were. More digits than an int holds make int.Parse throw
            // OverflowException.
            if (!m.Success || int.Parse(m.Groups[1].Value) == 0 || int.Parse(m.Groups[2].Value) == 0) return false;
            width = int.Parse(m.Groups[1].Value);
            height = int.Parse(m.Groups[2].Value);
            return true;
        }

        /// <summary>
        /// Both public setters use the same parsing; they differ only in name.
        /// </summary>
        public bool setFlowplayerDimensions(string dimensions) { return setDimensions(dimensions); }

        public bool setEmbeddedVideoDimensions(string dimensions) { return setDimensions(dimensions); }
    }
}
