// Stand-in for the phone itself (the host): it starts the app, runs its UI thread, relays the typed gestures
// and prints the screen. stubs/PhoneHost and the tests drive the app through it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WindowsPhone
{
	/// <summary>The phone's UI thread, with its clock, and the gestures of the user.</summary>
	public sealed class Phone : SynchronizationContext
	{
		const int QuietMilliseconds = 150;

		readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
		readonly List<DispatcherTimer> timers = new List<DispatcherTimer>();
		readonly TextReader input;
		readonly TextWriter output;
		int pendingOperations;
		TimeSpan clock;
		PhoneApplicationPage page;
		bool closed;

		Phone(TextReader input, TextWriter output)
		{
			this.input = input;
			this.output = output;
		}

		internal static Phone Active { get; private set; }

		/// <summary>
		/// Starts the app of the assembly, as the phone does, and relays the gestures read from input, one a line,
		/// until the back key leaves the app or the input ends. Returns when the app is closed.
		/// </summary>
		public static void Run(Assembly app, TextReader input, TextWriter output)
		{
			var phone = new Phone(input, output);
			ExceptionDispatchInfo crash = null;
			var uiThread = new Thread(() =>
			{
				try { phone.Main(app); }
				catch (Exception e) { crash = ExceptionDispatchInfo.Capture(e); }
			});
			uiThread.Start();
			uiThread.Join();
			crash?.Throw();
		}

		void Main(Assembly app)
		{
			SetSynchronizationContext(this);
			Active = this;
			IsolatedStorageSettings.Load(app.GetName().Name);
			var application = (Application)Activator.CreateInstance(app.GetTypes().Single(t => t.IsSubclassOf(typeof(Application))));
			PhoneApplicationService.Current.RaiseLaunching();
			var manifest = Xaml.Read(app, "Properties/WMAppManifest.xml");
			var startPage = (string)manifest.Descendants("DefaultTask").Single().Attribute("NavigationPage");
			var frame = (PhoneApplicationFrame)application.RootVisual;
			frame.Navigate(new Uri("/" + startPage, UriKind.Relative));
			page = (PhoneApplicationPage)frame.Content;
			page.RaiseLoaded();
			RunUntilIdle();
			string line;
			while (!closed && (line = input.ReadLine()) != null)
			{
				Do(line.Trim());
				RunUntilIdle();
			}
			IsolatedStorageSettings.ApplicationSettings.Save();
			Print("(the app is closed)");
		}

		void Do(string line)
		{
			var words = line.Split(' ', 2);
			var argument = words.Length > 1 ? words[1].Trim().Trim('"') : "";
			var lastSpace = Math.Max(argument.LastIndexOf(' '), 0);
			var name = argument.Substring(0, lastSpace);
			var number = int.TryParse(argument.Substring(lastSpace), out var n) ? n - 1 : -1;
			switch (words[0])
			{
				case "show":
					Show(page);
					break;
				case "tap":
				case "check":
					if (Find(argument) is UIElement target)
						Tap(target);
					break;
				case "item":
					if (Find(name) is ItemsControl list && number >= 0 && number < list.Items.Count)
						Tap(Descendants(list.ItemTemplate.Create(list.Items[number], list)).OfType<ButtonBase>().First());
					break;
				case "pick":
					if (Find(name) is ListPicker picker && number >= 0 && number < picker.Items.Count)
					{
						Tap(picker);
						picker.SelectedIndex = number;
					}
					break;
				case "swipe":
					Descendants(page).OfType<Pivot>().First().RaiseManipulationStarted();
					break;
				case "back":
					var back = new CancelEventArgs();
					page.RaiseBackKeyPress(back);
					closed = !back.Cancel;
					break;
				case "wait":
					Wait(TimeSpan.FromSeconds(double.Parse(argument, CultureInfo.InvariantCulture)));
					break;
				case "":
					break;
				default:
					Print("(no such gesture: " + line + ")");
					break;
			}
		}

		/// <summary>A tap: Click for buttons, then Tap on the element and on each of its ancestors.</summary>
		static void Tap(UIElement target)
		{
			(target as ButtonBase)?.OnClick();
			for (var element = target; element != null; element = element.Parent)
				element.RaiseTap();
		}

		/// <summary>An element on the screen by its x:Name, or by what the user sees: a button's content, an image's source.</summary>
		UIElement Find(string target)
		{
			var found = Descendants(page).FirstOrDefault(e => IsShown(e) && ((e as FrameworkElement)?.Name == target
				|| (e as ContentControl)?.Content as string == target || (e as Image)?.Source?.ToString() == target));
			if (found == null)
				Print("(nothing on the screen is " + target + ")");
			return found;
		}

		static bool IsShown(UIElement element)
		{
			for (; element != null; element = element.Parent)
				if (element.Visibility != Visibility.Visible)
					return false;
			return true;
		}

		static IEnumerable<UIElement> Descendants(UIElement element) =>
			new[] { element }.Concat(element.Children.SelectMany(Descendants));

		/// <summary>Prints what is visible: each pivot item under its header, then any open overlay.</summary>
		void Show(UIElement element)
		{
			if (element.Visibility != Visibility.Visible)
				return;
			switch (element)
			{
				case PivotItem item:
					Print("== " + item.Header + " ==");
					break;
				case Border overlay when overlay.Name != null:
					Print("== " + overlay.Name + " ==");
					break;
				case TextBlock _:
				case Image _:
					foreach (var text in Texts(element))
						Print(text);
					return;
				case CheckBox box:
					Print((box.IsChecked == true ? "[x] " : "[ ] ") + box.Content);
					return;
				case ButtonBase button when button.Content is string:
					Print("[" + button.Content + "]");
					return;
				case PerformanceProgressBar bar:
					if (bar.IsIndeterminate)
						Print("(loading)");
					return;
				case ItemsControl list:
					if (list is ListPicker picker && picker.Header != null)
						Print(picker.Header + ":");
					for (var i = 0; i < list.Items.Count; i++)
						Print((list is ListPicker chosen && chosen.SelectedIndex == i ? " > " : "   ") + (i + 1) + ". "
							+ string.Join(" | ", Texts(list.ItemTemplate.Create(list.Items[i], list))));
					return;
			}
			foreach (var child in element.Children)
				Show(child);
		}

		static IEnumerable<string> Texts(UIElement element) =>
			Descendants(element).Select(e => e is Image image && image.Source != null ? "(image " + image.Source + ")" : (e as TextBlock)?.Text)
				.Where(t => !string.IsNullOrEmpty(t));

		/// <summary>Lets time pass on the phone's clock: each timer ticks when it is due.</summary>
		void Wait(TimeSpan time)
		{
			var end = clock + time;
			DispatcherTimer due;
			while ((due = timers.OrderBy(t => t.Due).FirstOrDefault(t => t.Due <= end)) != null)
			{
				clock = due.Due;
				due.Due += due.Interval;
				due.RaiseTick();
				RunUntilIdle();
			}
			clock = end;
		}

		internal void StartTimer(DispatcherTimer timer)
		{
			timer.Due = clock + timer.Interval;
			if (!timers.Contains(timer))
				timers.Add(timer);
		}

		internal void StopTimer(DispatcherTimer timer) => timers.Remove(timer);

		/// <summary>Runs what reaches the UI thread until no download or worker is pending and nothing came for a moment.</summary>
		void RunUntilIdle()
		{
			var quiet = Stopwatch.StartNew();
			while (Volatile.Read(ref pendingOperations) > 0 || quiet.ElapsedMilliseconds < QuietMilliseconds)
				if (queue.TryTake(out var work, 20))
				{
					work.Item1(work.Item2);
					quiet.Restart();
				}
		}

		public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

		public override void OperationStarted() => Interlocked.Increment(ref pendingOperations);

		public override void OperationCompleted() => Interlocked.Decrement(ref pendingOperations);

		public override SynchronizationContext CreateCopy() => this;

		internal void Print(string line)
		{
			lock (output)
			{
				output.WriteLine(line);
				output.Flush();
			}
		}

		internal string ReadLine() => input.ReadLine();

		/// <summary>A launcher: prints what the phone would open, with each of its fields.</summary>
		internal void Open(object task) =>
			Print(task.GetType().Name + ": " + string.Join(", ", task.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(task))));
	}
}
