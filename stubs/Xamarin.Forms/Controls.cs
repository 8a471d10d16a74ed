// Stands in for Xamarin.Forms (not served here): controls, menu/toolbar items and tap gestures, with the entry points a user's actions go through.
using System;
using System.Windows.Input;

namespace Xamarin.Forms
{
    // The text and font properties Label, Button, Entry and SearchBar share (as XF's TextElement/FontElement do).
    static class TextElement
    {
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(VisualElement), Color.Default);
        /// <summary>
        /// This stub fixes the default at 14. Xamarin.Forms has no fixed number here and takes the
        /// default font size from the platform.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(VisualElement), 14d);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(VisualElement), null);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(VisualElement), FontAttributes.None);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create("HorizontalTextAlignment", typeof(TextAlignment), typeof(VisualElement), TextAlignment.Start);
    }

    // Keeps an element's CanExecute in step with its command.
    sealed class CommandState
    {
        readonly Action _changed;
        ICommand _command;

        object _parameter;

        public CommandState(Action changed) => _changed = changed;

        public bool CanExecute { get; private set; } = true;

        public void Watch(ICommand command, object parameter)
        {
            if (_command != null)
            {
                _command.CanExecuteChanged -= OnCanExecuteChanged;
            }
            _command = command;
            if (_command != null)
            {
                _command.CanExecuteChanged += OnCanExecuteChanged;
            }
            Refresh(parameter);
        }

        public void Refresh(object parameter)
        {
            _parameter = parameter;
            CanExecute = _command?.CanExecute(parameter) ?? true;
            _changed();
        }

        void OnCanExecuteChanged(object sender, EventArgs e) => Refresh(_parameter);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue)
        {
            OldTextValue = oldTextValue;
            NewTextValue = newTextValue;
        }

        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) => Value = value;

        public bool Value { get; }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) => Parameter = parameter;

        public object Parameter { get; }
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label), null);
        public static readonly BindableProperty TextColorProperty = TextElement.TextColorProperty;
        public static readonly BindableProperty FontSizeProperty = TextElement.FontSizeProperty;
        public static readonly BindableProperty FontFamilyProperty = TextElement.FontFamilyProperty;
        public static readonly BindableProperty FontAttributesProperty = TextElement.FontAttributesProperty;
        public static readonly BindableProperty HorizontalTextAlignmentProperty = TextElement.HorizontalTextAlignmentProperty;
        public static readonly BindableProperty XAlignProperty = HorizontalTextAlignmentProperty;
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(Label), TextAlignment.Start);
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(Label), LineBreakMode.WordWrap);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment XAlign { get => HorizontalTextAlignment; set => HorizontalTextAlignment = value; }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Button), null);
        public static readonly BindableProperty TextColorProperty = TextElement.TextColorProperty;
        public static readonly BindableProperty FontSizeProperty = TextElement.FontSizeProperty;
        public static readonly BindableProperty FontFamilyProperty = TextElement.FontFamilyProperty;
        public static readonly BindableProperty FontAttributesProperty = TextElement.FontAttributesProperty;
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Button), null,
            propertyChanged: (b, o, n) => ((Button)b)._command.Watch((ICommand)n, ((Button)b).CommandParameter));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(Button), null,
            propertyChanged: (b, o, n) => ((Button)b)._command.Refresh(n));
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(Button), -1);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Button), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(Button), -1d);
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(Button), null);
        public static readonly BindableProperty ImageProperty = ImageSourceProperty;
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Button), default(Thickness));

        readonly CommandState _command;

        public Button()
        {
            _command = new CommandState(RefreshIsEnabledProperty);
        }

        public event EventHandler Clicked;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public FileImageSource Image { get => GetValue(ImageProperty) as FileImageSource; set => SetValue(ImageProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

        protected override bool IsEnabledCore => base.IsEnabledCore && (_command?.CanExecute ?? true);

        // User entry point: a tap on the button. Nothing happens when it is disabled or not shown.
        public void SendClicked()
        {
            // Besides IsEnabled, this stub also drops the tap when the button or any ancestor has
            // IsVisible false. The Xamarin.Forms click path checks only IsEnabled before running
            // the command and raising Clicked.
            if (!IsEnabled || !IsShown(this))
            {
                return;
            }
            var command = Command;
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        internal static bool IsShown(Element element)
        {
            for (; element != null; element = element.Parent)
            {
                if (element is VisualElement visual && !visual.IsVisible)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(InputView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(InputView), Keyboard.Default);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(InputView), null);
        public static readonly BindableProperty TextColorProperty = TextElement.TextColorProperty;
        public static readonly BindableProperty FontSizeProperty = TextElement.FontSizeProperty;
        public static readonly BindableProperty FontFamilyProperty = TextElement.FontFamilyProperty;
        public static readonly BindableProperty FontAttributesProperty = TextElement.FontAttributesProperty;

        internal InputView()
        {
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(Entry), false);
        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand), typeof(Entry), null);
        public static readonly BindableProperty ReturnCommandParameterProperty = BindableProperty.Create(nameof(ReturnCommandParameter), typeof(object), typeof(Entry), null);

        public event EventHandler Completed;

        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public ICommand ReturnCommand { get => (ICommand)GetValue(ReturnCommandProperty); set => SetValue(ReturnCommandProperty, value); }
        public object ReturnCommandParameter { get => GetValue(ReturnCommandParameterProperty); set => SetValue(ReturnCommandParameterProperty, value); }

        // User entry point: the keyboard's return key.
        public void SendCompleted()
        {
            if (!IsEnabled)
            {
                return;
            }
            Completed?.Invoke(this, EventArgs.Empty);
            var command = ReturnCommand;
            if (command != null && command.CanExecute(ReturnCommandParameter))
            {
                command.Execute(ReturnCommandParameter);
            }
        }
    }

    public class SearchBar : InputView
    {
        public static readonly BindableProperty SearchCommandProperty = BindableProperty.Create(nameof(SearchCommand), typeof(ICommand), typeof(SearchBar), null,
            propertyChanged: (b, o, n) => ((SearchBar)b)._command.Watch((ICommand)n, ((SearchBar)b).SearchCommandParameter));
        public static readonly BindableProperty SearchCommandParameterProperty = BindableProperty.Create(nameof(SearchCommandParameter), typeof(object), typeof(SearchBar), null,
            propertyChanged: (b, o, n) => ((SearchBar)b)._command.Refresh(n));

        readonly CommandState _command;

        public SearchBar()
        {
            _command = new CommandState(RefreshIsEnabledProperty);
        }

        public event EventHandler SearchButtonPressed;

        public ICommand SearchCommand { get => (ICommand)GetValue(SearchCommandProperty); set => SetValue(SearchCommandProperty, value); }
        public object SearchCommandParameter { get => GetValue(SearchCommandParameterProperty); set => SetValue(SearchCommandParameterProperty, value); }

        protected override bool IsEnabledCore => base.IsEnabledCore && (_command?.CanExecute ?? true);

        // User entry point: the search key.
        public void OnSearchButtonPressed()
        {
            var command = SearchCommand;
            if (command != null && !command.CanExecute(SearchCommandParameter))
            {
                return;
            }
            command?.Execute(SearchCommandParameter);
            SearchButtonPressed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(Switch), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
        public static readonly BindableProperty OnColorProperty = BindableProperty.Create(nameof(OnColor), typeof(Color), typeof(Switch), Color.Default);

        public event EventHandler<ToggledEventArgs> Toggled;

        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image), null);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(Image), Aspect.AspectFit);

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(ActivityIndicator), false);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ActivityIndicator), Color.Default);

        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(BoxView), Color.Default);

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public enum WebNavigationEvent
    {
        Back = 1,
        Forward = 2,
        NewPage = 3,
        Refresh = 4
    }

    public class WebNavigatingEventArgs : EventArgs
    {
        public WebNavigatingEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url)
        {
            NavigationEvent = navigationEvent;
            Source = source;
            Url = url;
        }

        public WebNavigationEvent NavigationEvent { get; }
        public WebViewSource Source { get; }
        public string Url { get; }
        public bool Cancel { get; set; }
    }

    public abstract class WebViewSource : BindableObject
    {
    }

    public class UrlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(nameof(Url), typeof(string), typeof(UrlWebViewSource), null);

        public string Url { get => (string)GetValue(UrlProperty); set => SetValue(UrlProperty, value); }
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty HtmlProperty = BindableProperty.Create(nameof(Html), typeof(string), typeof(HtmlWebViewSource), null);

        public string Html { get => (string)GetValue(HtmlProperty); set => SetValue(HtmlProperty, value); }
    }

    public class WebView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(WebViewSource), typeof(WebView), null,
            propertyChanged: (b, o, n) =>
            {
                if (n != null)
                {
                    SetInheritedBindingContext((BindableObject)n, b.BindingContext);
                }
            });

        public event EventHandler<WebNavigatingEventArgs> Navigating;

        public WebViewSource Source { get => (WebViewSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        // Device entry point: the page is about to open url (a tapped link). Returns true when a handler cancelled it.
        public bool SendNavigating(string url)
        {
            // Every call here reports a NewPage navigation built from the url. In Xamarin.Forms
            // the platform passes in its own WebNavigatingEventArgs, which can also carry Back,
            // Forward or Refresh.
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            Navigating?.Invoke(this, args);
            return args.Cancel;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Source != null)
            {
                SetInheritedBindingContext(Source, BindingContext);
            }
        }
    }

    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuItem), null,
            propertyChanged: (b, o, n) => ((MenuItem)b)._command.Watch((ICommand)n, ((MenuItem)b).CommandParameter));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MenuItem), null,
            propertyChanged: (b, o, n) => ((MenuItem)b)._command.Refresh(n));
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(MenuItem), null);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(MenuItem), true,
            coerceValue: (b, v) => (bool)v && (((MenuItem)b)._command?.CanExecute ?? true));

        readonly CommandState _command;

        public MenuItem()
        {
            _command = new CommandState(() => RefreshValue(IsEnabledProperty));
        }

        public event EventHandler Clicked;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }

        // User entry point: a tap on the item (toolbar button or menu entry).
        public void Activate()
        {
            if (!IsEnabled)
            {
                return;
            }
            Command?.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ToolbarItem : MenuItem
    {
        public static readonly BindableProperty OrderProperty = BindableProperty.Create(nameof(Order), typeof(ToolbarItemOrder), typeof(ToolbarItem), ToolbarItemOrder.Default);
        public static readonly BindableProperty PriorityProperty = BindableProperty.Create(nameof(Priority), typeof(int), typeof(ToolbarItem), 0);

        public ToolbarItemOrder Order { get => (ToolbarItemOrder)GetValue(OrderProperty); set => SetValue(OrderProperty, value); }
        public int Priority { get => (int)GetValue(PriorityProperty); set => SetValue(PriorityProperty, value); }
    }

    public interface IGestureRecognizer : System.ComponentModel.INotifyPropertyChanged
    {
    }

    public class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create(nameof(NumberOfTapsRequired), typeof(int), typeof(TapGestureRecognizer), 1);

        public event EventHandler Tapped;

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }

        // User entry point: a tap on the view this recognizer is attached to.
        public void SendTapped(View sender)
        {
            // Each call counts as one finished gesture whatever NumberOfTapsRequired says, so a
            // value of 2 still fires on a single call. In Xamarin.Forms the platform reports a tap
            // only after that many taps.
            var command = Command;
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
        }
    }
}
