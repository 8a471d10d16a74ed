/*
 * Drives the whole app through a shared AppDriver to check what a user sees on the home list,
 * filters, text search, map, campground card, contact links, banners, update prompt and offline
 * state. Each test class takes one AppDriver through xUnit's class fixture, starts the app, finds
 * views by type and predicate, taps them, and polls with Wait until the screen matches. View state
 * is read inside _app.Run. Expected values come from the server's own data, so most checks are
 * computed from it rather than written out. Device effects are set or read through Geolocation,
 * Connectivity, UserDialogs.Instance, DeviceRequests and Phone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Acr.UserDialogs;
using Amp.Caching;
using Amp.Forms.Ioc;
using Android.App;
using Android.Gms.Maps;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using ZalraLin.Api;
using ZalraLin.Core.Cells;
using ZalraLin.Core.Controls;
using ZalraLin.Core.Pages;
using ZalraLin.Core.Services.Impl;
using ZalraLin.Droid;
using ZalraLin.Droid.Renderers;
using ZalraLin.Localization;
using ZalraLin.Tests.Support;

namespace ZalraLin.Tests
{
    /// <summary>
    /// Checks the home list's paging and its refresh with distances once the device has a location.
    /// </summary>
    public class CampgroundListTests : IClassFixture<AppDriver>
    {
        /// <summary>
        /// xUnit builds one AppDriver for this class and hands the same one to each of its tests.
        /// </summary>
        private readonly AppDriver _app;

        public CampgroundListTests(AppDriver app) => _app = app;

        [Fact]
        public void Home_lists_the_first_page_loads_the_next_at_its_end_and_refreshes_with_distances_once_located()
        {
            // The list is expected in name order, so sorting the server's campgrounds by name
            // gives the rows page by page.
            var byName = _app.Api.Server.Data.Campgrounds.OrderBy(g => g.Name).ToList();
            _app.Start();
            var list = _app.One<InfiniteListView>(_app.Top<HomePage>());

            // No location on the device: the first page, without distances.
            _app.Wait(() => Rows(list).Length == 10);
            // The null is cast to string so the expected tuples have the same (string, string,
            // string) type as the rows.
            Assert.Equal(byName.Take(10).Select(g => (g.Name, g.City, (string)null)), Rows(list));

            // The last item is read inside Run and scrolled into view, which makes the list load
            // its next page.
            _app.ScrollTo(list, _app.Run(() => list.ItemsSource.Cast<object>().Last()));
            _app.Wait(() => Rows(list).Length == 20);
            // Only the names of rows 11 to 20 are compared, so the first page is not checked
            // twice.
            Assert.Equal(byName.Skip(10).Take(10).Select(g => g.Name), Rows(list).Skip(10).Select(r => r.Name));

            // Located on the first campground, pull to refresh: the first page again, with distances, and a renamed campground shows its new name.
            Geolocation.SetLocation(new Location(byName[0].Lat, byName[0].Lon));
            // The rename is made while holding a lock on the shared data object, so it does not
            // interleave with code that takes the same lock.
            lock (_app.Api.Server.Data)
            {
                byName[1].Name += " (renamed)";
            }
            _app.PullToRefresh(list);
            // The wait needs three things at once: the list is back to one page of 10, the first
            // row shows a distance, and the refresh spinner has stopped.
            _app.Wait(() => Rows(list).Length == 10 && Rows(list)[0].Distance != null && !_app.Run(() => list.IsRefreshing));
            Assert.Equal(byName[1].Name, Rows(list)[1].Name);
            // The device sits on the first campground's own coordinates, so its distance is zero
            // and formats as 0.0 followed by the km unit.
            Assert.Equal($"0.0 {Master.km}", Rows(list)[0].Distance);
            Assert.All(Rows(list), row => Assert.EndsWith(Master.km, row.Distance));
        }

        // Name, city and the distance shown (null when hidden) of each row of the list.
        private (string Name, string City, string Distance)[] Rows(ListView list) => _app.Run(() => list.Descendants().OfType<CampingCell>().Select(cell =>
        {
            // The distance label is told apart from the cell's other labels only by its left
            // margin of 5. First throws if no label matches.
            var distance = cell.Descendants().OfType<Label>().First(label => label.Margin.Left == 5);
            // A hidden distance label counts as null, so a row without a location compares equal
            // to the null in the expected tuple.
            return (cell.FindByName<Label>("lblName").Text, cell.FindByName<Label>("lblCity").Text, distance.IsVisible ? distance.Text : null);
        }).ToArray());
    }

    /// <summary>
    /// Checks that each kind of filter narrows the list and raises the badge count, and that
    /// clearing them restores the first page.
    /// </summary>
    public class FilterTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public FilterTests(AppDriver app) => _app = app;

        [Fact]
        public void Each_filter_narrows_the_list_and_counts_in_the_badge_a_filter_page_closed_with_back_changes_nothing_and_clear_restores()
        {
            var data = _app.Api.Server.Data;
            _app.Start();
            var home = _app.Top<HomePage>();
            var list = _app.One<InfiniteListView>(home);
            // The filters toggle is the grid that has a gesture recognizer and a Frame child. Its
            // single Label is the badge that counts active filters.
            var toggle = _app.One<Grid>(home, grid => grid.GestureRecognizers.Any() && grid.Children.OfType<Frame>().Any());
            var badge = _app.Run(() => toggle.Children.OfType<Label>().Single());
            var electricity = _app.Button(home, "Electricity");
            _app.Wait(() => _app.CampgroundNames(list).Length == 10);
            var firstPage = _app.CampgroundNames(list);

            // The filters show on a first start; the filters button hides and shows them.
            _app.Tap(toggle);
            // The electricity button's grandparent is the row of filters, and the first tap hides
            // it.
            Assert.False(_app.Run(() => electricity.Parent.Parent is View row && row.IsVisible));
            _app.Tap(toggle);
            Assert.True(_app.Run(() => electricity.Parent.Parent is View row && row.IsVisible));

            _app.Tap(electricity);
            var details = _app.Top<FilterDetailsPage>();
            // Picks the fourth option on the electricity page. The expectation below pairs this
            // choice with campgrounds offering 50 amps.
            _app.TapRow(_app.One<ListView>(details), 3);
            _app.Tap(_app.Button(details, Master.filterdetails_apply_filters));
            Expect(list, badge, "1", data.Campgrounds.Where(g => g.Amps.Contains(50)));

            _app.Tap(_app.Button(home, "Activities"));
            _app.TapRow(_app.One<ListView>(_app.Top<FilterDetailsPage>()), 0);
            // Leaving the activities page with Back instead of applying keeps the earlier result
            // and a badge of 1.
            _app.Back();
            _app.Top<HomePage>();
            Expect(list, badge, "1", data.Campgrounds.Where(g => g.Amps.Contains(50)));

            _app.Tap(_app.Button(home, Master.home_more_filters));
            var more = _app.Top<MoreFiltersPage>();
            // The two indexes pick the entry that the expectation below pairs with the park type.
            _app.TapRow(_app.One<ListView>(more), 0, 3);
            _app.Tap(_app.Button(more, Master.filterdetails_apply_filters));
            Expect(list, badge, "2", data.Campgrounds.Where(g => g.Amps.Contains(50) && g.Type == "park"));

            // The switch on home turns on the coupon filter, which is the third active filter.
            _app.Toggle(_app.One<Switch>(home), true);
            Expect(list, badge, "3", data.Campgrounds.Where(g => g.Amps.Contains(50) && g.Type == "park" && g.Coupons.Count > 0));

            // From Maple Falls no other town is within reach; once the location is lost, a refresh says so, turns Nearby off and reloads.
            Geolocation.SetLocation(new Location(48.4, -71.1));
            _app.Tap(_app.Button(home, Master.search_nearby));
            Expect(list, badge, "4", data.Campgrounds.Where(g => g.Amps.Contains(50) && g.Type == "park" && g.Coupons.Count > 0 && g.City == "Maple Falls"));
            // With the location gone, the refresh shows the no-location alert, drops Nearby and
            // goes back to the three remaining filters.
            Geolocation.SetLocation(null);
            _app.PullToRefresh(list);
            _app.Wait(() => _app.LastAlert?.Message == Master.search_no_geoloc);
            Expect(list, badge, "3", data.Campgrounds.Where(g => g.Amps.Contains(50) && g.Type == "park" && g.Coupons.Count > 0));

            _app.Tap(_app.Button(home, Master.home_filters_clear));
            // Clearing must give back exactly the first unfiltered page and hide the badge.
            _app.Wait(() => _app.CampgroundNames(list).SequenceEqual(firstPage) && !_app.Run(() => badge.IsVisible));
        }

        /// <summary>
        /// Waits until the listed names match the expected campgrounds in any order and the badge
        /// shows the count.
        /// </summary>
        private void Expect(ListView list, Label badge, string count, IEnumerable<Campground> expected)
        {
            var names = expected.Select(g => g.Name).OrderBy(n => n).ToArray();
            // An empty expectation would also match an empty list, so the check fails early
            // instead.
            Assert.NotEmpty(names);
            _app.Wait(() => _app.CampgroundNames(list).OrderBy(n => n).SequenceEqual(names) && _app.Run(() => badge.IsVisible && badge.Text == count));
        }

    }

    /// <summary>
    /// Checks the search bar's grouped suggestions, picking a suggestion, the search key, and the
    /// pill that clears the search.
    /// </summary>
    public class TextSearchTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public TextSearchTests(AppDriver app) => _app = app;

        [Fact]
        public void Two_letters_suggest_by_group_one_letter_none_a_pick_or_the_search_key_filters_with_a_pill_that_clears()
        {
            var data = _app.Api.Server.Data;
            _app.Start();
            var home = _app.Top<HomePage>();
            var list = _app.One<InfiniteListView>(home);
            var searchBar = _app.One<SearchBar>(home);
            // Among the home page's list views, the suggestion list is the one with grouping
            // enabled.
            var suggestions = _app.One<ListView>(home, view => view.IsGroupingEnabled);
            _app.Wait(() => _app.CampgroundNames(list).Length == 10);
            var firstPage = _app.CampgroundNames(list);

            _app.Run(() => searchBar.Focus());
            // Focusing the search bar swaps the campground list for the suggestion list.
            Assert.True(_app.Run(() => suggestions.IsVisible && !list.IsVisible));
            _app.Run(() => searchBar.Text = "lake");
            // Labels returns group headers and rows in display order, so this is two groups with
            // one match each.
            _app.Wait(() => Labels(suggestions).SequenceEqual(new[] { "Cities", "Lakeview", "Campgrounds", "Loon Lake Camping" }));
            // A single letter clears the suggestions. Two letters bring them back, and the full
            // word returns to its four labels.
            _app.Run(() => searchBar.Text = "l");
            _app.Wait(() => Labels(suggestions).Length == 0);
            _app.Run(() => searchBar.Text = "la");
            _app.Wait(() => Labels(suggestions).Length > 0);
            _app.Run(() => searchBar.Text = "lake");
            _app.Wait(() => Labels(suggestions).Length == 4);

            // Pick the city: the list shows its campgrounds and the pill its name; the pill clears it.
            _app.TapRow(suggestions, 0, 0);
            // The pill is a button titled with the picked name.
            var pill = _app.Button(home, "Lakeview");
            _app.Wait(() => _app.CampgroundNames(list).OrderBy(n => n).SequenceEqual(data.Campgrounds.Where(g => g.City == "Lakeview").Select(g => g.Name).OrderBy(n => n)));
            // Picking a suggestion hides the suggestions, shows the list again and empties the
            // search bar.
            Assert.True(_app.Run(() => list.IsVisible && !suggestions.IsVisible && searchBar.Text == null));
            _app.Tap(pill);
            // Tapping the pill restores the first page and hides the pill's container.
            _app.Wait(() => _app.CampgroundNames(list).SequenceEqual(firstPage) && !_app.Run(() => ((View)pill.Parent).IsVisible));

            // The search key takes the first suggestion.
            _app.Run(() => searchBar.Focus());
            _app.Run(() => searchBar.Text = "birch");
            _app.Wait(() => Labels(suggestions).SequenceEqual(new[] { "Campgrounds", "Birch Point Family Camp", "Silver Birch Campground" }));
            // Pressing the search key with no city group picks the first campground suggestion.
            // The list then holds only that campground and the pill shows its name.
            _app.Run(searchBar.OnSearchButtonPressed);
            _app.Wait(() => _app.CampgroundNames(list).SequenceEqual(new[] { "Birch Point Family Camp" }) && _app.Run(() => pill.Text == "Birch Point Family Camp"));
        }

        /// <summary>
        /// Flattens every label in the list, group headers included, in visual order.
        /// </summary>
        private string[] Labels(ListView list) => _app.Run(() => list.Descendants().OfType<Label>().Select(label => label.Text).ToArray());

    }

    /// <summary>
    /// Checks that the map pins every campground, or only the filtered ones, and that a pin's info
    /// window opens the campground card.
    /// </summary>
    public class MapSearchTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public MapSearchTests(AppDriver app) => _app = app;

        [Fact]
        public void The_map_pins_every_campground_or_the_filtered_ones_and_a_pin_info_window_opens_its_card()
        {
            var data = _app.Api.Server.Data;
            _app.Start();
            var home = _app.Top<HomePage>();
            // Waits until the first page of 10 cells is loaded before opening the map.
            _app.Wait(() => _app.Run(() => home.Descendants().OfType<CampingCell>().Count()) == 10);
            // The map button is the stack layout that has a gesture recognizer.
            var mapButton = _app.One<StackLayout>(home, layout => layout.GestureRecognizers.Any());

            _app.Tap(mapButton);
            // The map pins every campground on the server, not only the 10 listed on the first
            // page.
            var map = OpenedMap(data.Campgrounds.Select(g => g.Name));
            var foxDen = _app.Run(() => map.Markers.Single(m => m.Title == "Fox Den Campground"));
            // TapMarker returns the native info window view, whose title and subtitle are read by
            // resource id.
            var window = _app.Run(() => map.TapMarker(foxDen));
            // The subtitle shows the campground's city.
            Assert.Equal(new[] { "Fox Den Campground", "Lakeview" }, _app.Run(() => new[] { Resource.Id.MarkerTitle, Resource.Id.MarkerSubtitle }
                .Select(id => window.FindViewById<Android.Widget.TextView>(id).Text).ToArray()));
            _app.Run(() => map.TapInfoWindow(foxDen));
            var card = _app.Top<CampingCardPage>();
            _app.One<Label>(card, label => label.Text == "Fox Den Campground");

            // With a filter on, the map pins the campgrounds listed.
            _app.Back();
            _app.Back();
            _app.Top<HomePage>();
            _app.Toggle(_app.One<Switch>(home), true);
            var withCoupons = data.Campgrounds.Where(g => g.Coupons.Count > 0).Select(g => g.Name).ToList();
            // With the coupon filter on, the list holds every campground that has coupons.
            _app.Wait(() => _app.Run(() => home.Descendants().OfType<CampingCell>().Count()) == withCoupons.Count);
            // Rebound to its context, the map button still opens one map a tap.
            _app.Run(() => { var context = mapButton.BindingContext; mapButton.BindingContext = null; mapButton.BindingContext = context; });
            _app.Tap(mapButton);
            // With a filter on, the map pins exactly the listed campgrounds.
            OpenedMap(withCoupons);
            _app.Back();
            _app.Top<HomePage>();
        }

        /// <summary>
        /// Waits until the map page's renderer exists and its native map carries one marker per
        /// expected name, compared in any order.
        /// </summary>
        private GoogleMap OpenedMap(IEnumerable<string> names)
        {
            var expected = names.OrderBy(n => n).ToArray();
            var customMap = _app.One<CustomMap>(_app.Top<MapSearchPage>());
            GoogleMap map = null;
            // The assignment inside the condition keeps the native map found on the last poll, so
            // it can be returned.
            _app.Wait(() => (map = (Phone.RendererFor(customMap) as CustomMapRenderer)?.NativeMap) != null
                && map.Markers.Select(m => m.Title).OrderBy(n => n).SequenceEqual(expected));
            return map;
        }
    }

    /// <summary>
    /// Checks that a campground card shows the campground's data and that its header action depends
    /// on whether a user is signed in.
    /// </summary>
    public class CampingCardTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public CampingCardTests(AppDriver app) => _app = app;

        [Fact]
        public void A_card_shows_the_campground_and_its_header_action_leads_a_guest_to_login_and_a_camper_to_the_purchase_preview()
        {
            _app.Start();
            var card = Open("c01");
            // This guest card's gallery holds a single photo.
            Assert.Equal(new[] { "http://localhost:5080/images/campings/c01-1.png" }, Gallery(card));
            // A guest sees the sign-up action, which leads to the login page.
            _app.Tap(_app.Button(card, Master.coupon_sign_up_title));
            _app.Top<LoginPage>();
            // One Back leaves the login page and the second leaves the card.
            _app.Back();
            _app.Back();

            _app.SignIn("camper@zalralin.test", "Camper2026!");
            card = Open("c15");
            // This campground's gallery holds three photos, numbered 1 to 3 in their URLs.
            Assert.Equal(Enumerable.Range(1, 3).Select(i => $"http://localhost:5080/images/campings/c15-{i}.png"), Gallery(card));
            // A signed-in camper sees the buy action, which opens the purchase preview.
            _app.Tap(_app.Button(card, Master.coupon_buy_title));
            _app.Top<CouponBookPurchasePreviewPage>();
        }

        // Opens the campground from the Home list and checks what its card shows.
        private CampingCardPage Open(string id)
        {
            var data = _app.Api.Server.Data;
            var g = data.Campgrounds.Single(c => c.Id == id);
            var card = _app.OpenCampground(g.Name);
            _app.One<Label>(card, label => label.Text == g.Name);
            // Each text the card should show is built from the server record. Rates are formatted
            // with two decimals, the site count is the sum of the first four site numbers, and the
            // gallery index shows photo 1 of the photo count.
            var expected = new[]
            {
                g.Info.Address, $"{g.City}, {g.PostalCode}", g.Info.Phone, g.Info.Website, g.Info.Email,
                string.Format(Master.camping_cost, g.Rates[0].ToString("N2")), string.Format(Master.camping_cost, g.Rates[1].ToString("N2")), g.PriceNote,
                data.SiteLabels.NbTotalSites, g.Sites.Take(4).Sum().ToString(), string.Format(Master.camping_gallery_index, 1, g.Photos)
            }
                .Concat(g.Services.Select(k => data.Services[k]))
                .Concat(g.Activities.SelectMany(k => data.Activities[k].Subs.Prepend(data.Activities[k].Title)))
                .Concat(g.Coupons.Select(k => k.Name))
                .Where(text => text != null);
            // Each expected text must be among the texts the card shows. The order on screen is
            // not checked.
            Assert.All(expected, text => Assert.Contains(text, _app.ShownTexts(card)));
            return card;
        }

        private string[] Gallery(CampingCardPage card)
        {
            var carousel = _app.One<CarouselView>(card);
            // Returns each gallery image's URI, or null for an image whose source is not a URI.
            return _app.Run(() => carousel.Descendants().OfType<CachedImage>().Select(image => (image.Source as UriImageSource)?.Uri.ToString()).ToArray());
        }
    }

    /// <summary>
    /// Checks that each contact action on a card sends the campground's own values to the device.
    /// </summary>
    public class ContactTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public ContactTests(AppDriver app) => _app = app;

        [Fact]
        public void Call_directions_website_email_facebook_and_campsite_map_reach_the_device_with_the_campgrounds_values()
        {
            var g = _app.Api.Server.Data.Campgrounds.Single(c => c.Id == "c01");
            _app.Start();
            var card = _app.OpenCampground(g.Name);
            _app.One<Label>(card, label => label.Text == g.Name);

            // Declining the call confirmation dials nothing.
            UserDialogs.Instance.ConfirmAnswer = false;
            _app.Tap(Link(card, Master.camping_phone));
            _app.Wait(() => UserDialogs.Instance.Shown.Any(d => d.Kind == "Confirm" && d.Message == $"{Master.camping_call} {g.Info.Phone}"));
            UserDialogs.Instance.ConfirmAnswer = true;

            // Rebound to its context, the link still runs its command once a tap.
            var phone = Link(card, Master.camping_phone);
            // Setting the binding context to null and back checks that the link still runs its
            // command only once per tap.
            _app.Run(() => { var context = phone.BindingContext; phone.BindingContext = null; phone.BindingContext = context; });
            _app.Tap(phone);
            _app.Tap(Link(card, Master.camping_toll_free_phone));
            _app.Tap(_app.Button(card, Master.camping_get_there));
            _app.Tap(Link(card, Master.camping_website));
            _app.Tap(Link(card, Master.camping_email));
            // The card's grid with a gesture recognizer is the Facebook link. It is expected sixth
            // in the request list.
            _app.Tap(_app.One<Grid>(card, grid => grid.GestureRecognizers.Any()));
            // The campsite-map button is found by the label text the server provides for it.
            _app.Tap(_app.Button(card, _app.Api.Server.Data.SiteLabels.SitesMapUrl));
            var expected = new[]
            {
                $"dial: {g.Info.Phone}", $"dial: {g.Info.TollFreePhone}", $"map: 46.7219,-71.4195 {g.Name}", $"browser: https://{g.Info.Website}",
                $"email: {g.Info.Email}", $"browser: https://{g.Info.Facebook}", "browser: http://localhost:5080/images/maps/c01.png"
            };
            // The order matters. The declined call adds nothing, each rebound tap adds only one
            // request, and the website and Facebook values gain an https prefix.
            _app.Wait(() => DeviceRequests.All.SequenceEqual(expected));
        }

        private LabelWithTitleAndLink Link(Page card, string title) => _app.One<LabelWithTitleAndLink>(card, link => link.Title == title);
    }

    /// <summary>
    /// Checks the home banner for each coupon mode, its height, and the hidden banner when its
    /// storage object is gone.
    /// </summary>
    public class HomeBannerTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public HomeBannerTests(AppDriver app) => _app = app;

        [Fact]
        public void Home_shows_the_banner_of_the_users_coupon_mode_at_the_images_proportions_and_none_when_storage_has_none()
        {
            _app.Start();
            ExpectBanner("banner/banner_en.png");

            _app.SignIn("camper@zalralin.test", "Camper2026!");
            ExpectBanner("banner/banner_en_hasaccount.png");

            // ClearData and a new start sign out the camper, so the owner's coupon-book banner is
            // not left over from the last session.
            _app.ClearData();
            _app.Start();
            _app.SignIn("owner@zalralin.test", "Owner2026!");
            var banner = ExpectBanner("banner/banner_en_hascouponbook.png");

            // Removing the object from storage and refreshing leaves the banner with no source and
            // hidden.
            _app.Api.Server.Storage.TryRemove("banner/banner_en_hascouponbook.png", out _);
            _app.PullToRefresh(_app.One<InfiniteListView>(_app.Top<HomePage>()));
            _app.Wait(() => _app.Run(() => banner.Source == null && !banner.IsVisible));
        }

        // The banner shown on Home comes from that storage object and keeps its width/height ratio.
        private CachedImage ExpectBanner(string storageName)
        {
            var home = _app.Top<HomePage>();
            var list = _app.One<InfiniteListView>(home);
            var banner = _app.Run(() => ((Layout<View>)list.Header).Children.OfType<CachedImage>().Single());
            var png = _app.Api.Server.Storage[storageName];
            // Reads a big-endian 32-bit integer from the PNG bytes. Offsets 16 and 20 hold the
            // IHDR width and height.
            double Int(int at) => png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
            _app.Wait(() => _app.Run(() => (banner.Source as UriImageSource)?.Uri.AbsoluteUri == "http://localhost:5080/storage/" + storageName
                && banner.IsVisible && banner.Width > 0 && banner.HeightRequest == banner.Width * Int(20) / Int(16)));
            return banner;
        }
    }

    /// <summary>
    /// Checks the update prompt for a newer store version, and that only accepting it opens the
    /// store.
    /// </summary>
    public class UpdatePromptTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public UpdatePromptTests(AppDriver app) => _app = app;

        [Fact]
        public void A_newer_store_version_prompts_ignore_opens_nothing_and_open_store_opens_the_store()
        {
            // Puts a newer latest version into storage before the app starts, so the start-up
            // check finds it.
            _app.Api.Server.Storage["version/latestversion.json"] = Encoding.UTF8.GetBytes("{\"LatestVersion\":\"1.1.0\"}");
            UserDialogs.Instance.ConfirmAnswer = false;
            _app.Start();
            _app.Wait(() => Prompts() == 1);
            // Declining the prompt starts no intent.
            Assert.Empty(Phone.StartedIntents);

            // Installed afresh, the prompt comes again; this time the user opens the store.
            UserDialogs.Instance.ConfirmAnswer = true;
            // Clearing data makes a fresh install, so the prompt is shown again. Shown keeps
            // counting across starts, hence two prompts.
            _app.ClearData();
            _app.Start();
            _app.Wait(() => Prompts() == 2 && Phone.StartedIntents.Count == 1);
            var store = Phone.StartedIntents.Single();
            // The store intent opens a market details URI for this app's package and targets the
            // Play Store package.
            Assert.Equal(("market://details?id=" + Android.App.Application.Context.PackageName, "com.android.vending"), (store.Data.ToString(), store.Package));
        }

        private int Prompts() => UserDialogs.Instance.Shown.Count(dialog => dialog.Kind == "Confirm" && dialog.Message == Master.home_version_update);
    }

    /// <summary>
    /// Checks when the update prompt is due: only for a newer version, and at most once in 24
    /// hours.
    /// </summary>
    public class UpdateRuleTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public UpdateRuleTests(AppDriver app) => _app = app;

        [Fact]
        public void The_update_prompt_is_due_for_a_newer_store_version_once_in_24_hours()
        {
            Version("1.0.1");
            UserDialogs.Instance.ConfirmAnswer = false;
            _app.Start();
            // The prompt at start-up records when it was shown, so an immediate check is not due.
            _app.Wait(() => UserDialogs.Instance.Shown.Any(dialog => dialog.Message == Master.home_version_update));
            var versions = new VersionService();
            var cache = AppContainer.Resolve<ICacheService>();
            Assert.False(Due(versions));

            // Moving the last showing back 24.5 hours makes it due. The next call is not due, so
            // the test expects a due answer to restart the 24-hour wait.
            cache.Set("LastVersionUpdateShown", DateTime.Now.AddHours(-24.5)).Wait();
            Assert.True(Due(versions));
            Assert.False(Due(versions));

            Version("1.0.0");
            // Even after 24.5 hours, a latest version of 1.0.0 does not make the prompt due.
            cache.Set("LastVersionUpdateShown", DateTime.Now.AddHours(-24.5)).Wait();
            Assert.False(Due(versions));
        }

        /// <summary>
        /// Writes the latest-version JSON to storage. The doubled braces give literal braces in the
        /// interpolated string.
        /// </summary>
        private void Version(string latest) => _app.Api.Server.Storage["version/latestversion.json"] = Encoding.UTF8.GetBytes($"{{\"LatestVersion\":\"{latest}\"}}");

        /// <summary>
        /// Blocks on the async check so the test can assert on it directly.
        /// </summary>
        private static bool Due(VersionService versions) => versions.ShouldShowUpdate().GetAwaiter().GetResult();
    }

    /// <summary>
    /// Checks the connectivity banner on home and on a card, and the alert for a refresh made
    /// offline.
    /// </summary>
    public class OfflineBannerTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public OfflineBannerTests(AppDriver app) => _app = app;

        [Fact]
        public void Losing_the_connection_shows_the_banner_on_home_and_a_card_getting_it_back_hides_it_and_a_refresh_offline_alerts()
        {
            _app.Start();
            var home = _app.Top<HomePage>();
            var list = _app.One<InfiniteListView>(home);
            _app.Wait(() => _app.Run(() => list.Descendants().OfType<CampingCell>().Count()) == 10);
            var banner = _app.One<ConnectivityBanner>(home);
            // While connected, the banner is not shown.
            Assert.False(_app.IsShown(banner));

            Connectivity.SetNetworkAccess(NetworkAccess.None);
            _app.Wait(() => _app.IsShown(banner));
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            _app.Wait(() => !_app.IsShown(banner));

            var card = _app.OpenCampground(_app.Api.Server.Data.Campgrounds.OrderBy(g => g.Name).First().Name);
            var cardBanner = _app.One<ConnectivityBanner>(card);
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            _app.Wait(() => _app.IsShown(cardBanner));
            // The home banner is still shown after going back, since the network is still down.
            _app.Back();
            _app.Wait(() => _app.IsShown(banner));

            _app.PullToRefresh(list);
            // A refresh without a network brings the connectivity error alert.
            _app.Wait(() => _app.LastAlert?.Message == Master.connectivity_error_message);
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            _app.Wait(() => !_app.IsShown(banner));
        }
    }
}
