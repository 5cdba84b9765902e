// Stand-in for the Windows Phone SDK: System.Device.Location, the phone's GPS.
// Its position comes from the environment variable GPS_POSITION ("lat,lon"); unset means no fix.
using System.Globalization;
using System.Threading;

namespace System.Device.Location
{
	public enum GeoPositionAccuracy { Default }

	public class GeoCoordinate
	{
		public GeoCoordinate(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }

		public double Longitude { get; }
	}

	public class GeoPosition<T>
	{
		public GeoPosition(T location)
		{
			Location = location;
		}

		public T Location { get; }
	}

	public class GeoPositionChangedEventArgs<T> : EventArgs
	{
		public GeoPositionChangedEventArgs(GeoPosition<T> position)
		{
			Position = position;
		}

		public GeoPosition<T> Position { get; }
	}

	/// <summary>Delivers one PositionChanged, on the thread that created it, each time it is started with a fix.</summary>
	public class GeoCoordinateWatcher
	{
		readonly SynchronizationContext uiThread = SynchronizationContext.Current;
		bool started;

		public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy) { }

		public double MovementThreshold { get; set; }

		public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

		public void Start() => TryStart(false, TimeSpan.Zero);

		/// <summary>True when a fix is there; without one, the phone finds none within the timeout.</summary>
		public bool TryStart(bool suppressPermissionPrompt, TimeSpan timeout)
		{
			var fix = Fix();
			started = fix != null;
			if (started)
				uiThread.Post(_ =>
				{
					if (started)
						PositionChanged?.Invoke(this, new GeoPositionChangedEventArgs<GeoCoordinate>(new GeoPosition<GeoCoordinate>(fix)));
				}, null);
			return started;
		}

		public void Stop() => started = false;

		static GeoCoordinate Fix()
		{
			var parts = Environment.GetEnvironmentVariable("GPS_POSITION")?.Split(',');
			if (parts == null || parts.Length != 2)
				return null;
			return new GeoCoordinate(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
		}
	}
}
