// Stand-in for DotNetNuke (DNN): namespaces the LanraVexGallery control imports and uses nothing of.
// A namespace without a type is not written to the assembly, so each holds one internal type.
namespace DotNetNuke.Entities.Modules.Actions { internal class NamespaceHolder { } }
namespace DotNetNuke.Security.Roles { internal class NamespaceHolder { } }
namespace DotNetNuke.Services.FileSystem { internal class NamespaceHolder { } }
namespace DotNetNuke.Services.ClientCapability { internal class NamespaceHolder { } }
namespace DotNetNuke.Common.Utilities { internal class NamespaceHolder { } }
namespace DotNetNuke.Common.Utilities.Internal { internal class NamespaceHolder { } }
namespace DotNetNuke.Common.Lists { internal class NamespaceHolder { } }
namespace DotNetNuke.Framework.JavaScriptLibraries { internal class NamespaceHolder { } }
namespace DotNetNuke.Data { internal class NamespaceHolder { } }
namespace DotNetNuke.Tokens { internal class NamespaceHolder { } }
namespace DotNetNuke.UI.UserControls { internal class NamespaceHolder { } }

namespace ASP
{
    /// <summary>The application class ASP.NET compiles from DNN's Global.asax.</summary>
    public class global_asax : System.Web.HttpApplication { }
}
