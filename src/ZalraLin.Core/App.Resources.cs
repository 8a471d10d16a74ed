/*
 * Builds the app-wide resource dictionary of platform fonts, label and button styles, converters
 * and templates.
 */
using Amp.Forms.Converters;
using ZalraLin.Core.Converters;
using ZalraLin.Localization;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace ZalraLin.Core
{
	public partial class App : Application
	{
		/// <summary>
		/// Derived styles inherit their base's setters through BasedOn, and any setter they repeat
		/// overrides the base value.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ResourceDictionary();
			Resources = resources;

			var headlineFont = new OnPlatform<string> { iOS = "Palatino", Android = "RobotoSlab-Bold.ttf#RobotoSlab-Bold" };
			resources.Add("HeadlineFont", headlineFont);
			var titleFont = new OnPlatform<string> { iOS = "Palatino", Android = "RobotoSlab-Regular.ttf#RobotoSlab-Regular" };
			resources.Add("TitleFont", titleFont);
			var filterFontSize = new OnPlatform<double> { Android = 13d, iOS = 15d };
			resources.Add("FilterFontSize", filterFontSize);

			resources.Add("DefaultEntry", new Style(typeof(Button))
			{
				Setters =
				{
					new Setter { Property = Button.TextColorProperty, Value = AppColors.DefaultText },
					new Setter { Property = Button.FontSizeProperty, Value = 15d }
				}
			});

			var baseLabel = new Style(typeof(Label))
			{
				Setters = { new Setter { Property = Label.TextColorProperty, Value = AppColors.DefaultText } }
			};
			resources.Add("BaseLabel", baseLabel);

			var smallLabel = new Style(typeof(Label))
			{
				BasedOn = baseLabel,
				Setters = { new Setter { Property = Label.FontSizeProperty, Value = 12d } }
			};
			resources.Add("SmallLabel", smallLabel);

			var mediumLabel = new Style(typeof(Label))
			{
				BasedOn = baseLabel,
				Setters = { new Setter { Property = Label.FontSizeProperty, Value = 15d } }
			};
			resources.Add("MediumLabel", mediumLabel);

			var largeLabel = new Style(typeof(Label))
			{
				BasedOn = baseLabel,
				Setters = { new Setter { Property = Label.FontSizeProperty, Value = 17d } }
			};
			resources.Add("LargeLabel", largeLabel);

			var extraLargeLabel = new Style(typeof(Label))
			{
				BasedOn = baseLabel,
				Setters = { new Setter { Property = Label.FontSizeProperty, Value = 20d } }
			};
			resources.Add("ExtraLargeLabel", extraLargeLabel);

			var whiteSmallLabel = new Style(typeof(Label))
			{
				BasedOn = smallLabel,
				Setters = { new Setter { Property = Label.TextColorProperty, Value = AppColors.WhiteText } }
			};
			resources.Add("WhiteSmallLabel", whiteSmallLabel);

			resources.Add("WhiteBoldSmallLabel", new Style(typeof(Label))
			{
				BasedOn = whiteSmallLabel,
				Setters = { new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold } }
			});

			resources.Add("LightGreySmallLabel", new Style(typeof(Label))
			{
				BasedOn = smallLabel,
				Setters = { new Setter { Property = Label.TextColorProperty, Value = AppColors.LightText } }
			});

			resources.Add("MediumErrorLabel", new Style(typeof(Label))
			{
				BasedOn = mediumLabel,
				Setters = { new Setter { Property = Label.TextColorProperty, Value = AppColors.Red } }
			});

			resources.Add("GreenMediumLabel", new Style(typeof(Label))
			{
				BasedOn = mediumLabel,
				Setters = { new Setter { Property = Label.TextColorProperty, Value = AppColors.Green } }
			});

			var mediumTitleLabel = new Style(typeof(Label))
			{
				BasedOn = mediumLabel,
				Setters = { new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold } }
			};
			resources.Add("MediumTitleLabel", mediumTitleLabel);

			resources.Add("GreenMediumTitleLabel", new Style(typeof(Label))
			{
				BasedOn = mediumTitleLabel,
				Setters = { new Setter { Property = Label.TextColorProperty, Value = AppColors.Green } }
			});

			var whiteMediumLabel = new Style(typeof(Label))
			{
				BasedOn = mediumLabel,
				Setters = { new Setter { Property = Label.TextColorProperty, Value = AppColors.WhiteText } }
			};
			resources.Add("WhiteMediumLabel", whiteMediumLabel);

			resources.Add("WhiteBoldMediumLabel", new Style(typeof(Label))
			{
				BasedOn = whiteMediumLabel,
				Setters = { new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold } }
			});

			var largeBoldLabel = new Style(typeof(Label))
			{
				BasedOn = largeLabel,
				Setters = { new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold } }
			};
			resources.Add("LargeBoldLabel", largeBoldLabel);

			resources.Add("GreenLargeBoldLabel", new Style(typeof(Label))
			{
				BasedOn = largeBoldLabel,
				Setters = { new Setter { Property = Label.TextColorProperty, Value = AppColors.Green } }
			});

			var titleLabel = new Style(typeof(Label))
			{
				BasedOn = largeLabel,
				Setters = { new Setter { Property = Label.FontFamilyProperty, Value = (string)titleFont } }
			};
			resources.Add("TitleLabel", titleLabel);

			resources.Add("LightGreyTitleLabel", new Style(typeof(Label))
			{
				BasedOn = titleLabel,
				Setters = { new Setter { Property = Label.TextColorProperty, Value = AppColors.LightText } }
			});

			var blackLargeLabel = new Style(typeof(Label))
			{
				BasedOn = largeLabel,
				Setters = { new Setter { Property = Label.TextColorProperty, Value = AppColors.BlackText } }
			};
			resources.Add("BlackLargeLabel", blackLargeLabel);

			resources.Add("BoldBlackLargeLabel", new Style(typeof(Label))
			{
				BasedOn = blackLargeLabel,
				Setters = { new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold } }
			});

			resources.Add("ExtraLargeTitleLabel", new Style(typeof(Label))
			{
				BasedOn = extraLargeLabel,
				Setters = { new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold } }
			});

			resources.Add("WhiteHeadlineLabel", new Style(typeof(Label))
			{
				BasedOn = extraLargeLabel,
				Setters =
				{
					new Setter { Property = Label.TextColorProperty, Value = AppColors.WhiteText },
					new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
					new Setter { Property = Label.FontFamilyProperty, Value = (string)headlineFont }
				}
			});

			var greyHeadlineLabel = new Style(typeof(Label))
			{
				BasedOn = extraLargeLabel,
				Setters =
				{
					new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
					new Setter { Property = Label.FontFamilyProperty, Value = (string)headlineFont }
				}
			};
			resources.Add("GreyHeadlineLabel", greyHeadlineLabel);

			resources.Add("GreenHeadlineLabel", new Style(typeof(Label))
			{
				BasedOn = greyHeadlineLabel,
				Setters = { new Setter { Property = Label.TextColorProperty, Value = AppColors.Green } }
			});

			resources.Add("GreyLargeHeadlineLabel", new Style(typeof(Label))
			{
				BasedOn = greyHeadlineLabel,
				Setters = { new Setter { Property = Label.FontSizeProperty, Value = 26d } }
			});

			resources.Add("LinkButton", new Style(typeof(Button))
			{
				Setters =
				{
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
					new Setter { Property = Button.FontSizeProperty, Value = 15d },
					new Setter { Property = Button.TextColorProperty, Value = AppColors.Green },
					new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
					new Setter { Property = View.MarginProperty, Value = new Thickness(15d, 0d) }
				}
			});

			var roundedButton = new Style(typeof(Button))
			{
				Setters =
				{
					new Setter { Property = VisualElement.HeightRequestProperty, Value = 56d },
					new Setter { Property = Button.CornerRadiusProperty, Value = 27 },
					new Setter { Property = Button.FontSizeProperty, Value = 15d },
					new Setter { Property = Button.TextColorProperty, Value = AppColors.WhiteText },
					new Setter { Property = View.MarginProperty, Value = new Thickness(15d, 0d) },
					new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold }
				}
			};
			resources.Add("RoundedButton", roundedButton);

			resources.Add("ActionButton", new Style(typeof(Button))
			{
				BasedOn = roundedButton,
				Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = AppColors.Green } }
			});

			resources.Add("SelectedFilterButton", new Style(typeof(Button))
			{
				BasedOn = roundedButton,
				Setters =
				{
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = AppColors.Green },
					new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.None },
					new Setter { Property = Button.FontSizeProperty, Value = (double)filterFontSize }
				}
			});

			resources.Add("UnselectedFilterButton", new Style(typeof(Button))
			{
				BasedOn = roundedButton,
				Setters =
				{
					new Setter { Property = Button.BorderColorProperty, Value = AppColors.Green },
					new Setter { Property = Button.BorderWidthProperty, Value = 1d },
					new Setter { Property = Button.TextColorProperty, Value = AppColors.Green },
					new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.None },
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White },
					new Setter { Property = Button.FontSizeProperty, Value = (double)filterFontSize }
				}
			});

			var whiteButton = new Style(typeof(Button))
			{
				BasedOn = roundedButton,
				Setters =
				{
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = AppColors.DefaultBackgroundColor },
					new Setter { Property = Button.TextColorProperty, Value = AppColors.Green }
				}
			};
			resources.Add("WhiteButton", whiteButton);

			var infoButton = new Style(typeof(Button))
			{
				BasedOn = roundedButton,
				Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = AppColors.Blue } }
			};
			resources.Add("InfoButton", infoButton);

			resources.Add("DangerButton", new Style(typeof(Button))
			{
				BasedOn = roundedButton,
				Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = AppColors.Red } }
			});

			resources.Add("OtherOptionButton", new Style(typeof(Button))
			{
				BasedOn = roundedButton,
				Setters =
				{
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
					new Setter { Property = Button.BorderWidthProperty, Value = 1d },
					new Setter { Property = Button.BorderColorProperty, Value = AppColors.Blue },
					new Setter { Property = Button.TextColorProperty, Value = AppColors.Blue }
				}
			});

			resources.Add("SecondOtherOptionButton", new Style(typeof(Button))
			{
				BasedOn = roundedButton,
				Setters =
				{
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
					new Setter { Property = Button.BorderWidthProperty, Value = 1d },
					new Setter { Property = Button.BorderColorProperty, Value = AppColors.LightText },
					new Setter { Property = Button.TextColorProperty, Value = AppColors.DefaultText }
				}
			});

			resources.Add("ThirdOtherOptionButton", new Style(typeof(Button))
			{
				BasedOn = roundedButton,
				Setters =
				{
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
					new Setter { Property = Button.BorderWidthProperty, Value = 1d },
					new Setter { Property = Button.BorderColorProperty, Value = AppColors.Green },
					new Setter { Property = Button.TextColorProperty, Value = AppColors.Green }
				}
			});

			resources.Add("CouponModeBuyButton", new Style(typeof(Button))
			{
				BasedOn = whiteButton,
				Setters =
				{
					new Setter
					{
						Property = Button.TextProperty,
						Value = new TranslateExtension { Text = "coupon_buy_title" }.ProvideValue(null)
					}
				}
			});

			resources.Add("CouponModeDownloadButton", new Style(typeof(Button))
			{
				BasedOn = infoButton,
				Setters =
				{
					new Setter
					{
						Property = Button.TextProperty,
						Value = new TranslateExtension { Text = "coupon_download_title" }.ProvideValue(null)
					},
					new Setter { Property = Button.ImageProperty, Value = new FileImageSource { File = "download" } }
				}
			});

			resources.Add("CardFrameStyle", new Style(typeof(Frame))
			{
				Setters =
				{
					new Setter { Property = Frame.OutlineColorProperty, Value = AppColors.Grey },
					new Setter { Property = Frame.CornerRadiusProperty, Value = 8f },
					new Setter { Property = Layout.PaddingProperty, Value = new Thickness(10d) }
				}
			});

			resources.Add("RoundedFrame", new Style(typeof(Frame))
			{
				Setters =
				{
					new Setter { Property = Frame.CornerRadiusProperty, Value = 4f },
					new Setter { Property = Frame.HasShadowProperty, Value = false },
					new Setter { Property = Layout.IsClippedToBoundsProperty, Value = true },
					new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0d) }
				}
			});

			resources.Add("NullToInvisible", new VisibilityConverter());
			resources.Add("NullToVisible", new VisibilityConverter { Inverse = true });
			resources.Add("BoolInverter", new InvertBoolConverter());
			resources.Add("CouponTypeToBool", new CouponTypeToBoolConverter());
			resources.Add("CouponsToNumberString", new CouponsToNumberStringConverter());
			resources.Add("EmptyOrNullToInvisible", new EmptyOrNullToBoolConverter());
			resources.Add("EmptyOrNullToVisible", new EmptyOrNullToBoolConverter { Inverse = true });
			resources.Add("TextConcatenation", new TextConcatenationConverter());
			resources.Add("CouponModeToBool", new CouponModeToBoolConverter());
			resources.Add("CouponModeToBuyCouponBookString", new CouponModeToBuyCouponBookStringConverter());
			resources.Add("DebugConverter", new DebugConverter());
			resources.Add("RedeemedCouponToBackgroundColor", new BoolToAnyValueConverter { NegativeValue = AppColors.DownloadedCouponBackground, PositiveValue = AppColors.LightGreySeparator });
			resources.Add("RedeemedCouponToBorderColor", new BoolToAnyValueConverter { NegativeValue = AppColors.DownloadedCouponBorder, PositiveValue = AppColors.LightGrey });
			resources.Add("SelectedCriteriaToImage", new SelectedCriteriaToImageStringConverter());
			resources.Add("SelectedFiltersToBool", new SelectedFiltersToBoolConverter());
			resources.Add("CampingsToString", new CampingsToStringConverter());
			resources.Add("ShowFiltersToImage", new ShowFiltersToImageStringConverter());
			resources.Add("CampingUrlToBackgroundColor", new CampingUrlToBackgroundColorConverter());
			resources.Add("Base64ToImage", new Base64StringToImageConverter());
			resources.Add("RatingToStars", new RatingToStarsImageConverter());
			resources.Add("RatingToVisibility", new RatingToVisibilityConverter());
			resources.Add("SvgImageSourceConverter", new SvgImageSourceConverter());

			resources.Add("DefaultPageTemplate", ConnectivityPageTemplate);
			resources.Add("CouponCellTemplate", CouponCellTemplate);
			resources.Add("CampingCellTemplate", CampingCellTemplate);
			resources.Add("PartnerCellTemplate", PartnerCellTemplate);
			resources.Add("PartnerCouponCellTemplate", PartnerCouponCellTemplate);

			Resources = resources;
		}
	}
}
