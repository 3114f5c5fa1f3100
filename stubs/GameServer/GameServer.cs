// Stand-in for the game's server (the endpoints ZalviToServer calls): a small HTTP server on 127.0.0.1 that answers from its own in-memory state.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

public static partial class GameServer
{
    // The setting ZalviToServer reads for the server address; set it to BaseUrl to point the game here.
    public const string UrlVariable = "GAME_SERVER_URL";

    public struct Reward
    {
        public int category;
        public int type;
        public int count;

        public Reward(int category, int type, int count)
        {
            this.category = category;
            this.type = type;
            this.count = count;
        }
    }

    private static readonly object gate = new object();
    private static HttpListener listener;
    private static State state = new State();

    // "http://127.0.0.1:PORT/" while running, null when stopped.
    public static string BaseUrl { get; private set; }

    public static bool IsRunning => BaseUrl != null;

    // Starts listening on the given port (a free one when 0) and returns the base address. The state is kept across Stop and Start.
    public static string Start(int port = 0)
    {
        lock (gate)
        {
            if (listener != null)
            {
                return BaseUrl;
            }
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var l = new HttpListener();
            l.Prefixes.Add("http://127.0.0.1:" + port + "/");
            l.Start();
            listener = l;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            Task.Run(() => Serve(l));
            return BaseUrl;
        }
    }

    // Stops listening: requests then fail to connect.
    public static void Stop()
    {
        lock (gate)
        {
            if (listener == null)
            {
                return;
            }
            listener.Close();
            listener = null;
            BaseUrl = null;
        }
    }

    // Forgets every profile, score, activity, order and setting.
    public static void Reset()
    {
        lock (gate)
        {
            state = new State();
        }
    }

    // Server time in milliseconds since 1970 (UTC).
    public static long NowMilliseconds
    {
        get { lock (gate) { return state.Now; } }
    }

    // Moves the server clock; league periods settle when it passes their end.
    public static void AdvanceClock(TimeSpan by)
    {
        lock (gate) { state.clockOffset += (long)by.TotalMilliseconds; }
    }

    // Length of a league period in seconds; records and trophies count per period, chests are settled at its end.
    public static long LeaguePeriodSeconds
    {
        get { lock (gate) { return state.periodSeconds; } }
        set { lock (gate) { state.periodSeconds = Math.Max(1, value); } }
    }

    // Adds a PNG image of that size, served at the returned address.
    public static string AddImage(string name, int width, int height)
    {
        lock (gate)
        {
            state.images[name] = Png(Math.Max(1, width), Math.Max(1, height));
            return ImageUrl(name);
        }
    }

    // Adds an activity running from now for the given time; its image (added with AddImage) may be null. Returns its id.
    public static int AddActivity(string description, TimeSpan duration, string imageName, params Reward[] rewards)
    {
        lock (gate)
        {
            var activity = new Activity
            {
                id = state.activities.Count + 1,
                description = description,
                start = state.Now,
                end = state.Now + (long)duration.TotalMilliseconds,
                image = imageName,
                rewards = rewards.ToList()
            };
            state.activities.Add(activity);
            return activity.id;
        }
    }

    // Adds a cross-promotion ad with its link and images (added with AddImage).
    public static void AddLinkAd(int index, bool partner, string link, params string[] imageNames)
    {
        lock (gate)
        {
            state.linkAds.Add(new LinkAd { index = index, partner = partner, link = link, images = imageNames.ToList() });
        }
    }

    // The shop list Shop/getshoplist answers, as JSON; at first only its two free chests.
    public static string ShopConfigJson
    {
        get { lock (gate) { return state.shopConfig.ToString(Newtonsoft.Json.Formatting.None); } }
        set { lock (gate) { state.shopConfig = Newtonsoft.Json.Linq.JObject.Parse(value); } }
    }

    // A league prize: the chest the next place (first place first) wins at settlement, the coins it holds and its drop rates.
    public static void AddLeaguePrize(string chest, int coins, string dropRate)
    {
        lock (gate)
        {
            state.prizes.Add(chest);
            state.chests[chest] = (coins, dropRate);
        }
    }

    public static void AddCdKey(string code, string productId, int count)
    {
        lock (gate) { state.cdKeys[code] = (productId, count); }
    }

    // Whether redeem codes are switched on; off at first.
    public static bool RedeemCodeEnabled
    {
        get { lock (gate) { return state.redeemCodeEnabled; } }
        set { lock (gate) { state.redeemCodeEnabled = value; } }
    }

    // The stored cloud profile of a player as JSON, or null.
    public static string GetProfile(string playerId)
    {
        lock (gate)
        {
            return state.profiles.TryGetValue(playerId ?? "", out var profile) ? profile.ToString(Newtonsoft.Json.Formatting.None) : null;
        }
    }

    private static async Task Serve(HttpListener l)
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = await l.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Handle(context));
        }
    }

    private static void Handle(HttpListenerContext context)
    {
        Answer answer;
        try
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            lock (gate)
            {
                answer = Route(context.Request.Url.AbsolutePath, context.Request.QueryString, body);
            }
        }
        catch (Exception e)
        {
            answer = new Answer(400, "text/plain", Encoding.UTF8.GetBytes(e.Message));
        }
        try
        {
            context.Response.StatusCode = answer.status;
            context.Response.ContentType = answer.contentType;
            context.Response.ContentLength64 = answer.body.Length;
            context.Response.OutputStream.Write(answer.body, 0, answer.body.Length);
            context.Response.Close();
        }
        catch (Exception)
        {
            // The client went away.
        }
    }

    private static string ImageUrl(string name) => (BaseUrl ?? "/") + "images/" + Uri.EscapeDataString(name);

    private static string Md5(byte[] bytes) => Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();

    // A plain grey PNG: valid header, one filtered RGB row a line, zlib data, CRCs.
    private static byte[] Png(int width, int height)
    {
        var raw = new MemoryStream();
        for (int y = 0; y < height; y++)
        {
            raw.WriteByte(0);
            for (int x = 0; x < width * 3; x++)
            {
                raw.WriteByte(0x80);
            }
        }
        var packed = new MemoryStream();
        using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
        {
            raw.Position = 0;
            raw.CopyTo(z);
        }
        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
        var header = new byte[13];
        BigEndian(header, 0, width);
        BigEndian(header, 4, height);
        header[8] = 8;
        header[9] = 2;
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", packed.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    private static void Chunk(Stream png, string type, byte[] data)
    {
        var length = new byte[4];
        BigEndian(length, 0, data.Length);
        png.Write(length, 0, 4);
        byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        png.Write(typed, 0, typed.Length);
        var crc = new byte[4];
        BigEndian(crc, 0, (int)Crc32(typed));
        png.Write(crc, 0, 4);
    }

    private static void BigEndian(byte[] buffer, int at, int value)
    {
        buffer[at] = (byte)(value >> 24);
        buffer[at + 1] = (byte)(value >> 16);
        buffer[at + 2] = (byte)(value >> 8);
        buffer[at + 3] = (byte)value;
    }

    private static uint Crc32(byte[] data)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte b in data)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
        }
        return ~crc;
    }
}
