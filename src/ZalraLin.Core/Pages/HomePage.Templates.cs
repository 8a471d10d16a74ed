/*
 * Builds the cell templates for a grouped list: a header cell bound to each group's Key, and a row
 * cell bound to each item's Label with a trailing chevron. Both templates style their labels
 * through FindStyle, which checks page resources before application resources.
 */
using Xamarin.Forms;

namespace ZalraLin.Core.Pages
{
	public partial class HomePage : BaseContentPage<ViewModels.HomeViewModel>
	{
		#region Templates

		private DataTemplate CreateGroupHeaderTemplate()
		{
			// The factory runs for each cell the list creates, so every header gets its own label
			// and layout.
			return new DataTemplate(() =>
			{
				var keyLabel = new Label
				{
					VerticalOptions = LayoutOptions.EndAndExpand,
					Style = FindStyle("LargeBoldLabel")
				};
				keyLabel.SetBinding(Label.TextProperty, "Key");

				var layout = new StackLayout
				{
					BackgroundColor = AppColors.DefaultBackgroundColor,
					Padding = new Thickness(15d, 10d)
				};
				layout.Children.Add(keyLabel);

				return new ViewCell { View = layout };
			});
		}

		private DataTemplate CreateItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var itemLabel = new Label
				{
					VerticalOptions = LayoutOptions.Center,
					Style = FindStyle("LargeLabel")
				};
				itemLabel.SetBinding(Label.TextProperty, "Label");

				// EndAndExpand pushes the chevron to the right end of the horizontal row.
				var chevron = new Image
				{
					Source = ImageSource.FromFile("grayChevron"),
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.EndAndExpand
				};

				var layout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					BackgroundColor = AppColors.DefaultBackgroundColor,
					Padding = new Thickness(15d, 10d)
				};
				layout.Children.Add(itemLabel);
				layout.Children.Add(chevron);

				return new ViewCell { View = layout };
			});
		}

		private Style FindStyle(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (Style)value;

			// Reached when the page has no resources or lacks the key; indexing throws if the
			// application dictionary lacks it too.
			return (Style)Application.Current.Resources[key];
		}

		#endregion
	}
}
