// Stand-in for DotNetNuke (DNN): the module, portal, user, tab and host entities the LanraVexGallery control calls.
// The host page puts the current PortalSettings and UserInfo into HttpContext.Items, as DNN does.
using System;
using System.Configuration;
using System.Linq;
using System.Web;

namespace DotNetNuke.Entities.Modules
{
    public class ModuleInfo
    {
        public int ModuleID { get; set; }
        public int TabID { get; set; }
        public int PortalID { get; set; }
    }

    public class PortalModuleBase : System.Web.UI.UserControl
    {
        public ModuleInfo ModuleConfiguration { get; set; }
        public int ModuleId { get { return ModuleConfiguration.ModuleID; } }
        public int TabId { get { return ModuleConfiguration.TabID; } }
        public int PortalId { get { return ModuleConfiguration.PortalID; } }
        public Users.UserInfo UserInfo { get { return Users.UserInfo.Current; } }
        public int UserId { get { return UserInfo.UserID; } }
        public Portals.PortalSettings PortalSettings { get { return Portals.PortalSettings.Current; } }
        public string ControlPath { get { return TemplateSourceDirectory + "/"; } }
    }
}

namespace DotNetNuke.Entities.Portals
{
    public class PortalSettings
    {
        public string HomeDirectory { get; set; }
        public string HomeDirectoryMapPath { get; set; }
        public string AdministratorRoleName { get; set; }
        public string DefaultLanguage { get; set; }

        internal static PortalSettings Current { get { return (PortalSettings)HttpContext.Current.Items["PortalSettings"]; } }
    }
}

namespace DotNetNuke.Entities.Users
{
    public class UserInfo
    {
        public int UserID { get; set; }
        public bool IsSuperUser { get; set; }
        public string[] Roles { get; set; }

        public bool IsInRole(string role)
        {
            if (IsSuperUser || role == "All Users") return true;
            if (role == "Unauthenticated Users") return UserID == -1;
            return Roles.Contains(role);
        }

        internal static UserInfo Current { get { return (UserInfo)HttpContext.Current.Items["UserInfo"]; } }
    }
}

namespace DotNetNuke.Entities.Tabs
{
    public class TabInfo
    {
        public int TabID { get; set; }
    }

    public class TabController
    {
        public TabInfo GetTab(int tabId, int portalId, bool ignoreCache)
        {
            // Builds a TabInfo holding only the given id, unlike DNN, which looks the tab up in
            // the portal's tabs and returns null when none matches.
            return new TabInfo { TabID = tabId };
        }
    }
}

namespace DotNetNuke.Entities.Host
{
    public class Host
    {
        /// <summary>
        /// Reads web.config appSettings here; DNN reads the host settings instead.
        /// </summary>
        public static bool UseFriendlyUrls { get { return ConfigurationManager.AppSettings["UseFriendlyUrls"] == "true"; } }
    }
}
