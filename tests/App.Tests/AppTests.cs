// The app's jobs, through MainActivity as the device starts it, each on a fresh ta.db and against the ticker
// stand-in on a free loopback port.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android;
using Android.App;
using SQLite;
using Xunit;

// The tests share the process's environment: HOME and the ticker addresses.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests : IDisposable
{
    readonly HttpListener tickers;
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own temporary HOME and with
    /// it an empty ta.db.
    /// </summary>
    readonly string home = Directory.CreateTempSubdirectory().FullName;

    public AppTests()
    {
        // ta.db lives in $HOME/Documents.
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);

        // Binding port 0 lets the system pick a free loopback port; the listener is stopped at
        // once so that Tickers.Start can bind the same port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        tickers = Tickers.Start(port);
        // Both exchanges point at the same listener, which tells them apart by path:
        // /api/v2/ticker/ for Bitstamp and /0/public/Ticker for Kraken.
        Environment.SetEnvironmentVariable("BITSTAMP_URL", "http://127.0.0.1:" + port);
        Environment.SetEnvironmentVariable("KRAKEN_URL", "http://127.0.0.1:" + port);
    }

    public void Dispose()
    {
        // Once stopped, the listener's loop sees IsListening false and ends, and its pending
        // GetContext fails inside the loop's catch.
        tickers.Stop();
        Directory.Delete(home, true);
    }

    /// <summary>
    /// Device.Start creates the MainLauncher activity and runs its OnCreate, so each Run is a fresh
    /// app start on the same ta.db.
    /// </summary>
    static Activity Run(params string[] commands) => Go(Device.Start(), commands);

    /// <summary>
    /// Keeps the app's state between steps. An unknown command only prints the command list, while
    /// an exception from an app handler escapes Device.Do and fails the test.
    /// </summary>
    static Activity Go(Activity app, params string[] commands)
    {
        foreach (string command in commands)
            Device.Do(app, command);
        return app;
    }

    /// <summary>
    /// What the screen shows for a view: its text, "(hint)" when empty, or a spinner's items with "[picked]".
    /// </summary>
    static string Show(Activity app, string id)
    {
        // A screen line reads "id: value", so the id and ": " are cut off; for example
        // "lastTextView: 90120.50" gives "90120.50". First throws when no view has that id.
        return Device.Screen(app).Split('\n').First(line => line.StartsWith(id + ": ")).Substring(id.Length + 2);
    }

    [Fact]
    public void Start_OnEmptyDatabase_SeedsTheSpinnersAndMarkups_AndShowsKrakensLastTrade()
    {
        var app = Run();

        Assert.Equal("[Kraken] Manual Bitstamp", Show(app, "exchangeSpinner"));
        Assert.Equal("[BTC] ETH USDC USDT XMR", Show(app, "symbolSpinner"));
        Assert.Equal("[USD] GBP EUR", Show(app, "currencySpinner"));
        Assert.Equal("10%", Show(app, "MKUPEditText"));
        Assert.Equal("0", Show(app, "MKUP2EditText"));
        Assert.Equal("90120.50", Show(app, "lastTextView"));
        // Kraken's last trade with the seeded 10% markup and a second markup of 0: 90120.50 × 1.10
        // = 99132.55.
        Assert.Equal("99132.55", Show(app, "PriceEditText"));

        // On a phone set to German, Kraken's decimal point is still read as one.
        var culture = CultureInfo.CurrentCulture;
        // The culture is set before Run, so the app starts and formats its numbers under it.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { Assert.Equal("90120,50", Show(Run(), "lastTextView")); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void Price_WithBitstamp_ShowsItsLastAndTime_AndZeroForAPairItDoesNotTrade()
    {
        var app = Run("pick exchangeSpinner Bitstamp", "tap priceButton");

        Assert.Equal("90150.00", Show(app, "lastTextView"));
        Assert.Matches(@"^\d\d/\d\d/\d\d \d\d:\d\d$", Show(app, "updatedTextView"));
        // 90150.00 × 1.10 = 99165.00.
        Assert.Equal("99165.00", Show(app, "PriceEditText"));

        Go(app, "pick symbolSpinner XMR", "tap priceButton");
        Assert.Equal("0.00", Show(app, "lastTextView"));
    }

    [Fact]
    public void Price_FetchesFromThePickedExchange()
    {
        var app = Run("pick symbolSpinner ETH", "tap priceButton");
        Assert.Equal("3050.20", Show(app, "lastTextView"));
        // 3050.20 × 1.10 = 3355.22.
        Assert.Equal("3355.22", Show(app, "PriceEditText"));

        Go(app, "pick exchangeSpinner Manual", "type lastTextView 50", "tap priceButton");
        // With Manual picked, tapping Price keeps the typed text unformatted.
        Assert.Equal("50", Show(app, "lastTextView"));

        // Kraken names BTC with EUR XXBTZEUR, which GetPriceKraken does not read.
        Go(app, "pick exchangeSpinner Kraken", "pick symbolSpinner BTC", "pick currencySpinner EUR", "tap priceButton");
        Assert.Contains("Make sure your are connected to the internet.", Device.Screen(app));
    }

    [Fact]
    public void Restart_BringsBackThePickedChoicesAndTheMarkups()
    {
        Run("pick exchangeSpinner Manual", "pick symbolSpinner ETH", "pick currencySpinner EUR",
            "type lastTextView 50", "type MKUPEditText 5%", "type MKUP2EditText 3", "tap calcButton");

        // A second start in the same test reads what the first run saved to ta.db when Calc was
        // tapped.
        var app = Run();
        Assert.Equal("Kraken [Manual] Bitstamp", Show(app, "exchangeSpinner"));
        Assert.Equal("BTC [ETH] USDC USDT XMR", Show(app, "symbolSpinner"));
        Assert.Equal("USD GBP [EUR]", Show(app, "currencySpinner"));
        Assert.Equal("5%", Show(app, "MKUPEditText"));
        Assert.Equal("3", Show(app, "MKUP2EditText"));
    }

    [Fact]
    public void Start_WithAnotherDbVersion_RebuildsAndSeedsAfresh()
    {
        Run("pick currencySpinner EUR", "type MKUPEditText 5%", "tap calcButton");
        using (var db = new SQLiteConnection(Path.Combine(home, "Documents", "ta.db")))
            db.Execute("update TASetting set settingValue = ? where settingName = ?", "14", "DbVersion");

        var app = Run();
        Assert.Equal("[USD] GBP EUR", Show(app, "currencySpinner"));
        Assert.Equal("10%", Show(app, "MKUPEditText"));
    }

    [Fact]
    public void Calc_WithManualLast_FromValue_FromTotal_AndFromCoins()
    {
        // Coins are 100 / 50 = 2, and the total is 100 × 1.10 + 2 = 112.
        var app = Run("pick exchangeSpinner Manual", "type lastTextView 50", "type MKUP2EditText 2", "type SOVEditText 100", "tap calcButton");
        Assert.Equal("2.00000000", Show(app, "BTCEditText"));
        Assert.Equal("112.00", Show(app, "TotalEditText"));

        Go(app, "tap clearButton", "type TotalEditText 112", "tap calcButton");
        // Working back from the total: (112 − 2) / 1.10 = 100.
        Assert.Equal("100.00", Show(app, "SOVEditText"));

        Go(app, "tap clearButton", "type BTCEditText 2", "tap calcButton");
        // From coins: 2 × 50 = 100, and 100 × 1.10 + 2 = 112.
        Assert.Equal("112.00", Show(app, "TotalEditText"));
        Assert.Equal("100.00", Show(app, "SOVEditText"));

        // A last price that is no number stops Calc with a message, and Clear still works.
        Go(app, "type lastTextView abc", "tap calcButton", "tap clearButton");
        Assert.Contains("'abc'", Show(app, "messageTextView"));
        Assert.Equal("(Value)", Show(app, "SOVEditText"));
    }

    [Fact]
    public void Calc_ReadsTheMarkupWithOrWithoutPercent_AndAnEmptyOneAsZero()
    {
        var app = Run("pick exchangeSpinner Manual", "type lastTextView 50", "type MKUPEditText 10", "type SOVEditText 100", "tap calcButton");
        Assert.Equal("110.00", Show(app, "TotalEditText"));

        // With no text, Device.Do types an empty string.
        Go(app, "type MKUPEditText", "tap calcButton");
        Assert.Equal("0%", Show(app, "MKUPEditText"));
        // An empty markup counts as 0%, so the price equals the last price of 50.
        Assert.Equal("50.00", Show(app, "PriceEditText"));
    }

    [Fact]
    public void TypingATotal_EmptiesTheValueAndTheCoins_AndCalcWorksFromIt()
    {
        var app = Run("pick exchangeSpinner Manual", "type lastTextView 50", "type MKUP2EditText 2", "type SOVEditText 100", "tap calcButton",
            "type TotalEditText 167");
        Assert.Equal("(Value)", Show(app, "SOVEditText"));
        Assert.Equal("(Coins)", Show(app, "BTCEditText"));
        Assert.Equal("167", Show(app, "TotalEditText"));

        Go(app, "tap calcButton");
        // (167 − 2) / 1.10 = 150, and 150 / 50 = 3 coins.
        Assert.Equal("150.00", Show(app, "SOVEditText"));
        Assert.Equal("3.00000000", Show(app, "BTCEditText"));
    }

    [Fact]
    public void Clear_EmptiesTheFields()
    {
        var app = Run("pick exchangeSpinner Manual", "type lastTextView 50", "type SOVEditText 100", "tap calcButton",
            "type walletEditText abc", "type CustEditText Ann", "tap clearButton");

        // An empty field shows its hint in brackets, so a leading "(" means Clear emptied it.
        foreach (string id in new[] { "SOVEditText", "BTCEditText", "PriceEditText", "TotalEditText", "walletEditText", "CustEditText" })
            Assert.StartsWith("(", Show(app, id));
    }
}
