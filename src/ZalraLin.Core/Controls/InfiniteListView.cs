/*
 * A ListView that asks for another page when its last item scrolls into view, running
 * LoadMoreCommand from an ItemAppearing handler subscribed in the constructor.
 */
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
	public class InfiniteListView: ListView
	{		
		public static readonly BindableProperty LoadMoreCommandProperty = 
			BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(InfiniteListView), default(ICommand));

		public ICommand LoadMoreCommand
		{
			get { return (ICommand)GetValue(LoadMoreCommandProperty); }
			set { SetValue(LoadMoreCommandProperty, value); }
		}
		/// <summary>
		/// Defaults to 20; a list shorter than this is treated as fully loaded.
		/// </summary>
		public static readonly BindableProperty PageSizeProperty = 
			BindableProperty.Create(nameof(PageSize), typeof(int), typeof(InfiniteListView), 20);

		public int PageSize
		{
			get { return (int)GetValue(PageSizeProperty); }
			set { SetValue(PageSizeProperty, value); }
		}

		public InfiniteListView()
			: base(ListViewCachingStrategy.RecycleElement)
        {
            ItemAppearing += InfiniteListView_ItemAppearing;
        }
        
        void InfiniteListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = (ItemsSource as IList);
            // Only an ItemsSource implementing IList is checked, and only its last element
            // triggers loading.
            if (items != null && e.Item == items[items.Count - 1]) {
                // With PageSize 20, showing item 20 of 20 loaded items runs the command; with 15
                // items the last page came back short, so nothing more is requested.
                if (items.Count >= PageSize) {
                    if (LoadMoreCommand != null && LoadMoreCommand.CanExecute (null)) {
                        LoadMoreCommand.Execute (null);
                    }
                }
            }
        }

        ~InfiniteListView()
        {
            ItemAppearing -= InfiniteListView_ItemAppearing;
        }
	}
}
