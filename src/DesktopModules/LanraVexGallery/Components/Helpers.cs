/*
 * Shared pieces of the gallery module: constant text for media types and URL fragments, an
 * alt-text fallback, a redirect wrapper, a registrar of page style sheets and scripts, and a
 * builder of skinless module URLs. ResourceManager keeps its record of registered style sheets in
 * Page.Items, so every ResourceManager built for the same page shares that record for one request.
 * GetNoSkinUrl adds its fixed parameters to the caller's list and hands the result to NavigateURL.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace LanraVex.Modules.LanraVexGallery
{
    /// <summary>
    /// Media type values and parts of the media URLs.
    /// </summary>
    public class MediaMethods
    {
        public const string _MediaMedia = "Image";
        public const string _MediaVideo = "Video";
        public const string _MediaServicedVideo = "EmbedVideo";
        public const string _MediaAudio = "Music";
        /// <summary>
        /// Each fragment starts with "&amp;", so it goes after a parameter already in the URL, e.g.
        /// url + _MidParameter + 5 ends in "&amp;mid=5".
        /// </summary>
        public const string _MidParameter = "&mid=";
        public const string _KeyParameter = "&key=";
        /// <summary>Resource file of the lightbox texts (LightboxText1..17).</summary>
        public const string _SharedResourceFile = "/DesktopModules/LanraVexGallery/Controls/App_LocalResources/SharedResources.resx";

        /// <summary>
        /// A null or empty title gives the media type, e.g. GetAlt("", "Image") gives "Image"; a
        /// title of spaces is kept as it is.
        /// </summary>
        public static string GetAlt(string title, string mediaType)
        {
            return string.IsNullOrEmpty(title) ? mediaType : title;
        }
    }

    public class MediaHelper
    {
        public const string _ModuleId = "&mo=";
        public const string _MediaId = "&pid=";
    }

    public class UrlHelpers
    {
        /// <summary>
        /// Passing true ends the response once the redirect is set, so code after this call in the
        /// same request does not run.
        /// </summary>
        public static void Redirect(HttpResponse response, string url)
        {
            response.Redirect(url, true);
        }
    }

    /// <summary>
    /// The page's jQuery.
    /// </summary>
    public class edsJquery
    {
        public const string jQVersion = "jQuery";
    }

    /// <summary>
    /// Registers style sheets and scripts on the page, each file once.
    /// </summary>
    public class ResourceManager
    {
        /// <summary>
        /// Page.Items lasts for one request, so the duplicate check starts empty on each request.
        /// </summary>
        private readonly Page page;

        public ResourceManager(Page page)
        {
            this.page = page;
        }

        public void RegisterStyleSheet(string path)
        {
            var registered = page.Items["LanraVexGallery.StyleSheets"] as HashSet<string>;
            if (registered == null) page.Items["LanraVexGallery.StyleSheets"] = registered = new HashSet<string>();
            // The condition stops at a null Header before Add runs, so a page without a
            // server-side head records nothing and a later call can still add the link.
            if (page.Header == null || !registered.Add(path)) return;
            var link = new HtmlLink { Href = path };
            link.Attributes["rel"] = "stylesheet";
            link.Attributes["type"] = "text/css";
            page.Header.Controls.Add(link);
        }

        public void RegisterScript(string path)
        {
            // The path is also the key, so registering the same path twice on a page gives one
            // script include.
            ScriptManager.RegisterClientScriptInclude(page, typeof(ResourceManager), path, path);
        }

        public void ExplicitlyRegisterScript(string url)
        {
            RegisterScript(url);
        }
    }
}

namespace LanraVex.Modules.LanraVexGallery.Common
{
    public class General
    {
        /// <summary>
        /// URL of a control of the module shown without the skin.
        /// </summary>
        public static string GetNoSkinUrl(int tabId, int moduleId, string controlKey, List<string> parameters)
        {
            // These entries are appended to the caller's list, so reusing the list for a second
            // call repeats mid, SkinSrc and ContainerSrc; a null list throws.
            parameters.Add("mid=" + moduleId);
            // The skin path holds brackets, slashes and a space, so it is URL-encoded, e.g. to
            // %5bG%5dSkins%2f_default%2fNo+Skin.
            parameters.Add("SkinSrc=" + HttpUtility.UrlEncode("[G]Skins/_default/No Skin"));
            parameters.Add("ContainerSrc=" + HttpUtility.UrlEncode("[G]Containers/_default/No Container"));
            return DotNetNuke.Common.Globals.NavigateURL(tabId, controlKey, parameters.ToArray());
        }
    }
}
