/*
 * Defines a stack-layout control with bindable Title and Value strings, both empty by default, and
 * a bindable command that runs when the control is tapped. Setting the command fires a callback
 * that replaces the control's tap recognizer, and each tap passes the current Value to the command
 * as its parameter.
 */
using System.Windows.Input;

using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
    public partial class LabelWithTitleAndLink : StackLayout
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title),
                                    typeof(string),
                                    typeof(LabelWithTitleAndLink),
                                    string.Empty);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value),
                                    typeof(string),
                                    typeof(LabelWithTitleAndLink),
                                    string.Empty);

        public static readonly BindableProperty OnClickCommandProperty =
            BindableProperty.Create(nameof(OnClickCommand),
                                    typeof(ICommand),
                                    typeof(LabelWithTitleAndLink),
                                    default(ICommand),
                                    propertyChanged: OnClickCommandChanged);

        public LabelWithTitleAndLink()
        {
            InitializeComponent();
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public ICommand OnClickCommand
        {
            get => (ICommand)GetValue(OnClickCommandProperty);
            set => SetValue(OnClickCommandProperty, value);
        }

        static void OnClickCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var label = bindable as LabelWithTitleAndLink;

            // Clearing first keeps only one tap recognizer after repeated command changes, but it
            // also drops any recognizer added elsewhere.
            label.GestureRecognizers.Clear();
            label.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // newValue is captured when the command is set, while Value is read at tap
                    // time, so later Value changes reach the command. A null command leaves a
                    // recognizer whose tap does nothing.
                    if (newValue is ICommand command && command.CanExecute(label.Value))
                    {
                        command.Execute(label.Value);
                    }
                })
            });
        }
    }
}
