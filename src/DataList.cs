/*
 * Defines plain record classes, each paired with an ObservableCollection subclass that holds it,
 * so a bound list reports items being added, removed or reset. Every field is a string
 * auto-property with no checks or conversion, so numbers, coordinates and links stay text and any
 * parsing falls to the code that reads them.
 */
using System.Collections.ObjectModel;

namespace programKin
{
	/// <summary>
	/// Adds no members; the subclass only gives the generic collection a non-generic name.
	/// </summary>
	public class DataListKraje : ObservableCollection<DataNodeKraje> { }

	public class DataNodeKraje
	{
		public string id { get; set; }
		public string nazev { get; set; }
	}

	public class DataListKina : ObservableCollection<DataNodeKina> { }

	public class DataNodeKina
	{
		public string id { get; set; }
		public string kraj { get; set; }
		public string nazev { get; set; }
		public string adresa { get; set; }
		/// <summary>
		/// Coordinates stay text here, so a null or malformed value only shows up when a caller
		/// parses it.
		/// </summary>
		public string latitude { get; set; }
		public string longitude { get; set; }
		public string vzdalenost { get; set; }
		public string www { get; set; }
	}

	public class DataListFilmy : ObservableCollection<DataNodeFilmy> { }

	public class DataNodeFilmy
	{
		public string id { get; set; }
		public string nazev { get; set; }
		public string img { get; set; }
	}

	public class DataListProgramDny : ObservableCollection<DataNodeProgramDny> { }

	public class DataNodeProgramDny
	{
		public string id { get; set; }
		public string nazev { get; set; }
	}

	public class DataListDetailKinaProgram : ObservableCollection<DataNodeDetailKinaProgram> { }

	/// <summary>
	/// Each entry carries kraj, kino and film as separate strings beside its own id, so it needs no
	/// reference to a parent object.
	/// </summary>
	public class DataNodeDetailKinaProgram
	{
		public string id { get; set; }
		public string kraj { get; set; }
		public string kino { get; set; }
		public string film { get; set; }
		public string nazev { get; set; }
		public string img { get; set; }
		public string hraciDoba { get; set; }
		public string dnesZitraPozitri { get; set; }
	}

	public class DataListDetailFilmu : ObservableCollection<DataNodeDetailFilmu> { }

	public class DataNodeDetailFilmu
	{
		public string id { get; set; }
		public string nazev { get; set; }
		public string popis { get; set; }
		public string img { get; set; }
		public string csfdUri { get; set; }
	}

	public class DataListDetailFilmuProgram : ObservableCollection<DataNodeDetailFilmuProgram> { }

	public class DataNodeDetailFilmuProgram
	{
		public string id { get; set; }
		public string nazev { get; set; }
		public string hraciDoba { get; set; }
		public string dnesZitraPozitri { get; set; }
	}
}
