// Stand-in for the Windows Phone SDK and its toolkit: Microsoft.Phone.*, only what the app, the host and the tests call.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Host = WindowsPhone.Phone;

namespace Microsoft.Phone.Controls
{
	public class PhoneApplicationPage : Page
	{
		public event EventHandler<CancelEventArgs> BackKeyPress;

		internal void RaiseBackKeyPress(CancelEventArgs e) => BackKeyPress?.Invoke(this, e);
	}

	public class PhoneApplicationFrame : ContentControl
	{
		/// <summary>Creates the page of the app's XAML file named by the URI, through its x:Class.</summary>
		public bool Navigate(Uri source)
		{
			var app = Application.Current.GetType().Assembly;
			Content = Activator.CreateInstance(WindowsPhone.Xaml.ClassOf(app, source.OriginalString.TrimStart('/')));
			return true;
		}
	}

	public class Pivot : Control { }

	public class PivotItem : ContentControl
	{
		public object Header { get; set; }
	}

	public class PerformanceProgressBar : Control
	{
		public bool IsIndeterminate { get; set; }
	}

	/// <summary>As the toolkit's: given items it selects the first, and a change of selection is raised.</summary>
	public class ListPicker : ItemsControl
	{
		int selectedIndex = -1;

		public object Header { get; set; }

		public event SelectionChangedEventHandler SelectionChanged;

		internal override void OnItemsSourceChanged() => Select(Items.Count > 0 ? 0 : -1);

		public int SelectedIndex
		{
			get => selectedIndex;
			set
			{
				if (value < 0 || value >= Items.Count)
					throw new InvalidOperationException("SelectedIndex must always be set to a valid value.");
				Select(value);
			}
		}

		public object SelectedItem => selectedIndex < 0 ? null : Items[selectedIndex];

		void Select(int index)
		{
			if (index == selectedIndex)
				return;
			selectedIndex = index;
			SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
		}
	}
}

namespace Microsoft.Phone.Shell
{
	public class LaunchingEventArgs : EventArgs { }

	public class PhoneApplicationService
	{
		public PhoneApplicationService()
		{
			Current = this;
		}

		public static PhoneApplicationService Current { get; private set; }

		public event EventHandler<LaunchingEventArgs> Launching;

		internal void RaiseLaunching() => Launching?.Invoke(this, new LaunchingEventArgs());
	}
}

namespace Microsoft.Phone.Tasks
{
	public enum MarketplaceContentType { Applications }

	// The launchers print what the phone would open.
	public class WebBrowserTask
	{
		public string URL { get; set; }

		public void Show() => Host.Active.Open(this);
	}

	public class EmailComposeTask
	{
		public string To { get; set; }
		public string Subject { get; set; }
		public string Body { get; set; }

		public void Show() => Host.Active.Open(this);
	}

	public class MarketplaceDetailTask
	{
		public MarketplaceContentType ContentType { get; set; }

		public void Show() => Host.Active.Open(this);
	}

	public class MarketplaceSearchTask
	{
		public string SearchTerms { get; set; }

		public void Show() => Host.Active.Open(this);
	}
}

namespace Microsoft.Phone.Marketplace
{
	/// <summary>The store's licence, as an unpaid install: always a trial, and nothing turns it off.</summary>
	public class LicenseInformation
	{
		public bool IsTrial() => true;
	}
}
