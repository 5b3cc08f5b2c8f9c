/*
 * Android screen that converts between a fiat amount (SOV), a coin quantity (BTC) and a marked-up
 * total, using the last market price of a chosen symbol and currency. On creation it opens and,
 * when needed, seeds a local SQLite database. It fills the exchange, symbol and currency spinners
 * from that database, restores the saved selections and markup texts, and fetches the last price.
 * Settings are name-value rows read and written through GetSettingValue and SetSettingValue, and
 * spinner changes and markup edits are saved back as they happen. Calc sets controlsLocked while
 * it writes results, so the text-changed handlers do not clear the fields it fills. Price fetches
 * go through UpdateLast, which picks a per-exchange HTTP ticker call by exchange name.
 */
using System.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using SQLite;
using System.IO;
using Android.Text;


namespace XTradeAssistant
{
    /// <summary>
    /// MainLauncher = true makes this the activity started from the launcher icon.
    /// </summary>
    [Activity(Label = "Coin Buddy™", MainLauncher = true, Icon = "@drawable/SETAIcon")]
    public class MainActivity : Activity
    {
        TextView lastTextView, updatedTextView, messageTextView;
        EditText markupEditText, SOVEditText, TotalEditText, BTCEditText, PriceEditText, markupFlatEditText, WalletEditText, CustEditText;
        Button calcButton, priceButton, clearButton;
        Spinner exchangeSpinner, symbolSpinner, currencySpinner;
        /// <summary>
        /// True while Calc writes results into the input fields; the AfterTextChanged handlers and
        /// the Clear button do nothing while it is set, and CalcButton_Click resets it if Calc
        /// throws.
        /// </summary>
        bool controlsLocked;
		/// <summary>
		/// Single connection opened in OnCreate by createDatabase and used by every settings read
		/// and write below.
		/// </summary>
		private SQLiteConnection conn;
        /// <summary>
        /// Set by SelectValue during its search; the three ItemSelected handlers check it and skip
        /// saving a selection while it is true.
        /// </summary>
        bool InsideSelectValue = false; 
        
        

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Main);

            // The fields are passed as out arguments, so this call assigns them; it must run
            // before anything below touches a control.
            GetControls(out lastTextView, out updatedTextView, out markupEditText, out SOVEditText, out TotalEditText, out calcButton, out BTCEditText, out priceButton, out PriceEditText, out clearButton, out messageTextView, out exchangeSpinner, out symbolSpinner, out currencySpinner, out markupFlatEditText, out WalletEditText, out CustEditText);

