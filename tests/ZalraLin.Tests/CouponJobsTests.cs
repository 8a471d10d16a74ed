/*
 * End-to-end tests of the coupon features, run through AppDriver, which starts the app, taps and
 * types as its user would, and waits on the main thread while the test reads or edits the API
 * server's in-memory data directly. Each class gets its own AppDriver through IClassFixture, so a
 * test's steps run in a fixed order: Start, usually SignIn, then open a tab or page, act, and Wait
 * for the resulting screen or server state. Network access and payment approval are global
 * switches, and each test that changes one sets it back afterwards. Server data is changed only
 * under a lock on the data object. CardFormRulesTests alone builds the container and a view model
 * directly, without starting the app.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Amp.Forms.Ioc;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using ZalraLin.Client.Models;
using ZalraLin.Core;
using ZalraLin.Core.Cells;
using ZalraLin.Core.Controls;
using ZalraLin.Core.Pages;
using ZalraLin.Core.ViewModels;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using ZalraLin.Localization;
using ZalraLin.Tests.Support;

namespace ZalraLin.Tests
{
    /// <summary>
    /// One AppDriver is created for this class and handed to the constructor, so its phone, data
    /// folder and server seed belong to this class only.
    /// </summary>
    public class CampgroundCouponsTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public CampgroundCouponsTests(AppDriver app) => _app = app;

        [Fact]
        public void The_book_owner_downloads_a_campground_coupon_and_sees_its_redeem_code_then_in_my_coupons()
        {
            _app.Start();
            _app.SignIn("owner@zalralin.test", "Owner2026!");
            var card = _app.OpenCampground("Fox Den Campground");
            var cardVm = (CampingCardViewModel)card.BindingContext;
            // The card's coupons load after the page appears, so the test waits until both seeded
            // coupons are in the view model before it taps anything.
            _app.Wait(() => _app.Run(() => cardVm.Coupons?.Count == 2));
            // The coupons section has no name or button text to match, so it is found as the
            // StackLayout whose tap gesture is bound to the card view model's coupons command.
            _app.Tap(_app.One<StackLayout>(card, s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.Command == cardVm.OnCouponsClickCommand)));
            var coupons = _app.Top<CouponsPage>();
            _app.Wait(() => _app.Run(() => coupons.Descendants().OfType<CouponCell>().Count() == 2));
            // The first rendered cell is the coupon under test; the other cell is used later to
            // show that only this one changes.
            var cell = _app.Run(() => coupons.Descendants().OfType<CouponCell>().First());

            // Offline the download fails with the connectivity alert and the coupon keeps its button.
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            _app.Tap(_app.Button(cell, Master.coupon_download_title));
            _app.Wait(() => _app.LastAlert?.Message == Master.connectivity_error_message);
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            // The seeded account starts with two redeems, so an unchanged count shows that the
            // failed offline download wrote nothing on the server.
            Assert.Equal(2, Owner().Redeems.Count);

            _app.Tap(_app.Button(cell, Master.coupon_download_title));
            // Once the network is back, the same tap succeeds and the server adds one redeem,
            // taking the count from 2 to 3.
            _app.Wait(() => Owner().Redeems.Count == 3);
            // The new redeem is the last one added, and its coupon id must be that of the first
            // cell's coupon.
            var redeem = Owner().Redeems.Last();
            Assert.Equal("k08", redeem.CouponId);
            // The cell shows the server-generated redeem id as the code once the download
            // finishes.
            _app.Wait(() => _app.ShownTexts(cell).Contains(redeem.Id));
            Assert.Contains("Olivia Owner", _app.ShownTexts(cell));
            // After the download, the button is hidden on the downloaded coupon, while the other
            // cell still offers its own download.
            Assert.False(_app.IsShown(_app.Button(cell, Master.coupon_download_title)));
            var other = _app.Run(() => coupons.Descendants().OfType<CouponCell>().Last());
            Assert.True(_app.IsShown(_app.Button(other, Master.coupon_download_title)));

            var myCoupons = _app.SelectTab<MyCouponsPage>();
            // The downloaded coupon also shows up under its campground on the My coupons tab.
            _app.Wait(() => _app.ShownTexts(myCoupons).Contains("Fox Den Campground"));
        }

        /// <summary>
        /// The account is looked up again on each call, so counts read after an action reflect the
        /// server's current state.
        /// </summary>
        private ZalraLin.Api.Account Owner() => _app.Run(() => _app.Api.Server.Data.Accounts.First(a => a.Email == "owner@zalralin.test"));
    }

    public class MyCouponsTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public MyCouponsTests(AppDriver app) => _app = app;

        [Fact]
        public void My_coupons_lists_them_by_campground_refreshes_shows_the_saved_copy_offline_and_opens_a_campground()
        {
            _app.Start();
            _app.SignIn("owner@zalralin.test", "Owner2026!");
            var page = _app.SelectTab<MyCouponsPage>();
            // After sign-in, the list holds two campgrounds with one coupon each, in this order.
            _app.Wait(() => Campgrounds(page) == "Lakeview Blue Heron Campground 1, Pine Ridge Pine Hollow Camping 1");

            // A coupon downloaded on another phone shows after a pull to refresh.
            _app.Run(() =>
            {
                lock (_app.Api.Server.Data)
                {
                    // A redeem is added to the first account in the server data without going
                    // through the app, so only a refresh can bring it onto the screen.
                    _app.Api.Server.Data.Accounts[0].Redeems.Add(new Redeem { Id = "R5TT6Y7U", CouponId = "k06", FullName = "Olivia Owner", DownloadedDate = DateTime.Now, Season = 2026 });
                }
            });
            var list = _app.One<ListView>(page);
            _app.PullToRefresh(list);
            // After the refresh, the new coupon's campground is added as a third row with a count
            // of 1.
            _app.Wait(() => Campgrounds(page) == "Lakeview Blue Heron Campground 1, Pine Ridge Pine Hollow Camping 1, Lakeview Moose Meadow Campground 1");
            // The test waits for the refresh indicator to clear, so the offline refresh below
            // starts from an idle list.
            _app.Wait(() => !_app.Run(() => list.IsRefreshing));

            // Offline: the banner shows, a refresh is refused with the connectivity alert; after a restart the saved copy shows.
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            // The finally block restores network access even if a wait or assertion fails inside
            // the block.
            try
            {
                var banner = _app.One<ConnectivityBanner>(page);
                _app.Wait(() => _app.IsShown(banner));
                // An offline refresh shows the connectivity alert and does not clear the list.
                _app.PullToRefresh(list);
                _app.Wait(() => _app.LastAlert?.Message == Master.connectivity_error_message);
                // Restart stops and relaunches the app while it is still offline and keeps the app
                // data folder, so the list can come only from the copy saved on the phone.
                _app.Restart();
                page = _app.SelectTab<MyCouponsPage>();
                // The saved copy holds all three rows, including the coupon that the earlier
                // refresh fetched.
                _app.Wait(() => Campgrounds(page) == "Lakeview Blue Heron Campground 1, Pine Ridge Pine Hollow Camping 1, Lakeview Moose Meadow Campground 1");

                // Row index 1 is the second campground, which opens its coupons page with its one
                // saved redeem.
                _app.TapRow(_app.One<ListView>(page), 1);
                var coupons = _app.Top<CouponsPage>();
                var cell = _app.One<CouponCell>(coupons);
                _app.Wait(() => _app.ShownTexts(cell).Contains("R3WX8P4D"));
                Assert.Contains("Free canoe rental (1 h)", _app.ShownTexts(cell));
                Assert.Contains("Olivia Owner", _app.ShownTexts(cell));
            }
            finally
            {
                Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            }
        }

        // Each campground row as shown: city, name, number of coupons.
        private string Campgrounds(MyCouponsPage page) => _app.Run(() =>
            string.Join(", ", page.Descendants().OfType<CampingCell>().Select(cell => string.Join(" ", _app.ShownTexts(cell)))));
    }

    public class PartnersTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public PartnersTests(AppDriver app) => _app = app;

        [Fact]
        public void A_partner_shows_its_coupons_with_barcode_and_code_for_the_book_owner_only_and_leads_others_to_login_or_purchase()
        {
            _app.Start();
            // The first run is a guest, so partner coupons hide their code and barcode and offer
            // sign-up instead.
            var details = OpenPartner(0, "Northern Outfitters");
            Assert.Equal(2, _app.Run(() => details.Descendants().OfType<PartnerCouponCell>().Count()));
            Assert.Contains("Free headlamp", _app.ShownTexts(details));
            var cell = _app.One<PartnerCouponCell>(details);
            Assert.DoesNotContain("NO26-TENT20", _app.ShownTexts(cell));
            Assert.False(_app.IsShown(_app.One<Image>(cell)));
            // For a guest, the sign-up button leads to the login page.
            _app.Tap(_app.Button(cell, Master.coupon_sign_up_title));
            _app.Top<LoginPage>();
            _app.Back();
            // The first Back leaves the login page and the second leaves the partner details, so
            // SignIn below can find Home on top.
            _app.Back();
            _app.SelectTab<HomePage>();

            // This account has no coupon book, so the coupon is still hidden and the button offers
            // a purchase instead of sign-up.
            _app.SignIn("camper@zalralin.test", "Camper2026!");
            cell = _app.One<PartnerCouponCell>(OpenPartner(1, "Lakeside Marine"));
            Assert.DoesNotContain("LM26-PADDLE", _app.ShownTexts(cell));
            _app.Tap(_app.Button(cell, Master.coupon_buy_title));
            _app.Top<CouponBookPurchasePreviewPage>();
            _app.Back();

            // ClearData wipes the app data, so the next start is signed out and has no cached
            // coupons from the previous account.
            _app.ClearData();
            _app.Start();
            _app.SignIn("owner@zalralin.test", "Owner2026!");
            cell = _app.One<PartnerCouponCell>(OpenPartner(0, "Northern Outfitters"));
            // Only the book owner gets the code, the barcode image and no button.
            _app.Wait(() => _app.ShownTexts(cell).Contains("NO26-TENT20"));
            Assert.True(_app.IsShown(_app.One<Image>(cell)));
            Assert.False(_app.IsShown(_app.One<Button>(cell)));
        }

        /// <summary>
        /// Opens the partner at the given list row and waits for its coupons. It relies on exactly
        /// two partners being listed; with any other count the wait runs until it times out.
        /// </summary>
        private PartnerDetailsPage OpenPartner(int index, string name)
        {
            var partners = _app.SelectTab<PartnersPage>();
            var list = _app.One<ListView>(partners);
            _app.Wait(() => _app.Run(() => partners.Descendants().OfType<PartnerCell>().Count() == 2));
            _app.TapRow(list, index);
            var details = _app.Top<PartnerDetailsPage>();
            // The title confirms that the tapped row is the expected partner, since the row index
            // depends on the list order.
            Assert.Equal(name, _app.Run(() => details.Title));
            _app.Wait(() => _app.Run(() => details.Descendants().OfType<PartnerCouponCell>().Any()));
            return details;
        }
    }

    public class SinglePartnerTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public SinglePartnerTests(AppDriver app) => _app = app;

        [Fact]
        public void A_single_partner_opens_straight_on_its_coupons()
        {
            // The seed is trimmed to one partner before Start, so the app builds its tabs from a
            // single partner.
            lock (_app.Api.Server.Data)
            {
                _app.Api.Server.Data.Partners.RemoveAll(partner => partner.CompanyName != "Lakeside Marine");
            }
            _app.Start();

            // With a single partner, its details page is itself a tab, not a row in a partners
            // list.
            var details = _app.SelectTab<PartnerDetailsPage>();
            Assert.Equal("Lakeside Marine", _app.Run(() => details.Title));
            var cell = _app.One<PartnerCouponCell>(details);
            Assert.Contains("Second rental hour free", _app.ShownTexts(cell));
            // For a guest, only the sign-up button is shown among the cell's buttons.
            Assert.Contains(Master.coupon_sign_up_title, _app.Run(() => cell.Descendants().OfType<Button>().Where(_app.IsShown).Select(b => b.Text).ToArray()));
            // The details page's only toolbar item leads a guest to the login page.
            _app.Tap(_app.Run(() => details.ToolbarItems.Single()));
            _app.Top<LoginPage>();
        }
    }

    public class LastMinuteOffersTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public LastMinuteOffersTests(AppDriver app) => _app = app;

        [Fact]
        public void The_book_owner_sees_the_offers_and_refreshes_them_while_an_account_without_a_book_sees_the_buy_prompt()
        {
            _app.Start();
            _app.SignIn("camper@zalralin.test", "Camper2026!");
            var page = _app.SelectTab<LastMinuteOffersPage>();
            // The buy button is looked up first and checked after the offers load, because it sits
            // on the same page as the offer count.
            var buy = _app.Button(page, Master.couponbookpreviewpurchase_purchase);
            // The count label is formatted with the localized plural text and the seeded number of
            // offers, 3.
            _app.Wait(() => _app.ShownTexts(page).Contains(string.Format(Master.lastminuteoffers_plural_count, 3)));
            Assert.True(_app.IsShown(buy));
            _app.Tap(buy);
            _app.Top<CouponBookPurchasePreviewPage>();
            _app.Back();

            _app.ClearData();
            _app.Start();
            _app.SignIn("owner@zalralin.test", "Owner2026!");
            page = _app.SelectTab<LastMinuteOffersPage>();
            // The book owner sees the titles of the visible offer cells, in the server's order.
            _app.Wait(() => Offers(page) == "3 nights for the price of 2, Yurt weekend -30%, Free breakfast");
            // Each offer cell names the account holder it is meant for.
            Assert.Contains(string.Format(Master.lastminuteoffer_offer_for, "Olivia Owner"), _app.ShownTexts(_app.One<LastMinuteOfferCell>(page)));
            Assert.False(_app.IsShown(_app.Button(page, Master.couponbookpreviewpurchase_purchase)));

            lock (_app.Api.Server.Data)
            {
                // The new offer ends nine days from today and should appear after a refresh.
                _app.Api.Server.Data.Offers.Add(new LastMinuteOffer { Title = "Cabin midweek -25%", CampingName = "Fox Den Campground", CampingCity = "Lakeview", ImageUrl = "images/offers/o4.png", EndDate = DateTime.Today.AddDays(9) });
            }
            _app.PullToRefresh(_app.One<ListView>(page));
            // After the pull to refresh, the added offer comes last.
            _app.Wait(() => Offers(page) == "3 nights for the price of 2, Yurt weekend -30%, Free breakfast, Cabin midweek -25%");

            var banner = _app.One<ConnectivityBanner>(page);
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            try
            {
                // The connectivity banner reacts to the network switch without a refresh or
                // reload.
                _app.Wait(() => _app.IsShown(banner));
            }
            finally
            {
                Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            }
        }

        /// <summary>
        /// Reads the title from each visible offer cell's view model rather than from its labels,
        /// so the result is only the titles, in display order.
        /// </summary>
        private string Offers(LastMinuteOffersPage page) => _app.Run(() =>
            string.Join(", ", page.Descendants().OfType<LastMinuteOfferCell>().Where(_app.IsShown).Select(cell => ((LastMinuteOfferItemViewModel)cell.BindingContext).Title)));
    }

    public class PurchasePreviewTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public PurchasePreviewTests(AppDriver app) => _app = app;

        [Fact]
        public void The_preview_shows_the_price_applies_a_valid_promo_code_refuses_an_invalid_one_and_leads_to_the_purchase_or_back()
        {
            _app.Start();
            _app.SignIn("camper@zalralin.test", "Camper2026!");
            var buy = _app.Button(_app.SelectTab<LastMinuteOffersPage>(), Master.couponbookpreviewpurchase_purchase);
            _app.Wait(() => _app.IsShown(buy));
            _app.Tap(buy);
            var preview = _app.Top<CouponBookPurchasePreviewPage>();
            // The preview first shows the full price formatted by Cost.
            _app.Wait(() => _app.ShownTexts(preview).Contains(Cost(29.99m)));

            // PromptAnswer sets the text that the next prompt returns, so tapping add-code enters
            // this code without any typing.
            UserDialogs.Instance.PromptAnswer = "NOTACODE";
            var addCode = _app.Button(preview, Master.couponbookpreviewpurchase_add_promo_code);
            _app.Tap(addCode);
            _app.Wait(() => _app.LastAlert?.Message == Master.couponbookpreviewpurchase_promo_code_invalid);
            // An invalid code leaves the discounted price off the screen.
            Assert.DoesNotContain(Cost(19.99m), _app.ShownTexts(preview));

            UserDialogs.Instance.PromptAnswer = "CAMP2026";
            _app.Tap(addCode);
            // A valid code replaces the price with the discounted one, 19.99 instead of 29.99.
            _app.Wait(() => _app.ShownTexts(preview).Contains(Cost(19.99m)));
            Assert.Equal(Master.couponbookpreviewpurchase_promo_code_applied, _app.Run(() => addCode.Text));
            // Once a code is applied, the add-code button changes its text and is disabled, so a
            // second code cannot be entered.
            Assert.False(_app.Run(() => addCode.IsEnabled));

            _app.Tap(_app.Button(preview, Master.couponbookpreviewpurchase_purchase));
            var purchase = _app.Top<CouponBookPurchasePage>();
            // The purchase page carries over the discounted amount, formatted with its own
            // localized text.
            _app.Wait(() => _app.ShownTexts(purchase).Contains(string.Format(Master.couponbookpurchase_cost, Amount(19.99m))));
            _app.Back();

            // No thanks on the preview returns to the page the purchase started from.
            _app.Tap(_app.Button(_app.Top<CouponBookPurchasePreviewPage>(), Master.couponbookpreviewpurchase_nothanks));
            _app.Top<LastMinuteOffersPage>();
        }

        /// <summary>
        /// Formats the price with two decimals in the current culture, for example 19.99m gives
        /// "19.99" under en-US and "19,99" under fr-FR, matching what the app shows.
        /// </summary>
        private static string Amount(decimal price) => price.ToString("N2", CultureInfo.CurrentCulture);

        private static string Cost(decimal price) => string.Format(Master.couponpurchase_cost, Amount(price));
    }

    public class PurchaseTests : IClassFixture<AppDriver>
    {
        private readonly AppDriver _app;

        public PurchaseTests(AppDriver app) => _app = app;

        [Fact]
        public void The_card_form_is_validated_a_declined_payment_leaves_no_book_and_an_approved_one_unlocks_every_open_screen()
        {
            // One partner: its coupons are a tab of their own, open next to the offers and the camping card.
            lock (_app.Api.Server.Data)
            {
                // With one partner left, the partner details page is a tab of its own, so three
                // screens that offer a purchase are open at the same time.
                _app.Api.Server.Data.Partners.RemoveAll(partner => partner.CompanyName != "Lakeside Marine");
            }
            _app.Start();
            _app.SignIn("camper@zalralin.test", "Camper2026!");
            var offers = _app.SelectTab<LastMinuteOffersPage>();
            var offersBuy = _app.Button(offers, Master.couponbookpreviewpurchase_purchase);
            // Each of the three screens is checked to show its buy button before the purchase, so
            // the end of the test can show that all of them update.
            _app.Wait(() => _app.IsShown(offersBuy));
            var partner = _app.SelectTab<PartnerDetailsPage>();
            Assert.True(_app.IsShown(_app.Button(_app.One<PartnerCouponCell>(partner), Master.coupon_buy_title)));
            _app.SelectTab<HomePage>();
            var card = _app.OpenCampground("Fox Den Campground");
            var cardBuy = _app.Button(card, Master.coupon_buy_title);
            _app.Wait(() => _app.IsShown(cardBuy));

            _app.Tap(cardBuy);
            _app.Tap(_app.Button(_app.Top<CouponBookPurchasePreviewPage>(), Master.couponbookpreviewpurchase_purchase));
            var purchase = _app.Top<CouponBookPurchasePage>();
            var pay = _app.Button(purchase, Master.couponbookpurchase_confirm);
            // Each ValidatingEntry wraps one Entry, taken in page order: name, card number, expiry
            // and CVV, as the typing below uses them.
            var fields = _app.Run(() => purchase.Descendants().OfType<ValidatingEntry>().Select(field => field.Descendants().OfType<Entry>().Single()).ToArray());
            _app.Type(fields[0], "Carl Camper");
            _app.Type(fields[1], "4111 1111 1111 1111");
            // Month 13 with a two-digit year two years ahead fails only on the month, so the
            // expiry error must show.
            _app.Type(fields[2], "13/" + (DateTime.Today.Year % 100 + 2));
            Assert.Contains(Master.couponbookpurchase_error_expiry_date, _app.ShownTexts(purchase));
            Assert.False(_app.Run(() => pay.IsEnabled));
            _app.Type(fields[2], "12/" + (DateTime.Today.Year % 100 + 2));
            Assert.DoesNotContain(Master.couponbookpurchase_error_expiry_date, _app.ShownTexts(purchase));
            // A valid expiry clears its error, but pay stays disabled until the CVV is filled in.
            Assert.False(_app.Run(() => pay.IsEnabled));

            // "Done" on the CVV pays: the billing stand-in declines.
            _app.Type(fields[3], "123");
            _app.Wait(() => _app.LastAlert?.Message == Master.couponbookpurchase_error_confirm);
            // A declined payment leaves the account without a book season and keeps the user on
            // the purchase page with pay enabled again.
            Assert.Null(Camper().BookSeason);
            Assert.True(_app.Run(() => pay.IsEnabled));
            Assert.Same(purchase, _app.TopPage());

            // The gateway approves payments only inside this block, and the finally block switches
            // it back to declining.
            Bambora.NA.SDK.Gateway.ApprovePayments(true);
            try
            {
                _app.Tap(pay);
                _app.Wait(() => _app.LastAlert?.Message == Master.couponbookpreviewpurchase_purchased);
            }
            finally
            {
                Bambora.NA.SDK.Gateway.ApprovePayments(false);
            }
            // The approved payment gives the account a book for the current season.
            Assert.Equal(2026, Camper().BookSeason);
            // After the purchase, navigation returns to the same camping card page the purchase
            // started from.
            Assert.Same(card, _app.Top<CampingCardPage>());
            _app.Wait(() => !_app.IsShown(cardBuy));
            _app.Wait(() => _app.ShownTexts(partner).Contains("LM26-PADDLE"));
            Assert.DoesNotContain(_app.Run(() => partner.Descendants().OfType<Button>().ToArray()), _app.IsShown);
            // The offers page drops its buy prompt and does not show the empty state, so the
            // owner's offers take its place.
            _app.Wait(() => !_app.IsShown(offersBuy) && !_app.ShownTexts(offers).Contains(Master.lastminuteoffers_empty_state));
        }

        private ZalraLin.Api.Account Camper() => _app.Run(() => _app.Api.Server.Data.Accounts.First(a => a.Email == "camper@zalralin.test"));
    }

    /// <summary>
    /// Unlike the other classes, this one starts no app or server and tests the card form's rules
    /// through the view model alone.
    /// </summary>
    public class CardFormRulesTests
    {
        [Fact]
        public void A_card_needs_a_name_13_to_19_digits_an_expiry_not_past_and_a_3_or_4_digit_cvv()
        {
            // The app container is built with a new random temporary folder before the view model
            // is created.
            AppContainer.Build(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), CoreModule.InitCoreModule);
            // Formatting with the invariant culture gives a "MM/yy" expiry for the current month,
            // which must count as not past.
            var thisMonth = DateTime.Today.ToString("MM/yy", CultureInfo.InvariantCulture);
            // The baseline form passes every rule; each case below changes one field from it.
            var form = new CouponBookPurchaseViewModel { Name = "Carl Camper", CardNumber = "4111 1111 1111 1111", ExpiryDate = thisMonth, Cvv = "1234" };
            Assert.True(form.PurchaseCommand.CanExecute(null));
            // The expiry is also accepted without the slash, as "MMyy".
            Assert.True(Valid(form, f => f.ExpiryDate = thisMonth.Replace("/", string.Empty)));
            Assert.False(Valid(form, f => f.ExpiryDate = DateTime.Today.AddMonths(-1).ToString("MM/yy", CultureInfo.InvariantCulture)));
            // Month 00 is refused even with the current year.
            Assert.False(Valid(form, f => f.ExpiryDate = "00/" + thisMonth.Substring(3)));
            // Twelve digits is below the 13 required, and a letter is refused even at full length.
            Assert.False(Valid(form, f => f.CardNumber = "4111 1111 1111"));
            Assert.False(Valid(form, f => f.CardNumber = "4111 1111 1111 111X"));
            Assert.False(Valid(form, f => f.Cvv = "12"));
            // A name made only of whitespace counts as missing.
            Assert.False(Valid(form, f => f.Name = " "));
        }

        // The form with one field changed: can it pay? (the field is put back after)
        private static bool Valid(CouponBookPurchaseViewModel form, Action<CouponBookPurchaseViewModel> change)
        {
            // Saves all four fields as a tuple, applies the change, reads whether the command can
            // run, then restores the fields, so each case starts from the baseline form.
            var saved = (form.Name, form.CardNumber, form.ExpiryDate, form.Cvv);
            change(form);
            var valid = form.PurchaseCommand.CanExecute(null);
            (form.Name, form.CardNumber, form.ExpiryDate, form.Cvv) = saved;
            return valid;
        }
    }
}
