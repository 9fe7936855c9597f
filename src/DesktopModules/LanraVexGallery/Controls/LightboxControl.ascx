<%@ Control Language="C#" AutoEventWireup="true" Inherits="LanraVex.Modules.LanraVexGallery.DesktopModules_LanraVexGallery_Controls_LightboxControl" %>
<asp:Literal ID="ltOpenImage" runat="server" />
<asp:Literal ID="ltedsLightBoxData" runat="server" />
<asp:ObjectDataSource ID="odsIntegrate" runat="server" TypeName="LanraVex.Modules.LanraVexGallery.DataAcess" SelectMethod="SelectBlogGallery">
    <SelectParameters>
        <asp:Parameter Name="portalId" Type="Int32" />
        <asp:Parameter Name="moduleId" Type="Int32" />
        <asp:Parameter Name="queryKey" Type="String" />
    </SelectParameters>
</asp:ObjectDataSource>
<asp:UpdatePanel ID="upTableGallery" runat="server" OnUnload="UpdatePanel_Unload">
    <ContentTemplate>
        <asp:HiddenField ID="hfNestedOpen" runat="server" Value="0" />
        <asp:Panel ID="pnlBreadCrumb" runat="server" CssClass="ng-breadcrumb">
            <asp:LinkButton ID="lbBCTOPGallery" runat="server" OnClick="lbBCTOPGallery_Click" />
            <asp:HyperLink ID="lblBCGallery" runat="server" />
        </asp:Panel>
        <asp:Panel ID="pnlNestedGalleryBackTop" runat="server">
            <asp:Panel ID="pnlTopButton" runat="server">
                <asp:LinkButton ID="btnBackButtonTop" runat="server" OnClick="btnBack_Click" Text="Back" />
            </asp:Panel>
        </asp:Panel>
        <asp:Panel ID="pnlNestedGalleries" runat="server">
            <asp:DataList ID="dlNestedCategory" runat="server" RepeatDirection="Horizontal" OnItemCommand="dlNestedCategory_ItemCommand">
                <ItemTemplate>
                    <div class="ng-gallery">
                        <asp:HiddenField ID="hdnGalleryId" runat="server" Value='<%# Eval("GalleryId") %>' />
                        <asp:LinkButton ID="lbShowAll" runat="server" CommandName="ShowAll" ToolTip='<%# strAll %>'>
                            <img src='<%# GetGalleryThumbPath(Eval("GalleryId")) %>' alt='<%# Eval("GalleryTitle") %>' />
                        </asp:LinkButton>
                        <div class='<%# NGTitleClass(Eval("GalleryTitle"), Eval("GalleryDescription")) %>'>
                            <asp:Label ID="lblGalleryTitle" runat="server" CssClass="ng-gallery-title" Visible='<%# NGTitleToDisplay(Eval("GalleryTitle")) %>' Text='<%# Eval("GalleryTitle") %>' />
                            <asp:Label ID="lblGalleryDescription" runat="server" CssClass="ng-gallery-description" Visible='<%# NGDescriptionToDisplay(Eval("GalleryDescription")) %>' Text='<%# Eval("GalleryDescription") %>' />
                            <%# GetMediaInfo(Eval("GalleryId")) %>
                        </div>
                    </div>
                </ItemTemplate>
            </asp:DataList>
            <asp:GridView ID="gvNestedPaging" runat="server" CssClass="ng-pager" AllowPaging="true" AutoGenerateColumns="false" ShowHeader="false" Visible="false"
                OnPageIndexChanging="gvNestedPaging_PageIndexChanging" OnSelectedIndexChanged="gvNestedPaging_SelectedIndexChanged">
                <Columns><asp:TemplateField Visible="false" /></Columns>
            </asp:GridView>
        </asp:Panel>
        <asp:Panel ID="pnlTGDisplay" runat="server">
            <asp:Label ID="lblTGTitle" runat="server" CssClass="ng-gallery-title" />
            <asp:Label ID="lblTGDescription" runat="server" CssClass="ng-gallery-description" />
            <a id="hlUploadQuerstr" runat="server" visible="false"><asp:Image ID="Image1" runat="server" AlternateText="+" /><%= strUserUpload %></a>
            <a id="hlApproveMedia" runat="server" visible="false"><asp:Image ID="Image2" runat="server" AlternateText="!" /><%= strApprove %></a>
            <asp:DataList ID="dlTableGallery" runat="server" RepeatDirection="Horizontal" OnPreRender="dlTableGallery_PreRender" OnItemCreated="dlTableGallery_ItemCreated">
                <ItemTemplate>
                    <div class='<%# "ng-gal-open-img-lng-" + ModuleNBR + "-" + Eval("MediaId") + " " + Eval("TitleClass") %>'>
                        <a data-id='<%# Eval("MediaId") %>' href='<%# Eval("MediaLinks") %>' target='<%# Eval("MediaTargetWin") %>' rel='<%# Eval("MediaRel") %>' data-index='<%# Eval("RowNumber") %>' title='<%# Eval("MediaToolTip") %>'><img src='<%# Eval("ThumbNailsPath") %>' alt='<%# Eval("MediaAlt") %>' /></a>
                        <asp:Label ID="lblMediaTitle" runat="server" CssClass="ng-media-title" Visible='<%# (bool)Eval("ShowMediaTitle") %>' Text='<%# Eval("MediaTitle") %>' />
                        <asp:Label ID="lblMediaDescription" runat="server" CssClass="ng-media-description" Visible='<%# (bool)Eval("ShowMediaDescription") %>' Text='<%# Eval("MediaDescription") %>' />
                        <asp:HyperLink ID="hlDownload" runat="server" CssClass="ng-download" Visible='<%# (bool)Eval("DownLoadVisible") %>' NavigateUrl='<%# Eval("MediaDownloadLink") %>' Text='<%# strDownloadImage %>' />
                        <asp:HyperLink ID="hlFacebook" runat="server" CssClass="ng-share-facebook" Visible='<%# Eval("ImageFacbook").ToString() != "" %>' NavigateUrl='<%# Eval("ImageFacbook") %>' Text="Facebook" Target="_blank" />
                        <asp:HyperLink ID="hlGooglePlus" runat="server" CssClass="ng-share-googleplus" Visible='<%# Eval("ImageGooglePlus").ToString() != "" %>' NavigateUrl='<%# Eval("ImageGooglePlus") %>' Text="Google+" Target="_blank" />
                        <asp:HyperLink ID="hlTwitter" runat="server" CssClass="ng-share-twitter" Visible='<%# Eval("ImageTwitter").ToString() != "" %>' NavigateUrl='<%# Eval("ImageTwitter") %>' Text="Twitter" Target="_blank" />
                        <asp:HyperLink ID="hlPinterest" runat="server" CssClass="ng-share-pinterest" Visible='<%# Eval("ImagePinterest").ToString() != "" %>' NavigateUrl='<%# Eval("ImagePinterest") %>' Text="Pinterest" Target="_blank" />
                    </div>
                </ItemTemplate>
            </asp:DataList>
            <asp:LinkButton ID="btnPrev" runat="server" CssClass="ng-prev" OnClick="btnPrev_Click" Text="&laquo;" />
            <asp:LinkButton ID="btnNext" runat="server" CssClass="ng-next" OnClick="btnNext_Click" Text="&raquo;" />
            <asp:GridView ID="gvTGPagination" runat="server" AllowPaging="true" AutoGenerateColumns="false" ShowHeader="false" CssClass="ng-pager"
                OnPageIndexChanging="gvTGPagination_PageIndexChanging" OnPageIndexChanged="GridView1_PageIndexChanged" OnPreRender="gvTGPagination_PreRender">
                <Columns><asp:TemplateField Visible="false" /></Columns>
            </asp:GridView>
            <asp:Panel ID="pnlFullscreenlink" runat="server" CssClass="ng-fullscreen"><a href="#"><%= ShowFullscreen %></a></asp:Panel>
        </asp:Panel>
        <asp:Panel ID="pnlNestedGalleryBack" runat="server">
            <asp:Panel ID="pnlNestedGalleryBackBottom" runat="server">
                <asp:LinkButton ID="btnBack" runat="server" OnClick="btnBack_Click" Text="Back" />
            </asp:Panel>
        </asp:Panel>
        <asp:UpdateProgress ID="upLighbox" runat="server" AssociatedUpdatePanelID="upTableGallery">
            <ProgressTemplate><div class='<%= PreloaderClass %>'></div></ProgressTemplate>
        </asp:UpdateProgress>
    </ContentTemplate>
</asp:UpdatePanel>
