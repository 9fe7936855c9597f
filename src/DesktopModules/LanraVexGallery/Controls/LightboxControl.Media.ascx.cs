/*
 * Builds the HTML fragments, URLs and visibility flags used to render a lightbox gallery; most
 * helpers take data-bound column values as object parameters. The helpers share
 * lightboxGallerySettings and the flags isHTML5, MovInFlash, UseFlowPlayer, showDownloadLink,
 * generateWebp and NestedGalleries, and none of them changes these values. Several methods strip
 * the control's own file path from ControlPath to get the module's base folder, then build
 * resource, player and handler paths under it. GetGalleryThumbPath is the one method that writes
 * to disk, copying or generating a missing thumbnail before it returns the thumbnail's path.
 */
using System;

using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.IO;
using System.Web.UI;

namespace LanraVex.Modules.LanraVexGallery
{
    public partial class DesktopModules_LanraVexGallery_Controls_LightboxControl : DotNetNuke.Entities.Modules.PortalModuleBase
    {
        /// <summary>
        /// Returns a list of the non-zero media counts for one gallery. Each line is built from a
        /// localized label and a count. For example, 3 images and nothing else gives
        /// "&lt;ul&gt;&lt;/li&gt;&lt;li&gt;" + txtPic + " - 3&lt;/li&gt;&lt;/ul&gt;".
        /// </summary>
        protected String GetMediaInfo(object objGalleryID)
        {
            // Removing the control's own file from ControlPath leaves the module folder, which is
            // used here as the localization resource path for the four labels.
            string TGControlPath = ControlPath.Replace("/Controls/LightboxControl.ascx", "");
            string strPic = DotNetNuke.Services.Localization.Localization.GetString("txtPic", TGControlPath);
            string strMov = DotNetNuke.Services.Localization.Localization.GetString("txtVid", TGControlPath);
            string strAud = DotNetNuke.Services.Localization.Localization.GetString("txtAud", TGControlPath);
            string strEmb = DotNetNuke.Services.Localization.Localization.GetString("txtEmb", TGControlPath);

            // Convert.ToInt32 turns a null object into 0. A DBNull value makes it throw.
            int iGalleryId = Convert.ToInt32(objGalleryID);
            var mediaCount = DataAcess.GetNumberOfMediaInGallery(PortalId, iGalleryId);
            // The seed "</li>" is exactly five characters long. The Length > 5 test below is
            // therefore true only when at least one count line has been appended.
            string strMediatypes = "</li>";
            if (mediaCount.ImageCount > 0)
            {
                strMediatypes = strMediatypes + "<li>" + strPic + " - " + mediaCount.ImageCount + "</li>";
            }
            if (mediaCount.VideoCount > 0)
            {
                strMediatypes = strMediatypes + "<li>" + strMov + " - " + mediaCount.VideoCount + "</li>";
            }
            if (mediaCount.EmbededVideoCount > 0)
            {
                strMediatypes = strMediatypes + "<li>" + strEmb + " - " + mediaCount.EmbededVideoCount + "</li>";
            }
            if (mediaCount.AudioCount > 0)
            {
                strMediatypes = strMediatypes + "<li>" + strAud + " - " + mediaCount.AudioCount + "</li>";
            }
            // When every count is zero, the bare "</li>" seed is returned without a <ul> wrapper.
            if (strMediatypes.Length > 5)
            {
                strMediatypes = "<ul>" + strMediatypes + "</ul>";
            }
            return strMediatypes;
        }

