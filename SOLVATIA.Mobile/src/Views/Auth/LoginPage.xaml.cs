/*
 * Builds the login screen in code: a greeting, a call button, a masked phone entry, a password
 * entry with a show/hide toggle and an error label, a login button and a forgot-password link.
 * Commands and values bind to the page's binding context. Styles, colours and translated text are
 * read once, while the page is built. Triggers recolour the entries from a bound IsValid value.
 */
using SOLVATIA.Mobile.Controls;
using SOLVATIA.Mobile.Localization.Extensions;
using SOLVATIA.Mobile.TriggerActions;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Auth {
    public partial class LoginPage : ContentPage {
        private ColoredEntry Username, Password;
        /// <summary>
        /// Serves both as the binding source for the password's IsPassword and as the action run on
        /// the eye button's Clicked event.
        /// </summary>
        private ShowPasswordTriggerAction ShowPasswordActualTrigger;

        public LoginPage() {
            InitializeComponent();
        }

        /// <summary>
        /// Both entries are created first because Username points to Password as its next element.
        /// </summary>
        private void InitializeComponent() {
            Username = new ColoredEntry();
            Password = new ColoredEntry();
            ShowPasswordActualTrigger = new ShowPasswordTriggerAction();

            AutomationId = "LoginPage";
            BackgroundColor = (Color)GetStaticResource("WhiteColor");

            var mainGrid = new Grid { Padding = new Thickness(20.0), RowSpacing = 10.0 };
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Greeting
            var headerLabel = new Label {
                Style = (Style)GetStaticResource("LoginHeader"),
                Text = Translate("HiTitle")
            };
            Grid.SetRow(headerLabel, 0);
            Grid.SetColumn(headerLabel, 0);
            Grid.SetColumnSpan(headerLabel, 2);
            mainGrid.Children.Add(headerLabel);

            // Call button
            var callButton = new Button { AutomationId = "CallButton" };
            Grid.SetRow(callButton, 0);
            Grid.SetColumn(callButton, 2);
            callButton.SetBinding(Button.CommandProperty, new Binding("CallCommand"));
            callButton.Style = (Style)GetStaticResource("CircleCallBtn");
            mainGrid.Children.Add(callButton);

            // Main title
            var mainTitleLabel = new Label {
                Style = (Style)GetStaticResource("LoginMainTitleLable"),
                Text = Translate("LoginMainTitle")
            };
            Grid.SetRow(mainTitleLabel, 1);
            Grid.SetColumn(mainTitleLabel, 0);
            Grid.SetColumnSpan(mainTitleLabel, 2);
            mainGrid.Children.Add(mainTitleLabel);

            // Phone number
            var usernameGrid = new Grid();
            Grid.SetRow(usernameGrid, 3);
            Grid.SetColumn(usernameGrid, 0);
            Grid.SetColumnSpan(usernameGrid, 3);
            usernameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            usernameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            usernameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            var prefixEntry = new Entry {
                Placeholder = "+380",
                Style = (Style)GetStaticResource("LoginLableEntry")
            };
            Grid.SetColumn(prefixEntry, 0);
            usernameGrid.Children.Add(prefixEntry);

            Grid.SetColumn(Username, 1);
            Grid.SetColumnSpan(Username, 2);
            Username.SetValue(SetFocusOnEntryCompletedBehavior.NextElementProperty, Password);
            Username.AutomationId = "LoginField";
            Username.Keyboard = Keyboard.Telephone;
            Username.Placeholder = "( _ _ )  _ _ _  _ _  _ _";
            Username.Style = (Style)GetStaticResource("LoginColoredEntry");
            Username.SetBinding(Entry.TextProperty, new Binding("Username.Value"));
            Username.Behaviors.Add(new MaskedBehavior {
                Mask = "(__) ___ __ __",
                UnMaskedCharacter = '_'
            });
            Username.Triggers.Add(CreateValidationTrigger("True",
                (Entry.TextColorProperty, "BlackColor"),
                (Entry.PlaceholderColorProperty, "LightGrayColor"),
                (ColoredEntry.LineColorProperty, "LightGrayColor"),
                (ColoredEntry.FocusedLineColorProperty, "LightGreenColor")));
            Username.Triggers.Add(CreateValidationTrigger("False",
                (Entry.TextColorProperty, "ErrorColor"),
                (Entry.PlaceholderColorProperty, "ErrorColor"),
                (ColoredEntry.LineColorProperty, "ErrorColor"),
                (ColoredEntry.FocusedLineColorProperty, "ErrorColor")));
            usernameGrid.Children.Add(Username);

            var errorImage = new Image { BackgroundColor = Color.Transparent };
            Grid.SetColumn(errorImage, 2);
            errorImage.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsValid", converter: (IValueConverter)GetStaticResource("InverseBooleanConverter")));
            errorImage.Scale = 0.6;
            errorImage.Source = ImageSource.FromFile("ic_error.png");
            usernameGrid.Children.Add(errorImage);

            mainGrid.Children.Add(usernameGrid);

            // Password
            var passwordStack = new StackLayout { Spacing = 5.0 };
            Grid.SetRow(passwordStack, 4);
            Grid.SetColumn(passwordStack, 0);
            Grid.SetColumnSpan(passwordStack, 3);

            var passwordGrid = new Grid();
            passwordGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            passwordGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            passwordGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            var passwordTitleEntry = new ColoredEntry();
            Grid.SetColumn(passwordTitleEntry, 0);
            passwordTitleEntry.Placeholder = Translate("PasswordTitle");
            passwordTitleEntry.Style = (Style)GetStaticResource("LoginLableEntry");
            passwordTitleEntry.Triggers.Add(CreateValidationTrigger("True",
                (ColoredEntry.LineColorProperty, "LightGrayColor")));
            passwordTitleEntry.Triggers.Add(CreateValidationTrigger("False",
                (ColoredEntry.LineColorProperty, "ErrorColor")));
            passwordGrid.Children.Add(passwordTitleEntry);

            Grid.SetColumn(Password, 1);
            Grid.SetColumnSpan(Password, 2);
            Password.AutomationId = "PasswordField";
            Password.SetBinding(Entry.IsPasswordProperty, new Binding("HidePassword", source: ShowPasswordActualTrigger));
            Password.Style = (Style)GetStaticResource("LoginColoredEntry");
            Password.SetBinding(Entry.TextProperty, new Binding("Password.Value"));
            var passwordCompletedBehavior = new EventToCommandBehavior();
            passwordCompletedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("PasswordFilledCommand"));
            passwordCompletedBehavior.EventName = "Completed";
            Password.Behaviors.Add(passwordCompletedBehavior);
            Password.Triggers.Add(CreateValidationTrigger("True",
                (Entry.TextColorProperty, "BlackColor"),
                (Entry.PlaceholderColorProperty, "LightGrayColor"),
                (ColoredEntry.LineColorProperty, "LightGrayColor"),
                (ColoredEntry.FocusedLineColorProperty, "LightGreenColor")));
            Password.Triggers.Add(CreateValidationTrigger("False",
                (Entry.TextColorProperty, "ErrorColor"),
                (Entry.PlaceholderColorProperty, "ErrorColor"),
                (ColoredEntry.LineColorProperty, "ErrorColor"),
                (ColoredEntry.FocusedLineColorProperty, "ErrorColor")));
            passwordGrid.Children.Add(Password);

            var showPasswordButton = new ImageButton { AutomationId = "ShowPasswordButton" };
            Grid.SetColumn(showPasswordButton, 2);
            showPasswordButton.Style = (Style)GetStaticResource("VisabilityImageBtn");
            var clickedTrigger = new EventTrigger { Event = "Clicked" };
            ShowPasswordActualTrigger.HideIcon = "ic_eye_hide";
            ShowPasswordActualTrigger.ShowIcon = "ic_eye";
            clickedTrigger.Actions.Add(ShowPasswordActualTrigger);
            showPasswordButton.Triggers.Add(clickedTrigger);
            passwordGrid.Children.Add(showPasswordButton);

            passwordStack.Children.Add(passwordGrid);

            var errorLabel = new Label { AutomationId = "ErrorLabel" };
            errorLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsValid", converter: (IValueConverter)GetStaticResource("InverseBooleanConverter")));
            errorLabel.Style = (Style)GetStaticResource("ValidationErrorLabel");
            errorLabel.SetBinding(Label.TextProperty,
                new Binding("Errors", converter: (IValueConverter)GetStaticResource("FirstValidationErrorConverter")));
            passwordStack.Children.Add(errorLabel);

            mainGrid.Children.Add(passwordStack);

            // Login button
            var loginButton = new Button { AutomationId = "LoginButton" };
            Grid.SetRow(loginButton, 6);
            Grid.SetColumn(loginButton, 0);
            Grid.SetColumnSpan(loginButton, 3);
            loginButton.SetBinding(Button.CommandProperty, new Binding("LoginCommand"));
            loginButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            loginButton.Style = (Style)GetStaticResource("PrimaryBtn");
            loginButton.Text = Translate("LoginTitle");
            mainGrid.Children.Add(loginButton);

            // Forgot password link
            var forgotPasswordLabel = new Label { HorizontalOptions = LayoutOptions.Center };
            Grid.SetRow(forgotPasswordLabel, 7);
            Grid.SetColumn(forgotPasswordLabel, 0);
            Grid.SetColumnSpan(forgotPasswordLabel, 3);

            var forgotPasswordText = new FormattedString();
            forgotPasswordText.Spans.Add(new Span {
                FontSize = 12,
                Text = Translate("ForgotPasswordTitle"),
                TextColor = (Color)GetStaticResource("LightGrayColor")
            });
            var clickHereSpan = new Span {
                AutomationId = "ForgotPasswordButton",
                FontSize = 12,
                Text = Translate("ClickHereTitle"),
                TextColor = (Color)GetStaticResource("LightGreenColor")
            };
            var forgotPasswordTap = new TapGestureRecognizer();
            forgotPasswordTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ForgotPasswordCommand"));
            clickHereSpan.GestureRecognizers.Add(forgotPasswordTap);
            forgotPasswordText.Spans.Add(clickHereSpan);
            forgotPasswordLabel.FormattedText = forgotPasswordText;
            mainGrid.Children.Add(forgotPasswordLabel);

            Content = new ScrollView { Content = mainGrid };
        }

        private static object GetStaticResource(string key) {
            // Application.Current must already hold these resources before the page is
            // constructed.
            return Application.Current.Resources[key];
        }

        private static string Translate(string key) {
            // ProvideValue is called with a null service provider, so the text is fixed once at
            // build time.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Value is the string "True" or "False" because DataTrigger compares it against the bound
        /// IsValid value. Setters resolve colours from application resources once, when the trigger
        /// is built.
        /// </summary>
        private static DataTrigger CreateValidationTrigger(string isValid, params (BindableProperty Property, string ColorKey)[] setters) {
            // Fires only while the bound IsValid matches Value.
            var trigger = new DataTrigger(typeof(ColoredEntry)) {
                Binding = new Binding("IsValid"),
                Value = isValid
            };
            foreach (var (property, colorKey) in setters) {
                trigger.Setters.Add(new Setter { Property = property, Value = GetStaticResource(colorKey) });
            }
            return trigger;
        }
    }
}
