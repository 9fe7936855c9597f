/*
 * Helpers that the lightbox control's markup calls to turn data item fields (media type, embed
 * code, title, description) into display strings, CSS class names and visibility flags. The size
 * helpers read width and height out of an embed snippet by plain string search. The title and
 * description helpers combine null and DBNull checks with the control's show flags. Getidname
 * switches between issuing a new id and returning the one just issued, so its calls come in pairs.
 * Page_Init builds the social media box controller from the current request's path and URL.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text.RegularExpressions;
using System.Text;
using System.Linq;

namespace LanraVex.Modules.LanraVexGallery
{
    public partial class DesktopModules_LanraVexGallery_Controls_LightboxControl : DotNetNuke.Entities.Modules.PortalModuleBase
    {
        #region HTMl helpers
        /// <summary>
        /// Only for type "Video": skips the word "width" plus one more character, then cuts before
        /// "height" if it follows. For example, "width=640 height=360" gives "640 " with the
        /// trailing space kept. Any other type gives an empty string.
        /// </summary>
        protected string GetVideoWidth(object vidType, object embedCode)
        {
            var returnValue = "";
            var type = vidType.ToString();
            var code = embedCode.ToString();

            if (type == "Video")
            {
                returnValue = code.Substring(code.IndexOf("width") + 6);
                if (returnValue.Contains("height"))
                {
                    returnValue = returnValue.Substring(0, returnValue.IndexOf("height"));
                }                
            }
            return returnValue;
        }

        /// <summary>
        /// For "Video", returns everything after "height" and one more character, up to the end of
        /// the code. For example, "width=640 height=360" gives "360", and any text after the value
        /// is included too.
        /// </summary>
        protected string GetVideoHeight(object vidType, object embedCode)
        {
            var returnValue = "";
            var type = vidType.ToString();
            var code = embedCode.ToString();

            if (type == "Video")
            {
                returnValue = code.Substring(code.IndexOf("height") + 7);
            }
            return returnValue;
        }
        #endregion

        #region Desktop Code
        /// <summary>
        /// A title that is present but empty still counts as displayable here. NGTitleToDisplay
        /// also rejects an empty string.
        /// </summary>
        protected bool TitleToDisplay(object oTitle)
        {
            if ((oTitle != null) && (oTitle != DBNull.Value) && (showMediaTitle))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Needs a non-null, non-DBNull value whose text is non-empty, with NGShowName set.
        /// </summary>
        protected bool NGTitleToDisplay(object o)
        {
            if ((o != null) && (o != DBNull.Value) && NGShowName)
            {
                string t = o.ToString();
                if (t.Length > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        protected bool DescriptionToDisplay(object oDescription)
        {
            if ((oDescription != null) && (oDescription != DBNull.Value) && (showMediaDescription))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected bool NGDescriptionToDisplay(object o)
        {
            if ((o != null) && (o != DBNull.Value) && NGShowdescription)
            {
                string t = o.ToString();
                if (t.Length > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Both arguments must be non-null, since ToString is called on them directly. DBNull gives
        /// an empty string, so it counts as no text.
        /// </summary>
        protected string TitleClass(object oTitle, object oDescription)
        {
            if ((showMediaTitle && !string.IsNullOrEmpty(oTitle.ToString())) || (!string.IsNullOrEmpty(oDescription.ToString()) && showMediaDescription))
            {
                return "SSDetailsVisible";
            }
            else
            {
                return "SSDetailsHidden";
            }
        }

        /// <summary>
        /// A null or DBNull title hides the details even when a description or GalleryInfo would
        /// show them. When the title is present, o2 must be non-null.
        /// </summary>
        protected string NGTitleClass(object o, object o2)
        {
            if ((o != null) && (o != DBNull.Value))
            {
                string t = o.ToString();
                string t2 = o2.ToString();
                if (t.Length > 0 && NGShowName)
                {
                    return "SSDetailsVisible";
                }
                else if (t2.Length > 0 && NGShowdescription)
                {
                    return "SSDetailsVisible";
                }
                else if (this.GalleryInfo)
                {
                    return "SSDetailsVisible";
                }
                else
                {
                    return "SSDetailsHidden";
                }
            }
            else
            {
                return "SSDetailsHidden";
            }
        }

        protected string GetLightBoxSize(object info, object embedCode)
        {
            string returnValue = "";
            string type = info.ToString();
            var code = embedCode.ToString();

            if (code.Contains("width") && code.Contains("height"))
            {
                returnValue = "";
            }
            
            // Decoding first turns an encoded snippet, where the quotes are written as &quot;,
            // into plain quoted attributes, so both forms are parsed the same way.
            var decodedCode = Server.HtmlDecode(embedCode.ToString());
            // A snippet without both quoted width and height attributes gives an empty string.
            if (!decodedCode.Contains("width=\"") || !decodedCode.Contains("height=\"")) return returnValue; // no size to read
            if ((info != null) && (info != DBNull.Value) && (type == "Video"))
            {
                // The +7 skips the seven characters of width=" and the value runs to the next
                // quote. Height is then searched only in the text after width. For example,
                // <iframe width="640" height="360"> gives "width: 640; height: 360".
                decodedCode = decodedCode.Substring(decodedCode.IndexOf("width") + 7);
                string width = decodedCode.Substring(0, decodedCode.IndexOf('"') );

                decodedCode = decodedCode.Substring(decodedCode.IndexOf("height") + 8);
                string height = decodedCode.Substring(0, decodedCode.IndexOf('"'));

                returnValue = "width: " + width + "; height: " + height;
            }
            else if ((info != null) && (info != DBNull.Value) && (type == "Webpage"))
            {
                decodedCode = decodedCode.Substring(decodedCode.IndexOf("width") + 7);
                string width = decodedCode.Substring(0, decodedCode.IndexOf('"'));

                decodedCode = decodedCode.Substring(decodedCode.IndexOf("height") + 8);
                string height = decodedCode.Substring(0, decodedCode.IndexOf('"'));

                returnValue = "width: " + width + "; height: " + height;
            } else
            {
                // Every other type uses the same parsing, but any exception it throws is caught
                // and the empty string is returned.
                try
                {
                    decodedCode = decodedCode.Substring(decodedCode.IndexOf("width") + 7);
                    string width = decodedCode.Substring(0, decodedCode.IndexOf('"'));

                    decodedCode = decodedCode.Substring(decodedCode.IndexOf("height") + 8);
                    string height = decodedCode.Substring(0, decodedCode.IndexOf('"'));

                    returnValue = "width: " + width + "; height: " + height;
                }
                catch { }
            }
            return returnValue;
        }

        /// <summary>
        /// Backslashes become the entity &amp;#92; and Environment.NewLine sequences are removed.
        /// For example, "a\b" + NewLine + "c" gives "a&amp;#92;bc".
        /// </summary>
        protected string GetDescription(object Descp)
        {
            string description = Descp.ToString().Replace("\\", "&#92;");
            string returnString = description.Replace(System.Environment.NewLine, string.Empty);

            return returnString;            
        }

        protected string GetDescription2(object Descp)
        {
            string returnString = "";
            string description = Descp.ToString().Replace("\\", "&#92;");
            // Text is returned only when the InfoButton setting is exactly "show"; otherwise the
            // result is empty.
            if (lightboxGallerySettings.InfoButton == "show")
            {
                returnString = description.Replace(System.Environment.NewLine, string.Empty);
                // HtmlDecode also turns the &#92; entities back into backslashes. The non-greedy
                // regex then strips each tag, so "<p>Hi</p>" gives "Hi".
                returnString = Server.HtmlDecode(returnString);
                returnString = Regex.Replace(returnString, "<.*?>", string.Empty);
                return returnString;
            }
            else
            {
                return returnString;
            }
        }

        protected string GetDescription3(object Descp, object oPictureID)
        {


            // Unlike GetDescription, line breaks are kept and only backslashes are replaced.
            if (showLightboxDescription)
            {
                string description = Descp.ToString().Replace("\\", "&#92;");
                return description;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// The first call of a pair creates and stores an id. The second call returns that stored
        /// id and clears the flag, so the third call creates a new one.
        /// </summary>
        protected string Getidname()
        {
            if (!idNameIssued)
            {     
                StringBuilder sb = new StringBuilder();
                Random rand = new Random();

                for (int i = 0; i < 10; i++)
                {
                    // 26 * NextDouble() + 65 lies in [65, 91). Its floor is therefore 65 to 90,
                    // which are the ASCII codes for 'A' to 'Z'.
                    char c = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * rand.NextDouble() + 65)));
                    sb.Append(c);
                }
                // The incremented counter is appended after the ten letters. For example,
                // "QWERTYUIOP" with counter 3 gives "QWERTYUIOP3".
                IdNameCounter++;
                // The id is kept in ViewState under this key so that the next call can return the
                // same value.
                this.ViewState["Smece"] = sb.ToString() + IdNameCounter.ToString();
                idNameIssued = true;
                return sb.ToString() + IdNameCounter.ToString();
            }
            else
            {
                idNameIssued = false;
                return this.ViewState["Smece"] as string;
            }
        }

        protected string Getidname2()
        {
            // Seeding from a new Guid's hash gives each call its own seed. Next() returns a
            // non-negative int, sent back as its decimal text.
            Random rand = new Random(Guid.NewGuid().GetHashCode());
            return rand.Next().ToString();
        }
        #endregion

        #region Page Code
        protected void Page_Init()
        {
            string _installPath = HttpContext.Current.Request.ApplicationPath;
            string _portalUrl = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath;
            // At the site root ApplicationPath is "/", so no slash is added. A virtual directory
            // such as "/gallery" becomes "/gallery/". The portal URL joins the scheme, "://", the
            // authority and the application path.
            socialMediaBox = new SocialMediaBoxController(_installPath + ((_installPath.Length == 1) ? string.Empty : "/"), _portalUrl);            
        }
        #endregion
    }
}
