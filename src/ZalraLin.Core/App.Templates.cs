/*
 * Static templates shared across the app: a page control template that lays a connectivity banner
 * over the page content, and data templates that create a new cell of each list cell type whenever
 * a list needs one.
 */
using Amp.Logging;
using ZalraLin.Core.Cells;
using ZalraLin.Core.Controls;
using Xamarin.Forms;


namespace ZalraLin.Core
{
    public partial class App : Application
    {
        private static ILogger _logger = LoggerFactory.GetLogger<App>();

        public static readonly ControlTemplate ConnectivityPageTemplate = new ControlTemplate(() =>
        {
            var presenter = new ContentPresenter();
            var banner = new ConnectivityBanner();
            var layout = new FixedAbsoluteLayout();

            // Proportional flags with bounds (0, 0, 1, 1) make the presenter fill the whole layout
            // at any size.
            AbsoluteLayout.SetLayoutFlags(presenter, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(presenter, new Rectangle(0, 0, 1, 1));
            presenter.BackgroundColor = Color.White;
            layout.Children.Add(presenter);

            // The banner follows the HasLostConnection property of the templated page's
            // BindingContext; it is added after the presenter so it draws above the content.
            banner.SetBinding(ConnectivityBanner.HasLostConnectionProperty, new TemplateBinding("BindingContext.HasLostConnection"));
            layout.Children.Add(banner);

            return layout;
        });

        public static readonly DataTemplate CouponCellTemplate = new DataTemplate(() => new CouponCell());

        public static readonly DataTemplate CampingCellTemplate = new DataTemplate(() => new CampingCell());

        public static readonly DataTemplate PartnerCellTemplate = new DataTemplate(() => new PartnerCell());

        public static readonly DataTemplate PartnerCouponCellTemplate = new DataTemplate(() => new PartnerCouponCell());
    }
}
