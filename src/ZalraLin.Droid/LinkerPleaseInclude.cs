/*
 * Each Include overload subscribes to an event, or reads and writes a property, on the object it
 * is given. This creates a static reference to that member on Android widgets and on binding
 * interfaces. No overload returns anything or keeps the object.
 */
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Specialized;

using Android.App;
using Android.Views;
using Android.Widget;

namespace ZalraLin.Droid
{
	// mono's linker is a relentless unnecessary code removal, this class exists
	// to make sure that android only stuff gets included when the linker removes
	// code
	public class LinkerPleaseInclude
	{
		public void Include(Button button)
		{
			button.Click += (s, e) => button.Text = button.Text ?? "";
		}

		public void Include(CheckBox checkBox)
		{
			checkBox.CheckedChange += (sender, args) => checkBox.Checked = !checkBox.Checked;
		}

		public void Include(Switch @switch)
		{
			@switch.CheckedChange += (sender, args) => @switch.Checked = !@switch.Checked;
		}

		public void Include(View view)
		{
			view.Click += (s, e) => view.ContentDescription = view.ContentDescription ?? "";
		}

		public void Include(TextView text)
		{
			text.TextChanged += (sender, args) => text.Text = text.Text ?? "";
			// Hint is read and written when the method runs, not inside a handler, so both its
			// getter and setter are referenced.
			text.Hint = text.Hint ?? "";
		}

		public void Include(CheckedTextView text)
		{
			text.TextChanged += (sender, args) => text.Text = text.Text ?? "";
			text.Hint = text.Hint ?? "";
		}

		public void Include(CompoundButton cb)
		{
			cb.CheckedChange += (sender, args) => cb.Checked = !cb.Checked;
		}

		public void Include(SeekBar sb)
		{
			sb.ProgressChanged += (sender, args) => sb.Progress = sb.Progress + 1;
		}

		public void Include(Activity act)
		{
			act.Title = act.Title ?? "";
		}

		public void Include(INotifyCollectionChanged changed)
		{
			// The formatted string is discarded. The lambda exists only to read every property of
			// NotifyCollectionChangedEventArgs.
			changed.CollectionChanged += (s, e) => string.Format("{0}{1}{2}{3}{4}", e.Action, e.NewItems, e.NewStartingIndex, e.OldItems, e.OldStartingIndex);
		}

		public void Include(ICommand command)
		{
			// The handler calls both CanExecute and Execute, so both ICommand members are
			// referenced.
			command.CanExecuteChanged += (s, e) => { if (command.CanExecute(null)) command.Execute(null); };
		}

		public void Include(INotifyPropertyChanged changed)
		{
			// Reading PropertyName references the event argument's getter. The local variable is
			// never used.
			changed.PropertyChanged += (sender, e) => { var x = e.PropertyName; };
		}
	}
}
