/*
 * A Xamarin.Forms composite input that wraps an inner entry, an optional title label and an error
 * area inside a StackLayout. Bindable and plain properties push their values into those inner
 * controls. When the inner entry loses focus or is completed, the Validation delegate runs and the
 * error area is shown whenever it returns false. On completion, the OnEntryCompleted action also
 * runs. Whichever of OnCompletedCommand or NextEntry changed last supplies that action, so the two
 * replace each other rather than combine.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
    public partial class ValidatingEntry : StackLayout
    {
        #region Bindables

        public static readonly BindableProperty OnCompletedCommandProperty =
            BindableProperty.Create(nameof(OnCompletedCommand), typeof(ICommand), typeof(ValidatingEntry),
                defaultValue: null, propertyChanged: OnCompletedCommandChanged);

        public ICommand OnCompletedCommand
        {
            get => (ICommand)GetValue(OnCompletedCommandProperty);
            set => SetValue(OnCompletedCommandProperty, value);
        }

        /// <summary>
        /// Replaces OnEntryCompleted outright, so setting this after NextEntry drops the
        /// focus-advance behaviour. The lambda captures newValue, so a null command leaves an
        /// action that does nothing. CanExecute and Execute both receive a null parameter.
        /// </summary>
        static void OnCompletedCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ValidatingEntry)bindable).OnEntryCompleted = () =>
            {
                if (newValue is ICommand command)
                {
                    if (command.CanExecute(null))
                    {
                        command.Execute(null);
                    }
                }
            };
        }

        public static readonly BindableProperty NextEntryProperty =
            BindableProperty.Create(nameof(NextEntry), typeof(ValidatingEntry), typeof(ValidatingEntry),
                defaultValue: null, propertyChanged: OnNextEntryChanged);

        public ValidatingEntry NextEntry
        {
            get => (ValidatingEntry)GetValue(NextEntryProperty);
            set => SetValue(NextEntryProperty, value);
        }

        /// <summary>
        /// Also replaces OnEntryCompleted wholesale, so it overrides any earlier
        /// OnCompletedCommand. On completion, focus moves to the captured entry; a null value
        /// yields a no-op action.
        /// </summary>
        static void OnNextEntryChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ValidatingEntry)bindable).OnEntryCompleted = () =>
            {
                if (newValue is ValidatingEntry entry)
                {
                    entry.FocusEntry();
                }
            };
        }

        public static readonly BindableProperty ErrorTextProperty =
            BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(ValidatingEntry), string.Empty);

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        public static readonly BindableProperty OverrideErrorProperty =
            BindableProperty.Create(nameof(OverrideError), typeof(bool), typeof(bool), false, propertyChanged: OnOverrideErrorChanged);

        public bool OverrideError
        {
            get => (bool)GetValue(OverrideErrorProperty);
            set => SetValue(OverrideErrorProperty, value);
        }

        /// <summary>
        /// Shows or hides the error area directly. A later ValidateEntry call with a non-null
        /// Validation overwrites this visibility.
        /// </summary>
        private static void OnOverrideErrorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ValidatingEntry)bindable).errorStackLayout.IsVisible = (bool)newValue;
        }

        public static readonly BindableProperty PlaceholderTextProperty =
            BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(ValidatingEntry), string.Empty);

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ValidatingEntry), default(string), BindingMode.TwoWay, propertyChanged: OnTextChanged);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Pushes the new value into the inner entry, so a null value clears it.
        /// </summary>
        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ValidatingEntry)bindable).entry.Text = (string)newValue;
        }

        /// <summary>
        /// Takes no arguments, so the delegate must read whatever state it checks by itself; true
        /// means valid and hides the error area.
        /// </summary>
        public static readonly BindableProperty ValidationProperty =
            BindableProperty.Create(nameof(Validation), typeof(Func<bool>), typeof(ValidatingEntry), null);

        public Func<bool> Validation
        {
            get => (Func<bool>)GetValue(ValidationProperty);
            set => SetValue(ValidationProperty, value);
        }

        #endregion

        #region Validations

        private string _title;

        /// <summary>
        /// The label is shown and updated only for non-blank values. Setting "Name" and then ""
        /// leaves the label visible with "Name".
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                if (!string.IsNullOrWhiteSpace(_title))
                {
                    title.IsVisible = true;
                    title.Text = _title;
                }
            }
        }

        private bool _isDisabled;

        /// <summary>
        /// Inverted into the inner entry's IsEnabled, so true blocks input.
        /// </summary>
        public bool IsDisabled
        {
            get => _isDisabled;
            set
            {
                _isDisabled = value;
                entry.IsEnabled = !_isDisabled;
            }
        }

        private bool _isPassword;

        /// <summary>
        /// Only true is forwarded. Setting true and then false leaves the inner entry masked.
        /// </summary>
        public bool IsPassword
        {
            get => _isPassword;
            set
            {
                _isPassword = value;
                if (_isPassword)
                {
                    entry.IsPassword = true;
                }
            }
        }

        private Keyboard _keyboard;

        /// <summary>
        /// Keyboard.Default is not forwarded, so switching back to Default keeps whatever keyboard
        /// was applied before.
        /// </summary>
        public Keyboard Keyboard
        {
            get => _keyboard;
            set
            {
                _keyboard = value;
                if (_keyboard != Keyboard.Default)
                {
                    entry.Keyboard = _keyboard;
                }
            }
        }

        #endregion

        /// <summary>
        /// InitializeComponent creates the named inner controls, so the handlers can only be
        /// attached after it.
        /// </summary>
        public ValidatingEntry()
        {
            InitializeComponent();

            entry.Completed += Entry_Completed;
            entry.Unfocused += Entry_Unfocused;
        }

        /// <summary>
        /// When Validation is null, the error area keeps its current visibility, including any
        /// value set through OverrideError.
        /// </summary>
        public void ValidateEntry()
        {
            if (Validation != null)
            {
                var result = Validation();

                errorStackLayout.IsVisible = !result;
            }
        }

        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            ValidateEntry();
        }

        /// <summary>
        /// Validation runs before the completion action, so the error state is updated before focus
        /// may move to NextEntry. The action runs whether or not validation passed.
        /// </summary>
        private void Entry_Completed(object sender, EventArgs e)
        {
            ValidateEntry();

            OnEntryCompleted?.Invoke();
        }

        /// <summary>
        /// Written only by the NextEntry and OnCompletedCommand change callbacks; it stays null
        /// until one of them fires.
        /// </summary>
        protected Action OnEntryCompleted { get; set; }

        public void FocusEntry()
        {
            entry.Focus();
        }
    }
}
