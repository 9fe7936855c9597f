// Stand-in for DotNetNuke (DNN): localization, friendly URLs, security, exception and AJAX services the LanraVexGallery control calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Xml;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Users;

namespace DotNetNuke.Services.Localization
{
    public class Locale { }

    public class LocaleController
    {
        /// <summary>The portal's locales, listed in web.config's "Locales" setting.</summary>
        public Dictionary<string, Locale> GetLocales(int portalID)
        {
            // This stub ignores portalID and returns the web.config "Locales" list for every
            // portal. DNN returns the locales enabled for the given portal.
            return ConfigurationManager.AppSettings["Locales"].Split(',').ToDictionary(c => c, c => new Locale());
        }
    }

    public class Localization
    {
        /// <summary>The "language" of the query string when the portal has it, else the portal's default.</summary>
        public static CultureInfo GetPageLocale(PortalSettings portalSettings)
        {
            string language = HttpContext.Current.Request.QueryString["language"];
            if (language == null || !new LocaleController().GetLocales(0).ContainsKey(language))
                language = portalSettings.DefaultLanguage;
            return new CultureInfo(language);
        }

        /// <summary>Reads the key from a .resx file; a root that names a folder reads its App_LocalResources/SharedResources.resx.</summary>
        public static string GetString(string key, string resourceFileRoot)
        {
            string file = resourceFileRoot.EndsWith("/") ? resourceFileRoot + "App_LocalResources/SharedResources.resx" : resourceFileRoot;
            Dictionary<string, string> strings = ResourceFiles.GetOrAdd(HttpContext.Current.Server.MapPath(file), path =>
            {
                var resx = new XmlDocument();
                resx.Load(path);
                return resx.SelectNodes("/root/data").Cast<XmlNode>().ToDictionary(d => d.Attributes["name"].Value, d => d.SelectSingleNode("value").InnerText);
            });
            string value;
            return strings.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>Each .resx file is read once.</summary>
        private static readonly ConcurrentDictionary<string, Dictionary<string, string>> ResourceFiles = new ConcurrentDictionary<string, Dictionary<string, string>>();
    }
}

namespace DotNetNuke.Services.Url.FriendlyUrl
{
    public class FriendlyUrlProvider
    {
        public static FriendlyUrlProvider Instance() { return new FriendlyUrlProvider(); }

        /// <summary>Turns "tabid/6/key=value/..." into the page's URL with those parameters.</summary>
        public string FriendlyUrl(Entities.Tabs.TabInfo tab, string path)
        {
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // This stub builds a plain "Default.aspx?tabid=..." URL. DNN's provider returns a
            // friendly path URL.
            return Common.Globals.NavigateURL(tab.TabID, "", parts.Skip(2).ToArray());
        }
    }
}

namespace DotNetNuke.Security
{
    public class PortalSecurity
    {
        /// <summary>True when the current user is in one of the roles, given joined by "," or ";".</summary>
        public static bool IsInRoles(string roles)
        {
            return roles.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Any(IsInRole);
        }

        public static bool IsInRole(string role)
        {
            return ((UserInfo)HttpContext.Current.Items["UserInfo"]).IsInRole(role);
        }
    }
}

namespace DotNetNuke.Common
{
    public class Globals
    {
        public static string NavigateURL(string controlKey, params string[] additionalParameters)
        {
            return NavigateURL(int.Parse(HttpContext.Current.Request.QueryString["tabid"]), controlKey, additionalParameters);
        }

        public static string NavigateURL(int tabID, string controlKey, params string[] additionalParameters)
        {
            string url = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/Default.aspx?tabid=" + tabID;
            if (!string.IsNullOrEmpty(controlKey)) url += "&ctl=" + controlKey;
            foreach (string parameter in additionalParameters.Where(p => !string.IsNullOrEmpty(p)))
                url += "&" + parameter;
            return url;
        }

        public static string AddHTTP(string strURL)
        {
            return strURL.Contains("://") ? strURL : HttpContext.Current.Request.Url.Scheme + "://" + strURL;
        }
    }
}

namespace DotNetNuke.Services.Exceptions
{
    public class Exceptions
    {
        /// <summary>Logs a module's failure (to the server's error output) and shows an error message in the module, after its controls.</summary>
        public static void ProcessModuleLoadException(System.Web.UI.Control ctrl, Exception exc)
        {
            Console.Error.WriteLine(exc);
            ctrl.Controls.Add(new System.Web.UI.LiteralControl("<div class=\"dnnFormMessage dnnFormWarning\">Error: the module is currently unavailable.</div>"));
        }
    }
}

namespace DotNetNuke.Framework
{
    public class AJAX
    {
        public static bool IsInstalled() { return true; }

        /// <summary>The host page already holds the ScriptManager.</summary>
        public static void RegisterScriptManager() { }
    }
}
