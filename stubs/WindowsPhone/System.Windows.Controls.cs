// Stand-in for the Windows Phone SDK: System.Windows.Controls, only what the app, the host and the tests call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Controls
{
	public class Control : FrameworkElement { }

	public class ContentControl : Control
	{
		object content;

		public object Content
		{
			get => content;
			set
			{
				content = value;
				Children.Clear();
				if (value is UIElement element)
					base.AddChild(element);
			}
		}

		internal override void AddChild(UIElement child) => Content = child;
	}

	public class UserControl : Control { }

	public class Page : UserControl { }

	public class Panel : FrameworkElement { }

	public class Grid : Panel { }

	public class StackPanel : Panel { }

	public class Border : FrameworkElement { }

	public class TextBlock : FrameworkElement
	{
		public string Text { get; set; }
	}

	public class Image : FrameworkElement
	{
		/// <summary>
		/// Holds whatever is set, such as the XAML's plain string, where Silverlight's Image takes
		/// an ImageSource.
		/// </summary>
		public object Source { get; set; }
	}

	public class ButtonBase : ContentControl
	{
		public event RoutedEventHandler Click;

		internal virtual void OnClick() => Click?.Invoke(this, new RoutedEventArgs());
	}

	public class Button : ButtonBase { }

	public class HyperlinkButton : ButtonBase { }

	public class CheckBox : ButtonBase
	{
		public bool? IsChecked { get; set; }

		internal override void OnClick()
		{
			IsChecked = IsChecked != true;
			base.OnClick();
		}
	}

	public class ItemsControl : Control
	{
		IEnumerable itemsSource;

		public IEnumerable ItemsSource
		{
			get => itemsSource;
			// Only assigning ItemsSource calls the hook; unlike Silverlight, changes inside an
			// observable collection raise nothing.
			set { itemsSource = value; OnItemsSourceChanged(); }
		}

		/// <summary>The items of ItemsSource as they are now.</summary>
		public IReadOnlyList<object> Items => (ItemsSource ?? new object[0]).Cast<object>().ToList();

		public DataTemplate ItemTemplate { get; set; }

		internal virtual void OnItemsSourceChanged() { }
	}

	public class ListBox : ItemsControl
	{
		/// <summary>The host's screen shows every item, so there is nothing to scroll.</summary>
		public void ScrollIntoView(object item) { }
	}

	public class SelectionChangedEventArgs : RoutedEventArgs { }

	public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
