/*
 * Two-column grid that lays out caption and value labels row by row. AddRow appends one row whose
 * value label goes through BindProperty for a property of the binding context. When the binding
 * context is a Dictionary<string, object>, OnBindingContextChanged builds one row per entry on the
 * first call, with an optional full-width separator row after each, and on later calls only
 * rewrites the value labels' text in place. GetEntryValue turns each dictionary value into display
 * text.
 */
using BririTro.Converters;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace BririTro.Controls
{
    public class PropertyGrid : Grid
    {
        #region BindableProperties

        /// <summary>
        /// Styles are read when each label is created, so changing CaptionStyle or ValueStyle later
        /// does not restyle labels already in the grid.
        /// </summary>
        public static BindableProperty CaptionStyleProperty =
            BindableProperty.Create<PropertyGrid, Style>(p => p.CaptionStyle, Device.Styles.SubtitleStyle);

        public static BindableProperty ValueStyleProperty =
            BindableProperty.Create<PropertyGrid, Style>(p => p.ValueStyle, Device.Styles.ListItemTextStyle);

        public static BindableProperty SeparatorBackgroundColorProperty =
            BindableProperty.Create<PropertyGrid, Color>(p => p.SeparatorBackgroundColor, Color.Transparent);

        /// <summary>
        /// Any SeparatorHeight above zero adds a separator row per dictionary entry; the default of
        /// 2 means separators are on unless it is set to zero or less.
        /// </summary>
        public static BindableProperty SeparatorHeightProperty =
            BindableProperty.Create<PropertyGrid, int>(p => p.SeparatorHeight, 2);

        public static BindableProperty SeparatorPaddingProperty =
            BindableProperty.Create<PropertyGrid, Thickness>(p => p.SeparatorPadding, new Thickness());

        #endregion

        #region Public Properties

        public Style CaptionStyle
        {
            get { return (Style)GetValue(CaptionStyleProperty); }
            set { SetValue(CaptionStyleProperty, value); }
        }

        public Style ValueStyle
        {
            get { return (Style)GetValue(ValueStyleProperty); }
            set { SetValue(ValueStyleProperty, value); }
        }

        public Color SeparatorBackgroundColor
        {
            get { return (Color)GetValue(SeparatorBackgroundColorProperty); }
            set { SetValue(SeparatorBackgroundColorProperty, value); }
        }

        public int SeparatorHeight
        {
            get { return (int)GetValue(SeparatorHeightProperty); }
            set { SetValue(SeparatorHeightProperty, value); }
        }

        public Thickness SeparatorPadding
        {
            get { return (Thickness)GetValue(SeparatorPaddingProperty); }
            set { SetValue(SeparatorPaddingProperty, value); }
        }

        #endregion

        public PropertyGrid()
        {
        }

        #region Public Methods

        /// <summary>
        /// Adds one caption/value row after the last one: the caption with CaptionStyle, and the
        /// value with ValueStyle bound to propertyName of the binding context.
        /// </summary>
        public void AddRow(string label, string propertyName, BindingMode bindingMode = BindingMode.Default, IValueConverter converter = null,
            string stringFormat = null)
        {
            // The new row's index is the row count before adding, so a grid with 3 rows places the
            // caption and value in row 3, columns 0 and 1.
            var row = RowDefinitions.Count;
            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            this.Children.Add(new Label() { Text = label, Style = CaptionStyle }, 0, row);
            // The value label's Text goes through BindProperty with the given property name,
            // binding mode, converter and format, while the caption text is fixed.
            this.Children.Add(new Label() { Style = ValueStyle }.BindProperty(Label.TextProperty, propertyName, bindingMode, converter, stringFormat), 1, row);
        }

        #endregion

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other context type, including null, leaves the grid untouched.
            var dataSource = this.BindingContext as Dictionary<string, object>;

            if (dataSource != null)
            {
                // An empty grid means the rows have not been built yet; once any children exist,
                // including ones added by AddRow, a new dictionary only refreshes values, so
                // captions and row count stay those of the first build.
                if (this.Children.Count == 0)
                {
                    var rowNumber = 0;
                    foreach (var item in dataSource)
                    {
                        //Define el alto de cada Row
                        RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                        //Label del campo (columna 1)
                        //-------------------------------
                        var label = new Label()
                        {
                            Text = item.Key,
                            Style = CaptionStyle
                        };

                        //Valor del campo (columna 2)
                        //------------------------
                        var value = new Label()
                        {
                            Text = GetEntryValue(item.Value),
                            Style = ValueStyle
                        };

                        this.Children.Add(label, 0, rowNumber);
                        this.Children.Add(value, 1, rowNumber);

                        rowNumber++;


                        //Separador 
                        //------------------
                        if (SeparatorHeight > 0)
                        {
                            //Alto de la fila donde va el separador
                            this.RowDefinitions.Add(
                                new RowDefinition
                                {
                                    Height = new GridLength(SeparatorHeight + SeparatorPadding.VerticalThickness,
                                        GridUnitType.Absolute)
                                });

                            //Vista que contiene el "separador", esto nos 
                            //ayuda a poder tener margenes entre los demás campos
                            var separatorView = new ContentView
                            {
                                Padding = SeparatorPadding,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                Content = new BoxView
                                {
                                    BackgroundColor = SeparatorBackgroundColor,
                                    HeightRequest = SeparatorHeight,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.Start 
                                }
                            };

                            //Se añade la barra de separación en la fila siguiente al valor añadido anteriormente
                            this.Children.Add(separatorView, 0, rowNumber);
                            // The separator spans both columns so it runs under the caption and
                            // the value.
                            Grid.SetColumnSpan(separatorView, 2);

                            // This second increment steps past the separator row, whose absolute
                            // height is SeparatorHeight plus the padding's top and bottom: a
                            // height of 2 with 4 above and 4 below reserves 10 units.
                            rowNumber++;
                        }

                    }
                }
                else
                {
                    // With separators each entry added caption, value and separator, so values sit
                    // at child indices 1, 4, 7; without, at 1, 3, 5. This assumes the dictionary
                    // yields entries in the same order as when the rows were built and has no more
                    // entries than rows.
                    int valueIndex = 1;
                    foreach (var item in dataSource)
                    {
                        ((Label)Children[valueIndex]).Text = GetEntryValue(item.Value);

                        valueIndex += SeparatorHeight > 0 ? 3 : 2;


                    }
                }
            }
        }

        /// <summary>
        /// Null becomes an empty string, a boxed DateTime is formatted by DateTimeConverter, and
        /// anything else goes through Convert.ToString.
        /// </summary>
        string GetEntryValue(object value)
        {
            if (value == null)
                return string.Empty;

            //Special Cases
            if (value.GetType() == typeof(System.DateTime))
            {
                var valueConverter = new DateTimeConverter();

                return (string)valueConverter.Convert(value, typeof(string), null, CultureInfo.CurrentUICulture);
            }
            
            return System.Convert.ToString(value);
        }
    }
}