        /// <summary>
        /// Builds the player URL for a linked video. Vimeo links and links that still contain
        /// "youtube.com" are routed through the module's FlowPlayerDark.swf. Any other URL is
        /// returned as the original URL with videosettings appended.
        /// </summary>
        protected String FixVimeo(object objUrl, string videosettings)
        {
            //Change ? to & if URL contains ?h=
            if (objUrl.ToString().Contains("?h="))
            {
                // The URL already carries a query string, so a '?' in the settings becomes '&' to
                // add parameters instead of starting a second query.
                videosettings = videosettings.Replace('?', '&');
            }
            string strUrl = objUrl.ToString() + videosettings;
            if (strUrl.Contains("www.youtube.com"))
            {
                // Both replacements are case-sensitive. After the second one, a
                // "youtube.com/watch?v=abc" link becomes "youtube.com/abc", so it still reaches
                // the youtube.com branch below.
                strUrl = strUrl.Replace("www.youtube.com/watch?v=", "");
                strUrl = strUrl.Replace("watch?v=", "");
            }


            if (strUrl.ToLowerInvariant().Contains("vimeo.com"))
            {
                string strFile = objUrl.ToString().Replace("http://vimeo.com/", "video=");
                strUrl = ControlPath.Replace("/Controls/LightboxControl.ascx", "") + "flowplayer/FlowPlayerDark.swf?" + strFile;
            }
            else if (strUrl.ToLowerInvariant().Contains("youtube.com"))
            {
                // The whole URL is URL-encoded so it stays a single value inside the swf query
                // string. "%26" and "%3f" are the encoded forms of '&' and '?'.
                string uri = Server.UrlEncode(strUrl);
                if (strUrl.Contains("?h="))
                {
                    uri = uri + "%26" + videosettings;
                }
                else
                {
                    uri = uri + "%3f" + videosettings;
                }
                strUrl = ControlPath.Replace("/Controls/LightboxControl.ascx", "") + "flowplayer/FlowPlayerDark.swf?" + uri;
            }


            return strUrl;
        }

        /// <summary>
        /// Returns a URL to the current page with NestedID set to the given gallery and MId set to
        /// this module. The nested gallery is opened through these query parameters.
        /// </summary>
        protected string NestedGalleryLink(object objGalleryID)
        {
            string[] Parms = { "NestedID=" + objGalleryID.ToString(), "MId=" + ModuleId.ToString() };
            return DotNetNuke.Common.Globals.NavigateURL("", Parms);
        }

        /// <summary>
        /// Returns an empty string unless nested galleries are enabled. Otherwise it builds a
        /// NestedID link from the gallery id stored in ViewState["TGMAINID"].
        /// </summary>
        protected string GetLighboxNestedURL()
        {
            string strNestedUrl = "";
            if (NestedGalleries)
            {
                string[] Parms = { "NestedID=" + ViewState["TGMAINID"], "MId=" + ModuleId.ToString() };
                strNestedUrl = DotNetNuke.Common.Globals.NavigateURL("", Parms);
                if (DotNetNuke.Entities.Host.Host.UseFriendlyUrls)
                {
                    // With friendly URLs, NavigateURL may return a path without a host. In that
                    // case the request host is prefixed, and AddHTTP supplies the scheme, so the
                    // link is absolute.
                    if (!strNestedUrl.ToLowerInvariant().StartsWith("http://") && !strNestedUrl.ToLowerInvariant().StartsWith("https://"))
                    {
                        strNestedUrl = DotNetNuke.Common.Globals.AddHTTP(Request.Url.Host + strNestedUrl);
                    }
                }
            }
            return strNestedUrl;
        }


