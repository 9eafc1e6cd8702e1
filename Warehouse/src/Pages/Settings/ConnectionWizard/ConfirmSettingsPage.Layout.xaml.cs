/*
 * Builds the connection wizard's confirmation page in code. Three summary sections (demo,
 * on-premises, online) each show or hide through a bound view-model flag, and the two server
 * sections carry caption/value grids bound to connection settings. A footer, a repeating animation
 * and back/confirm buttons bound to commands follow. Small helpers create translated, dynamically
 * styled labels.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lottie.Forms;
using Warehouse.Controls;
using Warehouse.ViewModels.Settings.ConnectionWizard;
using Warehouse.Models;

namespace Warehouse.Pages.Settings.ConnectionWizard
{
    public partial class ConfirmSettingsPage : ContentPage
    {
        private void InitializeComponent()
        {
            Title = Translate("ConnectionWizardConfirmPageTitle");
            this.SetDynamicResource(VisualElement.BackgroundColorProperty, "DefaultBackgroundColor");

            // Demo environment
            var demoLayout = new StackLayout();
            demoLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowDemoConfiguredMessage");
            demoLayout.Children.Add(CreateStepLabel("stepTitle", "DemoEnvironment"));
            demoLayout.Children.Add(CreateStepLabel("stepDescription", "ConnectionWizardConfirmDemoDescription"));

            // On-premises server
            var onPremGrid = new Grid
            {
                Margin = new Thickness(0, 10),
                ColumnDefinitions = CreateDetailColumns()
            };
            onPremGrid.Children.Add(CreateCaptionLabel("Version", true), 0, 0);
            onPremGrid.Children.Add(CreateValueLabel("SelectedNavVersion"), 1, 0);
            onPremGrid.Children.Add(CreateCaptionLabel("Server", false), 0, 1);
            onPremGrid.Children.Add(CreateValueLabel("ConnectionSettings.ServerAddress"), 1, 1);
            onPremGrid.Children.Add(CreateCaptionLabel("ServerInstance", true), 0, 2);
            onPremGrid.Children.Add(CreateValueLabel("ConnectionSettings.ServerInstance"), 1, 2);
            onPremGrid.Children.Add(CreateCaptionLabel("Company", true), 0, 3);
            onPremGrid.Children.Add(CreateValueLabel("ConnectionSettings.CompanyName"), 1, 3);

            var onPremLayout = new StackLayout();
            onPremLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowOnpremConfiguredMessage");
            onPremLayout.Children.Add(CreateStepLabel("stepTitle", "ConnectionWizardConfirmOnPrem"));
            onPremLayout.Children.Add(CreateStepLabel("stepDescription", "ConnectionWizardConfirmOnPremDescription"));
            onPremLayout.Children.Add(onPremGrid);

            // Online environment
            var onlineGrid = new Grid
            {
                Margin = new Thickness(0, 10),
                ColumnDefinitions = CreateDetailColumns()
            };
            onlineGrid.Children.Add(CreateCaptionLabel("Environment", true), 0, 0);
            onlineGrid.Children.Add(CreateValueLabel("ConnectionSettings.ServerInstance"), 1, 0);
            onlineGrid.Children.Add(CreateCaptionLabel("Company", true), 0, 1);
            onlineGrid.Children.Add(CreateValueLabel("ConnectionSettings.CompanyName"), 1, 1);
            onlineGrid.Children.Add(CreateCaptionLabel("Username", true), 0, 2);
            onlineGrid.Children.Add(CreateValueLabel("ConnectionSettings.Username"), 1, 2);

            var onlineLayout = new StackLayout();
            onlineLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowOnlineConfiguredMessage");
            onlineLayout.Children.Add(CreateStepLabel("stepTitle", "ConnectionWizardConfirmOnline"));
            onlineLayout.Children.Add(CreateStepLabel("stepDescription", "ConnectionWizardConfirmOnlineDescription"));
            onlineLayout.Children.Add(onlineGrid);

            // Animation
            var animationView = new AnimationView
            {
                Animation = "Resources.Animations.rocket.json",
                AnimationSource = AnimationSource.EmbeddedResource,
                AutoPlay = true,
                RepeatMode = RepeatMode.Reverse,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var animationGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(150) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(10) },
                    new RowDefinition { Height = new GridLength(150) },
                    new RowDefinition { Height = new GridLength(10) }
                }
            };
            animationGrid.Children.Add(animationView, 1, 1);

            var contentLayout = new StackLayout();
            contentLayout.Children.Add(demoLayout);
            contentLayout.Children.Add(onPremLayout);
            contentLayout.Children.Add(onlineLayout);
            contentLayout.Children.Add(CreateStepLabel("stepDescription", "ConnectionWizardConfirmFooter"));
            contentLayout.Children.Add(animationGrid);

            var scrollView = new ScrollView { Content = contentLayout };

            // Navigation buttons
            var backButton = new Button { Text = Translate("PreviousStep") };
            backButton.SetBinding(Button.CommandProperty, "BackButtonCommand");

            var confirmButton = new Button { Text = Translate("ConfirmWizard") };
            confirmButton.SetBinding(Button.CommandProperty, "ConfirmConnectionSettingsCommand");

            var buttonGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            buttonGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "DefaultBackgroundColor");
            buttonGrid.Children.Add(backButton, 0, 0);
            buttonGrid.Children.Add(confirmButton, 1, 0);

            var rootGrid = new Grid
            {
                Style = (Style)Application.Current.Resources["InfoPageGridLayout"],
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(40) }
                }
            };
            rootGrid.Children.Add(scrollView, 0, 0);
            rootGrid.Children.Add(buttonGrid, 0, 1);

            Content = rootGrid;
        }

        /// <summary>
        /// Captions get one quarter of the width and values three quarters (1* against 3*).
        /// </summary>
        private static ColumnDefinitionCollection CreateDetailColumns()
        {
            return new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
            };
        }

        private static Label CreateStepLabel(string styleKey, string textKey)
        {
            var label = new Label { Text = Translate(textKey) };
            label.SetDynamicResource(VisualElement.StyleProperty, styleKey);
            return label;
        }

        private static Label CreateCaptionLabel(string textKey, bool truncate)
        {
            var label = new Label
            {
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = Translate(textKey) },
                        new Span { Text = ":" }
                    }
                }
            };
            // Only captions passed true are truncated, so the "Server" caption may wrap instead.
            if (truncate)
            {
                label.LineBreakMode = LineBreakMode.TailTruncation;
            }
            label.SetDynamicResource(VisualElement.StyleProperty, "stepDescription");
            return label;
        }

        private static Label CreateValueLabel(string bindingPath)
        {
            var label = new Label { LineBreakMode = LineBreakMode.TailTruncation };
            label.SetDynamicResource(VisualElement.StyleProperty, "stepDescription");
            // The path resolves against the page's binding context, so the label stays empty until
            // that context is set.
            label.SetBinding(Label.TextProperty, bindingPath);
            return label;
        }

        private static string Translate(string key)
        {
            // Runs the markup extension directly, with a null service provider, to get translated
            // text outside XAML.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
