/*
 * Extends the toolkit's AutoCompleteBox for use as a search field. Pressing Enter raises the
 * Search event instead of reaching the base control, and gaining focus hands focus to the inner
 * text box with all of its text selected. The suggestion list can also be shifted vertically: the
 * shift is stored in PopupVerticalOffset and applied as a TranslateTransform on the template's
 * "Selector" part, both when the template is applied and whenever the property changes afterwards.
 * OnApplyTemplate also fills CommandPopulateComplete with a command that calls the base
 * PopulateComplete.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace BingleMaps.Controls
{
    public class SearchBox : AutoCompleteBox
    {
        /// <summary>
        /// A change made before the template is applied is ignored by the callback because
        /// _selector is still null; OnApplyTemplate then reads the current value, so the offset is
        /// not lost.
        /// </summary>
        public static readonly DependencyProperty PopupVerticalOffsetProperty =
            DependencyProperty.Register(
            "PopupVerticalOffset",
            typeof(double),
            typeof(SearchBox),
            new PropertyMetadata(OnPopupVerticalOffsetChanged));

        public static readonly DependencyProperty SearchCommandProperty =
            DependencyProperty.Register(
            "SearchCommand",
            typeof(ICommand),
            typeof(SearchBox),
            null);

        public static readonly DependencyProperty PopulateCompleteCommandProperty =
            DependencyProperty.Register(
            "PopulateCompleteCommand",
            typeof(ICommand),
            typeof(SearchBox),
            null);

        public static readonly DependencyProperty CommandPopulateCompleteProperty =
            DependencyProperty.Register(
            "CommandPopulateComplete",
            typeof(ICommand),
            typeof(SearchBox),
            null);

        private TextBox _textBox;

        private Selector _selector;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Wraps the base PopulateComplete method in a RelayCommand, so it can be invoked
            // through a binding to CommandPopulateComplete.
            CommandPopulateComplete = new RelayCommand(base.PopulateComplete);

            _textBox = GetTemplateChild("Text") as TextBox;
            _selector = GetTemplateChild("Selector") as Selector;

            // Without a "Selector" part there is nothing to offset, and later offset changes are
            // skipped as well.
            if (_selector == null)
            {
                return;
            }

            _selector.RenderTransform = new TranslateTransform
            {
                Y = PopupVerticalOffset
            };
        }

        public event RoutedEventHandler Search;

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            if (_textBox == null)
            {
                return;
            }

            // Selecting all the text means the first typed character replaces the previous query.
            _textBox.Focus();
            _textBox.SelectAll();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter is marked handled and never passed to the base, so the base control does
                // not process it; every other key goes to the base unchanged.
                e.Handled = true;

                if (Search != null)
                {
                    Search(this, e);
                }
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        private static void OnPopupVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var searchBox = d as SearchBox;
            if (searchBox == null || searchBox._selector == null) return;

            // A new transform is built on each change. For example, setting PopupVerticalOffset to
            // 40 moves the list 40 units down from its templated position.
            searchBox._selector.RenderTransform = new TranslateTransform
            {
                Y = (double)e.NewValue
            };
        }

        public double PopupVerticalOffset
        {
            get { return (double)GetValue(PopupVerticalOffsetProperty); }
            set { SetValue(PopupVerticalOffsetProperty, value); }
        }

        public ICommand SearchCommand
        {
            get { return (ICommand)GetValue(SearchCommandProperty); }
            set { SetValue(SearchCommandProperty, value); }
        }

        public ICommand PopulateCompleteCommand
        {
            get { return (ICommand)GetValue(PopulateCompleteCommandProperty); }
            set { SetValue(PopulateCompleteCommandProperty, value); }
        }

        public ICommand CommandPopulateComplete
        {
            get { return (ICommand)GetValue(CommandPopulateCompleteProperty); }
            set { SetValue(CommandPopulateCompleteProperty, value); }
        }
    }
}
