/*
 * Builds in code the row that the timetable page shows for each item: a ViewCell holding a
 * three-column grid with a delete button, the subject, paper and qualification text, and the day
 * and time. LoadDataTemplate creates a fresh set of views on every call and binds them to the
 * item's properties. The delete button's visibility follows the page's own binding context rather
 * than the item. Fonts and some colours come from FindStaticResource, which searches the page's
 * resources before the application's, while styles are attached as dynamic resources.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using CommunityToolkit.Maui;
using Mopups;
using Mopups.Hosting;
using CommunityToolkit.Maui.Core;
using MyExams.Services;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using MyExams.Utils.Converters;

namespace MyExams.Views
{
    public partial class TimetablePage : ContentPage
    {
        private sealed partial class ItemTemplateLoader
        {
            /// <summary>
            /// Returns a new ViewCell tree on each call, so no view is shared between rows; the
            /// return type is object and the cell is returned as such.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var grid = new Grid();
                var deleteButton = new Button();
                var detailsStack = new StackLayout();
                var subjectLabel = new Label();
                var paperLabel = new Label();
                var qualificationLabel = new Label();
                var timeStack = new StackLayout();
                var dayLabel = new Label();
                var timeLabel = new Label();

                grid.SetValue(Microsoft.Maui.Controls.Layout.PaddingProperty, new Thickness(8, 8, 8, 8));
                // Gives a light-theme and a dark-theme background; the grid switches between them
                // when the app theme changes.
                grid.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#FDFCF3"), Color.FromArgb("#283031"));
                // One Auto row and three columns (Auto, Star, Auto) place the delete button on the
                // left, stretch the details across the middle and keep the time block at its
                // natural width on the right.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // Style, colour and font are looked up once, now; if a key is in neither resource
                // dictionary, null is set.
                deleteButton.SetValue(VisualElement.StyleProperty, FindStaticResource("ListSideButton"));
                deleteButton.SetValue(Button.TextColorProperty, FindStaticResource("ColorDanger"));
                deleteButton.SetValue(Button.TextProperty, "\uF056");
                deleteButton.SetValue(Button.FontFamilyProperty, FindStaticResource("FontAwesomeSolid"));
                // The handler is on the page, and CommandParameter carries the whole item (path
                // "."), so the clicked row's item goes along with the button.
                deleteButton.Clicked += root.itemDeleteClick;
                deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                Grid.SetColumn(deleteButton, 0);
                // The binding uses the page as its source because the cell's own binding context
                // is the item. Without this source, the IsEditModeOn path would be resolved
                // against the item.
                deleteButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsEditModeOn", BindingMode.OneWay, source: root));
                grid.Children.Add(deleteButton);

                Grid.SetColumn(detailsStack, 1);
                detailsStack.Margin = new Thickness(0);

                subjectLabel.Margin = new Thickness(4);
                subjectLabel.SetBinding(Label.TextProperty, new Binding("subject"));
                subjectLabel.LineBreakMode = LineBreakMode.WordWrap;
                // The style is a dynamic resource, so it follows later changes to
                // "ListItemTextStyle". The font, weight and size set after it are local values and
                // take precedence over any the style sets.
                subjectLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
                subjectLabel.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
                subjectLabel.FontAttributes = FontAttributes.Bold;
                subjectLabel.SetValue(Label.FontFamilyProperty, FindStaticResource("Jost-Medium"));
                subjectLabel.FontSize = 16;
                detailsStack.Children.Add(subjectLabel);

                paperLabel.Margin = new Thickness(4);
                var truncateConverter = new TruncateConverter
                {
                    MaxLength = 20,
                    Suffix = "..."
                };
                // The text passes through a TruncateConverter set to MaxLength 20 with a "..."
                // suffix.
                paperLabel.SetBinding(Label.TextProperty, new Binding("paper", converter: truncateConverter));
                var nullConverter = new NullConverter
                {
                    IsNullValue = "False",
                    IsNotNullValue = "True"
                };
                // Visibility is bound to the same paper value through a separate NullConverter,
                // which gets "False" for a null value and "True" otherwise. Visibility does not
                // depend on the converted text.
                paperLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("paper", converter: nullConverter));
                paperLabel.LineBreakMode = LineBreakMode.WordWrap;
                paperLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                paperLabel.SetValue(Label.FontFamilyProperty, FindStaticResource("Jost-Medium"));
                paperLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromArgb("#222222"), Colors.White);
                paperLabel.FontSize = 14;
                detailsStack.Children.Add(paperLabel);

                qualificationLabel.Margin = new Thickness(4);
                qualificationLabel.SetBinding(Label.TextProperty, new Binding("qualification"));
                qualificationLabel.LineBreakMode = LineBreakMode.WordWrap;
                qualificationLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                qualificationLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromArgb("#222222"), Colors.White);
                qualificationLabel.SetValue(Label.FontFamilyProperty, FindStaticResource("Jost-Medium"));
                qualificationLabel.FontSize = 14;
                detailsStack.Children.Add(qualificationLabel);
                grid.Children.Add(detailsStack);

                Grid.SetColumn(timeStack, 2);
                timeStack.Margin = new Thickness(8, 0, 0, 0);

                dayLabel.Margin = new Thickness(4);
                // EndAndExpand pushes the day and time text to the right edge of the Auto-width
                // column.
                dayLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                dayLabel.SetBinding(Label.TextProperty, new Binding("DayStr"));
                dayLabel.LineBreakMode = LineBreakMode.WordWrap;
                dayLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
                dayLabel.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
                dayLabel.SetValue(Label.FontFamilyProperty, FindStaticResource("Jost-Medium"));
                dayLabel.FontSize = 12;
                timeStack.Children.Add(dayLabel);

                timeLabel.Margin = new Thickness(4);
                timeLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                timeLabel.SetBinding(Label.TextProperty, new Binding("StartTimeEndTimeStr"));
                timeLabel.LineBreakMode = LineBreakMode.WordWrap;
                timeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                timeLabel.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
                // Only the time label uses "Jost-Light"; the other labels use "Jost-Medium".
                timeLabel.SetValue(Label.FontFamilyProperty, FindStaticResource("Jost-Light"));
                timeLabel.FontSize = 12;
                timeStack.Children.Add(timeLabel);
                grid.Children.Add(timeStack);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// The page's own Resources come first, so a key defined on both the page and the
            /// application resolves to the page's value. The application is checked only when
            /// Application.Current is not null, and null comes back when neither holds the key.
            /// </summary>
            private object FindStaticResource(string key)
            {
                if (root.Resources != null && root.Resources.TryGetValue(key, out var pageValue))
                {
                    return pageValue;
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }
                return null;
            }
        }
    }
}