        /// <summary>
        /// Returns an empty string unless showDownloadLink is set. The hi-res file wins when both
        /// checks pass, because its URL is assigned last and overwrites the view-image URL. The
        /// conditions match GetDownloadVisible, so a visible link always has a URL.
        /// </summary>
        protected string GetLighboxImageDownURL(object oHiresImage, object oNormalImage)
        {
            string strDownUrl = "";
            if (showDownloadLink)
            {
                if (lightboxGallerySettings.UseViewAsDownload == "True")
                {
                    // The file path is encrypted with StringHelpers.Encryption and then
                    // Base64-encoded. URL encoding follows because Base64 can contain '+', '/' and
                    // '='. The getmdia.ashx handler in the module folder receives the result as
                    // fp.
                    Byte[] act = StringHelpers.Encryption(oNormalImage.ToString(), "YOUR_ENCRYPTION_KEY");
                    string filePath = Convert.ToBase64String(act, Base64FormattingOptions.None);
                    filePath = HttpContext.Current.Server.UrlEncode(filePath);
                    strDownUrl = ControlPath.Replace("/Controls/LightboxControl.ascx", "") + "getmdia.ashx?fp=" + filePath;
                }
                // A hi-res value counts only when its text is longer than ten characters, so
                // empty, DBNull or very short values fall back to the other case.
                if (oHiresImage.ToString().Length > 10)
                {
                    Byte[] act = StringHelpers.Encryption(oHiresImage.ToString(), "YOUR_ENCRYPTION_KEY");
                    string filePath = Convert.ToBase64String(act, Base64FormattingOptions.None);
                    filePath = HttpContext.Current.Server.UrlEncode(filePath);
                    strDownUrl = ControlPath.Replace("/Controls/LightboxControl.ascx", "") + "getmdia.ashx?fp=" + filePath;
                }
            }
            return strDownUrl;


        }

        /// <summary>
        /// Unlike GetLighboxImageDownURL, this ignores showDownloadLink and UseViewAsDownload. It
        /// always returns a handler URL, for the hi-res file when its path is longer than ten
        /// characters and for the normal image otherwise.
        /// </summary>
        protected string GetImageDownURL(object oHiresImage, object oNormalImage)
        {
            string strDownUrl = "";
            if (oHiresImage.ToString().Length > 10)
            {
                Byte[] act = StringHelpers.Encryption(oHiresImage.ToString(), "YOUR_ENCRYPTION_KEY");
                string filePath = Convert.ToBase64String(act, Base64FormattingOptions.None);
                filePath = HttpContext.Current.Server.UrlEncode(filePath);
                strDownUrl = ControlPath.Replace("/Controls/LightboxControl.ascx", "") + "getmdia.ashx?fp=" + filePath;
            }
            else
            {
                Byte[] act = StringHelpers.Encryption(oNormalImage.ToString(), "YOUR_ENCRYPTION_KEY");
                string filePath = Convert.ToBase64String(act, Base64FormattingOptions.None);
                filePath = HttpContext.Current.Server.UrlEncode(filePath);
                strDownUrl = ControlPath.Replace("/Controls/LightboxControl.ascx", "") + "getmdia.ashx?fp=" + filePath;
            }
            return strDownUrl;

        }
        
        /// <summary>
        /// Sets up the scriptmanager
        /// </summary>
        protected String SetupSSValues()
        {
            // Registration happens only when ASP.NET AJAX is available. The script key includes
            // ModuleId, so each module instance on a page registers its own TGSlideShow_Load call
            // only once. The method returns an empty string, so writing its result adds nothing to
            // the output.
            if (DotNetNuke.Framework.AJAX.IsInstalled())
            {
                DotNetNuke.Framework.AJAX.RegisterScriptManager();
                System.Web.UI.ScriptManager.RegisterStartupScript(this.pnlTGDisplay, pnlTGDisplay.GetType(), ModuleId.ToString() + "TGSlideShow_Load", "TGSlideShow_Load();", true);
            }

            return "";
        }

