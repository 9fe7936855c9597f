/*
 * Event handlers for a gallery control that switches between a paged list of nested galleries and
 * a paged table of one gallery's images. State kept across postbacks lives in ViewState ("NextInt"
 * holds the image page index as a string; "NGCategoryID" and "NGCatIDNoText" hold the opened
 * gallery id) and in hfNestedOpen, which is "0" while no gallery is open. The GridViews
 * gvTGPagination and gvNestedPaging serve as pagers: their PageIndex drives the PagedDataSource
 * objects that feed dlTableGallery and dlNestedCategory. Opening a gallery sets the id and the
 * upload and approve links, then calls LoadLightboxGallery; the back and breadcrumb handlers reset
 * to the gallery list.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using DotNetNuke.Common;
using DotNetNuke.Common.Lists;
using DotNetNuke.Data;
using DotNetNuke.Tokens;
using DotNetNuke.Common.Utilities;
using System.Data.SqlClient;
using System.Reflection;
using DotNetNuke.Entities.Users;
using System.Linq;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Security;
using DotNetNuke.Common.Utilities.Internal;
using DotNetNuke.Services.FileSystem;




namespace LanraVex.Modules.LanraVexGallery
{
    public partial class DesktopModules_LanraVexGallery_Controls_LightboxControl : DotNetNuke.Entities.Modules.PortalModuleBase
    {
        #region Private Methods

        /// <summary>
        /// Rebinds the nested gallery list for the category id in ViewState["NestedCategory"].
        /// Convert.ToInt32 turns a missing entry (null) into 0. The current page is read from
        /// gvNestedPaging.PageIndex, so the pager grid must already hold the page wanted. The pager
        /// is bound to the full DataSet and shown only when there is more than one page. The header
        /// takes the second column of the first row of the localized title query. That query must
        /// return at least one row, or Rows[0] throws, and nothing in this method catches it.
        /// </summary>
        private void BindNestedGalleries()
        {
            dsGalleriesToShow.Clear();
            dsGalleriesToShow = DataAcess.SelectCategoryGalleriesWithPermissions(PortalId, Convert.ToInt32(this.ViewState["NestedCategory"]), lightboxGallerySettings.NestedSorting, lightboxGallerySettings.NestedSortingAscType, UserId);

            dlNestedCategory.RepeatColumns = NGColumns;

            // Paging runs over the DefaultView, so any Sort set on that view decides which
            // galleries land on each page.
            objNestedPageSource.DataSource = dsGalleriesToShow.Tables[0].DefaultView;
            objNestedPageSource.PageSize = NGCategoryItems;
            gvNestedPaging.PageSize = NGCategoryItems;
            objNestedPageSource.CurrentPageIndex = gvNestedPaging.PageIndex;
            objNestedPageSource.AllowPaging = true;
            dlNestedCategory.DataSource = objNestedPageSource;
            dlNestedCategory.DataBind();
            // With 7 galleries and NGCategoryItems = 3, PageCount is 3 and the pager is shown.
            // With 3 or fewer galleries it stays as it was.
            if (objNestedPageSource.PageCount > 1)
            {
                this.pnlNestedGalleries.Visible = true;
                gvNestedPaging.Visible = true;
                gvNestedPaging.DataSource = dsGalleriesToShow;
                gvNestedPaging.DataBind();
            }
            //Get Category ID
            int categoryId = Convert.ToInt32(this.ViewState["NestedCategory"]);
            //Get Localized Category Title and  Description
            DataSet dsNTitleDesc = DataAcess.SelectLocalizedCategoryTitleDescription(PortalId, categoryId, localecode);
            this.lbBCTOPGallery.Text = dsNTitleDesc.Tables[0].Rows[0].ItemArray[1].ToString();
        }

        #endregion

        /// <summary>
        /// Matches the image pager's width to the image list just before rendering, then runs
        /// SetupSSValues.
        /// </summary>
        protected void dlTableGallery_PreRender(object sender, EventArgs e)
        {
            gvTGPagination.Width = dlTableGallery.Width;
            SetupSSValues();
        }

        /// <summary>
        /// Sets the pager width to the width of the panel that holds the image table.
        /// </summary>
        protected void gvTGPagination_PreRender(object sender, EventArgs e)
        {
            gvTGPagination.Width = pnlTGDisplay.Width;
        }

        /// <summary>
        /// Moves the image table one page forward. ViewState["NextInt"] holds the current index as
        /// a string. It is parsed, increased by one and stored back. Example: "2" becomes page
        /// index 3, the fourth page. If the entry is missing, int.Parse(null) throws and the catch
        /// passes the error to ProcessModuleLoadException. The Next and Prev buttons are enabled
        /// from IsLastPage and IsFirstPage of the new page.
        /// </summary>
        protected void btnNext_Click(object sender, EventArgs e)
        {
            try
            {
                string nextInt = this.ViewState["NextInt"] as string;

                objPageSource.DataSource = this.dsImages.Tables[0].DefaultView;
                objPageSource.AllowPaging = true;
                objPageSource.PageSize = int.Parse(this.lightboxGallerySettings.TGItemsPerPage);

                objPageSource.CurrentPageIndex = int.Parse(nextInt) + 1;
                this.ViewState["NextInt"] = objPageSource.CurrentPageIndex.ToString();
                dlTableGallery.DataSource = this.objPageSource;
                dlTableGallery.RepeatColumns = int.Parse(this.lightboxGallerySettings.TGColumns);
                dlTableGallery.DataBind();
                btnNext.Enabled = !objPageSource.IsLastPage;
                btnPrev.Enabled = !objPageSource.IsFirstPage;
                // Keeps the pager grid on the same page, so a later GridView1_PageIndexChanged
                // stores a matching "NextInt".
                gvTGPagination.PageIndex = objPageSource.CurrentPageIndex;
                gvTGPagination.DataBind();
            }
            
            catch (Exception ex)
            {
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, ex);
            }
        }

        /// <summary>
        /// Moves the image table one page back. The page never goes below 0: "3" becomes 2, and "0"
        /// stays 0. The new index is written back to "NextInt" and to the pager grid, as in
        /// btnNext_Click.
        /// </summary>
        protected void btnPrev_Click(object sender, EventArgs e)
        {
            try
            {
                string nextInt = this.ViewState["NextInt"] as string;

                objPageSource.DataSource = this.dsImages.Tables[0].DefaultView;
                objPageSource.PageSize = int.Parse(this.lightboxGallerySettings.TGItemsPerPage);
                objPageSource.CurrentPageIndex = 0;
                if (int.Parse(nextInt) > 0)
                {
                    objPageSource.CurrentPageIndex = int.Parse(nextInt) - 1;
                }
                this.ViewState["NextInt"] = objPageSource.CurrentPageIndex.ToString();
                dlTableGallery.DataSource = this.objPageSource;
                dlTableGallery.RepeatColumns = int.Parse(this.lightboxGallerySettings.TGColumns);
                dlTableGallery.DataBind();
                gvTGPagination.PageIndex = objPageSource.CurrentPageIndex;
                gvTGPagination.DataBind();
                btnNext.Enabled = !objPageSource.IsLastPage;
                btnPrev.Enabled = !objPageSource.IsFirstPage;
            }
            catch (Exception ex)
            {
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, ex);
            }
        }

        /// <summary>
        /// Runs after the image pager changes page. If a gallery is open (hfNestedOpen is not "0"),
        /// its id is copied into "NGCatIDNoText". The grid's new PageIndex becomes "NextInt" before
        /// LoadLightboxGallery reloads the table, so the buttons and the pager stay on the same
        /// page.
        /// </summary>
        protected void GridView1_PageIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // CanUpload keeps the upload link's visibility from when the gallery was opened in
                // dlNestedCategory_ItemCommand.
                hlUploadQuerstr.Visible = CanUpload;

                if (hfNestedOpen.Value != "0")
                {
                    this.ViewState["NGCatIDNoText"] = hfNestedOpen.Value;
                }
                this.ViewState["NextInt"] = gvTGPagination.PageIndex.ToString();
                LoadLightboxGallery();


            }
            catch (Exception ex)
            {
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, ex);
            }
        }

        protected void dlTableGallery_ItemCreated(object sender, DataListItemEventArgs e)
        {
        }

        /// <summary>
        /// Returns from an open gallery to the gallery list. If the URL targets this module (mid
        /// matches ModuleId) and carries a galid, it redirects to the same tab. The query string is
        /// rebuilt without galid, mid, tabid, portalid, homecatid and catid, and any key or value
        /// that StringHelpers.IsXSSAttack flags is dropped. After that, the page index is reset to
        /// 0 and the list is rebound.
        /// </summary>
        protected void btnBack_Click(object sender, EventArgs e)
        {

            if (Request.QueryString["mid"] == this.ModuleId.ToString() &&
                Request.QueryString["galid"] != null)
            {
                string qs = "";
                foreach (string key in Request.QueryString.Keys)
                {
                    if (key != null)
                    {
                        if (!StringHelpers.IsXSSAttack(key))
                        {
                            if (key.ToLowerInvariant() != "galid" && key.ToLowerInvariant() != "mid" &&
                                key.ToLowerInvariant() != "tabid" && key.ToLowerInvariant() != "portalid" &&
                                key.ToLowerInvariant() != "homecatid" && key.ToLowerInvariant() != "catid")
                            {
                                var v = Request.QueryString[key];
                                if (!StringHelpers.IsXSSAttack(v))
                                {
                                    // Pairs are joined with commas and split again below. Example:
                                    // keys a=1 and b=2 give "a=1,b=2," and then the parameters
                                    // "a=1" and "b=2".
                                    qs = qs + key + "=" + v + ",";
                                }
                            }
                        }
                    }
                }

                string[] parms = qs.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                UrlHelpers.Redirect(Response,DotNetNuke.Common.Globals.NavigateURL(TabId, "", parms));

            }

            lightboxGallerySettings.GalleryID = Request.QueryString["galid"];
            hfNestedOpen.Value = "0";
            this.ViewState["NextInt"] = "0";

            objPageSource.CurrentPageIndex = 0;
            gvTGPagination.PageIndex = 0;

            // This is an exact, case-sensitive comparison, so only the lowercase "true" shows
            // every gallery of the category.
            if (lightboxGallerySettings.NGShowAllGalleries == "true")
            {
                BindNestedGalleries();
            }
            else
            {
                // Builds a quoted id list for the query. Example: "3,7" becomes " 3','7','", and
                // cutting the last two characters leaves " 3','7'". With no ids, " " is cut to ""
                // because Math.Max keeps the length at 0 or more.
                string[] galleryIds = lightboxGallerySettings.NGGalleriesToShow.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                string galleryList = " ";
                foreach (string galleryId in galleryIds)
                {
                    galleryList = galleryList + galleryId + "','";
                }
                galleryList = galleryList.Substring(0, Math.Max(0, galleryList.Length - 2));
                dsGalleriesToShow.Clear();
                dsGalleriesToShow = DataAcess.SelectGalleryListWithPermissions(PortalId, ModuleId, galleryList, lightboxGallerySettings.NestedSorting, lightboxGallerySettings.NestedSortingAscType, UserId, this.localecode);

                dlNestedCategory.RepeatColumns = NGColumns;

                // Sorts the view that the pager pages over, so the sort holds across every page
                // and not only within one.
                dsGalleriesToShow.Tables[0].DefaultView.Sort = lightboxGallerySettings.NestedSorting + " " + lightboxGallerySettings.NestedSortingAscType;
                objNestedPageSource.DataSource = dsGalleriesToShow.Tables[0].DefaultView;
                objNestedPageSource.PageSize = NGCategoryItems;
                gvNestedPaging.PageSize = NGCategoryItems;
                objNestedPageSource.CurrentPageIndex = gvNestedPaging.PageIndex;
                objNestedPageSource.AllowPaging = true;
                dlNestedCategory.DataSource = objNestedPageSource;
                dlNestedCategory.DataBind();

                // Unlike BindNestedGalleries, this path always binds the pager and only sets its
                // visibility when there is more than one page.
                gvNestedPaging.DataSource = dsGalleriesToShow;
                gvNestedPaging.DataBind();

                if (objNestedPageSource.PageCount > 1)
                {
                    this.pnlNestedGalleries.Visible = true;
                    gvNestedPaging.Visible = true;
                }
            }

            //Get Category ID
            int categoryId = DataAcess.SelectCategoryId(PortalId, int.Parse(this.ViewState["NGCategoryID"] as string));

            //Get Localized Category Title and  Description
            DataSet dsNTitleDesc = DataAcess.SelectLocalizedCategoryTitleDescription(PortalId, categoryId, localecode);
            this.lbBCTOPGallery.Text = dsNTitleDesc.Tables[0].Rows[0].ItemArray[1].ToString();
            // Clears the gallery crumb, shows the list panel and hides the image panel and both
            // back panels.
            this.lblBCGallery.Text = "";
            this.pnlNestedGalleries.Visible = true;
            this.pnlTGDisplay.Visible = false;
            this.pnlNestedGalleryBack.Visible = false;
            this.pnlNestedGalleryBackTop.Visible = false;
        }

        /// <summary>
        /// Handles the "ShowAll" command of a gallery tile; any other command name does nothing.
        /// The tile's hidden id is stored as "NGCatIDNoText", as "NGCategoryID" and in
        /// hfNestedOpen. The upload and approve links are then set up before LoadLightboxGallery
        /// shows the images.
        /// </summary>
        protected void dlNestedCategory_ItemCommand(object source, DataListCommandEventArgs e)
        {
            if (e.CommandName == "ShowAll")
            {
                HiddenField hfGalleryId = (HiddenField)e.Item.FindControl("hdnGalleryId");
                this.ViewState["NGCatIDNoText"] = hfGalleryId.Value;
                this.ViewState["NGCategoryID"] = hfGalleryId.Value;
                this.hfNestedOpen.Value = hfGalleryId.Value;

                //Test for User Upload Galleries here
                //If User Upload Galleries are enabled and the user is not logged in make sure the
                //Add Media link is hidden.
                DataSet dsUploadRoles = DataAcess.GetUploadRoles(PortalId, ModuleId);
                // The role names from the first column are joined with a trailing comma, for
                // example "Editors,Uploaders,", and passed to PortalSecurity.IsInRoles.
                string UploadRoles = "";
                foreach (DataRow drUploadRoles in dsUploadRoles.Tables[0].Rows)
                {
                    UploadRoles = UploadRoles + drUploadRoles.ItemArray[0].ToString() + ",";
                }
                // This is an exact "True" match, unlike the lowercase "true" checked for
                // NGShowAllGalleries. CanUpload is kept so that GridView1_PageIndexChanged can
                // restore the link after paging.
                if (lightboxGallerySettings.EbnableUserUpload == ("True"))
                {
                    if (PortalSecurity.IsInRoles(UploadRoles))
                    {
                        hlUploadQuerstr.Visible = true;
                        CanUpload = true;
                        // The upload link carries the module, the tab and the opened gallery id as
                        // catID.
                        hlUploadQuerstr.HRef = Common.General.GetNoSkinUrl(TabId, ModuleId, "queryUpload",
                            new List<string>() {"ModuleID=" + ModuleId.ToString(),
                "tabid=" + TabId.ToString(), "catID=" + ViewState["NGCatIDNoText"]
        });
                    }
                    else
                    {
                        hlUploadQuerstr.Visible = false;
                        CanUpload = false;
                    }
                }
                else
                {
                    CanUpload = false;
                    hlUploadQuerstr.Visible = false;
                    // The approve link is hidden here as well, but the block below can show it
                    // again when ApproveMedia is "True".
                    hlApproveMedia.Visible = false;
                }
                dsUploadRoles.Dispose();

                //If Approve Media is enabled and the user has access to the approve media link
                //then make hlApproveMedia visible.
                try
                {
                    if (lightboxGallerySettings.ApproveMedia == ("True"))
                    {
                        DataSet dsApproveRoles = DataAcess.GetApproveRoles(ModuleId);

                        string ApproveRoles = "";
                        foreach (DataRow drApproveRoles in dsApproveRoles.Tables[0].Rows)
                        {
                            ApproveRoles = ApproveRoles + drApproveRoles.ItemArray[0].ToString() + ",";
                        }
                        // Approvers from the module's roles and the portal administrator role both
                        // get the link.
                        if (PortalSecurity.IsInRoles(ApproveRoles) || PortalSecurity.IsInRole(this.PortalSettings.AdministratorRoleName))
                        {
                            hlApproveMedia.Visible = true;
                            hlApproveMedia.HRef = Common.General.GetNoSkinUrl(TabId, ModuleId, "queryApproveMedia", new List<string>() { "ModuleID=" + ModuleId.ToString(), "catID=" + ViewState["NGCatIDNoText"] });
                        }
                        dsApproveRoles.Dispose();
                    }
                }
                catch (Exception)
                {
                }

                LoadLightboxGallery();
            }
        }

        /// <summary>
        /// Breadcrumb handler that returns to the top gallery list. It redirects like btnBack_Click
        /// when the URL targets this module with a galid, but here only galid, mid, tabid and
        /// portalid are removed, so homecatid and catid stay in the URL. Unlike btnBack_Click, it
        /// leaves the header text and the Gallery ID setting unchanged.
        /// </summary>
        protected void lbBCTOPGallery_Click(object sender, EventArgs e)
        {

            if (Request.QueryString["mid"] == this.ModuleId.ToString() && Request.QueryString["galid"] != null)
            {
                string qs = "";
                foreach (string key in Request.QueryString.Keys)
                {
                    if (key != null)
                    {
                        if (!StringHelpers.IsXSSAttack(key))
                        {
                            if (key.ToLowerInvariant() != "galid" && key.ToLowerInvariant() != "mid" &&
                                key.ToLowerInvariant() != "tabid" && key.ToLowerInvariant() != "portalid")
                            {
                                var v = Request.QueryString[key];
                                if (!StringHelpers.IsXSSAttack(v))
                                {
                                    qs = qs + key + "=" + v + ",";
                                }
                            }
                        }
                    }
                }

                string[] parms = qs.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                UrlHelpers.Redirect(Response,DotNetNuke.Common.Globals.NavigateURL(TabId, "", parms));

            }

            this.hfNestedOpen.Value = "0";
            this.ViewState["NextInt"] = "0";
            objPageSource.CurrentPageIndex = 0;
            gvTGPagination.PageIndex = 0;

            if (lightboxGallerySettings.NGShowAllGalleries == "true")
            {
                BindNestedGalleries();
            }
            else
            {
                // The id list is built exactly as in btnBack_Click: "3,7" becomes " 3','7'".
                string[] galleryIds = lightboxGallerySettings.NGGalleriesToShow.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                string galleryList = " ";
                foreach (string galleryId in galleryIds)
                {
                    galleryList = galleryList + galleryId + "','";
                }
                galleryList = galleryList.Substring(0, Math.Max(0, galleryList.Length - 2));
                DataSet ds = DataAcess.SelectGalleryListWithPermissions(PortalId, ModuleId, galleryList, lightboxGallerySettings.NestedSorting, lightboxGallerySettings.NestedSortingAscType, UserId, this.localecode);

                dlNestedCategory.RepeatColumns = NGColumns;

                ds.Tables[0].DefaultView.Sort = lightboxGallerySettings.NestedSorting + " " + lightboxGallerySettings.NestedSortingAscType;
                objNestedPageSource.DataSource = ds.Tables[0].DefaultView;
                objNestedPageSource.PageSize = NGCategoryItems;
                gvNestedPaging.PageSize = NGCategoryItems;
                objNestedPageSource.CurrentPageIndex = gvNestedPaging.PageIndex;
                objNestedPageSource.AllowPaging = true;
                dlNestedCategory.DataSource = objNestedPageSource;
                dlNestedCategory.DataBind();
                gvNestedPaging.DataSource = ds;
                gvNestedPaging.DataBind();
                ds.Dispose();
                // The result is kept in dsGalleriesToShow, which gvNestedPaging_PageIndexChanging
                // pages over later in the same request.
                dsGalleriesToShow = ds;

                if (objNestedPageSource.PageCount > 1)
                {
                    this.pnlNestedGalleries.Visible = true;
                    gvNestedPaging.Visible = true;
                }
            }

            this.lblBCGallery.Text = "";
            this.pnlNestedGalleries.Visible = true;
            this.pnlTGDisplay.Visible = false;
            this.pnlNestedGalleryBack.Visible = false;
            this.pnlNestedGalleryBackTop.Visible = false;
        }

        /// <summary>
        /// Pages the gallery list to e.NewPageIndex over dsGalleriesToShow. It also sets
        /// gvNestedPaging.PageIndex, so a later BindNestedGalleries or list rebind starts on the
        /// same page.
        /// </summary>
        protected void gvNestedPaging_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            objNestedPageSource.DataSource = dsGalleriesToShow.Tables[0].DefaultView;
            objNestedPageSource.PageSize = NGCategoryItems;
            objNestedPageSource.CurrentPageIndex = e.NewPageIndex;
            objNestedPageSource.AllowPaging = true;
            dlNestedCategory.DataSource = objNestedPageSource;
            dlNestedCategory.DataBind();
            gvNestedPaging.DataSource = dsGalleriesToShow;
            gvNestedPaging.PageIndex = e.NewPageIndex;
            gvNestedPaging.DataBind();
            dsGalleriesToShow.Dispose();
        }

        protected void gvNestedPaging_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only stores the new page on the image pager. The reload happens in
        /// GridView1_PageIndexChanged.
        /// </summary>
        protected void gvTGPagination_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            this.gvTGPagination.PageIndex = e.NewPageIndex;
            if (Type.GetType("Mono.Runtime") != null) GridView1_PageIndexChanged(sender, e); // Mono raises no PageIndexChanged for a grid bound without DataSourceID
        }

        /// <summary>
        /// Uses reflection to find the first non-public instance method of ScriptManager whose name
        /// ends in "RegisterUpdatePanel", and calls it on the page's current ScriptManager with the
        /// UpdatePanel being unloaded. First() throws if no such method exists. If the sender is
        /// not an UpdatePanel, the argument passed is null.
        /// </summary>
        protected void UpdatePanel_Unload(object sender, EventArgs e)
        {
            MethodInfo methodInfo = typeof(ScriptManager).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(m => m.Name.EndsWith("RegisterUpdatePanel")).First();
            methodInfo.Invoke(ScriptManager.GetCurrent(this.Page), new object[] { sender as UpdatePanel });
        }
    }
}
