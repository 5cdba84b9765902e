// Stand-in for the Windows Phone SDK: System.Windows, only what the app, the host and the tests call.
using System.Collections.Generic;
using System.Windows.Input;
using WindowsPhone;

namespace System.Windows
{
	public enum Visibility { Visible, Collapsed }

	public class RoutedEventArgs : EventArgs { }

	public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

	public enum MessageBoxButton { OK, OKCancel }

	public enum MessageBoxResult { None, OK, Cancel }

	public static class MessageBox
	{
		public static MessageBoxResult Show(string messageBoxText)
		{
			return Show(messageBoxText, "", MessageBoxButton.OK);
		}

		/// <summary>Prints the box; an OK/Cancel box takes the next typed line as the answer.</summary>
		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
		{
			Phone.Active.Print("MessageBox: " + (caption == "" ? "" : caption + ": ") + messageBoxText);
			if (button == MessageBoxButton.OK)
				return MessageBoxResult.OK;
			Phone.Active.Print("(ok / cancel)");
			return Phone.Active.ReadLine()?.Trim() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
		}
	}

	public class UIElement
	{
		internal UIElement Parent;
		internal readonly List<UIElement> Children = new List<UIElement>();

		public Visibility Visibility { get; set; }

		public event EventHandler<GestureEventArgs> Tap;

		public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;

		/// <summary>There is no layout pass to run.</summary>
		public void UpdateLayout() { }

		/// <summary>A child element of the XAML; a content control holds it as its content.</summary>
		internal virtual void AddChild(UIElement child)
		{
			child.Parent = this;
			Children.Add(child);
		}

		internal void RaiseTap() => Tap?.Invoke(this, new GestureEventArgs());

		internal void RaiseManipulationStarted() => ManipulationStarted?.Invoke(this, new ManipulationStartedEventArgs());
	}

	public class FrameworkElement : UIElement
	{
		internal Dictionary<string, object> NameScope;

		public string Name { get; set; }

		public object Tag { get; set; }

		public event RoutedEventHandler Loaded;

		/// <summary>Looks the name up in the namescope of the XAML that this element belongs to.</summary>
		public object FindName(string name)
		{
			for (UIElement element = this; element != null; element = element.Parent)
				if (element is FrameworkElement framework && framework.NameScope != null)
					return framework.NameScope.TryGetValue(name, out var found) ? found : null;
			return null;
		}

		internal void RaiseLoaded() => Loaded?.Invoke(this, new RoutedEventArgs());
	}

	public class Application
	{
		public Application()
		{
			Current = this;
		}

		public static Application Current { get; private set; }

		public UIElement RootVisual { get; set; }

		public List<object> ApplicationLifetimeObjects { get; } = new List<object>();

		public static void LoadComponent(object component, Uri resourceLocator)
		{
			Xaml.LoadComponent(component, resourceLocator);
		}
	}

	/// <summary>An item template: its XAML, instantiated per item with its bindings read from the item.</summary>
	public class DataTemplate
	{
		internal Xaml.Element Content;

		internal UIElement Create(object item, UIElement parent)
		{
			var element = (UIElement)Content.Create(item);
			element.Parent = parent;
			return element;
		}
	}
}

namespace System.Windows.Media.Animation
{
	/// <summary>The page imports this namespace but uses none of its types; this keeps the import valid.</summary>
	internal static class NamespaceMarker { }
}
