/*
 * Holds a lightbox gallery module's settings as plain string properties. Numbers, flags and
 * choices all stay as text, so each reader must convert them itself; an unset property is null.
 */
namespace LanraVex.Modules.LanraVexGallery
{
    /// <summary>
    /// Settings of one lightbox gallery module, read from its settings file by Page_Load.
    /// </summary>
    public class SSSettings
    {
        /// <summary>
        /// A null property compares false with ==, e.g. AllowFullscren == "True" is false, while
        /// calling AllowFullscren.Equals(...) on null throws NullReferenceException.
        /// </summary>
        public string AllowFullscren { get; set; }
        public string ApproveMedia { get; set; }
        public string DisplayNestedGalleries { get; set; }
        public string DisplayType { get; set; }
        public string DownloadRoles { get; set; }
        public string EbnableUserUpload { get; set; }
        /// <summary>
        /// Flags are text: bool.Parse accepts "True" or "false" in any letter case, with spaces
        /// around them, but throws on "1", "yes" or null.
        /// </summary>
        public string EnableWebpImages { get; set; }
        public string FixedResponsiveLayoutTypeSelect { get; set; }
        public string GalleryID { get; set; }
        public string HideEffect { get; set; }
        public string HideEffectDuration { get; set; }
        public string InfoButton { get; set; }
        public string IntegrateBlog { get; set; }
        /// <summary>
        /// Numbers are text: int.Parse("85") gives 85, int.Parse(null) throws ArgumentNullException
        /// and int.Parse("") throws FormatException. A missing value therefore needs a default
        /// before conversion, or int.TryParse.
        /// </summary>
        public string JpegQuality { get; set; }
        public string LbNestedbackButtonPos { get; set; }
        public string LightBoxSSAP { get; set; }
        public string LightBoxSlideShowInterval { get; set; }
        public string LightboxFullscreenShowNavigation { get; set; }
        public string LightboxFullscreenTheme { get; set; }
        public string LightboxSelection { get; set; }
        public string LightboxShowEmail { get; set; }
        public string LightboxShowPrint { get; set; }
        public string LightboxSocialSharing { get; set; }
        public string MediaSorting { get; set; }
        public string MediaSortingAscType { get; set; }
        public string NGGalResizeProportionally { get; set; }
        public string NGGalleriesToShow { get; set; }
        public string NGShowAllGalleries { get; set; }
        /// <summary>
        /// Width and height are separate strings, so one can be set while the other is null, and
        /// each must be checked on its own.
        /// </summary>
        public string NGThumbHeight { get; set; }
        public string NGThumbWidth { get; set; }
        public string NestedCategory { get; set; }
        public string NestedSorting { get; set; }
        public string NestedSortingAscType { get; set; }
        public string NewWindow { get; set; }
        public string OpenMediaUrl { get; set; }
        public string PortfolioAutoHideArrows { get; set; }
        public string PortfolioDisplayTitle { get; set; }
        public string PortfolioMenuType { get; set; }
        public string PortfolioShowArrows { get; set; }
        public string PreloaderType { get; set; }
        public string QueryString { get; set; }
        /// <summary>
        /// A value such as "true " with a trailing space is not equal to "true" by string
        /// comparison, although bool.Parse would accept it.
        /// </summary>
        public string RandomizeMedia { get; set; }
        public string SSTNProportionally { get; set; }
        public string ShowDescription { get; set; }
        public string ShowEffect { get; set; }
        public string ShowEffectDuration { get; set; }
        public string ShowFacebook { get; set; }
        public string ShowGooglePlus { get; set; }
        public string ShowPinterest { get; set; }
        public string ShowTitle { get; set; }
        public string ShowTwitter { get; set; }
        public string SocialSharingButtons { get; set; }
        public string TGCSSFile { get; set; }
        public string TGColumns { get; set; }
        public string TGImageHeight { get; set; }
        public string TGImageWidth { get; set; }
        public string TGItemsPerPage { get; set; }
        public string TGSmartResize { get; set; }
        public string TargetPosition { get; set; }
        public string TooltipBorder { get; set; }
        public string TooltipPosition { get; set; }
        public string TooltipRadius { get; set; }
        public string TooltipTheme { get; set; }
        public string UseViewAsDownload { get; set; }
        public string VGSkin { get; set; }
        public string WebpImageQuality { get; set; }
    }
}
