/*
 * Runs the App end to end: each test sets GPS_POSITION, starts a kinodata Server on a loopback
 * port reached through http_proxy, feeds Phone.Run a newline-joined script of gestures and asserts
 * on the text the phone printed. Start returns that whole transcript. Screens cuts the transcript
 * at each "== kina ==" header, Overlay keeps the tail from the last "== Detail" header, and Lines
 * and ScreeningRows split screens into trimmed rows. Settings live in a temporary directory named
 * by ISOLATED_STORAGE_DIR, so several Start calls in one test share saved state while other tests
 * start empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using kinodata;
using WindowsPhone;
using Xunit;

// The tests share the application, its settings and the environment: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace programKin.Tests
{
	/// <summary>
	/// Each test starts the real App on the phone stand-in, as stubs/PhoneHost does, with the server stand-in on a
	/// loopback port behind http_proxy, types the gestures a user would and reads what the phone shows.
	/// </summary>
	public class Jobs : IDisposable
	{
		/// <summary>
		/// Positions in "latitude,longitude" form, handed to the app through GPS_POSITION.
		/// </summary>
		const string Praha = "50.0875,14.4213";
		const string Brno = "49.1950,16.6070";
		/// <summary>
		/// Static field initializers run before the static constructor, so the port is already
		/// chosen when http_proxy is built from it.
		/// </summary>
		static readonly int Port = FreePort();
		/// <summary>
		/// A fresh Guid per test instance gives each test its own settings directory.
		/// </summary>
		readonly string settings = Path.Combine(Path.GetTempPath(), "programKin-" + Guid.NewGuid());

		static Jobs()
		{
			// Set once for the process, so every Server.Create in every test must listen on this
			// same Port.
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
		}

		public Jobs()
		{
			// Every Start within one test sees this directory, which is how a second Start finds
			// what an earlier one saved.
			Environment.SetEnvironmentVariable("ISOLATED_STORAGE_DIR", settings);
		}

		public void Dispose()
		{
			// The app may never have written any settings, so the directory might not exist.
			if (Directory.Exists(settings))
				Directory.Delete(settings, true);
		}

		[Fact]
		public void StartsWithTheCinemasAndFilmsNearMyPosition()
		{
			var screen = Start(Praha, "show");
			Assert.Contains("> 1. Moje poloha +- 70 Km", Lines(screen));
			Assert.Contains("1. Kino Hvězda | Vodičkova 12, Praha 1 | 0.9 km", Lines(screen));
			Assert.Contains("3. Kino Sokol | Náměstí Starosty Pavla 5, Kladno | 23.6 km", Lines(screen));
			Assert.DoesNotContain("Kino Art", screen);
			Assert.Contains("3. (image http://www.kinodata.example/img/vlak.jpg) | Noční vlak", Lines(screen));
			Assert.DoesNotContain("Poslední zvonění", screen);
		}

		[Fact]
		public void WithoutAFixTheLastSavedPositionIsUsedAfterSixSeconds()
		{
			// This run only leaves Praha behind as the last saved position.
			Start(Praha);
			// With no fix the first screen has no cinemas yet, and after six seconds the saved
			// position is used.
			var screens = Screens(Start(null, "show", "wait 6", "show"));
			Assert.DoesNotContain("Kino Hvězda", screens[0]);
			Assert.Contains("1. Kino Hvězda | Vodičkova 12, Praha 1 | 0.9 km", Lines(screens[1]));
			Assert.Contains("* Protože program nebyl schopen najít vaši polohu", screens[1]);
		}

		[Fact]
		public void TheSavedRegionIsListedAndRestored()
		{
			var saved = Start(Praha, "pick listPickerKraje 4", "tap Uložit", "show");
			Assert.Contains("MessageBox: Uloženo", Lines(saved));
			Assert.Contains("1. Kino Art | Cihlářská 19, Brno", Lines(saved));
			Assert.DoesNotContain("Kino Hvězda", saved);
			var restarted = Start(Praha, "show");
			Assert.Contains("> 4. Jihomoravský kraj", Lines(restarted));
			Assert.Contains("1. Kino Art | Cihlářská 19, Brno", Lines(restarted));
		}

		[Fact]
		public void WithGpsOffTheNextStartAsksAndCancelUsesTheSavedPosition()
		{
			// Unchecking GPS and saving makes the next start ask before using the GPS.
			Start(Praha, "check checkBoxGPS", "tap Uložit");
			// "cancel" answers the GPS question, so the saved Praha position is used instead of
			// Brno.
			var refused = Start(Brno, "cancel", "show");
			Assert.Contains("MessageBox: Povolit použití GPS: Aplikace potřebuje načítat data z GPS, povolit?", Lines(refused));
			Assert.Contains("[ ] Použít GPS", Lines(refused));
			Assert.Contains("1. Kino Hvězda | Vodičkova 12, Praha 1 | 0.9 km", Lines(refused));
			var allowed = Start(Brno, "ok", "show");
			Assert.Contains("[x] Použít GPS", Lines(allowed));
			Assert.Contains("1. Kino Art | Cihlářská 19, Brno | 0.0 km", Lines(allowed));
		}

		[Fact]
		public void CinemaDetailShowsTodaysScreeningsAndOpensItsWebsite()
		{
			var output = Start(Praha, "item KinaListBox 1", "show", "tap www");
			var detail = Overlay(output);
			Assert.Contains("1. Kino Hvězda | Vodičkova 12, Praha 1 | 0.9 km", Lines(detail));
			// The day list is expected as the third to fifth rows of the overlay, with today
			// selected.
			Assert.Equal(new[] { "> 1. dnes", "2. zítra", "3. pozítří" }, Lines(detail).Skip(2).Take(3));
			Assert.Contains("1. Léto na řece | 17:30", Lines(detail));
			Assert.Contains("WebBrowserTask: URL=http://www.kino-hvezda.example", Lines(output));
		}

		[Fact]
		public void FilmDetailShowsTheFilmAndItsScreeningsAndSearchesIt()
		{
			var output = Start(Praha, "item VsechnyFilmyListBox 1", "show", "tap ČSFD");
			var detail = Overlay(output);
			Assert.Contains("1. (image http://www.kinodata.example/img/leto.jpg) | Léto na řece | Tři kamarádi sjíždějí řeku a hledají ztracený čas.", Lines(detail));
			Assert.Contains("1. Kino Hvězda | 17:30", Lines(detail));
			Assert.Contains("WebBrowserTask: URL=http://www.csfd.cz/hledat/?q=L%C3%A9to+na+%C5%99ece", Lines(output));
		}

		[Fact]
		public void OverlaysCloseAndBackWithNoneOpenLeavesTheApp()
		{
			var output = Start(Praha, "item KinaListBox 1", "tap zavřít", "show", "item VsechnyFilmyListBox 1", "tap GridBG", "show",
				"item KinaListBox 2", "back", "show", "back", "show");
			var screens = Screens(output);
			// Four "show" gestures are given, but the last comes after the app has closed and
			// prints no screen.
			Assert.Equal(3, screens.Length);
			Assert.All(screens, screen => Assert.DoesNotContain("== Detail", screen));
			Assert.Equal("(the app is closed)", Lines(output.Trim()).Last());
		}

		[Fact]
		public void AboutOpensTheMailTheStoreAndThePartners()
		{
			var output = Start(Praha, "tap kontakt", "tap další aplikace autora", "tap /Images/partner1.png", "tap /Images/partner2.png");
			Assert.Equal(new[]
			{
				"EmailComposeTask: To=jan.novak@mail.example, Subject=Program Kin - kontakt, Body=",
				"MarketplaceSearchTask: SearchTerms=Jan Novak",
				"WebBrowserTask: URL=http://www.partner-one.example",
				"WebBrowserTask: URL=http://www.partner-two.example",
			}, Lines(output).Where(line => line.Contains("Task: ")));
		}

		[Fact]
		public void EveryEleventhGestureOfTheTrialAsksToBuy()
		{
			// Ten gestures that count toward the trial prompt.
			var ten = Enumerable.Repeat("tap LayoutRoot", 5).Concat(Enumerable.Repeat("swipe", 5));
			// After ten gestures, "show" prints a screen, and the eleventh gesture, a swipe,
			// brings the prompt that "ok" answers. Ten more gestures follow, and the next swipe
			// brings a second prompt that "cancel" answers.
			var output = Start(Praha, ten.Append("show").Append("swipe").Append("ok").Concat(ten).Append("swipe").Append("cancel").ToArray());
			// The first prompt must come after the screen printed once the first ten gestures were
			// done.
			Assert.True(output.IndexOf("Trial verze") > output.IndexOf("== kina =="));
			Assert.Equal(2, Regex.Matches(output, "MessageBox: Trial verze: Prosím podpořte vývoj").Count);
			// Only the "ok" answer opens the store, so the task appears once.
			Assert.Single(Lines(output), "MarketplaceDetailTask: ContentType=Applications");
		}

		[Fact]
		public void ErrorsShowTheirRows()
		{
			// No GPS and no saved position, so after the six-second wait the position error is
			// shown.
			var noPosition = Start(null, "wait 6", "tap Uložit", "show");
			Assert.Contains("1. Nelze získat souřadnice vaší polohy. Zkuste to později, anebo vyberte oblast ručně.", Lines(noPosition));
			Assert.Contains("1. Nelze získat souřadnice", Lines(noPosition));

			// The saved latitude is not a number, so loading from the saved position fails with
			// the generic error.
			File.WriteAllText(Path.Combine(settings, "ApplicationSettings.json"), "{\"lastLatitude\":\"sever\",\"lastLongitude\":\"14.4213\"}");
			var brokenAnswer = Start(null, "wait 6", "show");
			Assert.Contains("1. Při načítání dat se vyskytla neočekávaná chyba.", Lines(brokenAnswer));

			// No server is started, so nothing listens on the proxy port.
			var unreachable = Start(Praha, false, "show");
			Assert.Contains("1. Nelze se spojit se serverem. Jste připojeni k internetu?", Lines(unreachable));
			Assert.Contains("1. Nelze se spojit se serverem", Lines(unreachable));
		}

		[Fact]
		public void DayListsOfBothDetailsHoldTheirDayAndDropOtherCodes()
		{
			// One screen per day: the first "show" gives day 1, then the picker chooses days 2 and
			// 3.
			var cinema = ScreeningRows(Screens(Start(Praha, "item KinaListBox 1", "show",
				"pick listPickerDetailKinaProgramDny 2", "show", "pick listPickerDetailKinaProgramDny 3", "show")));
			Assert.Equal(new[] { "1. Léto na řece | 17:30", "2. Noční vlak | 20:00" }, cinema[0]);
			Assert.Equal(new[] { "1. Léto na řece | 18:00" }, cinema[1]);
			Assert.Equal(new[] { "1. Zahrada | 19:00" }, cinema[2]);

			var film = ScreeningRows(Screens(Start(Praha, "item VsechnyFilmyListBox 3", "show",
				"pick listPickerDetailFilmuProgramDny 2", "show", "pick listPickerDetailFilmuProgramDny 3", "show")));
			Assert.Equal(new[] { "1. Kino Sokol | 19:30", "2. Kino Hvězda | 20:00" }, film[0]);
			Assert.Equal(new[] { "1. Kino Oko | 21:00" }, film[1]);
			Assert.Equal(new[] { "1. Kino Sokol | 20:30" }, film[2]);
		}

		[Fact]
		public void DetailsAskForMyPositionOrForTheRegion()
		{
			// Without a saved region the details use the position and show distances.
			var near = Screens(Start(Praha, "item KinaListBox 1", "show", "tap zavřít", "item VsechnyFilmyListBox 3", "show"));
			Assert.Contains("1. Kino Hvězda | Vodičkova 12, Praha 1 | 0.9 km", Lines(Overlay(near[0])));
			Assert.Equal(new[] { "1. Kino Sokol | 19:30", "2. Kino Hvězda | 20:00" }, ScreeningRows(near)[1]);

			// Saving region 3 makes the details follow that region instead of the position.
			var region = Screens(Start(Praha, "pick listPickerKraje 3", "tap Uložit", "item KinaListBox 1", "show", "tap zavřít",
				"item VsechnyFilmyListBox 1", "show"));
			Assert.Contains("1. Kino Sokol | Náměstí Starosty Pavla 5, Kladno", Lines(Overlay(region[0])));
			Assert.Equal(new[] { "1. Kino Sokol | 19:30" }, ScreeningRows(region)[1]);
		}

		[Fact]
		public void FilmOpenedFromTheCinemaClosesBeforeTheCinema()
		{
			// Opening a film from the cinema's today list stacks its overlay on the cinema's, so
			// "back" closes the film first and "tap GridBG" then the cinema.
			var screens = Screens(Start(Praha, "item KinaListBox 1", "item DetailKinaProgramDNESListBox 2", "show", "back", "show", "tap GridBG", "show"));
			Assert.Contains("== DetailKinaGrid ==", screens[0]);
			Assert.Contains("| Noční vlak | Detektivka odehrávající se během jediné noci v lůžkovém voze.", Overlay(screens[0]));
			Assert.Contains("== DetailKinaGrid ==", screens[1]);
			Assert.DoesNotContain("== DetailFilmuGrid ==", screens[1]);
			Assert.DoesNotContain("== Detail", screens[2]);
		}

		/// <summary>Starts the app (and the server), types the gestures and returns what the phone printed.</summary>
		static string Start(string gps, bool server, params string[] gestures)
		{
			// A null gps removes the variable, which the tests use for "no fix".
			Environment.SetEnvironmentVariable("GPS_POSITION", gps);
			var screen = new StringWriter();
			// With server false, kinodata is null: the using block accepts that and the ?. calls
			// are skipped.
			using (var kinodata = server ? Server.Create(Port) : null)
			{
				kinodata?.StartAsync().Wait();
				Phone.Run(typeof(App).Assembly, new StringReader(string.Join("\n", gestures)), screen);
				// The server is stopped only after Phone.Run has returned.
				kinodata?.StopAsync().Wait();
			}
			return screen.ToString();
		}

		/// <summary>
		/// The usual form, with the server running.
		/// </summary>
		static string Start(string gps, params string[] gestures) => Start(gps, true, gestures);

		/// <summary>What each "show" printed, in order.</summary>
		static string[] Screens(string output) => output.Split("== kina ==").Skip(1).ToArray();

		/// <summary>The open overlays of the last screen.</summary>
		static string Overlay(string output) => output.Substring(output.LastIndexOf("== Detail"));

		/// <summary>
		/// Trim also strips a trailing '\r' and the indentation, so the asserts compare bare row
		/// text.
		/// </summary>
		static string[] Lines(string text) => text.Split('\n').Select(line => line.Trim()).ToArray();

		/// <summary>The rows of screenings (name | time) of each screen.</summary>
		static string[][] ScreeningRows(string[] screens) =>
			screens.Select(screen => Lines(screen).Where(line => Regex.IsMatch(line, @"^\d+\. .+ \| \d\d:\d\d$")).ToArray()).ToArray();

		static int FreePort()
		{
			// Port 0 lets the system pick a free loopback port, which is read back and released
			// for the server to take.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
