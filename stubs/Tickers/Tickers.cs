// Stand-in for the Bitstamp and Kraken ticker APIs, which can't be reached from here. It serves on 127.0.0.1 and
// answers from market.txt beside it: last is a pair's last trade of the day, low and high the lowest and highest,
// open the first. It keeps no order book, so bid and ask are the last trade's price.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

public static class Tickers
{
    static void Main(string[] args)
    {
        Start(int.Parse(args[0]));
        Console.WriteLine("Bitstamp and Kraken tickers on http://127.0.0.1:" + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port)
    {
        var trades = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "market.txt"))
            .Where(line => !line.StartsWith("#"))
            .Select(line => line.Split(' '))
            .ToList();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            // A connection that is closed while it is answered, as at Stop, is left.
            while (listener.IsListening)
            {
                try { Answer(listener.GetContext(), trades); } catch (Exception) { }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Answer(HttpListenerContext context, List<string[]> trades)
    {
        string path = context.Request.Url.AbsolutePath;
        bool bitstamp = path.StartsWith("/api/v2/ticker/");
        string pair = bitstamp ? path.Substring("/api/v2/ticker/".Length).ToUpper() : context.Request.QueryString["pair"] ?? "";
        var day = trades.Where(t => t[0] == (bitstamp ? "bitstamp" : "kraken") && t[1] == pair).ToList();
        object answer;

        if (!bitstamp && path != "/0/public/Ticker" || bitstamp && day.Count == 0)
        {
            context.Response.StatusCode = 404;
            answer = new { status = "error", reason = "Not found" };
        }
        else if (day.Count == 0)
        {
            answer = new { error = new[] { "EQuery:Unknown asset pair" } };
        }
        else
        {
            string last = day.Last()[3], open = day[0][3];
            decimal volume = day.Sum(t => Number(t[4]));
            string low = day.MinBy(t => Number(t[3]))[3], high = day.MaxBy(t => Number(t[3]))[3];
            string vwap = (day.Sum(t => Number(t[3]) * Number(t[4])) / volume).ToString("0.00######", CultureInfo.InvariantCulture);
            string volumeText = volume.ToString(CultureInfo.InvariantCulture);
            if (bitstamp)
            {
                answer = new { timestamp = day.Last()[2], open, high, low, last, volume = volumeText, vwap, bid = last, ask = last };
            }
            else
            {
                var ticker = new
                {
                    a = new[] { last, "1", "1.000" },
                    b = new[] { last, "1", "1.000" },
                    c = new[] { last, day.Last()[4] },
                    v = new[] { volumeText, volumeText },
                    p = new[] { vwap, vwap },
                    t = new[] { day.Count, day.Count },
                    l = new[] { low, low },
                    h = new[] { high, high },
                    o = open
                };
                answer = new { error = new string[0], result = new Dictionary<string, object> { [KrakenName(pair)] = ticker } };
            }
        }

        byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(body);
        context.Response.Close();
    }

    static decimal Number(string text) => decimal.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Kraken's name for a pair: XXBTZUSD for BTCUSD, USDTZUSD, USDCUSD, and X+base+Z+quote for the others.
    /// </summary>
    static string KrakenName(string pair)
    {
        if (pair == "USDTUSD") return "USDTZUSD";
        if (pair == "USDCUSD") return pair;
        return "X" + pair.Substring(0, pair.Length - 3).Replace("BTC", "XBT") + "Z" + pair.Substring(pair.Length - 3);
    }
}
