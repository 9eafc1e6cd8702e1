/*
 * Lays out a list of BoxInfo items as tappable tiles in a grid whose column count follows the
 * allocated width. When the width changes, OnSizeAllocated picks sizes for the current app layout,
 * rebuilds equal star columns and repaints. A change to BoxList raises PropertyChanged, which also
 * triggers a repaint. Painting clears all children, adds one fixed-height row per group of
 * _columns items, and stacks a background, caption, icon, number badge, spinner and transparent
 * button in each cell, all bound to that item. The size fields hold defaults until the first real
 * allocation, so a list set earlier is painted with three columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Warehouse.Models;
using Xamarin.Forms;

namespace Warehouse.Controls
{
    public class BoxGrid : Grid
    {
        /// <summary>
        /// The property is created without a propertyChanged callback, so repainting relies on the
        /// PropertyChanged event handled in the constructor's subscription.
        /// </summary>
        public static readonly BindableProperty BoxListProperty = BindableProperty.Create(nameof(BoxList), typeof(List<BoxInfo>), typeof(BoxGrid), null, propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Last width acted on; a repeated allocation at this width is ignored.
        /// </summary>
        private double _width = 0;
        /// <summary>
        /// Supplies random fade-in durations so icons do not appear in lockstep.
        /// </summary>
        private readonly Random _rnd = new Random();
        private double _minBoxWidth;
        /// <summary>
        /// Starts at 3 so painting works before the first size allocation sets it from the width.
        /// </summary>
        private int _columns = 3;
        private int _rowHeight = 100;
        private double _captionFontSize;
        private double _boxPadding;
        private double _iconFontSize;
        private double _numberFontSize;
        private Thickness _numberMargin;

        public List<BoxInfo> BoxList 
        { 
            get
            {
                return (List<BoxInfo>)GetValue(BoxListProperty);
            }
            set
            {
                // Equality on a List is by reference, so mutating the same list and assigning it
                // again does not repaint; call PaintBoxes for that.
                if (object.Equals(BoxList, value))
                    return;

                SetValue(BoxListProperty, value);
                OnPropertyChanged(nameof(BoxList));
            }
        }
                
        public BoxGrid()
        {
            PropertyChanged += Home_OnPropertyChanged;
            
            RowSpacing = 5;
            ColumnSpacing = 5;
            Padding = 10;

            VerticalOptions = LayoutOptions.StartAndExpand;
            HorizontalOptions = LayoutOptions.Fill;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Skips non-positive widths and repeats of the last width, so tiles are rebuilt only
            // when the width actually changes.
            if (width > 0 && width != _width)
            {
                _width = width;
                // Must run before UpdateColumns, which divides by _minBoxWidth and repaints with
                // the row height and font sizes set here.
                UpdateElementSizes();
                UpdateColumns(_width);
            }
        }

        public void PaintBoxes()
        {
            Children.Clear();

            // For a null or empty list the grid ends with no children and returns before the row
            // definitions are rebuilt.
            if (BoxList == null || BoxList.Count == 0)
                return;

            // A fresh collection drops rows left over from a longer previous list.
            RowDefinitions = new RowDefinitionCollection();

            // The decimal cast keeps the fraction, so 7 items in 3 columns give Ceiling(2.33) = 3
            // rows, where integer division would give 2.
            var rows = (int)Math.Ceiling((decimal)BoxList.Count / _columns);

            for (var i = 0; i < rows; i++)
            {
                RowDefinitions.Add(new RowDefinition
                {
                    Height = _rowHeight
                });
            }

            Children.Clear();


            var currentRow = 0;
            var currentColumn = 0;
            var index = 0;

            for (var i = 0; i < BoxList.Count; i++)
            {
                AddHomeBox(BoxList[i], currentColumn, currentRow);
                currentColumn++;
                index++;
                // Wraps to the next row after every _columns items: with 3 columns, items 0–2 go
                // to row 0, 3–5 to row 1, and item 6 to row 2, column 0.
                if (index % _columns == 0)
                {
                    currentRow++;
                    currentColumn = 0;
                }
            }
        }

        /// <summary>
        /// Views added later draw on top, so the background goes first and the transparent button
        /// last, covering the cell so it receives taps.
        /// </summary>
        private void AddHomeBox(BoxInfo boxinfo, int currentColumn, int currentRow)
        {
            var bg = new BoxView
            {
                Style = (Style)Application.Current.Resources["homeBox"]
            };
            Children.Add(bg, currentColumn, currentRow);

            var text = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                TextColor = Color.White,
                FontSize = _captionFontSize,
                Margin = new Thickness(_boxPadding, 0, _boxPadding, _boxPadding),
                BindingContext = boxinfo,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            text.SetBinding(Label.TextProperty, nameof(BoxInfo.Name));
            Children.Add(text, currentColumn, currentRow);

            AddBoxIcon(boxinfo, currentColumn, currentRow);

            var colorSource = (Color)Application.Current.Resources["PrimaryColor"];
            // Same hue as the app's primary color at half opacity, so the tile stays visible
            // behind the number.
            var itemNumberBackgroundColor = new Color(colorSource.R, colorSource.G, colorSource.B, 0.5);

            var itemNumber = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                FontSize = _numberFontSize,
                TextColor = Color.White,
                BindingContext = boxinfo,
                FontFamily = Device.RuntimePlatform == "iOS" ? "Courier new" : "CourierPrime-Regular.ttf#CourierPrime-Regular",
                Margin = _numberMargin,
                BackgroundColor = itemNumberBackgroundColor
            };
            itemNumber.SetBinding(Label.TextProperty, nameof(BoxInfo.Number));
            // The badge appears only when the item's ShowNumber is true.
            itemNumber.SetBinding(IsVisibleProperty, nameof(BoxInfo.ShowNumber));
            Children.Add(itemNumber, currentColumn, currentRow);

            var updating = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 15,
                HeightRequest = 15,
                Color = Color.White,
                BindingContext = boxinfo,
                Margin = new Thickness(_boxPadding)
            };
            updating.SetBinding(ActivityIndicator.IsRunningProperty, nameof(BoxInfo.Updating));
            // Both bindings follow Updating, so the spinner spins and shows only while the item
            // updates.
            updating.SetBinding(IsVisibleProperty, nameof(BoxInfo.Updating));
            Children.Add(updating, currentColumn, currentRow);

            var flatButton = new FlatButton
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = _rowHeight,
                BindingContext = boxinfo
            };
            flatButton.SetBinding(Button.CommandProperty, nameof(BoxInfo.Command));
            Children.Add(flatButton, currentColumn, currentRow);
        }

        private void Home_OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(BoxList))
            {
                PaintBoxes();
            }
        }

        private void UpdateColumns(double width)
        {
            // Truncates to whole tiles: a width of 380 on the Small layout (minimum 100) gives 3
            // columns, each sharing the width equally.
            _columns = (int)(width / _minBoxWidth);
            ColumnDefinitions = new ColumnDefinitionCollection();

            for (var i = 0; i < _columns; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = GridLength.Star
                });
            }

            // Repaints so existing tiles move to their new column and row positions.
            if (BoxList != null && BoxList.Count > 0)
            {
                PaintBoxes();
            }
        }

        private void UpdateElementSizes()
        {
            switch (App.CurrentAppLayout)
            {
                case AppLayout.Small:
                    _minBoxWidth = 100;
                    _rowHeight = 90;
                    _captionFontSize = 13;
                    _boxPadding = 10;
                    _iconFontSize = 28;
                    _numberFontSize = 22;
                    // The negative top margin pulls the number badge upward within the tile.
                    _numberMargin = new Thickness(5, -18, _boxPadding, 5);
                    break;
                case AppLayout.Tablet:
                    _minBoxWidth = 200;
                    _rowHeight = 130;
                    _captionFontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                    _boxPadding = 15;
                    _iconFontSize = 44;
                    _numberFontSize = 26;
                    _numberMargin = new Thickness(5, -14, _boxPadding, 5);
                    break;
                default:
                    _minBoxWidth = 120;
                    _rowHeight = 105;
                    _captionFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    _boxPadding = 11;
                    _iconFontSize = 36;
                    _numberFontSize = 26;
                    _numberMargin = new Thickness(5, -15, _boxPadding, 5);
                    break;
            }
        }

        private void AddBoxIcon(BoxInfo boxinfo, int column, int row)
        {
            // The icon starts at this opacity and fades up to full.
            var finalOpacity = 0.2;

            View icon;
            // An empty Icon string means the item uses an Image source; otherwise the Icon text is
            // drawn as a FontAwesomeLight glyph.
            if (string.IsNullOrEmpty(boxinfo.Icon))
            {
                icon = new Image
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(_boxPadding, -17, _boxPadding, 5),
                    Opacity = finalOpacity,
                    BindingContext = boxinfo
                };
                icon.SetBinding(Image.SourceProperty, nameof(BoxInfo.Image));
            }
            else
            {
                icon = new Label
                {
                    FontFamily = "FontAwesomeLight",
                    TextColor = Color.White,
                    FontSize = _iconFontSize,
                    Margin = new Thickness(_boxPadding, 17, _boxPadding, 5),
                    Opacity = finalOpacity,
                    BindingContext = boxinfo
                };
                icon.SetBinding(Label.TextProperty, nameof(BoxInfo.Icon));
            }

            Children.Add(icon, column, row);
            // The fade lasts a random 400 to 999 milliseconds, since Next excludes its upper
            // bound.
            icon.FadeTo(1, (uint)_rnd.Next(400, 1000), Easing.SinIn);
        }
    }
}
