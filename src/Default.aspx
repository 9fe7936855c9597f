<%@ Page Language="C#" AutoEventWireup="true" ContentType="text/html; charset=utf-8" %>
<%@ Import Namespace="System.Configuration" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="Npgsql" %>
<%@ Import Namespace="DotNetNuke.Entities.Modules" %>
<%@ Import Namespace="DotNetNuke.Entities.Portals" %>
<%@ Import Namespace="DotNetNuke.Entities.Users" %>
<%--
  Example page: the host's part that DNN would render around the module for ?tabid=N. It puts a ScriptManager and
  jQuery on the page, sets the portal and the current user (a sign-in stand-in: the user named by the "user" cookie,
  with that user's roles; anonymous without it) and loads the module of that tab. Nothing else.
--%>
<script runat="server">
    protected void Page_Init(object sender, EventArgs e)
    {
        using (var connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["SiteSqlServer"].ConnectionString))
        {
            connection.Open();
            var user = new UserInfo { UserID = -1, Roles = new string[0] };
            HttpCookie cookie = Request.Cookies["user"];
            var command = new NpgsqlCommand("SELECT u.userid, u.issuperuser, array_remove(array_agg(r.rolename), NULL) FROM users u LEFT JOIN userroles ur ON ur.userid = u.userid LEFT JOIN roles r ON r.roleid = ur.roleid WHERE u.username = @name GROUP BY u.userid", connection);
            command.Parameters.AddWithValue("@name", cookie == null ? "" : cookie.Value);
            using (var reader = command.ExecuteReader())
                if (reader.Read()) user = new UserInfo { UserID = reader.GetInt32(0), IsSuperUser = reader.GetBoolean(1), Roles = (string[])reader.GetValue(2) };
            Context.Items["UserInfo"] = user;
            Context.Items["PortalSettings"] = new PortalSettings { HomeDirectory = "/Portals/0/", HomeDirectoryMapPath = Server.MapPath("~/Portals/0/"), AdministratorRoleName = "Administrators", DefaultLanguage = "en-US" };

            command = new NpgsqlCommand("SELECT moduleid, portalid FROM tabmodules WHERE tabid = @tab", connection);
            command.Parameters.AddWithValue("@tab", int.Parse(Request.QueryString["tabid"] ?? "1"));
            using (var reader = command.ExecuteReader())
            {
                if (!reader.Read()) return;
                var module = (PortalModuleBase)LoadControl("~/DesktopModules/LanraVexGallery/Controls/LightboxControl.ascx");
                module.ModuleConfiguration = new ModuleInfo { ModuleID = reader.GetInt32(0), PortalID = reader.GetInt32(1), TabID = int.Parse(Request.QueryString["tabid"] ?? "1") };
                ContentPane.Controls.Add(module);
            }
        }
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>LanraVexGallery</title>
    <script type="text/javascript" src="/node_modules/jquery/dist/jquery.min.js"></script>
</head>
<body>
    <form id="Form" runat="server">
        <asp:ScriptManager ID="ScriptManager" runat="server" />
        <asp:PlaceHolder ID="ContentPane" runat="server" />
    </form>
</body>
</html>
