/*
 * Builds a camping info panel in code, where every text, visibility flag and command comes from
 * bindings against the BindingContext. InitializeComponent assembles the rows in display order,
 * and the helpers below produce the repeated link and season-date rows.
 */
using ZalraLin.Localization;
using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
    public partial class GeneralInfo : StackLayout
    {
        private GeneralInfo parent;

        /// <summary>
        /// All styles and converters are fetched through Resource, so every key must already exist
        /// in Application.Current.Resources when this runs.
        /// </summary>
        private void InitializeComponent()
        {
            parent = this;
            StyleId = "parent";
            Padding = new Thickness(15, 10);
            Spacing = 0;

            var header = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, 5),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var ratingTitle = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Text = Translate("camping_evaluation_progress"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = Resource<Style>("MediumLabel")
            };
            ratingTitle.SetBinding(IsVisibleProperty, new Binding("CampingCard.GeneralInformationsModel.Rating",
                converter: Resource<IValueConverter>("RatingToVisibility"), converterParameter: "I"));
            header.Children.Add(ratingTitle);

            var stars = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            stars.SetBinding(IsVisibleProperty, new Binding("CampingCard.GeneralInformationsModel.Rating",
                converter: Resource<IValueConverter>("RatingToVisibility")));
            for (var index = 1; index <= 5; index++)
            {
                var star = new Image();
                star.SetBinding(Image.SourceProperty, new Binding("CampingCard.GeneralInformationsModel.Rating",
                    converter: Resource<IValueConverter>("RatingToStars"), converterParameter: index.ToString()));
                stars.Children.Add(star);
            }
            header.Children.Add(stars);

            var pillLogo = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                Source = "pillLogo",
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 0, 6)
            };
            pillLogo.SetBinding(IsVisibleProperty, new Binding("Coupons",
                converter: Resource<IValueConverter>("EmptyOrNullToInvisible")));
            header.Children.Add(pillLogo);
            Children.Add(header);

            var campingName = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                Style = Resource<Style>("GreyLargeHeadlineLabel"),
                Margin = new Thickness(0, 0, 0, 4)
            };
            campingName.SetBinding(Label.TextProperty, "CampingCard.GeneralInformationsModel.CampingName");
            Children.Add(campingName);

            var address = new Label { Style = Resource<Style>("MediumLabel") };
            address.SetBinding(Label.TextProperty, "CampingCard.GeneralInformationsModel.Address");
            Children.Add(address);

            var addressLine2 = new Label { Style = Resource<Style>("MediumLabel") };
            addressLine2.SetBinding(Label.TextProperty, "CampingAddressLine2");
            Children.Add(addressLine2);

            var getThereButton = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = Resource<Style>("InfoButton"),
                Margin = new Thickness(30, 12),
                Text = Translate("camping_get_there")
            };
            getThereButton.SetBinding(Button.CommandProperty, "OpenGPSCommand");
            Children.Add(getThereButton);

            var couponsSection = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 8, 0, 16)
            };
            couponsSection.SetBinding(IsVisibleProperty, new Binding("Coupons",
                converter: Resource<IValueConverter>("EmptyOrNullToInvisible")));

            var couponsCount = new Label
            {
                Style = Resource<Style>("BoldBlackLargeLabel"),
                Margin = new Thickness(0, 0, 0, 10)
            };
            couponsCount.SetBinding(Label.TextProperty, new Binding("Coupons",
                converter: Resource<IValueConverter>("CouponsToNumberString")));
            couponsSection.Children.Add(couponsCount);

            var borderFrame = new Frame
            {
                Padding = new Thickness(1),
                HasShadow = false,
                CornerRadius = 8,
                IsClippedToBounds = true,
                BackgroundColor = AppColors.LightGreySeparator
            };
            var innerFrame = new Frame
            {
                Padding = new Thickness(0),
                HasShadow = false,
                CornerRadius = 8,
                IsClippedToBounds = true,
                BackgroundColor = AppColors.CellWhiteBackground
            };
            var couponsContent = new StackLayout();

            var lockedGrid = new Grid();
            lockedGrid.SetBinding(IsVisibleProperty, new Binding("CouponMode",
                converter: Resource<IValueConverter>("CouponModeToBool")));
            lockedGrid.Children.Add(new Image
            {
                Source = "lockedBackground",
                Aspect = Aspect.Fill
            });

            var lockedContent = new StackLayout
            {
                Spacing = 15,
                Padding = new Thickness(15, 25)
            };
            var buyCouponBookLabel = new Label
            {
                Style = Resource<Style>("WhiteHeadlineLabel"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            buyCouponBookLabel.SetBinding(Label.TextProperty, new Binding("CouponMode",
                converter: Resource<IValueConverter>("CouponModeToBuyCouponBookString")));
            lockedContent.Children.Add(buyCouponBookLabel);

            var buyCouponBookButton = new Button { Style = Resource<Style>("CouponModeBuyButton") };
            buyCouponBookButton.SetBinding(Button.CommandProperty, "HeaderActionCommand");
            buyCouponBookButton.SetBinding(Button.TextProperty, new Binding("CouponMode",
                converter: Resource<IValueConverter>("CouponModeToBuyCouponBookString"), converterParameter: "Button"));
            lockedContent.Children.Add(buyCouponBookButton);
            lockedGrid.Children.Add(lockedContent);
            couponsContent.Children.Add(lockedGrid);

            var couponsList = new StackLayout { Padding = new Thickness(15, 10) };
            couponsList.SetBinding(BindableLayout.ItemsSourceProperty, "Coupons");
            var couponsTap = new TapGestureRecognizer();
            couponsTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnCouponsClickCommand");
            couponsList.GestureRecognizers.Add(couponsTap);
            BindableLayout.SetItemTemplate(couponsList, CreateInfoItemTemplate());
            couponsContent.Children.Add(couponsList);

            innerFrame.Content = couponsContent;
            borderFrame.Content = innerFrame;
            couponsSection.Children.Add(borderFrame);
            Children.Add(couponsSection);

            Children.Add(CreateLink("camping_phone", "CampingCard.GeneralInformationsModel.Phone", "CallCommand"));
            Children.Add(CreateLink("camping_toll_free_phone", "CampingCard.GeneralInformationsModel.TollFreePhone", "CallCommand"));
            Children.Add(CreateLink("camping_off_season_phone", "CampingCard.GeneralInformationsModel.OffSeasonPhone", "CallCommand"));
            Children.Add(CreateLink("camping_fax", "CampingCard.GeneralInformationsModel.Fax", "CallCommand"));
            Children.Add(CreateLink("camping_website", "CampingCard.GeneralInformationsModel.Website", "OpenUrlCommand"));
            Children.Add(CreateLink("camping_email", "CampingCard.GeneralInformationsModel.Email", "OpenEmailCommand"));

            var facebookGrid = new Grid
            {
                Padding = new Thickness(0, 10, 0, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };
            facebookGrid.SetBinding(IsVisibleProperty, new Binding("CampingCard.GeneralInformationsModel.Facebook",
                converter: Resource<IValueConverter>("NullToInvisible")));
            var facebookTap = new TapGestureRecognizer();
            facebookTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenUrlCommand");
            facebookTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "CampingCard.GeneralInformationsModel.Facebook");
            facebookGrid.GestureRecognizers.Add(facebookTap);
            facebookGrid.Children.Add(new Label
            {
                Style = Resource<Style>("MediumLabel"),
                Text = Translate("camping_facebook")
            });
            facebookGrid.Children.Add(new BoxView
            {
                HeightRequest = 1,
                Color = AppColors.Blue,
                VerticalOptions = LayoutOptions.End
            });
            Children.Add(facebookGrid);

            Children.Add(new Label
            {
                Margin = new Thickness(0, 14, 0, 0),
                Style = Resource<Style>("MediumTitleLabel"),
                Text = Translate("camping_season_schedule"),
                HorizontalOptions = LayoutOptions.Start
            });

            var openedYearRound = new Label
            {
                Style = Resource<Style>("MediumLabel"),
                Text = Translate("camping_opened_year_round"),
                HorizontalOptions = LayoutOptions.Start
            };
            openedYearRound.SetBinding(IsVisibleProperty, "CampingCard.GeneralInformationsModel.OpenedYearRound");
            Children.Add(openedYearRound);

            Children.Add(CreateSeasonDate("OpeningDate"));
            Children.Add(CreateSeasonDate("ClosingDate"));

            Children.Add(new CellSeparator { Margin = new Thickness(0, 20, 0, 0) });
        }

        private static LabelWithTitleAndLink CreateLink(string titleKey, string valuePath, string commandPath)
        {
            var link = new LabelWithTitleAndLink { Title = Translate(titleKey) };
            link.SetBinding(LabelWithTitleAndLink.ValueProperty, valuePath);
            // One path feeds both the value and the visibility, so a null field hides the whole
            // row.
            link.SetBinding(IsVisibleProperty, new Binding(valuePath,
                converter: Resource<IValueConverter>("NullToInvisible")));
            link.SetBinding(LabelWithTitleAndLink.OnClickCommandProperty, commandPath);
            return link;
        }

        private static Label CreateSeasonDate(string datePath)
        {
            var label = new Label { Style = Resource<Style>("MediumLabel") };
            label.SetBinding(Label.TextProperty, datePath);
            label.HorizontalOptions = LayoutOptions.Start;
            // Dates appear only when OpenedYearRound is false, the opposite of the year-round
            // label.
            label.SetBinding(IsVisibleProperty, new Binding("CampingCard.GeneralInformationsModel.OpenedYearRound",
                converter: Resource<IValueConverter>("BoolInverter")));
            return label;
        }

        private static string Translate(string key)
        {
            // ProvideValue is called without a service provider.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static T Resource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }
    }
}