            // A failure in any step here ends setup, and its message goes to messageTextView;
            // event handlers hooked after the failing step stay unhooked.
            try
            {
                this.conn = createDatabase();


           
                //Exchange Spinner
                List<string> lstExchanges = new List<string>();
                // Exchange names come from the TASetting rows named "Exchange", which share one
                // name and form a list.
                var settingExchanges = conn.Table<TASetting>().Where(t => t.settingName == "Exchange");
                foreach (TASetting s in settingExchanges)
                {
                    lstExchanges.Add(s.settingValue);
                }

                // With no rows the spinner gets no adapter and so has no selected item.
                if(settingExchanges.Any())
                {
                    ArrayAdapter adapter = new ArrayAdapter(
                        this, Android.Resource.Layout.SimpleSpinnerItem, lstExchanges.ToArray());

                    adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

                    exchangeSpinner.Adapter = adapter;

                }
             

                //Symbol
                List<string> lstSymbols = new List<string>();
                var settingSymbols = conn.Table<TASymbol>();
                foreach (TASymbol s in settingSymbols)
                {
                    lstSymbols.Add(s.tickerSymbol);
                }

                if (settingSymbols.Any())
                {
                    ArrayAdapter adapter = new ArrayAdapter(
                        this, Android.Resource.Layout.SimpleSpinnerItem, lstSymbols.ToArray());

                    adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

                    symbolSpinner.Adapter = adapter;

                }


                //Currency
                List<string> lstCurrencies = new List<string>();
                var settingCurrencies = conn.Table<TACurrency>();
                foreach (TACurrency s in settingCurrencies)
                {
                    lstCurrencies.Add(s.currencyCode);
                }

                if (settingCurrencies.Any())
                {
                    ArrayAdapter adapter = new ArrayAdapter(
                        this, Android.Resource.Layout.SimpleSpinnerItem, lstCurrencies.ToArray());

                    adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

                    currencySpinner.Adapter = adapter;

                }


                //Defaults
                string currentExchange = GetSettingValue("currentExchange");
                string currentSymbol = GetSettingValue("currentSymbol");
                string currentCurrency = GetSettingValue("currentCurrency");


                // GetSettingValue returns "" when nothing was saved, so the spinner keeps its
                // first item; SelectValue also leaves it unchanged if the saved text is not in its
                // list.
                if (currentExchange != "")
                {
                    SelectValue(exchangeSpinner, currentExchange);
                }

                if (currentSymbol != "")
                {
                    SelectValue(symbolSpinner, currentSymbol);
                }

                if (currentCurrency != "")
                {
                    SelectValue(currencySpinner, currentCurrency);
                }

               



                // On first run the markups fall back to "10%" and "0"; the stored text is shown as
                // typed, percent sign included, and GetMarkup parses it later.
                string markupValue = GetSettingValue("Markup");
                if (markupValue != "")
                {
                    markupEditText.Text = markupValue;
                }
                else
                {
                    markupEditText.Text = "10%";
                }

                string markupFlatValue = GetSettingValue("MarkupFlat");
                if (markupFlatValue != "")
                {
                    markupFlatEditText.Text = markupFlatValue;
                }
                else
                {
                    markupFlatEditText.Text = "0";
                }

                // Runs after the spinners are filled and restored, because it reads the chosen
                // exchange, symbol and currency to build the request.
                UpdateLast();

                

           

                //Hook up the buttons action
                calcButton.Click += CalcButton_Click;
                priceButton.Click += PriceButton_Click;
                clearButton.Click += ClearButton_Click;

                // Each spinner handler stores its new selection under currentExchange,
                // currentSymbol or currentCurrency, which the defaults step above reads on the
                // next start.
                exchangeSpinner.ItemSelected += ExchangeSpinnerOnItemSelected;
                symbolSpinner.ItemSelected += SymbolSpinnerOnItemSelected;
                currencySpinner.ItemSelected += CurrencySpinnerOnItemSelected;
                SOVEditText.AfterTextChanged += SOVEditText_AfterTextChanged;
                BTCEditText.AfterTextChanged += BTCEditText_AfterTextChanged;
                TotalEditText.AfterTextChanged += TotalEditText_AfterTextChanged;

            }
            catch (Exception ex)
            {
                messageTextView.Text = ex.Message;

            }
        }

       
        /// <summary>
        /// Returns the first row's value when several rows share the name, and "" when none does,
        /// so callers test against "" rather than null.
        /// </summary>
        private string GetSettingValue(string settingName)
        {
            var settings = conn.Table<TASetting>().Where(t => t.settingName == settingName );
            if(settings.Any())
            {
                return settings.First().settingValue;
            }

            return "";
            
        }

        /// <summary>
        /// Updates the first row with this name in place, or inserts a new row when there is none;
        /// when several rows share the name, only the first is changed.
        /// </summary>
        private void SetSettingValue(string settingName, string settingValue)
        {
            var settings = conn.Table<TASetting>().Where(t => t.settingName == settingName);
            if (settings.Any())
            {
                TASetting setting = settings.First();
                setting.settingValue = settingValue;
                conn.Update(setting);
                return;
            }
            else
            {
                TASetting setting = new TASetting();

                setting.settingName = settingName;
                setting.settingValue = settingValue;
                conn.Insert(setting);
            }
            
        }

        private void DumpTable()
        {
            foreach (var settings in conn.Table<TASetting>())
            {
            }

            foreach (var symbols in conn.Table<TASymbol>())
            {
            }
        }

        void populateExchangeSpinner()
        {
            this.conn = createDatabase();

            var settings = this.conn.Table<TAExchange>();


            List<string> lst = new List<string>();
            foreach (var s in settings)
            {
                lst.Add(s.exchangeName);
            }
            var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, lst);
            exchangeSpinner.Adapter = adapter;
        }


        void populateSymbolSpinner()
        {
            this.conn = createDatabase();

            var settings = this.conn.Table<TASymbol>();


            List<string> lst = new List<string>();
            foreach (var s in settings)
            {
                lst.Add(s.tickerSymbol);
            }
            var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, lst);
            symbolSpinner.Adapter = adapter;
        }


        /// <summary>
        /// Matches on the item's ToString text, exactly and case-sensitively; e.g. "EUR" in the
        /// list USD, GBP, EUR selects position 2. Without a match the selection stays as it was,
        /// and the flag is cleared on both exits.
        /// </summary>
        void SelectValue(Spinner spinner, string value)
        {
            InsideSelectValue = true;

            for (int i = 0; i < spinner.Count; i++)
            {
                if (spinner.GetItemAtPosition(i).ToString() == value)
                {
                    spinner.SetSelection(i);
                    InsideSelectValue = false;
                    return;
                }

            }

            InsideSelectValue = false;

        
        }

        void SymbolSpinnerOnItemSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
        {

            // Returns early while SelectValue is restoring a saved value.
            if (InsideSelectValue)
            {
                return;
            }
            {
                string symbol = this.symbolSpinner.SelectedItem.ToString();
                // An empty item text is not saved.
                if (symbol != "")
                {
                    this.SetSettingValue("currentSymbol", symbol);

                }
            }
        }


        void ExchangeSpinnerOnItemSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
        {
            if (InsideSelectValue)
            {
                return;
            }

            {
                // The displayed text is what gets saved, and SelectValue matches that same text on
                // the next start.
                string exchange = this.exchangeSpinner.SelectedItem.ToString();
                if (exchange != "")
                {
                    this.SetSettingValue("currentExchange", exchange);

                }
            }
        }


        void CurrencySpinnerOnItemSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
        {
            if (InsideSelectValue)
            {
                return;
            }

            {
                // Same pattern as the other two handlers, saved under currentCurrency.
                string currency = this.currencySpinner.SelectedItem.ToString();
                if (currency != "")
                {
                    this.SetSettingValue("currentCurrency", currency);

                }

            }
        }

        /// <summary>
        /// Opens ta.db in the documents folder and rebuilds it whenever the stored DbVersion
        /// differs from dbversion; e.g. on first run there is no DbVersion row, so the tables are
        /// seeded and "15" is stored, and later runs that read "15" skip the rebuild.
        /// </summary>
        private SQLiteConnection createDatabase()
        {
            string dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "ta.db");
            string dbversion = "15";

            var db = new SQLiteConnection(dbPath);
            // Creating the tables first gives the query below a TASetting table to read and the
            // drop statements tables to drop.
            db.CreateTable<TACurrency>();
            db.CreateTable<TASetting>();
            db.CreateTable<TASymbol>();


            var dbsetting = db.Table<TASetting>().Where(f => f.settingName == "DbVersion");

            // A rebuild drops all three tables, so the saved markups and spinner selections are
            // lost along with the old rows.
            if (!dbsetting.Any() || dbsetting.First().settingValue != dbversion)
            {
                //Drop if required
                db.Execute("drop table TACurrency;");
                db.CreateTable<TACurrency>();

                db.Execute("drop table TASetting;");
                db.CreateTable<TASetting>();
                Console.WriteLine("TASetting Created!");

                db.Execute("drop table TASymbol;");
                db.CreateTable<TASymbol>();
                Console.WriteLine("TASymbol Created!");




                //Currencies
                TACurrency currency = new TACurrency();
                currency.currencyName = "US Dollar";
                currency.currencyCode = "USD";
                db.Insert(currency);

                currency = new TACurrency();
                currency.currencyName = "British Pound";
                currency.currencyCode = "GBP";
                db.Insert(currency);

                currency = new TACurrency();
                currency.currencyName = "European Euro";
                currency.currencyCode = "EUR";
                db.Insert(currency);


                //Symbols
                TASymbol symbol = new TASymbol();
                symbol.tickerSymbol = "BTC";
                db.Insert(symbol);

                symbol = new TASymbol();
                symbol.tickerSymbol = "ETH";
                db.Insert(symbol);

                symbol = new TASymbol();
                symbol.tickerSymbol = "USDC";
                db.Insert(symbol);

                symbol = new TASymbol();
                symbol.tickerSymbol = "USDT";
                db.Insert(symbol);

                symbol = new TASymbol();
                symbol.tickerSymbol = "XMR";
                db.Insert(symbol);


                //Settings
                TASetting setting = new TASetting();
                // Each exchange is a separate row under the same name; UpdateLast acts on these
                // exact names.
                setting.settingName = "Exchange";
                setting.settingValue = "Kraken";
                db.Insert(setting);

                setting = new TASetting();
                setting.settingName = "Exchange";
                setting.settingValue = "Manual";
                db.Insert(setting);

                setting = new TASetting();
                setting.settingName = "Exchange";
                setting.settingValue = "Bitstamp";
                db.Insert(setting);


                // DbVersion is written last, so a rebuild that fails before this point runs again
                // on the next start.
                setting = new TASetting();
                setting.settingName = "DbVersion";
                setting.settingValue = dbversion;
                db.Insert(setting);


            }
            return db;

        }





        /// <summary>
        /// Does nothing while Calc holds the lock. Each field is written only when it is non-empty;
        /// clearing it fires its AfterTextChanged handler, which ignores empty text.
        /// </summary>
        void ClearButton_Click(object sender, EventArgs e)
        {
            if(!this.controlsLocked)
            {
                if (SOVEditText.Text != "") { SOVEditText.Text = ""; }
                if (BTCEditText.Text != "") { BTCEditText.Text = ""; }
                if (PriceEditText.Text != "") { PriceEditText.Text = ""; }
                if (TotalEditText.Text != "") { TotalEditText.Text = ""; }
                if (WalletEditText.Text != "") { WalletEditText.Text = ""; }
                if (CustEditText.Text != "") { CustEditText.Text = ""; }

            }


        }

        private void PriceButton_Click(object sender, EventArgs e)
        {
            //Update the last from the exchange
            UpdateLast();
            
        }

        /// <summary>
        /// Fetches the last price from the exchange that is picked.
        /// </summary>
        private void UpdateLast()
        {
            // Names must match the seeded Exchange values exactly; "Manual" and any other name
            // leave the last price and the Price field as they are.
            switch(exchangeSpinner.SelectedItem.ToString())
            {
                case "Bitstamp":
                    UpdateLastFromBitstamp();
                    break;

                case "Kraken":
                    UpdateLastFromKraken();
                    break;

                case "Manual":
                    break;

                default:
                    break;

            }
        }



        private void UpdateLastFromBitstamp()
        {
            try
            {

                // Clears any earlier error so that a successful fetch leaves no old message.
                messageTextView.Text = "";

                string tickerSymbol = symbolSpinner.SelectedItem.ToString();

                string tickerCurrency = currencySpinner.SelectedItem.ToString();



                // Symbol and currency codes are joined with no separator, e.g. BTC and USD give
                // BTCUSD; GetPriceBitstamp lowercases the pair for the request.
                string currencyPair = tickerSymbol + tickerCurrency; // This is all we need to know


                // GetPriceBitstamp returns 0 on any failure, so a failed request shows 0.00 here
                // and a Price of 0.00 rather than an error.
                lastTextView.Text = GetPriceBitstamp(currencyPair).ToString("0.00");


                // Local time of the fetch, in 24-hour format.
                updatedTextView.Text = DateTime.Now.ToString("MM/dd/yy HH:mm");

                // The price is built from the displayed two-decimal value, so it uses the rounded
                // last price; e.g. last 100.00 with markup 1.10 gives Price 110.00.
                decimal marketPrice = decimal.Parse(lastTextView.Text);
                decimal markup = GetMarkup();

                decimal thePrice = marketPrice * markup;
                PriceEditText.Text = thePrice.ToString("0.00");

            }
            catch (Exception exc)
            {
                messageTextView.Text = exc.Message + "\nMake sure your are connected to the internet.";
            }
        }




        private void UpdateLastFromKraken()
        {
            try
            {
                messageTextView.Text = "";



                string tickerSymbol = symbolSpinner.SelectedItem.ToString();

                string tickerCurrency = currencySpinner.SelectedItem.ToString();



                // Same pairing as the Bitstamp path, upper-cased by GetPriceKraken; e.g. ETH and
                // USD give ETHUSD.
                string currencyPair = tickerSymbol + tickerCurrency; // This is all we need to know




                // Unlike the Bitstamp path, download and parse errors come out of GetPriceKraken
                // and reach the catch below.
                lastTextView.Text = GetPriceKraken(currencyPair).ToString("0.00");

                updatedTextView.Text = DateTime.Now.ToString("MM/dd/yy HH:mm");


                decimal marketPrice = decimal.Parse(lastTextView.Text);
                decimal markup = GetMarkup();


                // Marked-up unit price, rounded to two places for display.
                decimal thePrice = marketPrice * markup;
                PriceEditText.Text = thePrice.ToString("0.00");

            }
            catch (Exception exc)
            {
                messageTextView.Text = exc.Message + "\nMake sure your are connected to the internet.";
            }
        }

        /// <summary>
        /// Looks up each view by its layout id; it runs after SetContentView so the ids resolve in
        /// the inflated layout.
        /// </summary>
        void GetControls(out TextView lastTextView, out TextView updatedTextView, out EditText markupEditText, out EditText SOVEditText,
                        out EditText TotalEditText, out Button calcButton, out EditText BTCEditText, out Button priceButton, out EditText PriceEditText, out Button clearButton,
                        out TextView messageTextView, out Spinner exchangeSpinner, out Spinner symbolSpinner, out Spinner currencySpinner, out EditText markupFlatEditText,
                        out EditText WalletEditText, out EditText CustEditText )
        {
            lastTextView = FindViewById<TextView>(Resource.Id.lastTextView);
            updatedTextView = FindViewById<TextView>(Resource.Id.updatedTextView);
            markupEditText = FindViewById<EditText>(Resource.Id.MKUPEditText);
            SOVEditText = FindViewById<EditText>(Resource.Id.SOVEditText);
            TotalEditText = FindViewById<EditText>(Resource.Id.TotalEditText);
            calcButton = FindViewById<Button>(Resource.Id.calcButton);
            BTCEditText = FindViewById<EditText>(Resource.Id.BTCEditText);
            priceButton = FindViewById<Button>(Resource.Id.priceButton);
            PriceEditText = FindViewById<EditText>(Resource.Id.PriceEditText);
            clearButton = FindViewById<Button>(Resource.Id.clearButton);
            messageTextView = FindViewById<TextView>(Resource.Id.messageTextView);
            exchangeSpinner = FindViewById<Spinner>(Resource.Id.exchangeSpinner);
            symbolSpinner = FindViewById<Spinner>(Resource.Id.symbolSpinner);
            currencySpinner = FindViewById<Spinner>(Resource.Id.currencySpinner);
            markupFlatEditText = FindViewById<EditText>(Resource.Id.MKUP2EditText);
            WalletEditText = FindViewById<EditText>(Resource.Id.walletEditText);
            CustEditText = FindViewById<EditText>(Resource.Id.CustEditText);


        }




        void CalcButton_Click(object sender, EventArgs e)
        {
            try
            {
                Calc();
            }
            catch (Exception exc)
            {
                // Calc stopped part-way, so its lock is removed here.
                controlsLocked = false;
                messageTextView.Text = exc.Message;
            }
        }

        /**** Calculate, given SOV, BTC or TOTAL ******/
        void Calc()
        {
            // Lock them with a boolean
            controlsLocked = true;

            // Reading the markups also saves both fields to settings, so each calculation stores
            // the current markup text.
            decimal markup = this.GetMarkup();
            decimal markupflat = this.GetMarkupFlat();

            // An empty or non-numeric last price throws here, and a zero price makes the divisions
            // below throw; CalcButton_Click shows the message.
            decimal last = decimal.Parse(lastTextView.Text);
            // Unrounded marked-up unit price; e.g. last 100 with a 10% markup gives 110.
            decimal thePrice = last * markup;

            // If the Price field is empty it is filled here; each branch below overwrites it with
            // a rounded value anyway.
            if (PriceEditText.Text == "") { PriceEditText.Text = thePrice.ToString(); }



            // One input is used, checked in the order SOV, Total, BTC; the text handlers normally
            // leave just one filled. Example for this branch: SOV 50, last 100, price 110 and flat
            // markup 2 give BTC 0.5 and Total 0.5 × 110 + 2 = 57.00.
            if (SOVEditText.Text != "")
            {
                decimal BTC = decimal.Parse(SOVEditText.Text) / last;
                decimal theTotal = BTC * thePrice + markupflat;
                // Results are rounded for display: two places for money and eight for the coin
                // amount.
                TotalEditText.Text = theTotal.ToString("0.00");
                BTCEditText.Text = BTC.ToString("0.00000000");
                PriceEditText.Text = thePrice.ToString("0.00");
            }
            else
            if (TotalEditText.Text != "")
            {
                // Reverses the total: the flat markup comes off first, then the rest is divided by
                // the marked-up price; Total 57 with flat 2 and price 110 gives BTC 0.5 and SOV
                // 0.5 × 100 = 50.00.
                decimal BTC = (decimal.Parse(TotalEditText.Text) - markupflat ) / thePrice;
                decimal theSOV = BTC * last;
                SOVEditText.Text = theSOV.ToString("0.00");
                PriceEditText.Text = thePrice.ToString("0.00");
                BTCEditText.Text = BTC.ToString("0.00000000");
            }
            else
            if (BTCEditText.Text != "")
            {
                // The typed BTC amount is left as entered; with the numbers above, 0.5 gives Total
                // 57.00 and SOV 50.00.
                decimal btc = decimal.Parse(BTCEditText.Text);
                decimal theTotal = btc * thePrice + markupflat;
                decimal theSOV = btc * last;
                TotalEditText.Text = theTotal.ToString("0.00");
                SOVEditText.Text = theSOV.ToString("0.00");
                PriceEditText.Text = thePrice.ToString("0.00");
            }


            // locks are removed
            controlsLocked = false;



        }



        /// <summary>
        /// Turns the markup text into a multiplier, with or without a percent sign: "10%" and "10"
        /// both give 1.10. Blank text is first set to "0%", which gives 1. Text that does not parse
        /// in the current culture leaves markup at 0, so the multiplier is also 1. The text is
        /// saved to settings before parsing.
        /// </summary>
        decimal GetMarkup()
        {
            decimal markup=0;


            //Set markup text if blank
            if (markupEditText.Text == "")
            {
                markupEditText.Text = "0%";
            }


            var markupValue = markupEditText.Text;
            this.SetSettingValue("Markup", markupValue);

            //parse the markup value
            if (markupValue.Contains("%"))
            {
                Decimal.TryParse(markupValue.Replace("%", ""), out markup);
                markup = 1 + (markup / 100);

            }
            else
            {
                Decimal.TryParse(markupValue, out markup);
                markup = 1 + (markup / 100);

            }

            return markup;
        }

        /// <summary>
        /// Returns the flat amount added to each total, or 0 when the text is blank or does not
        /// parse. The raw text is saved even when blank, and a blank saved value comes back as "0"
        /// on the next start.
        /// </summary>
        decimal GetMarkupFlat()
        {
            decimal markupFlat=0;

            var markupFlatValue = markupFlatEditText.Text;
            this.SetSettingValue("MarkupFlat", markupFlatValue);

            Decimal.TryParse(markupFlatValue, out markupFlat);

            return markupFlat;
        }

        /// <summary>
        /// Typing in one of the three fields clears the other two, so Calc knows which one is the
        /// input. A field that is being cleared clears nothing more.
        /// </summary>
        void TotalEditText_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            if (!this.controlsLocked && TotalEditText.Text != "")
            {
                if (SOVEditText.Text != "") { SOVEditText.Text = ""; }
                if (BTCEditText.Text != "") { BTCEditText.Text = ""; }
            }
        }


        /// <summary>
        /// Same rule as for Total: typing a BTC amount empties SOV and Total.
        /// </summary>
        void BTCEditText_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            if (!this.controlsLocked && BTCEditText.Text != "")
            {
                if (SOVEditText.Text != "") { SOVEditText.Text = ""; }
                if (TotalEditText.Text != "") { TotalEditText.Text = ""; }
            }
        }


        /// <summary>
        /// Typing an SOV amount empties BTC and Total.
        /// </summary>
        void SOVEditText_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            if (!this.controlsLocked && SOVEditText.Text != "")
            {
                if (BTCEditText.Text != "") { BTCEditText.Text = ""; }
                if (TotalEditText.Text != "") { TotalEditText.Text = ""; }
            }
        }



        /// <summary>
        /// Downloads the ticker JSON for the lowercased pair from the base address in BITSTAMP_URL,
        /// or the built-in address when that is unset, and returns its Last value. Any download or
        /// parse error gives 0 instead of an exception.
        /// </summary>
        decimal GetPriceBitstamp(string currencyPair)
        {
            using (var webClient = new WebClient())
            {
                webClient.Encoding = Encoding.UTF8;

                try
                {
                    var jsonstring = webClient.DownloadString((System.Environment.GetEnvironmentVariable("BITSTAMP_URL") ?? "https://www.bitstamp.net") + "/api/v2/ticker/" + currencyPair.ToLower());

                    var tickerResult = JsonConvert.DeserializeObject<BitstampTickerResult>(jsonstring);

                    return tickerResult.Last;


                }
                catch (Exception)
                {
                    return 0.0M;
                }
            }
        }



        /// <summary>
        /// Reads the last price for the upper-cased pair from the base address in KRAKEN_URL, or
        /// the built-in address when that is unset. Nothing is caught here, so errors reach the
        /// caller.
        /// </summary>
        decimal GetPriceKraken(string currencyPair)
        {
            using (var webClient = new WebClient())
            {
                webClient.Encoding = Encoding.UTF8;

                // The response nests the ticker under a key named after the pair. The replacements
                // rename the listed keys to "Ticker" so the fixed Result.Ticker property receives
                // the data; any other key leaves Ticker null, and the lookup below then throws.
                var jsonstring = webClient.DownloadString((System.Environment.GetEnvironmentVariable("KRAKEN_URL") ?? "https://api.kraken.com") + "/0/public/Ticker?pair=" + currencyPair.ToUpper())
                    .Replace("XXBTZUSD", "Ticker")
                    .Replace("XETHZUSD", "Ticker")
                    .Replace("XXMRZUSD", "Ticker")
                    .Replace("USDTZUSD", "Ticker")
                    .Replace("USDCUSD", "Ticker");


                var tickerResult = JsonConvert.DeserializeObject<KrakenTickerResult>(jsonstring);

                // c holds the last trade's price and volume; the price is the first entry.
                string last = tickerResult.result.Ticker.c.First();

                // Stays 0 if the text does not parse.
                decimal lastD=0;

                // Kraken writes a point as the decimal separator, whatever the phone's language.
                Decimal.TryParse(last, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out lastD);

                return lastD;

                 
            }
        }
    }

    /// <summary>
    /// Target for the Bitstamp ticker JSON; Newtonsoft matches property names case-insensitively,
    /// so lower-case keys fill these properties. GetPriceBitstamp reads only Last.
    /// </summary>
    public class BitstampTickerResult 
    {
        public decimal Last { get; set; }
        public decimal High { get; set;}
        public long Timestamp { get; set; }
        public decimal Low { get; set;}
        public decimal Vwap { get; set;}
        public decimal Volume { get; set;}
        public decimal Bid { get; set;}
        public decimal Ask { get; set; }
    }   


    /// <summary>
    /// Shape of the Kraken ticker response after GetPriceKraken has renamed the pair key to
    /// "Ticker".
    /// </summary>
    public class KrakenTickerResult
    {
        public List<object> error { get; set; }
        public Result result { get; set; }
    }

    public class Result
    {
        public TickerValues Ticker { get; set; }
    }

    /// <summary>
    /// The properties are named after the JSON keys so that Newtonsoft fills them by name; prices
    /// stay strings until GetPriceKraken parses them with the invariant culture.
    /// </summary>
    public class TickerValues
    {
        public List<string> a { get; set; }
        public List<string> b { get; set; }
        public List<string> c { get; set; }
        public List<string> v { get; set; }
        public List<string> p { get; set; }
        public List<int> t { get; set; }
        public List<string> l { get; set; }
        public List<string> h { get; set; }
        public string o { get; set; }
    }


}
