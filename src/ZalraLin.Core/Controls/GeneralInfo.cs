/*
 * Builds a row template whose lock icons follow CouponMode on parent's BindingContext while the
 * label shows the item itself, and finds the converter and style it needs by walking resource
 * dictionaries.
 */
using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
	public partial class GeneralInfo : StackLayout
	{
		public GeneralInfo()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The factory runs for each row, so every row gets its own images and label.
		/// </summary>
		DataTemplate CreateInfoItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var layout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(0, 4),
					Spacing = 15
				};

				var lockedImage = new Image
				{
					HorizontalOptions = LayoutOptions.Start,
					Source = "locked",
					VerticalOptions = LayoutOptions.Center
				};
				lockedImage.SetBinding(VisualElement.IsVisibleProperty,
					new Binding("BindingContext.CouponMode",
						converter: FindResource("CouponModeToBool") as IValueConverter,
						source: parent));
				layout.Children.Add(lockedImage);

				var unlockedImage = new Image
				{
					HorizontalOptions = LayoutOptions.Start,
					Source = "unlocked",
					VerticalOptions = LayoutOptions.Center
				};
				// This binding matches the locked image except for converterParameter "I", so the
				// converter alone decides which of the two icons is visible.
				unlockedImage.SetBinding(VisualElement.IsVisibleProperty,
					new Binding("BindingContext.CouponMode",
						converter: FindResource("CouponModeToBool") as IValueConverter,
						converterParameter: "I",
						source: parent));
				layout.Children.Add(unlockedImage);

				var label = new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center,
					LineBreakMode = LineBreakMode.WordWrap,
					Style = FindResource("GreyHeadlineLabel") as Style
				};
				// Path "." binds to the item itself, so each item's own value is the displayed
				// text.
				label.SetBinding(Label.TextProperty, new Binding("."));
				layout.Children.Add(label);

				return layout;
			});
		}

		/// <summary>
		/// Returns the first match walking up through Parent from this element, then
		/// Application.Current, else null; a missing key leaves the callers' as-casts null.
		/// </summary>
		object FindResource(string key)
		{
			object value;
			for (Element element = this; element != null; element = element.Parent)
			{
				var visualElement = element as VisualElement;
				if (visualElement != null && visualElement.Resources != null && visualElement.Resources.TryGetValue(key, out value))
					return value;
			}
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
