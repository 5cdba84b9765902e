// Stand-in for the Windows Phone SDK: System.Windows.Input and System.Windows.Threading.
using WindowsPhone;

namespace System.Windows.Input
{
	public class GestureEventArgs : RoutedEventArgs { }

	public class ManipulationStartedEventArgs : RoutedEventArgs { }
}

namespace System.Windows.Threading
{
	/// <summary>Ticks on the UI thread as the phone's clock passes (the host's "wait").</summary>
	public class DispatcherTimer
	{
		internal TimeSpan Due;

		public TimeSpan Interval { get; set; }

		public event EventHandler Tick;

		public void Start() => Phone.Active.StartTimer(this);

		public void Stop() => Phone.Active.StopTimer(this);

		internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
	}
}
