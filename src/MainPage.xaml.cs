/*
 * Shows cinemas and films for either the phone's position or a chosen region, using XML lists
 * fetched from a server, and opens detail overlays with a three-day program. On first load the
 * page seeds default settings, requests the region list and starts the location watcher. A timer
 * falls back to the last stored position if no fix arrives in time. The region handler and the
 * position handlers each call inicialniNacteni, which loads cinemas only once both regions and
 * coordinates exist. The cinema download then starts the film download. Program rows are split by
 * a day code into today, tomorrow and day-after lists, and GridBG_Tap closes the overlays layer by
 * layer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Device.Location;
using System.Net;
using System.Xml.Linq;
using System.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Input;
using Microsoft.Phone.Tasks;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;


namespace programKin
{
    public partial class MainPage : PhoneApplicationPage
    {


        /// <summary>
        /// Counts taps since the last purchase prompt; it is reset to 0 only when the prompt
        /// appears.
        /// </summary>
        int pocetKliku;
        /// <summary>
        /// In trial mode the prompt appears on the 11th tap, because the check is "more than 10".
        /// For example, taps 1 to 10 do nothing, tap 11 shows the prompt and resets the counter,
        /// and the next prompt comes 11 taps later.
        /// </summary>
        private void PhoneApplicationPage_Tap(object sender, GestureEventArgs e)
        {
            pocetKliku++;
            if ((pocetKliku > 10) && App.IsTrial) //uživa přě 10 tapů
            {
                pocetKliku = 0;
                MessageBoxResult result = MessageBox.Show("Prosím podpořte vývoj a vývojáře této aplikace a kupte si plnou verzi.", "Trial verze", MessageBoxButton.OKCancel);

                // OK opens the store's application detail page; Cancel only leaves the counter
                // reset.
                if (result == MessageBoxResult.OK)
                {
                    var task = new MarketplaceDetailTask()
                    {
                        ContentType = MarketplaceContentType.Applications
                    };

                    task.Show();
                }
            }
        }

        /// <summary>
        /// Pivot swipes count toward the trial prompt as well; the null arguments are fine because
        /// the tap handler never reads them.
        /// </summary>
        private void Pivot_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            PhoneApplicationPage_Tap(this, null);
        }

        /// <summary>
        /// These collections are created once and reused: each load handler clears and refills the
        /// same instance, then binds it again to its list box or picker.
        /// </summary>
        private DataListKina ListOfDataKina = new DataListKina();
        private DataListKraje ListOfDataKraje = new DataListKraje();
        private DataListFilmy ListOfDataFilmy = new DataListFilmy();
        /// <summary>
        /// Reuses the cinema list type to hold the single cinema shown in the detail overlay;
        /// buttonDetailKinaWWW_Click reads its entry at index 0.
        /// </summary>
        private DataListKina ListOfDataDetailKina = new DataListKina();
        private DataListDetailFilmu ListOfDataDetailFilmu = new DataListDetailFilmu();
        private DataListProgramDny ListOfDataProgramDny = new DataListProgramDny();
        /// <summary>
        /// Per-day program rows for the cinema detail, filled by the dnesZitraPozitri codes "0",
        /// "1" and "2".
        /// </summary>
        private DataListDetailKinaProgram ListOfDataDetailKinaProgramDNES = new DataListDetailKinaProgram(); 
        private DataListDetailKinaProgram ListOfDataDetailKinaProgramZITRA = new DataListDetailKinaProgram(); 
        private DataListDetailKinaProgram ListOfDataDetailKinaProgramPOZITRI = new DataListDetailKinaProgram();

        /// <summary>
        /// Per-day program rows for the film detail, split by the same day codes as the cinema
        /// lists.
        /// </summary>
        private DataListDetailFilmuProgram ListOfDataDetailFilmuProgramDNES = new DataListDetailFilmuProgram();
        private DataListDetailFilmuProgram ListOfDataDetailFilmuProgramZITRA = new DataListDetailFilmuProgram();
        private DataListDetailFilmuProgram ListOfDataDetailFilmuProgramPOZITRI = new DataListDetailFilmuProgram(); 


        //--------------------

        string currentLatitude = "";
        /// <summary>
        /// Coordinates are kept as strings with a dot decimal separator and pasted straight into
        /// query strings; an empty string means no position is known yet.
        /// </summary>
        string currentLongitude = "";


        /// <summary>
        /// Keys used on this page: lastLatitude and lastLongitude ("nic" until a real fix is
        /// stored), lastOblast (the region picker index as text) and gpsPovoleno ("ano" or "ne").
        /// </summary>
        IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;

        /// <summary>
        /// Created once in the Loaded handler; each position report stops it, and
        /// buttonZmenOblast_Click can start or stop it again.
        /// </summary>
        GeoCoordinateWatcher watcher;

        /// <summary>
        /// Makes the Loaded setup run only once per page instance, since Loaded may fire more than
        /// once.
        /// </summary>
        bool spusteno;
        /// <summary>
        /// Set only after the region picker has been filled, because buttonZmenOblast_Click reads
        /// the picker's SelectedItem.
        /// </summary>
        bool krajeNacteny;
        /// <summary>
        /// Becomes true on the first position report or when the timer uses the stored position;
        /// the timer falls back only while it is false.
        /// </summary>
        bool gpsReady;

        /// <summary>
        /// One-shot fallback timer: its tick handler stops it whether or not it used the stored
        /// position.
        /// </summary>
        DispatcherTimer TimerSlowGPS;

        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the startup sequence: fallback timer, default settings, the region request, then
        /// location according to the stored GPS preference.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {

           if (!spusteno)
           {
              
               //čekej 6 vteřin na GPS
               TimerSlowGPS = new DispatcherTimer();
               // 6000 milliseconds, so the fallback is checked 6 seconds after the page loads.
               TimerSlowGPS.Interval = new TimeSpan(0, 0, 0, 0, 6000);
               TimerSlowGPS.Tick += new EventHandler(OnTimerSlowGPS);
               TimerSlowGPS.Start();

               //--------------------------------------

               string lastLatitude, lastLongitude , lastOblast;
               // The settings indexer throws for a missing key, so a failed read is treated as
               // empty and the key is then seeded with a default.
               try
               {
                   lastLatitude = (string)appSettings["lastLatitude"];
               }
               catch (Exception)
               {
                   lastLatitude = "";
               }
               if (lastLatitude == "")
               {
                   // "nic" tells OnTimerSlowGPS that no position has ever been stored, so a first
                   // run without a fix does not send a bogus position.
                   appSettings.Add("lastLatitude", "nic");
               }
               try
               {
                   lastLongitude = (string)appSettings["lastLongitude"];
               }
               catch (Exception)
               {
                   lastLongitude = "";
               }
               if (lastLongitude == "")
               {
                   appSettings.Add("lastLongitude", "nic");
               }
               try
               {
                   lastOblast = (string)appSettings["lastOblast"];
               }
               catch (Exception)
               {
                   lastOblast = "";
               }
               if (lastOblast == "")
               {
                   // Index 0 is the "my location" entry that the region handler always inserts
                   // first.
                   appSettings.Add("lastOblast", "0");
               }
               //------------ nacti kraje 

                try
                {
                    WebClient wcKraje = new WebClient();
                    // Only the region list is requested here; its completion handler fills the
                    // picker and may start the cinema load. This catch only sees errors raised
                    // while the request is set up; failed downloads surface in the handler.
                    wcKraje.DownloadStringAsync(new Uri("http://www.kinodata.example/programkin/show.php?kraje=ano"));
                    wcKraje.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wcKraje_DownloadStringCompleted);
                }
                catch
                {
                    MessageBox.Show("Nelze se spojit se serverem. Jste připojeni k internetu?");
                }

               //---------------------------------
                
               System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");

               //--nacti polohu

                watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default);
                // A threshold of 0 metres reports every position change, but
                // watcher_PositionChanged stops the watcher after the first report, so one fix is
                // used per start.
                watcher.MovementThreshold = 0;
                watcher.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(watcher_PositionChanged);

                // GPS povoleno?
                string gpsPovoleno;
                // A missing preference defaults to "ano", so GPS is used on a first run without
                // asking.
                try
                {
                    gpsPovoleno = (string)appSettings["gpsPovoleno"];
                }
                catch (Exception)
                {
                    gpsPovoleno = ""; 
                }
                
                if (gpsPovoleno == "")
                {
                    appSettings.Add("gpsPovoleno", "ano");
                }
                // Only an explicit "ne" leads to the question; any other stored value starts
                // location right away.
                if ((string)appSettings["gpsPovoleno"] == "ne")
                {
                    MessageBoxResult result = MessageBox.Show("Aplikace potřebuje načítat data z GPS, povolit?", "Povolit použití GPS", MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        appSettings["gpsPovoleno"] = "ano";
                        checkBoxGPS.IsChecked = true;
                        

                        // TryStart waits up to 8 seconds, so it is started through a separate
                        // thread and a BackgroundWorker to keep it off the UI thread.
                        Thread oThreadGPS = new Thread(new ThreadStart(startLocServInBackground));
                        oThreadGPS.Start(); 

                    }
                    else
                    {
                        checkBoxGPS.IsChecked = false;
                        gpsReady = false;
                        // Runs the fallback at once instead of waiting for the timer. If the
                        // stored coordinates are still "nic", no cinemas load until the user taps
                        // the region button.
                        OnTimerSlowGPS(this, null); //načti natvrdo jinak
                        
                    }
                }
                else
                {
                   

                    Thread oThreadGPS = new Thread(new ThreadStart(startLocServInBackground));
                    oThreadGPS.Start();

                    checkBoxGPS.IsChecked = true;
                    


                }
            }
            // Set after the guarded block so that later Loaded events skip all of the setup.
            spusteno = true;
        }



        /// <summary>
        /// Called by the timer, or directly when GPS is refused. It uses the last stored position
        /// only if no fix has arrived and both stored coordinates are real values; for example,
        /// with gpsReady false and lastLatitude "50.08", the stored pair is copied into
        /// currentLatitude and currentLongitude and loading starts.
        /// </summary>
        private void OnTimerSlowGPS(object sender, EventArgs e)
        {
          
            //když GPS nenalezena včas, tak dej poslední nastavení

            if ((!gpsReady) && ((string)appSettings["lastLatitude"] != "nic") && ((string)appSettings["lastLongitude"] != "nic"))
            {

                // Shows a note telling the user that an earlier, possibly inaccurate position is
                // being used.
                textBlockNoSignal.Text = "* Protože program nebyl schopen najít vaši polohu více než 4 vteřiny, použil předchozí úspěšně načtenou polohu, která může být nepřesná.";

                gpsReady = true;

                currentLatitude = (string)appSettings["lastLatitude"];
                currentLongitude = (string)appSettings["lastLongitude"];
                inicialniNacteni();

                
                }

            // Stopping here makes the timer fire at most once, even when the fallback condition
            // was false.
            TimerSlowGPS.Stop();
        }

        /// <summary>
        /// Starts the watcher from a BackgroundWorker; TryStart's first argument suppresses the
        /// permission prompt, and its result is not checked. Position data arrives later through
        /// watcher_PositionChanged.
        /// </summary>
        private void startLocServInBackground()
        {

            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += delegate(object s, DoWorkEventArgs args)
            {
                

                watcher.TryStart(true, TimeSpan.FromMilliseconds(8000));
             


            };

            // The completion handler is empty, so nothing reacts when TryStart finishes or times
            // out.
            backgroundWorker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs args)
            {


            };

            backgroundWorker.RunWorkerAsync();



        }




        /// <summary>
        /// Handles a position report: it stores the coordinates as the fallback for later runs,
        /// triggers loading and stops the watcher. A report that comes after the timer fallback
        /// still overwrites the coordinates and reloads with the real position.
        /// </summary>
        private void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {

            gpsReady = true;

            // ToString follows the current culture, so any comma decimal separator is turned into
            // a dot for the query string; for example, "50,0875" becomes "50.0875".
            currentLatitude = (e.Position.Location.Latitude.ToString()).Replace(",", ".");
            currentLongitude = (e.Position.Location.Longitude.ToString()).Replace(",", ".");
           
            appSettings["lastLatitude"] = currentLatitude;
            appSettings["lastLongitude"] = currentLongitude;

            // Loads only if the region list is already in place; otherwise the region handler
            // calls inicialniNacteni later.
            inicialniNacteni();

            // Stopping after the first report prevents repeated reloads as the position drifts.
            watcher.Stop();

           

        }




        /// <summary>
        /// Fills the region picker from the server XML and then builds the day list used by both
        /// detail overlays. The day list is built even when the region download fails.
        /// </summary>
        void wcKraje_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {

            listPickerKraje.ItemsSource = null;
            ListOfDataKraje.Clear();
                    
                    // Reading e.Result throws when the download failed, which sends control to the
                    // error branch below.
                    try
                    {
                        DataNodeKraje nodeKraje = new DataNodeKraje();
                        // The synthetic "my location" entry with id "0" always comes first, so
                        // picker index 0 and id "0" both mean location mode throughout the page.
                        nodeKraje.id = "0";
                        nodeKraje.nazev = "Moje poloha +- 70 Km";
                        ListOfDataKraje.Add(nodeKraje);

                        // načíst oblasti
                        XDocument loadedDataKraje = XDocument.Load(new StringReader(e.Result));

                        // Each item's id and name are joined with '~' and split again below; for
                        // example, id "5" and name "X" become "5~X" and then ["5", "X"].
                        var dataFromQueryKraje = from query in loadedDataKraje.Descendants("item")

                                                 select (string)(query.Element("id")) + "~" + (string)(query.Element("nazev"));

                        foreach (string item in dataFromQueryKraje)
                        {
                            string[] itemArr = item.Split('~');

                            nodeKraje = new DataNodeKraje();
                            nodeKraje.id = itemArr[0];
                            nodeKraje.nazev = itemArr[1];
                            ListOfDataKraje.Add(nodeKraje);
                        }

                        
                        listPickerKraje.ItemsSource = ListOfDataKraje;
                        
                        
                        try
                        {
                            // Restores the last chosen region by index, so stored "3" selects the
                            // fourth entry. If conversion or selection throws, for example when
                            // the list has fewer entries, it falls back to index 0.
                            listPickerKraje.SelectedIndex = Convert.ToInt16(appSettings["lastOblast"]);
                        }
                        catch
                        {
                            appSettings["lastOblast"] = "0";
                            listPickerKraje.SelectedIndex = Convert.ToInt16(appSettings["lastOblast"]);
                        }
                   
                        
                        
                        listPickerKraje.UpdateLayout();
                        this.UpdateLayout();
                        // The flag must be set before inicialniNacteni, which would otherwise skip
                        // loading even when coordinates are already known.
                        krajeNacteny = true;

                        inicialniNacteni();


                    }
                    catch (Exception)//selhalo načtení
                    {

                        //--------------
                        ListOfDataKina.Clear();
                        // On failure, the cinema and film lists each show a single id "0" row with
                        // a connection message, and the progress bar stops because no further
                        // download is chained.
                        DataNodeKina nodeKina = new DataNodeKina();
                        nodeKina.id = "0";
                        nodeKina.adresa = "Nelze se spojit se serverem. Jste připojeni k internetu?";
                        ListOfDataKina.Add(nodeKina);

                        KinaListBox.ItemsSource = ListOfDataKina;

                        KinaListBox.UpdateLayout();
                        this.UpdateLayout();
                        KinaListBox.ScrollIntoView(KinaListBox.Items[0]);

                        //--------------------

                        ListOfDataFilmy.Clear();
                        DataNodeFilmy nodeFilmy = new DataNodeFilmy();
                        nodeFilmy.id = "0";
                        nodeFilmy.nazev = "Nelze se spojit se serverem";
                        ListOfDataFilmy.Add(nodeFilmy);

                        VsechnyFilmyListBox.ItemsSource = ListOfDataFilmy;

                        VsechnyFilmyListBox.UpdateLayout();
                        this.UpdateLayout();
                        VsechnyFilmyListBox.ScrollIntoView(VsechnyFilmyListBox.Items[0]);
                        performanceProgressBar.IsIndeterminate = false;

                    }

               //---generace dní
                listPickerDetailKinaProgramDny.ItemsSource = null;
                // Day ids "0", "1" and "2" match the dnesZitraPozitri codes of program rows and
                // are read by both day-picker SelectionChanged handlers.
                ListOfDataProgramDny.Clear();
                DataNodeProgramDny nodeProgramDny = new DataNodeProgramDny();
                nodeProgramDny.id = "0";
                nodeProgramDny.nazev = "dnes";
                ListOfDataProgramDny.Add(nodeProgramDny);

                nodeProgramDny = new DataNodeProgramDny();
                nodeProgramDny.id = "1";
                nodeProgramDny.nazev = "zítra";
                ListOfDataProgramDny.Add(nodeProgramDny);

                nodeProgramDny = new DataNodeProgramDny();
                nodeProgramDny.id = "2";
                nodeProgramDny.nazev = "pozítří";
                ListOfDataProgramDny.Add(nodeProgramDny);


                //detail kina

                listPickerDetailKinaProgramDny.ItemsSource = ListOfDataProgramDny;
                // Both pickers start on today, matching the day list that a freshly loaded detail
                // shows.
                listPickerDetailKinaProgramDny.SelectedIndex = 0;
                listPickerDetailKinaProgramDny.UpdateLayout();

                // detail filmu

                listPickerDetailFilmuProgramDny.ItemsSource = ListOfDataProgramDny;
                listPickerDetailFilmuProgramDny.SelectedIndex = 0;
                listPickerDetailFilmuProgramDny.UpdateLayout();




                // This layout pass runs after both pickers have been given the shared day list.
                this.UpdateLayout();

        }

        /// <summary>
        /// Whichever of the region list or the position arrives second triggers the load. For
        /// example, if regions finish at 1 s and GPS at 3 s, the call at 1 s is skipped because
        /// currentLatitude is empty, and the call at 3 s loads. A later new position loads again.
        /// </summary>
        void inicialniNacteni()
        {
            //když jasně dostal lat + long , došlo k načtení oblastí
            if (krajeNacteny && currentLatitude != "")
            {
                // Null event arguments mark this as a programmatic call, so buttonZmenOblast_Click
                // does not save settings or show its confirmation.
                buttonZmenOblast_Click(this, null);
            }


        }

        /// <summary>
        /// Opens a fixed partner website in the browser through a background worker.
        /// </summary>
        private void Image_Tap(object sender, GestureEventArgs e)
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += delegate(object s, DoWorkEventArgs args)
            {

                WebBrowserTask wbt = new WebBrowserTask();
                wbt.URL = "http://www.partner-one.example";
                wbt.Show();

            };

            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Opens the second fixed partner website in the same way.
        /// </summary>
        private void Image_Tap_1(object sender, GestureEventArgs e)
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += delegate(object s, DoWorkEventArgs args)
            {

                WebBrowserTask wbt = new WebBrowserTask();
                wbt.URL = "http://www.partner-two.example";
                wbt.Show();

            };

            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Opens an email draft to a fixed contact address with a preset subject and an empty body.
        /// </summary>
        private void hyperlinkButton1_Click(object sender, RoutedEventArgs e)
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += delegate(object s, DoWorkEventArgs args)
            {

                EmailComposeTask email = new EmailComposeTask();
                email.To = "jan.novak@mail.example";
                email.Body = "";
                email.Subject = "Program Kin - kontakt";
                email.Show();
            };

            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Opens a store search for the fixed search terms set below.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var task = new MarketplaceSearchTask();

            task.SearchTerms = "Jan Novak";
            task.Show();
        

        }

        #region Kino seznam
        /// <summary>
        /// Reloads cinemas, and after them films, for the selected region. When a user taps it (e
        /// is not null), it first saves the region index and GPS preference. Starting the watcher
        /// here means the next fix calls this method again through inicialniNacteni.
        /// </summary>
        private void buttonZmenOblast_Click(object sender, RoutedEventArgs e)
        {    

            //pokud kliknuto, uloz nastavení
                if (e != null)
                {
                    // Stores the picker index, not the region id, so the Loaded handler can
                    // restore the selection by position.
                    appSettings["lastOblast"] = listPickerKraje.SelectedIndex.ToString();

                    try
                    {
                        if (checkBoxGPS.IsChecked == true)
                        {
                            appSettings["gpsPovoleno"] = "ano";
                            watcher.Start();
                        }
                        else
                        {
                            appSettings["gpsPovoleno"] = "ne";
                            watcher.Stop();
                        }
                        // The confirmation appears only if updating the watcher did not throw; any
                        // exception is swallowed and the load below still runs.
                        MessageBox.Show("Uloženo");

                    }
                    catch
                    {

                    }

                }

            try
            {
                // The progress bar is turned off by the film handler on success, or by the cinema
                // handler if its load fails.
                performanceProgressBar.IsIndeterminate = true;

                var selectedItem = (DataNodeKraje)listPickerKraje.SelectedItem;

                // nacti kina
                WebClient wcKina = new WebClient();
                // The requests are chained: the cinema handler starts the film download, and the
                // film handler turns the progress bar off, or the cinema handler when it fails.
                wcKina.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wcKina_DownloadStringCompleted);

                // Location mode needs coordinates; region mode passes only the region id as kraj.
                if (selectedItem.id == "0")
                {
                    if (currentLatitude != "" && currentLongitude != "")
                    {
                        wcKina.DownloadStringAsync(new Uri("http://www.kinodata.example/programkin/show.php?kinaDlePolohy=ano&longitude=" + currentLongitude + "&latitude=" + currentLatitude));
                    }
                    else
                    {
                        // Without coordinates, both lists are replaced by single explanatory rows
                        // and no request is sent.
                        try
                        {

                            //--------------
                            ListOfDataKina.Clear();
                            DataNodeKina nodeKina = new DataNodeKina();
                            nodeKina.id = "0";
                            nodeKina.adresa = "Nelze získat souřadnice vaší polohy. Zkuste to později, anebo vyberte oblast ručně.";
                            ListOfDataKina.Add(nodeKina);

                            KinaListBox.ItemsSource = ListOfDataKina;

                            KinaListBox.UpdateLayout();
                            this.UpdateLayout();
                            KinaListBox.ScrollIntoView(KinaListBox.Items[0]);

                            //--------------------

                            ListOfDataFilmy.Clear();
                            DataNodeFilmy nodeFilmy = new DataNodeFilmy();
                            nodeFilmy.id = "0";
                            nodeFilmy.nazev = "Nelze získat souřadnice";
                            ListOfDataFilmy.Add(nodeFilmy);

                            VsechnyFilmyListBox.ItemsSource = ListOfDataFilmy;

                            VsechnyFilmyListBox.UpdateLayout();
                            this.UpdateLayout();
                            VsechnyFilmyListBox.ScrollIntoView(VsechnyFilmyListBox.Items[0]);
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    // This outer catch also covers a missing picker selection, which makes
                    // selectedItem null when its id is read.
                    wcKina.DownloadStringAsync(new Uri("http://www.kinodata.example/programkin/show.php?kinaDleKraje=ano&kraj=" + selectedItem.id));
                }

            }
            catch
            {



            }


        }

        /// <summary>
        /// Parses the cinema list, binds it, and chains the film request in the same mode. The film
        /// request is only sent if the cinema parse succeeds.
        /// </summary>
        void wcKina_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {


            KinaListBox.ItemsSource = null;
            ListOfDataKina.Clear();


          
            try
            {
                // načíst místa kde se hraje
                XDocument loadedData = XDocument.Load(new StringReader(e.Result));

                // Seven fields are joined per item and read back by position 0 to 6, so the order
                // of this concatenation and of the assignments below must match.
                var dataFromQuery = from query in loadedData.Descendants("item")

                                    select (string)(query.Element("id")) + "~" + (string)(query.Element("kraj")) + "~" + (string)(query.Element("nazev")) + "~" + (string)(query.Element("adresa")) + "~" + (string)(query.Element("latitude")) + "~" + (string)(query.Element("longitude")) + "~" + (string)(query.Element("vzdalenost"));

                foreach (string item in dataFromQuery)
                {
                    string[] itemArr = item.Split('~');

                    DataNodeKina nodeKina = new DataNodeKina();
                    nodeKina.id = itemArr[0];
                    nodeKina.kraj = itemArr[1];
                    nodeKina.nazev = itemArr[2];
                    nodeKina.adresa = itemArr[3];
                    nodeKina.latitude = itemArr[4];
                    nodeKina.longitude = itemArr[5];
                    nodeKina.vzdalenost = itemArr[6];


                    ListOfDataKina.Add(nodeKina);
                }

                // The picker is read again at completion time, so the film request follows the
                // region selected now, which may differ from when the cinema request was sent.
                DataNodeKraje selectedItem = ((DataNodeKraje)listPickerKraje.SelectedItem);

               //** nacti vsechny filmy a seznam kin dle polohy

                WebClient wcFilmy = new WebClient();

                wcFilmy.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wcFilmy_DownloadStringCompleted);

                // vybrané místo = kde jsem
                if (selectedItem.id == "0")
                {
                    wcFilmy.DownloadStringAsync(new Uri("http://www.kinodata.example/programkin/show.php?filmyDlePolohy=ano&longitude=" + currentLongitude + "&latitude=" + currentLatitude));
                }
                else
                {
                    wcFilmy.DownloadStringAsync(new Uri("http://www.kinodata.example/programkin/show.php?filmyDleKraje=ano&kraj=" + selectedItem.id));
                }


            }
            catch (Exception)//selhalo načtení
            {
                // The error row is added after the list was cleared at the start, so it is the
                // only cinema row shown.
                DataNodeKina nodeKina = new DataNodeKina();
                nodeKina.id = "0";
                nodeKina.adresa = "Při načítání dat se vyskytla neočekávaná chyba.";
                ListOfDataKina.Add(nodeKina);
                performanceProgressBar.IsIndeterminate = false;

            }
            try
            {
                //bind to list
                KinaListBox.ItemsSource = ListOfDataKina;

                KinaListBox.UpdateLayout();
                this.UpdateLayout();
                // ScrollIntoView on Items[0] throws when the list is empty; the catch keeps an
                // empty result from breaking the handler.
                KinaListBox.ScrollIntoView(KinaListBox.Items[0]);     
            }
            catch
            {
            }
        }

        /// <summary>
        /// Parses the film list (id, name, image) and binds it. A failure shows a single error row,
        /// and the progress bar is always switched off at the end.
        /// </summary>
        void wcFilmy_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {


            VsechnyFilmyListBox.ItemsSource = null;
            ListOfDataFilmy.Clear();

            try
            {
                // načíst filmy
                XDocument loadedData = XDocument.Load(new StringReader(e.Result));

                var dataFromQuery = from query in loadedData.Descendants("item")

                                    select (string)(query.Element("id")) + "~" + (string)(query.Element("nazev")) + "~" + (string)(query.Element("img"));

                foreach (string item in dataFromQuery)
                {
                    string[] itemArr = item.Split('~');

                    DataNodeFilmy nodeFilmy = new DataNodeFilmy();
                    nodeFilmy.id = itemArr[0];
                    nodeFilmy.nazev = itemArr[1];
                    nodeFilmy.img = itemArr[2];


                    ListOfDataFilmy.Add(nodeFilmy);
                }


            }
            catch (Exception)//selhalo načtení
            {
                DataNodeFilmy nodeFilmy = new DataNodeFilmy();
                nodeFilmy.id = "0";
                nodeFilmy.nazev = "Chyba :-(";
                ListOfDataFilmy.Add(nodeFilmy);

            }
            try
            {
                //bind to list
                VsechnyFilmyListBox.ItemsSource = ListOfDataFilmy;
                VsechnyFilmyListBox.UpdateLayout();
                this.UpdateLayout();
                VsechnyFilmyListBox.ScrollIntoView(VsechnyFilmyListBox.Items[0]);

            }
            catch
            {
            }
            performanceProgressBar.IsIndeterminate = false;

        }

        #endregion

        #region detail kina
        /// <summary>
        /// Opens the cinema detail overlay at once with a spinning progress bar, then requests
        /// details for the cinema id stored in the pressed button's Tag. Location mode also sends
        /// the coordinates. If the setup throws, the overlay is hidden again.
        /// </summary>
        private void ButtonKino_Click(object sender, RoutedEventArgs e)
        {
            try
            {
               
                Button button = (Button)sender;

                performanceProgressBar2.IsIndeterminate = true;                                        
                GridBG.Visibility = System.Windows.Visibility.Visible;
                DetailKinaGrid.Visibility = System.Windows.Visibility.Visible;
                

                DataNodeKraje selectedItem = ((DataNodeKraje)listPickerKraje.SelectedItem);


                WebClient wcDetailKina = new WebClient();
               wcDetailKina.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wcDetailKina_DownloadStringCompleted);

               if (selectedItem.id == "0")
               {
                   wcDetailKina.DownloadStringAsync(new Uri("http://www.kinodata.example/programkin/show.php?kinoDlePolohy=ano&kino=" + button.Tag.ToString() + "&longitude=" + currentLongitude + "&latitude=" + currentLatitude));
               }
               else
               {
                   wcDetailKina.DownloadStringAsync(new Uri("http://www.kinodata.example/programkin/show.php?kinoDleKraje=ano&kino=" + button.Tag.ToString()));
               }
           
            }
            catch
            {
                try
                {
                    performanceProgressBar2.IsIndeterminate = false;
                    GridBG.Visibility = System.Windows.Visibility.Collapsed;
                    DetailKinaGrid.Visibility = System.Windows.Visibility.Collapsed;
               
                }
                catch
                {
                }
            }
        

            
        }

 /// <summary>
 /// Parses the detail response. "item" elements give the cinema record, including its web address;
 /// "itemPROGRAM" elements give program rows, which are sorted into the three day lists. All four
 /// lists are cleared first so nothing from a previous cinema remains.
 /// </summary>
 void wcDetailKina_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {

    DetailKinaListBox.ItemsSource = null;

    DetailKinaProgramDNESListBox.ItemsSource = null;
    DetailKinaProgramZITRAListBox.ItemsSource = null;
    DetailKinaProgramPOZITRIListBox.ItemsSource = null;

    ListOfDataDetailKina.Clear();

    ListOfDataDetailKinaProgramDNES.Clear();
    ListOfDataDetailKinaProgramZITRA.Clear();
    ListOfDataDetailKinaProgramPOZITRI.Clear();


        try
            {
                // načíst detail kina
                XDocument loadedData = XDocument.Load(new StringReader(e.Result));
     
                // Eight fields per cinema, with www last at index 7; the buttonDetailKinaWWW_Click
                // handler reads that value.
                var dataFromQuery = from query in loadedData.Descendants("item")

                                    select (string)(query.Element("id")) + "~" + (string)(query.Element("kraj")) + "~" + (string)(query.Element("nazev")) + "~" + (string)(query.Element("adresa")) + "~" + (string)(query.Element("latitude")) + "~" + (string)(query.Element("longitude")) + "~" + (string)(query.Element("vzdalenost"))+ "~" + (string)(query.Element("www"));

                foreach (string item in dataFromQuery)
                {
                    string[] itemArr = item.Split('~');

                    DataNodeKina nodeKina = new DataNodeKina();
                    nodeKina.id = itemArr[0];
                    nodeKina.kraj = itemArr[1];
                    nodeKina.nazev = itemArr[2];
                    nodeKina.adresa = itemArr[3];
                    nodeKina.latitude = itemArr[4];
                    nodeKina.longitude = itemArr[5];
                    nodeKina.vzdalenost = itemArr[6];
                    nodeKina.www = itemArr[7];
                    
                    ListOfDataDetailKina.Add(nodeKina);
                }

        

                //** nacti program
                var dataFromQueryPROGRAM = from query in loadedData.Descendants("itemPROGRAM")

                                    select (string)(query.Element("id")) + "~" + (string)(query.Element("kraj")) + "~" + (string)(query.Element("kino")) + "~" + (string)(query.Element("film")) + "~" + (string)(query.Element("nazev")) + "~" + (string)(query.Element("img")) + "~" + (string)(query.Element("hraciDoba"))  + "~" + (string)(query.Element("dnesZitraPozitri"));

                // Each row goes to the list for its day code at index 7. For example, a row ending
                // in "~1" goes to tomorrow, and codes other than 0, 1 or 2 are dropped.
                foreach (string item in dataFromQueryPROGRAM)
                {
                    string[] itemArr = item.Split('~');

                    DataNodeDetailKinaProgram nodeDetailKinaProgram = new DataNodeDetailKinaProgram();
                    nodeDetailKinaProgram.id = itemArr[0];                   
                    nodeDetailKinaProgram.kraj = itemArr[1];
                    nodeDetailKinaProgram.kino = itemArr[2];
                    nodeDetailKinaProgram.film = itemArr[3];
                    nodeDetailKinaProgram.nazev = itemArr[4];
                    nodeDetailKinaProgram.img = itemArr[5];
                    nodeDetailKinaProgram.hraciDoba = itemArr[6];
                    nodeDetailKinaProgram.dnesZitraPozitri = itemArr[7];
                  
                    //roztřiď na filmy, které se hrají dnes, zítra a pozítří

                    if(itemArr[7] == "0")
                    {
                        ListOfDataDetailKinaProgramDNES.Add(nodeDetailKinaProgram);
                    }
                    else if (itemArr[7] == "1")
                    {
                        ListOfDataDetailKinaProgramZITRA.Add(nodeDetailKinaProgram);
                    }
                    else if (itemArr[7] == "2")
                    {
                        ListOfDataDetailKinaProgramPOZITRI.Add(nodeDetailKinaProgram);
                    }

                }

            }
            catch (Exception)//selhalo načtení
            {
                // The same error node is added to all three day lists, so the message is visible
                // whichever day is selected.
                DataNodeDetailKinaProgram nodeDetailKinaProgram = new DataNodeDetailKinaProgram();
                nodeDetailKinaProgram.id = "0";

                nodeDetailKinaProgram.nazev = "Při načítání dat se vyskytla neočekávaná chyba.";
                ListOfDataDetailKinaProgramDNES.Add(nodeDetailKinaProgram);
                ListOfDataDetailKinaProgramZITRA.Add(nodeDetailKinaProgram);
                ListOfDataDetailKinaProgramPOZITRI.Add(nodeDetailKinaProgram);

            }
            try
            {
                //bind to list
                DetailKinaListBox.ItemsSource = ListOfDataDetailKina;
                DetailKinaListBox.UpdateLayout();
                this.UpdateLayout();
                DetailKinaListBox.ScrollIntoView(DetailKinaListBox.Items[0]);

                DetailKinaProgramDNESListBox.ItemsSource = ListOfDataDetailKinaProgramDNES;
                DetailKinaProgramDNESListBox.UpdateLayout();

                DetailKinaProgramZITRAListBox.ItemsSource = ListOfDataDetailKinaProgramZITRA;
                DetailKinaProgramZITRAListBox.UpdateLayout();

                DetailKinaProgramPOZITRIListBox.ItemsSource = ListOfDataDetailKinaProgramPOZITRI;
                DetailKinaProgramPOZITRIListBox.UpdateLayout();


                this.UpdateLayout();


                //to budou spadly
                try
                {
                    // Each scroll has its own try because an empty day list throws on Items[0],
                    // and one empty day must not stop the others from scrolling.
                    DetailKinaProgramDNESListBox.ScrollIntoView(DetailKinaProgramDNESListBox.Items[0]);
                }
                catch { }
                try
                {
                    DetailKinaProgramZITRAListBox.ScrollIntoView(DetailKinaProgramZITRAListBox.Items[0]);
                }
                catch { }
                try
                {
                    DetailKinaProgramPOZITRIListBox.ScrollIntoView(DetailKinaProgramPOZITRIListBox.Items[0]);
                }
                catch { }

            }
            catch (Exception)
            {
            }


        

        // The WWW button and day picker appear only after a response; GridBG_Tap hides them again
        // when the overlay closes.
        performanceProgressBar2.IsIndeterminate = false;
        buttonDetailKinaWWW.Visibility = System.Windows.Visibility.Visible;
        listPickerDetailKinaProgramDny.Visibility = System.Windows.Visibility.Visible;
        }

 /// <summary>
 /// Closing works the same as tapping the background.
 /// </summary>
 private void buttonDetailKinaZavrit_Click(object sender, RoutedEventArgs e)
 {
     GridBG_Tap(this, null);
 }

 /// <summary>
 /// Shows only the day list matching the picker's id. Ids other than "0", "1" or "2" leave all
 /// three hidden.
 /// </summary>
 private void listPickerDetailKinaProgramDny_SelectionChanged(object sender, SelectionChangedEventArgs e)
 {
     DataNodeProgramDny selectedItem = ((DataNodeProgramDny)listPickerDetailKinaProgramDny.SelectedItem);

     DetailKinaProgramDNESListBox.Visibility = System.Windows.Visibility.Collapsed;
     DetailKinaProgramZITRAListBox.Visibility = System.Windows.Visibility.Collapsed;
     DetailKinaProgramPOZITRIListBox.Visibility = System.Windows.Visibility.Collapsed;

     if(selectedItem.id == "0")
     {
         DetailKinaProgramDNESListBox.Visibility = System.Windows.Visibility.Visible;
         return;
     }
 
      if(selectedItem.id == "1")
     {
         DetailKinaProgramZITRAListBox.Visibility = System.Windows.Visibility.Visible;
         return;
     }

      if(selectedItem.id == "2")
     {
         DetailKinaProgramPOZITRIListBox.Visibility = System.Windows.Visibility.Visible;
         return;
     }
 
 }

 //www click

 private void buttonDetailKinaWWW_Click(object sender, RoutedEventArgs e)
 {
     // Opens the web address of the first detail cinema, so it depends on
     // wcDetailKina_DownloadStringCompleted having filled ListOfDataDetailKina.
     BackgroundWorker backgroundWorker = new BackgroundWorker();
     backgroundWorker.DoWork += delegate(object s, DoWorkEventArgs args)
     {

         WebBrowserTask wbt = new WebBrowserTask();
         wbt.URL = ListOfDataDetailKina[0].www;
         wbt.Show();

     };

     backgroundWorker.RunWorkerAsync();
 }


        #endregion

        #region detail filmu
        /// <summary>
        /// Opens the film detail overlay and requests the film id from the button's Tag. Location
        /// mode sends coordinates and region mode sends the region id. If the setup throws, the
        /// overlay and progress bar are reset.
        /// </summary>
        private void ButtonFilm_Click(object sender, RoutedEventArgs e)
    {
           try
            {
               
                Button button = (Button)sender;

                performanceProgressBar3.IsIndeterminate = true;
                GridBG.Visibility = System.Windows.Visibility.Visible;
                DetailFilmuGrid.Visibility = System.Windows.Visibility.Visible;
                

                DataNodeKraje selectedItem = ((DataNodeKraje)listPickerKraje.SelectedItem);

                WebClient wcDetailFilmu = new WebClient();
               wcDetailFilmu.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wcDetailFilmu_DownloadStringCompleted);

               if (selectedItem.id == "0")
               {
                   wcDetailFilmu.DownloadStringAsync(new Uri("http://www.kinodata.example/programkin/show.php?filmDlePolohy=ano&film=" + button.Tag.ToString() + "&longitude=" + currentLongitude + "&latitude=" + currentLatitude));
               }
               else
               {
                   wcDetailFilmu.DownloadStringAsync(new Uri("http://www.kinodata.example/programkin/show.php?filmDleKraje=ano&film=" + button.Tag.ToString() + "&kraj=" + selectedItem.id));                
               }
            }
            catch
            {
                try
                {
                    performanceProgressBar3.IsIndeterminate = false;
                    GridBG.Visibility = System.Windows.Visibility.Collapsed;
                    DetailFilmuGrid.Visibility = System.Windows.Visibility.Collapsed;              
                }
                catch
                {
                }
            }

        

        }

 /// <summary>
 /// Parses the film record (id, name, description, image, search key) and its program rows, then
 /// binds them the same way as the cinema detail.
 /// </summary>
 void wcDetailFilmu_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
    DetailFilmuListBox.ItemsSource = null;

    DetailFilmuProgramDNESListBox.ItemsSource = null;
    DetailFilmuProgramZITRAListBox.ItemsSource = null;
    DetailFilmuProgramPOZITRIListBox.ItemsSource = null;

    ListOfDataDetailFilmu.Clear();

    ListOfDataDetailFilmuProgramDNES.Clear();
    ListOfDataDetailFilmuProgramZITRA.Clear();
    ListOfDataDetailFilmuProgramPOZITRI.Clear();


         try
            {
                // načíst detail filmu
                XDocument loadedData = XDocument.Load(new StringReader(e.Result));

                var dataFromQuery = from query in loadedData.Descendants("item")

                                    select (string)(query.Element("id")) + "~" + (string)(query.Element("nazev")) + "~" + (string)(query.Element("popis")) + "~" + (string)(query.Element("img")) + "~" + (string)(query.Element("csfdUri"));

                foreach (string item in dataFromQuery)
                {
                    string[] itemArr = item.Split('~');

                    DataNodeDetailFilmu nodeDetailFilmu = new DataNodeDetailFilmu();
                    nodeDetailFilmu.id = itemArr[0];

                    nodeDetailFilmu.nazev = itemArr[1];
                    nodeDetailFilmu.popis = itemArr[2];
                    nodeDetailFilmu.img = itemArr[3];
                    nodeDetailFilmu.csfdUri = itemArr[4];

                    
                    ListOfDataDetailFilmu.Add(nodeDetailFilmu);
                }



                //** nacti program
                var dataFromQueryPROGRAM = from query in loadedData.Descendants("itemPROGRAM")

                                           select (string)(query.Element("id")) + "~" + (string)(query.Element("nazev")) + "~" + (string)(query.Element("hraciDoba")) + "~" + (string)(query.Element("dnesZitraPozitri"));

                // Here the day code is at index 3 because film program rows carry only four
                // fields.
                foreach (string item in dataFromQueryPROGRAM)
                {
                    string[] itemArr = item.Split('~');

                    DataNodeDetailFilmuProgram nodeDetailFilmuProgram = new DataNodeDetailFilmuProgram();
                    nodeDetailFilmuProgram.id = itemArr[0];

                    nodeDetailFilmuProgram.nazev = itemArr[1];
                    nodeDetailFilmuProgram.hraciDoba = itemArr[2];
                    nodeDetailFilmuProgram.dnesZitraPozitri = itemArr[3];

                    //roztřiď na filmy, které se hrají dnes, zítra a pozítří

                    if (itemArr[3] == "0")
                    {
                        ListOfDataDetailFilmuProgramDNES.Add(nodeDetailFilmuProgram);
                    }
                    else if (itemArr[3] == "1")
                    {
                        ListOfDataDetailFilmuProgramZITRA.Add(nodeDetailFilmuProgram);
                    }
                    else if (itemArr[3] == "2")
                    {
                        ListOfDataDetailFilmuProgramPOZITRI.Add(nodeDetailFilmuProgram);
                    }

                }


            }
            catch (Exception)//selhalo načtení
            {

                // The shared error node appears in every day list, just as in the cinema detail.
                DataNodeDetailFilmuProgram nodeDetailFilmuProgram = new DataNodeDetailFilmuProgram();
                nodeDetailFilmuProgram.id = "0";

                nodeDetailFilmuProgram.nazev = "Při načítání dat se vyskytla neočekávaná chyba.";
                ListOfDataDetailFilmuProgramDNES.Add(nodeDetailFilmuProgram);
                ListOfDataDetailFilmuProgramZITRA.Add(nodeDetailFilmuProgram);
                ListOfDataDetailFilmuProgramPOZITRI.Add(nodeDetailFilmuProgram);

            }
            try
            {
                //bind to list
                DetailFilmuListBox.ItemsSource = ListOfDataDetailFilmu;
                DetailFilmuListBox.UpdateLayout();
                this.UpdateLayout();
                DetailFilmuListBox.ScrollIntoView(DetailFilmuListBox.Items[0]);

                DetailFilmuProgramDNESListBox.ItemsSource = ListOfDataDetailFilmuProgramDNES;
                DetailFilmuProgramDNESListBox.UpdateLayout();

                DetailFilmuProgramZITRAListBox.ItemsSource = ListOfDataDetailFilmuProgramZITRA;
                DetailFilmuProgramZITRAListBox.UpdateLayout();

                DetailFilmuProgramPOZITRIListBox.ItemsSource = ListOfDataDetailFilmuProgramPOZITRI;
                DetailFilmuProgramPOZITRIListBox.UpdateLayout();


                this.UpdateLayout();


                //to budou spadly
                try
                {
                    // Each scroll has its own try because an empty day list throws on Items[0].
                    DetailFilmuProgramDNESListBox.ScrollIntoView(DetailFilmuProgramDNESListBox.Items[0]);
                }
                catch { }
                try
                {
                    DetailFilmuProgramZITRAListBox.ScrollIntoView(DetailFilmuProgramZITRAListBox.Items[0]);
                }
                catch { }
                try
                {
                    DetailFilmuProgramPOZITRIListBox.ScrollIntoView(DetailFilmuProgramPOZITRIListBox.Items[0]);
                }
                catch { }

            }
            catch (Exception)
            {
            }



            // The WWW button and day picker appear only after a response; GridBG_Tap hides them
            // again.
            performanceProgressBar3.IsIndeterminate = false;
            buttonDetailFilmuWWW.Visibility = System.Windows.Visibility.Visible;
            listPickerDetailFilmuProgramDny.Visibility = System.Windows.Visibility.Visible;



        }


         /// <summary>
         /// Opens a film search page with the first detail film's csfdUri as the URL-encoded query,
         /// so spaces and diacritics survive in the address.
         /// </summary>
         private void buttonDetailFilmuWWW_Click(object sender, RoutedEventArgs e)
         {
             BackgroundWorker backgroundWorker = new BackgroundWorker();
             backgroundWorker.DoWork += delegate(object s, DoWorkEventArgs args)
             {

                 WebBrowserTask wbt = new WebBrowserTask();
                 wbt.URL = "http://www.csfd.cz/hledat/?q=" + System.Net.HttpUtility.UrlEncode(ListOfDataDetailFilmu[0].csfdUri);
                 wbt.Show();
             };

             backgroundWorker.RunWorkerAsync();
         }

         /// <summary>
         /// Closing works the same as tapping the background.
         /// </summary>
         private void buttonDetailFilmuZavrit_Click(object sender, RoutedEventArgs e)
         {
             GridBG_Tap(this, null);
         }

         /// <summary>
         /// Shows only the day list matching the picker's id, hiding the other two first.
         /// </summary>
         private void listPickerDetailFilmuProgramDny_SelectionChanged(object sender, SelectionChangedEventArgs e)
         {
             DataNodeProgramDny selectedItem = ((DataNodeProgramDny)listPickerDetailFilmuProgramDny.SelectedItem);

             DetailFilmuProgramDNESListBox.Visibility = System.Windows.Visibility.Collapsed;
             DetailFilmuProgramZITRAListBox.Visibility = System.Windows.Visibility.Collapsed;
             DetailFilmuProgramPOZITRIListBox.Visibility = System.Windows.Visibility.Collapsed;

             if (selectedItem.id == "0")
             {
                 DetailFilmuProgramDNESListBox.Visibility = System.Windows.Visibility.Visible;
                 return;
             }

             if (selectedItem.id == "1")
             {
                 DetailFilmuProgramZITRAListBox.Visibility = System.Windows.Visibility.Visible;
                 return;
             }

             if (selectedItem.id == "2")
             {
                 DetailFilmuProgramPOZITRIListBox.Visibility = System.Windows.Visibility.Visible;
                 return;
             }

         }
         #endregion

         /// <summary>
         /// While either detail overlay is visible, Back closes the top overlay instead of leaving
         /// the page; otherwise the default Back navigation proceeds.
         /// </summary>
         private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
         {
             //pokud je detail kina viditelný, tak jej neukončuj
             if ((DetailKinaGrid.Visibility == System.Windows.Visibility.Visible) || (DetailFilmuGrid.Visibility == System.Windows.Visibility.Visible))
             {
                 e.Cancel = true;
                 GridBG_Tap(this, null);
             }
         }

         /// <summary>
         /// Closes overlays one layer at a time. If both details are visible, only the film panel
         /// closes, leaving the cinema detail and background. If only the film panel is visible, it
         /// closes along with the background. Any other state falls through to closing the cinema
         /// detail and background. The film checks must come first so that the cinema detail
         /// underneath is kept.
         /// </summary>
         private void GridBG_Tap(object sender, GestureEventArgs e)
         {

             //nulovat listboxy zlepšuje rychlost
             if (DetailFilmuGrid.Visibility == System.Windows.Visibility.Visible && DetailKinaGrid.Visibility == System.Windows.Visibility.Visible)
              {
                 DetailFilmuListBox.ItemsSource = null;

                 DetailFilmuProgramDNESListBox.ItemsSource = null;
                 DetailFilmuProgramZITRAListBox.ItemsSource = null;
                 DetailFilmuProgramPOZITRIListBox.ItemsSource = null;

               

                 DetailFilmuGrid.Visibility = System.Windows.Visibility.Collapsed;
                 buttonDetailFilmuWWW.Visibility = System.Windows.Visibility.Collapsed;
                 listPickerDetailFilmuProgramDny.Visibility = System.Windows.Visibility.Collapsed;
                 return;

               }

             if (DetailFilmuGrid.Visibility == System.Windows.Visibility.Visible && DetailKinaGrid.Visibility == System.Windows.Visibility.Collapsed)
             {


                 DetailFilmuListBox.ItemsSource = null;

                 DetailFilmuProgramDNESListBox.ItemsSource = null;
                 DetailFilmuProgramZITRAListBox.ItemsSource = null;
                 DetailFilmuProgramPOZITRIListBox.ItemsSource = null;

     
                    GridBG.Visibility = System.Windows.Visibility.Collapsed;
                    DetailFilmuGrid.Visibility = System.Windows.Visibility.Collapsed;
                    buttonDetailFilmuWWW.Visibility = System.Windows.Visibility.Collapsed;
                    listPickerDetailFilmuProgramDny.Visibility = System.Windows.Visibility.Collapsed;
                return;

             }

                 // This branch also runs when no overlay is open, which only re-hides elements
                 // that are already collapsed.
                 DetailKinaListBox.ItemsSource = null;

                 DetailKinaProgramDNESListBox.ItemsSource = null;
                 DetailKinaProgramZITRAListBox.ItemsSource = null;
                 DetailKinaProgramPOZITRIListBox.ItemsSource = null;


     
                 GridBG.Visibility = System.Windows.Visibility.Collapsed;
                 DetailKinaGrid.Visibility = System.Windows.Visibility.Collapsed;
                 buttonDetailKinaWWW.Visibility = System.Windows.Visibility.Collapsed;
                 listPickerDetailKinaProgramDny.Visibility = System.Windows.Visibility.Collapsed;
         }


    }

   
}