        /// <summary>
        /// Returns true only when download links are enabled and there is either a hi-res path
        /// longer than ten characters or UseViewAsDownload is "True".
        /// </summary>
        protected bool GetDownloadVisible(object oHiresImage)
        {
            if (showDownloadLink)
            {
                if (oHiresImage.ToString().Length > 10 || lightboxGallerySettings.UseViewAsDownload == "True")
                {
                    return true;
                }

            }
            else
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Gets the Slide thumb path to display
        /// </summary>
        protected String GetGalleryThumbPath(object objGalleryID)
        {
            string strURL = "";
            string strURL2 = "";
            // Null or DBNull gallery ids produce an empty string without querying the database.
            if (objGalleryID != null && objGalleryID != DBNull.Value)
            {
                // Only the first row of the result is read. Column 13 supplies the thumbnail file
                // name, column 4 the folder segment passed to ImageCreation, column 11 the media
                // type, and columns 8 and 9 the source paths.
                DataSet dsTemp = DataAcess.GetImagesFromGalleryTop1(PortalId, (int.Parse(objGalleryID.ToString())));
                try
                {
                    // The path is HomeDirectory +
                    // "swsuperslidemedia/{ModuleId}/{DisplayType}/{galleryId}/" + the file name.
                    // In WebP mode the extension is replaced, so "a.jpg" becomes "a.webp".
                    if (generateWebp)
                    {
                        strURL = PortalSettings.HomeDirectory + "swsuperslidemedia/" + ModuleId + "/" + lightboxGallerySettings.DisplayType + "/" + objGalleryID.ToString() + "/" + Path.GetFileNameWithoutExtension(dsTemp.Tables[0].Rows[0].ItemArray[13].ToString()) + ".webp";
                    }
                    else
                    {
                        strURL = PortalSettings.HomeDirectory + "swsuperslidemedia/" + ModuleId + "/" + lightboxGallerySettings.DisplayType + "/" + objGalleryID.ToString() + "/" + dsTemp.Tables[0].Rows[0].ItemArray[13].ToString();
                    }


                    if (File.Exists(Server.MapPath(strURL)))
                    {
                        dsTemp.Dispose();
                        return strURL;
                    }
                    else
                    {
                        // strURL2 is the same file one level up, without the gallery-id folder. If
                        // it exists and WebP is off, it is copied into the gallery folder instead
                        // of a new thumbnail being generated.
                        strURL2 = PortalSettings.HomeDirectory + "swsuperslidemedia/" + ModuleId + "/" + lightboxGallerySettings.DisplayType + "/" + dsTemp.Tables[0].Rows[0].ItemArray[13].ToString();
                        if (!generateWebp && File.Exists(Server.MapPath(strURL2))) // a WebP is generated, not copied from the original format
                        {
                            File.Copy(Server.MapPath(strURL2), Server.MapPath(strURL));
                        }
                        else
                        {
                            
                            // The source image is read from column 9 by default and from column 8
                            // when the media type is exactly "image".
                            int pictureColumn = 9;
                            string strMediaPath = dsTemp.Tables[0].Rows[0].ItemArray[9].ToString();
                            string strMediaType = dsTemp.Tables[0].Rows[0].ItemArray[11].ToString();
                            if (strMediaType == "image")
                            {
                                pictureColumn = 8;
                            }
                            //Bitmap
                            using (System.Drawing.Bitmap bm = new System.Drawing.Bitmap(Server.MapPath(dsTemp.Tables[0].Rows[0].ItemArray[pictureColumn].ToString())))
                            {

                            // Any value other than "False" uses GenerateViewerThumb. Each branch
                            // first writes a standard thumbnail with the fixed quality argument
                            // 95, then a second one with the WebP flag and WebpImageQuality when
                            // WebP is enabled.
                            if (lightboxGallerySettings.NGGalResizeProportionally == "False")
                            {
                                ImageCreation.SmartResizeAndCrop(PortalSettings.HomeDirectoryMapPath, PortalSettings.HomeDirectory, Server.MapPath(dsTemp.Tables[0].Rows[0].ItemArray[pictureColumn].ToString()), ModuleId, lightboxGallerySettings.DisplayType,
                                    int.Parse(lightboxGallerySettings.NGThumbWidth), int.Parse(lightboxGallerySettings.NGThumbHeight),
                                    dsTemp.Tables[0].Rows[0].ItemArray[4].ToString() + "/", Convert.ToInt32(lightboxGallerySettings.JpegQuality), false, 95);
                                if (generateWebp)
                                {
                                    ImageCreation.SmartResizeAndCrop(PortalSettings.HomeDirectoryMapPath, PortalSettings.HomeDirectory, Server.MapPath(dsTemp.Tables[0].Rows[0].ItemArray[pictureColumn].ToString()), ModuleId, lightboxGallerySettings.DisplayType,
                                                                       int.Parse(lightboxGallerySettings.NGThumbWidth), int.Parse(lightboxGallerySettings.NGThumbHeight),
                                                                       dsTemp.Tables[0].Rows[0].ItemArray[4].ToString() + "/", Convert.ToInt32(lightboxGallerySettings.JpegQuality), true, Convert.ToInt32(lightboxGallerySettings.WebpImageQuality));
                                }
                            }
                            else
                            {
                                ImageCreation.GenerateViewerThumb(PortalSettings.HomeDirectoryMapPath, PortalSettings.HomeDirectory, Server.MapPath(dsTemp.Tables[0].Rows[0].ItemArray[pictureColumn].ToString()), ModuleId, lightboxGallerySettings.DisplayType,
                                    int.Parse(lightboxGallerySettings.NGThumbWidth), int.Parse(lightboxGallerySettings.NGThumbHeight),
                                    dsTemp.Tables[0].Rows[0].ItemArray[4].ToString() + "/", Convert.ToInt32(lightboxGallerySettings.JpegQuality), false, 95);
                                if (generateWebp)
                                {
                                    ImageCreation.GenerateViewerThumb(PortalSettings.HomeDirectoryMapPath, PortalSettings.HomeDirectory, Server.MapPath(dsTemp.Tables[0].Rows[0].ItemArray[pictureColumn].ToString()), ModuleId, lightboxGallerySettings.DisplayType,
                                                                     int.Parse(lightboxGallerySettings.NGThumbWidth), int.Parse(lightboxGallerySettings.NGThumbHeight),
                                                                     dsTemp.Tables[0].Rows[0].ItemArray[4].ToString() + "/", Convert.ToInt32(lightboxGallerySettings.JpegQuality), true, Convert.ToInt32(lightboxGallerySettings.WebpImageQuality));
                                }
                            }

                            //Get rid of any resources used
                            bm.Dispose();
                            }
                        }
                        // The path is returned without checking that the copy or generation
                        // produced the file.
                        dsTemp.Dispose();
                        return strURL;

                    }

                }
                catch
                {
                    // Any failure, such as an empty result table, a non-numeric setting or a file
                    // error, returns whatever strURL held at that point. That is an empty string
                    // if the failure came before the path was built.
                    return strURL;
                }
            }


            return "";
        }



        /// <summary>
        /// Determines if the image is a link or is a lightbox slide.
        /// </summary>
        protected String LinkOrLightbox(object oFilename, object oMediaUrl, object oPictureID)
        {
            // In lightbox mode the item links to its media URL when OpenMediaUrl is "True" and a
            // URL exists, and otherwise to the file so the lightbox shows it. In other modes the
            // fallback is "#", which leaves the item with no target.
            if (lightboxGallerySettings.LightboxSelection == "lightbox")
            {
                if (lightboxGallerySettings.OpenMediaUrl == "True" && !string.IsNullOrEmpty(oMediaUrl.ToString()))
                {
                    return oMediaUrl.ToString();
                }
                else
                {
                    return oFilename.ToString();
                }
            }
            else
            {
                if (lightboxGallerySettings.OpenMediaUrl == "True" && !string.IsNullOrEmpty(oMediaUrl.ToString()))
                {
                    return oMediaUrl.ToString();
                }
                else
                {
                    return "#";
                }
            }
        }

        /// <summary>
        /// Returns a group name only in lightbox mode, and only when media URLs are not opened or
        /// the value passed in is empty. The ModuleId suffix keeps the name distinct for each
        /// module instance.
        /// </summary>
        protected String RelLink(object oFilename)
        {
            string strRelLink = "";
            if (lightboxGallerySettings.LightboxSelection == "lightbox")
            {
                if (lightboxGallerySettings.OpenMediaUrl == "False" || string.IsNullOrEmpty(oFilename.ToString()))
                {
                    strRelLink = "TGLightbox" + ModuleId.ToString();
                }
            }
            return strRelLink;
        }

        /// <summary>
        /// Unlike RelLink, this ignores LightboxSelection and depends only on OpenMediaUrl being
        /// exactly "False".
        /// </summary>
        protected String RelLink2()
        {
            string strRelLink = "";

            if (lightboxGallerySettings.OpenMediaUrl == "False")
            {
                strRelLink = "TGLightboxLink" + ModuleId.ToString();
            }

            return strRelLink;
        }

        protected String TargetWin()
        {
            string strWindow = "";
            // Any value other than exactly "True", including an empty string, opens in the same
            // window.
            if (lightboxGallerySettings.NewWindow == "True")
            {
                strWindow = "_blank";
            }
            else
            {
                strWindow = "_self";
            }
            return strWindow;
        }

        protected bool ShowMainGal()
        {
            // A missing or non-string ViewState entry becomes null through the "as" cast, and
            // Convert.ToBoolean turns a null string into false. A string other than "True" or
            // "False" makes it throw.
            return (Convert.ToBoolean(ViewState["TGShowMainGal"] as String));
        }


        /// <summary>
        /// Matches the item's media type exactly. The "embedded" type is hidden when isHTML5 is
        /// set, so embedded items render only outside HTML5 mode.
        /// </summary>
        protected Boolean ToDisplay(string DisplayWhat, object o)
        {
            if (o != null && o != DBNull.Value)
            {
                String value = o.ToString();
                if (DisplayWhat == value)
                {
                    if (isHTML5 && DisplayWhat == "embedded")
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        protected Boolean ShowHTML5Player(string DisplayWhat, object o)
        {
            // There is no null check here. A DBNull value becomes an empty string and never
            // matches.
            string mediaType = o.ToString();
            if (DisplayWhat == mediaType && isHTML5)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// This is the non-HTML5 selector for the Flash block. When MovInFlash is set, .mov files
        /// (matched only as ".mov" or ".MOV") are excluded here because ToDisplayVideo picks them
        /// up instead.
        /// </summary>
        protected Boolean ToDisplayVideoFlashMov(string DisplayWhat, object o, object objFE)
        {
            if (MovInFlash)
            {
                if (objFE.ToString() == ".mov" || objFE.ToString() == ".MOV")
                {
                    if (isHTML5 == false)
                    {
                        return false;
                    }
                }
            }

            if (o != null && o != DBNull.Value)
            {
                string mediaType = o.ToString();
                if (DisplayWhat == mediaType && isHTML5 == false)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors ToDisplayVideoFlashMov for HTML5 mode. With MovInFlash set, .mov files are
        /// excluded when isHTML5 is true.
        /// </summary>
        protected Boolean ToDisplayVideoFlashMovHtml5(string DisplayWhat, object o, object objFE)
        {
            if (MovInFlash)
            {
                if (objFE.ToString() == ".mov" || objFE.ToString() == ".MOV")
                {
                    if (isHTML5)
                    {
                        return false;
                    }
                }
            }

            if (o != null && o != DBNull.Value)
            {
                string mediaType = o.ToString();
                if (DisplayWhat == mediaType && isHTML5)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Outside HTML5 mode this is true when the type matches, when asking for "flash" on a
        /// "video" item, or when MovInFlash is set and the extension is .mov/.MOV. The .mov case
        /// applies whatever the item's media type is.
        /// </summary>
        protected Boolean ToDisplayVideo(string DisplayWhat, object o, object objFE)
        {
            if (o != null && o != DBNull.Value)
            {
                string mediaType = o.ToString();
                if ((DisplayWhat == mediaType) || (DisplayWhat == "flash" && mediaType == "video"))
                {
                    if (isHTML5 == false)
                    {
                        return true;
                    }
                }
            }
            if (MovInFlash)
            {
                if (objFE.ToString() == ".mov" || objFE.ToString() == ".MOV")
                {
                    if (isHTML5 == false)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Has the same conditions as ToDisplayVideo, split by player. "oflo" passes only when
        /// UseFlowPlayer is true and "oswb" only when it is false, so at most one of the two player
        /// blocks is shown for an item.
        /// </summary>
        protected Boolean ToDisplayVideoFlow(string DisplayWhat, object o, object objFE, string player)
        {
            if (o != null && o != DBNull.Value)
            {
                string mediaType = o.ToString();
                if ((DisplayWhat == mediaType) || (DisplayWhat == "flash" && mediaType == "video"))
                {
                    if (isHTML5 == false)
                    {
                        if (UseFlowPlayer == true && player == "oflo")
                        {
                            return true;
                        }
                        else if (UseFlowPlayer == false && player == "oswb")
                        {
                            return true;
                        }
                    }
                }
            }
            if (MovInFlash)
            {
                if (objFE.ToString() == ".mov" || objFE.ToString() == ".MOV")
                {
                    if (isHTML5 == false)
                    {
                        if (UseFlowPlayer == true && player == "oflo")
                        {
                            return true;
                        }
                        else if (UseFlowPlayer == false && player == "oswb")
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This is the HTML5 counterpart of ToDisplayVideo. It is true for a matching media type,
        /// or for a .mov/.MOV file when MovInFlash is set, but only while isHTML5 is true.
        /// </summary>
        protected Boolean ToDisplayHtml5Video(string DisplayWhat, object o, object objFE)
        {
            if (o != null && o != DBNull.Value)
            {
                string mediaType = o.ToString();
                if (DisplayWhat == mediaType)
                {
                    if (isHTML5)
                    {
                        return true;
                    }
                }
            }
            if (MovInFlash)
            {
                if (objFE.ToString() == ".mov" || objFE.ToString() == ".MOV")
                {
                    if (isHTML5)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// For "video" items, pads the player size to make room around it. For example, 640 by 360
        /// gives width 650px and height 390. The string stops right after the height number, so the
        /// page text that follows must finish the style. Other types return an empty string.
        /// </summary>
        protected String RepNames(Object vidType, Object embedCode)
        {
            string outt = "";
            string vt = vidType.ToString();
            string ec = embedCode.ToString();

            string iH = GetVideoHeight(vidType, embedCode);
            string iW = GetVideoWidth(vidType, embedCode);

            if (vt == "video")
            {
                // int.Parse throws if GetVideoWidth or GetVideoHeight returns text that is not a
                // whole number.
                int iWInt = int.Parse(iW) + 10;
                int iHInt = int.Parse(iH) + 30;
                outt = "<HTML><head></head><body><div style=\"width:" + iWInt.ToString() + "px;height:" + iHInt.ToString();
            }

            return outt;
        }

        /// <summary>
        /// Same as RepNames but with 5 pixels of padding on each side. For example, 640 by 360
        /// gives 645 and 365.
        /// </summary>
        protected String RepNamesFlow(Object vidType, Object embedCode)
        {
            string outt = "";
            string vt = vidType.ToString();
            string ec = embedCode.ToString();

            string iH = GetVideoHeight(vidType, embedCode);
            string iW = GetVideoWidth(vidType, embedCode);

            if (vt == "video")
            {
                int iWInt = int.Parse(iW) + 5;
                int iHInt = int.Parse(iH) + 5;
                outt = "<HTML><head></head><body><div style=\"width:" + iWInt.ToString() + "px;height:" + iHInt.ToString();
            }

            return outt;
        }

        /// <summary>
        /// For "video" items, returns the embed code with autostart switched on and PlayButton
        /// turned off. Both replacements are case-sensitive exact matches. Other types return an
        /// empty string.
        /// </summary>
        protected String RepVidNames(Object vidType, Object embedCode)
        {
            string outt = "";
            string vt = vidType.ToString();
            string ec = embedCode.ToString();
            if (vt == "video")
            {
                outt = ec.Replace("autostart=\"false\"", "autostart=\"true\"");
                outt = outt.Replace("PlayButton=true", "PlayButton=false");
            }
            return outt;
        }
    }
}
