// Stand-in for the app's server, http://www.kinodata.example/programkin/show.php: it answers the page's nine
// query forms from data.xml, on 127.0.0.1 only. The app reaches it through http_proxy.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace kinodata
{
	public static class Server
	{
		const double NearKm = 70;

		/// <summary>The server on 127.0.0.1:port; it is run by the caller.</summary>
		public static WebApplication Create(int port)
		{
			var builder = WebApplication.CreateBuilder();
			builder.WebHost.UseUrls("http://127.0.0.1:" + port);
			var app = builder.Build();
			var data = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "data.xml")).Root;
			app.MapGet("/programkin/show.php", (HttpRequest request) =>
			{
				var rows = Answer(data, request.Query);
				return rows == null ? Results.BadRequest() : Results.Content(new XDocument(new XElement("data", rows)).ToString(), "text/xml; charset=utf-8");
			});
			return app;
		}

		public static void Main(string[] args) => Create(args.Length > 0 ? int.Parse(args[0]) : 5080).Run();

		/// <summary>The rows that answer a query, or null for a query of no known form.</summary>
		static IEnumerable<XElement> Answer(XElement data, IQueryCollection query)
		{
			string Arg(string name) => query[name].ToString();
			bool Asked(string form) => Arg(form) == "ano";
			bool AskedFor(string what) => Asked(what + "DlePolohy") || Asked(what + "DleKraje");

			if (Asked("kraje"))
				return data.Elements("kraj").Select(kraj => Row("item", kraj, "id", "nazev"));

			// The cinemas a query is about, each with its distance text: near the position, or in the region.
			List<(XElement kino, string vzdalenost)> cinemas;
			bool byPosition = query.Keys.Any(key => key.EndsWith("DlePolohy") && Asked(key));
			if (byPosition)
			{
				if (!double.TryParse(Arg("latitude"), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
					|| !double.TryParse(Arg("longitude"), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
					return null;
				cinemas = data.Elements("kino")
					.Select(kino => (kino, km: Distance(latitude, longitude, (double)kino.Attribute("latitude"), (double)kino.Attribute("longitude"))))
					.Where(c => c.km <= NearKm || Asked("kinoDlePolohy"))
					.OrderBy(c => c.km)
					.Select(c => (c.kino, c.km.ToString("0.0", CultureInfo.InvariantCulture) + " km"))
					.ToList();
			}
			else
				cinemas = data.Elements("kino")
					.Where(kino => (string)kino.Attribute("kraj") == Arg("kraj") || Asked("kinoDleKraje"))
					.Select(kino => (kino, ""))
					.ToList();

			var screenings = data.Elements("predstaveni")
				.Where(p => cinemas.Any(c => (string)c.kino.Attribute("id") == (string)p.Attribute("kino")))
				.OrderBy(p => (int)p.Attribute("den")).ThenBy(p => (string)p.Attribute("hraciDoba"));
			bool located = byPosition || Arg("kraj") != "";
			XElement Film(XElement screening) => data.Elements("film").Single(f => (string)f.Attribute("id") == (string)screening.Attribute("film"));

			if (AskedFor("kina") && located)
				return cinemas.Select(c => CinemaRow(c.kino, c.vzdalenost, false));

			if (AskedFor("filmy") && located)
				return screenings.Select(Film).Distinct().Select(film => Row("item", film, "id", "nazev", "img"));

			if (AskedFor("kino") && Arg("kino") != "")
				return cinemas.Where(c => (string)c.kino.Attribute("id") == Arg("kino"))
					.SelectMany(c => screenings.Where(p => (string)p.Attribute("kino") == Arg("kino"))
						.Select(p => new XElement("itemPROGRAM",
							Field("id", p), Field("kraj", c.kino), Field("kino", p), Field("film", p), Field("nazev", Film(p)),
							Field("img", Film(p)), Field("hraciDoba", p), new XElement("dnesZitraPozitri", (string)p.Attribute("den"))))
						.Prepend(CinemaRow(c.kino, c.vzdalenost, true)));

			if (AskedFor("film") && Arg("film") != "" && located)
				return data.Elements("film").Where(f => (string)f.Attribute("id") == Arg("film"))
					.SelectMany(film => screenings.Where(p => (string)p.Attribute("film") == Arg("film"))
						.Select(p => new XElement("itemPROGRAM",
							Field("id", p), Field("nazev", cinemas.Single(c => (string)c.kino.Attribute("id") == (string)p.Attribute("kino")).kino),
							Field("hraciDoba", p), new XElement("dnesZitraPozitri", (string)p.Attribute("den"))))
						.Prepend(Row("item", film, "id", "nazev", "popis", "img", "csfdUri")));

			return null;
		}

		static XElement CinemaRow(XElement kino, string vzdalenost, bool withWww)
		{
			var row = Row("item", kino, "id", "kraj", "nazev", "adresa", "latitude", "longitude");
			row.Add(new XElement("vzdalenost", vzdalenost));
			if (withWww)
				row.Add(Field("www", kino));
			return row;
		}

		static XElement Row(string name, XElement source, params string[] fields) => new XElement(name, fields.Select(f => Field(f, source)));

		static XElement Field(string name, XElement source) => new XElement(name, (string)source.Attribute(name));

		/// <summary>Great-circle distance in km (haversine).</summary>
		static double Distance(double latitude1, double longitude1, double latitude2, double longitude2)
		{
			double Radians(double degrees) => degrees * Math.PI / 180;
			var a = Math.Pow(Math.Sin(Radians(latitude2 - latitude1) / 2), 2)
				+ Math.Cos(Radians(latitude1)) * Math.Cos(Radians(latitude2)) * Math.Pow(Math.Sin(Radians(longitude2 - longitude1) / 2), 2);
			return 2 * 6371 * Math.Asin(Math.Sqrt(a));
		}
	}
}
