// Stand-in for the game's server: its state and the answer of each endpoint ZalviToServer calls, derived from that state and the request.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static partial class GameServer
{
    private class Activity
    {
        public int id;
        public string description;
        public long start;
        public long end;
        public string image;
        public List<Reward> rewards;
        public readonly HashSet<string> claimedBy = new HashSet<string>();
    }

    private class LinkAd
    {
        public int index;
        public bool partner;
        public string link;
        public List<string> images;
    }

    private class Order
    {
        public string productId;
        public string userId;
        public bool paid;
    }

    private class Record
    {
        public long value;
        public long sequence;
    }

    private class State
    {
        public long clockOffset;
        public long periodSeconds = 24 * 60 * 60;
        public long sequence;
        public readonly Dictionary<string, JObject> profiles = new Dictionary<string, JObject>();
        public readonly Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();
        public readonly List<Activity> activities = new List<Activity>();
        public readonly List<LinkAd> linkAds = new List<LinkAd>();
        public readonly List<(string name, int cost)> characters = new List<(string, int)>();
        public readonly Dictionary<string, (string productId, int count)> cdKeys = new Dictionary<string, (string, int)>();
        public readonly HashSet<string> usedCdKeys = new HashSet<string>();
        public bool redeemCodeEnabled;
        public readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        public readonly Dictionary<(string player, string tag, int index), long> cooldownEnds = new Dictionary<(string, string, int), long>();
        public readonly Dictionary<(string player, int index), int> gemAdViews = new Dictionary<(string, int), int>();
        // Best record per league period, league type and player; a new best earns one trophy (cup) in that period.
        public readonly Dictionary<(long period, string league, string player), Record> records = new Dictionary<(long, string, string), Record>();
        public readonly Dictionary<(long period, string player), Record> cups = new Dictionary<(long, string), Record>();
        public readonly Dictionary<(string player, string chest), int> chestsClaimed = new Dictionary<(string, string), int>();
        // League prizes by place at settlement, and what each chest holds; none until a test adds them.
        public readonly List<string> prizes = new List<string>();
        public readonly Dictionary<string, (int coins, string dropRate)> chests = new Dictionary<string, (int, string)>();
        // The shop's two free chests (a small box each, opened by an ad, then shut for the ad cooldown in seconds); the other lists empty.
        public JObject shopConfig = JObject.Parse(
            "{\"feedback_characters\":[],\"firstrechargebag\":[],\"shop_giftpacks\":[],\"shop_chests\":[" + string.Join(",", new[] { 1, 2 }.Select(id =>
            "{\"chestid\":\"" + id + "\",\"description\":\"Free Chest\",\"chesttype\":\"smallbox\",\"drop_rate\":\"70-25-5\",\"cost\":[{\"id\":\"gem\",\"count\":20}],\"adswitch\":\"1\",\"adcdtime\":14400}")) + "]," +
            "\"shop_cards\":{\"flushcost\":[],\"cardcost\":[],\"flushcd\":0},\"shop_coins\":[],\"shop_gems\":[]}");

        public long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + clockOffset;
        public long Period => Now / 1000 / periodSeconds;
    }

    private struct Answer
    {
        public int status;
        public string contentType;
        public byte[] body;

        public Answer(int status, string contentType, byte[] body)
        {
            this.status = status;
            this.contentType = contentType;
            this.body = body;
        }
    }

    private static Answer Json(object value) => new Answer(200, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));

    private static Answer Text(string value) => new Answer(200, "text/plain", Encoding.UTF8.GetBytes(value));

    private static Answer NotFound => new Answer(404, "text/plain", Encoding.UTF8.GetBytes("not found"));

    private static object Ret(int ret, string msg, object data = null) => data == null ? (object)new { ret, msg } : new { ret, msg, data };

    private static Answer Route(string path, NameValueCollection query, string body)
    {
        if (path == "/srvtime.php")
        {
            return Text(state.Now.ToString(CultureInfo.InvariantCulture));
        }
        if (path.StartsWith("/images/"))
        {
            return state.images.TryGetValue(Uri.UnescapeDataString(path.Substring(8)), out byte[] png) ? new Answer(200, "image/png", png) : NotFound;
        }
        int at = path.IndexOf("/index.php/", StringComparison.Ordinal);
        if (at < 0)
        {
            return NotFound;
        }
        string action = path.Substring(at + "/index.php/".Length);
        switch (action)
        {
            case "Cloud/get": return CloudGet(Body(body));
            case "Cloud/update": return CloudUpdate(Body(body));
            case "Cloud/updateTag": return CloudUpdateTag(Body(body));
            case "Activity/getactivitytag": return ActivityTag(Body(body));
            case "Activity/getactivitydata": return ActivityData(Body(body));
            case "Activity/getactivityreward": return ActivityReward(Body(body));
            case "Advertising/getAdTag": return AdTag();
            case "Advertising/openadurl": return AdUrl(query["data"]);
            case "Admin/Ajax/usecdkey": return UseCdKey(Body(body));
            case "Gamecontroller/getredeemcodeswitch": return Text(state.redeemCodeEnabled ? "true" : "false");
            case "Event": return Json(Ret(0, "ok"));
            case "Lock": return Json(Ret(1, "signature not recognised", ""));
            case "GetBillNumber/getbillno": return NewOrder(Body(FromBase64(query["data"])), null);
            case "Alipay/prepareorder": return NewOrder(Body(FromBase64(body)), "alipay");
            case "Alipay/ConfirmPurchase": return AlipayConfirm(FromBase64(body));
            case "Callback/MulPlatformVerify":
            case "CallbackDev/MulPlatformVerify": return StoreVerify(Body(body));
            case "Callback/retryrecharge": return LostPurchases(query["userid"]);
            case "Shop/getshoplist": return Json(state.shopConfig);
            case "Shop/flushshop": return FlushShop(Body(body));
            case "Shop/flushcardswithgem": return FlushCards(Body(body));
            case "Shop/viewgemad": return ViewGemAd(Body(body));
            case "Shop/getheroisaleconfig": return Json(Ret(0, "ok", state.characters.Select(c => new { c.name, c.cost }).ToArray()));
            case "Leaderboard/getleagueinfo": return LeagueInfo(Body(body));
            case "Leaderboard/updateleaguerecord": return LeagueRecord(Body(body));
            case "Leaderboard/getleaguechest": return LeagueChest(Body(body));
            case "Leaderboard/getleagueleaderboard": return Leaderboard(Body(body));
            default: return NotFound;
        }
    }

    private static JObject Body(string body) => string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);

    // Base64 sent in a query string loses its '+' to spaces.
    private static string FromBase64(string text) => Encoding.UTF8.GetString(Convert.FromBase64String((text ?? "").Trim().Replace(' ', '+')));

    private static string Str(JObject o, string key) => o.Value<string>(key) ?? "";

    // ---- Cloud profile ----

    private static Answer CloudGet(JObject req)
    {
        return state.profiles.TryGetValue(Str(req, "playerid"), out JObject profile)
            ? Json(Ret(0, "ok", profile))
            : Json(Ret(1, "no cloud data for this player"));
    }

    private static Answer CloudUpdate(JObject profile)
    {
        string id = Str(profile, "playerid");
        if (id == "")
        {
            return Json(Ret(1, "playerid missing"));
        }
        state.profiles[id] = profile;
        return Json(Ret(0, "ok"));
    }

    private static Answer CloudUpdateTag(JObject req)
    {
        string id = Str(req, "playerid");
        if (id == "")
        {
            return Json(Ret(1, "playerid missing"));
        }
        if (!state.profiles.TryGetValue(id, out JObject profile))
        {
            profile = new JObject { ["playerid"] = id };
            state.profiles[id] = profile;
        }
        foreach (JToken field in req["updatefield"] ?? new JArray())
        {
            string value = field.Value<string>("val") ?? "";
            profile[field.Value<string>("attribute") ?? ""] =
                long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number) ? new JValue(number)
                : bool.TryParse(value, out bool flag) ? new JValue(flag)
                : new JValue(value);
        }
        return Json(Ret(0, "ok", profile));
    }

    // ---- Activities (gifts) ----

    private static IEnumerable<Activity> Running => state.activities.Where(a => a.start <= state.Now && state.Now < a.end);

    // The game shows a gift and its claim button at status 1; a claimed gift reports -2 (over for this player).
    private static int Status(Activity a, string user) => a.claimedBy.Contains(user) ? -2 : 1;

    private static Answer ActivityTag(JObject req)
    {
        string user = Str(req, "userid");
        bool display = Running.Any();
        var tag = new { redtag = Running.Any(a => Status(a, user) == 1), display };
        return Json(Ret(display ? 0 : 1, display ? "ok" : "no activity", tag));
    }

    private static Answer ActivityData(JObject req)
    {
        string user = Str(req, "userid");
        var list = Running.Select(a => new
        {
            a.description,
            start_disp = Date(a.start, "yyyy-MM-dd"),
            end_disp = Date(a.end, "yyyy-MM-dd"),
            start_time = Date(a.start, "yyyy-MM-dd HH:mm:ss"),
            end_time = Date(a.end, "yyyy-MM-dd HH:mm:ss"),
            rewards = a.rewards,
            img = a.image != null && state.images.ContainsKey(a.image) ? ImageUrl(a.image) : "",
            md5 = a.image != null && state.images.TryGetValue(a.image, out byte[] png) ? Md5(png) : "",
            activityid = a.id,
            status = Status(a, user)
        }).ToArray();
        return Json(Ret(0, "ok", list));
    }

    private static Answer ActivityReward(JObject req)
    {
        string user = Str(req, "userid");
        int id = req.Value<int?>("activityid") ?? 0;
        Activity a = Running.FirstOrDefault(x => x.id == id);
        if (a == null)
        {
            return Json(Ret(1, "activity not running"));
        }
        if (!a.claimedBy.Add(user))
        {
            return Json(Ret(2, "reward already claimed"));
        }
        return Json(Ret(0, "ok", new { activityid = a.id, status = Status(a, user), rewards = a.rewards }));
    }

    private static string Date(long ms, string format) => DateTimeOffset.FromUnixTimeMilliseconds(ms).UtcDateTime.ToString(format, CultureInfo.InvariantCulture);

    // ---- Cross-promotion ads ----

    private static Answer AdTag()
    {
        object Ads(bool partner) => state.linkAds.Where(a => a.partner == partner).Select(a => new
        {
            a.index,
            filelist = a.images.Where(state.images.ContainsKey).Select(i => new { ad_img_url = ImageUrl(i), md5 = Md5(state.images[i]) }).ToArray()
        }).ToArray();
        int total = state.linkAds.Count;
        return Json(new
        {
            ratio = total > 0 ? 100f : 0f,
            flag = total > 0,
            partnerad = Ads(true),
            selfad = Ads(false),
            partner_ratio = total > 0 ? 100f * state.linkAds.Count(a => a.partner) / total : 0f
        });
    }

    private static Answer AdUrl(string data)
    {
        JObject req = Body(data);
        string tag = Str(req, "tag");
        int index = req.Value<int?>("index") ?? 0;
        LinkAd ad = tag == "" ? state.linkAds.FirstOrDefault()
            : state.linkAds.FirstOrDefault(a => a.partner == (tag == "partnerad") && a.index == index);
        return ad == null ? NotFound : Text(ad.link);
    }

    // ---- Redeem codes ----

    private static Answer UseCdKey(JObject req)
    {
        string code = Str(req, "cdkey");
        if (!state.cdKeys.TryGetValue(code, out var product) || !state.usedCdKeys.Add(code))
        {
            return Json(new { ret = 1, msg = "invalid or used code", productid = new object[0] });
        }
        return Json(new { ret = 0, msg = "ok", productid = new[] { new { productid = product.productId, count = product.count.ToString(CultureInfo.InvariantCulture) } } });
    }

    // ---- Purchases: orders are made, none is ever paid ----

    private static Answer NewOrder(JObject info, string channel)
    {
        string bill = "B" + (++state.sequence).ToString("D8", CultureInfo.InvariantCulture);
        state.orders[bill] = new Order { productId = Str(info, "productid"), userId = Str(info, "userid") };
        return Text(channel == null ? bill : "out_trade_no=" + bill + "&product_id=" + Str(info, "productid") + "&total_amount=" + Str(info, "price"));
    }

    private static Answer AlipayConfirm(string bill)
    {
        if (!state.orders.TryGetValue(bill, out Order order))
        {
            return Json(new { code = 2, msg = "unknown order", data = bill });
        }
        return order.paid ? Json(new { code = 0, msg = "ok", data = bill }) : Json(new { code = 1, msg = "not paid", data = bill });
    }

    private static Answer StoreVerify(JObject req)
    {
        state.orders.TryGetValue(Str(req, "bill_id"), out Order order);
        bool paid = order != null && order.paid;
        return Json(new { code = paid ? 0 : 1, productid = order?.productId ?? "" });
    }

    private static Answer LostPurchases(string user)
    {
        var lost = state.orders.Values.Where(o => o.paid && o.userId == user)
            .Select(o => new { productid = o.productId, count = "1" }).ToArray();
        return Json(new { data = lost });
    }

    // ---- Shop timers ----

    private static long Cooldown(string tag, int index)
    {
        if (tag == "shop_cards")
        {
            return state.shopConfig["shop_cards"]?.Value<long?>("flushcd") ?? 0;
        }
        JArray list = state.shopConfig[tag] as JArray;
        return list != null && index >= 0 && index < list.Count ? list[index].Value<long?>("adcdtime") ?? 0 : 0;
    }

    private static Answer FlushShop(JObject req)
    {
        var key = (Str(req, "playerid"), Str(req, "tag"), req.Value<int?>("index") ?? 0);
        if (req.Value<bool?>("flush") ?? false)
        {
            state.cooldownEnds[key] = state.Now + Cooldown(key.Item2, key.Item3) * 1000;
        }
        state.cooldownEnds.TryGetValue(key, out long end);
        long left = Math.Max(0, (end - state.Now + 999) / 1000);
        return Json(Ret(0, "ok", left.ToString(CultureInfo.InvariantCulture)));
    }

    private static Answer FlushCards(JObject req)
    {
        long cd = Cooldown("shop_cards", 0);
        state.cooldownEnds[(Str(req, "playerid"), "shop_cards", 0)] = state.Now + cd * 1000;
        return Json(Ret(0, "ok", new { cd = cd.ToString(CultureInfo.InvariantCulture) }));
    }

    private static Answer ViewGemAd(JObject req)
    {
        int.TryParse(Str(req, "index"), out int index);
        JArray gems = state.shopConfig["shop_gems"] as JArray;
        if (gems == null || index < 0 || index >= gems.Count)
        {
            return Json(Ret(1, "no such gem offer"));
        }
        var key = (Str(req, "playerid"), index);
        state.gemAdViews.TryGetValue(key, out int views);
        if (views >= (gems[index].Value<int?>("totaladcount") ?? 0))
        {
            return Json(Ret(2, "no more ads today", new { curadcount = views }));
        }
        state.gemAdViews[key] = ++views;
        return Json(Ret(0, "ok", new { curadcount = views }));
    }

    // ---- Leagues: records per league type, trophies per period, chests at settlement ----

    // Groupattack (horde) is a time to beat, lower is better; the other leagues count up.
    private static bool Better(string league, long a, long b) => league == "Groupattack" ? a < b : a > b;

    private static List<(string player, Record cups)> Standing(long period)
    {
        return state.cups.Where(c => c.Key.period == period)
            .OrderByDescending(c => c.Value.value).ThenBy(c => c.Value.sequence)
            .Select(c => (c.Key.player, c.Value)).ToList();
    }

    private static int ChestsEarned(string player, string chest)
    {
        int earned = 0;
        foreach (long period in state.cups.Keys.Select(k => k.period).Distinct().Where(p => p < state.Period))
        {
            int place = Standing(period).FindIndex(s => s.player == player);
            if (place >= 0 && place < state.prizes.Count && state.prizes[place] == chest)
            {
                earned++;
            }
        }
        state.chestsClaimed.TryGetValue((player, chest), out int claimed);
        return earned - claimed;
    }

    private static object Chest(string chest) => new
    {
        chesttype = chest,
        extdrop = new[] { new { id = "coin", count = state.chests[chest].coins } },
        drop_rate = state.chests[chest].dropRate
    };

    private static Answer LeagueInfo(JObject req)
    {
        string player = Str(req, "playerid");
        long period = state.Period;
        string hottest = state.records.Keys.Where(k => k.period == period).GroupBy(k => k.league)
            .OrderByDescending(g => g.Count()).Select(g => g.Key).FirstOrDefault() ?? "";
        return Json(Ret(0, "ok", new
        {
            curtime = state.Now / 1000,
            settletime = (period + 1) * state.periodSeconds,
            leaguerewards = new { bigbox = ChestsEarned(player, "bigbox"), midbox = ChestsEarned(player, "midbox") },
            randadindex = hottest
        }));
    }

    private static Answer LeagueRecord(JObject req)
    {
        string player = Str(req, "playerid");
        string league = Str(req, "leaguetype");
        if (player == "" || league == "")
        {
            return Json(Ret(1, "playerid or leaguetype missing"));
        }
        long value = req.Value<long?>("usetime") ?? 0;
        long period = state.Period;
        var key = (period, league, player);
        bool best = !state.records.TryGetValue(key, out Record old) || Better(league, value, old.value);
        if (best)
        {
            state.records[key] = new Record { value = value, sequence = ++state.sequence };
            state.cups.TryGetValue((period, player), out Record cups);
            state.cups[(period, player)] = new Record { value = (cups?.value ?? 0) + 1, sequence = state.sequence };
        }
        Record mine = state.records[key];
        // explevel carries the player's place in this league for the period.
        int place = 1 + state.records.Count(r => r.Key.period == period && r.Key.league == league && r.Key.player != player &&
            (Better(league, r.Value.value, mine.value) || (r.Value.value == mine.value && r.Value.sequence < mine.sequence)));
        return Json(Ret(0, "ok", new { keys = new object[0], otherreward = new object[0], cups = best ? 1 : 0, explevel = place }));
    }

    private static Answer LeagueChest(JObject req)
    {
        string player = Str(req, "playerid");
        string chest = Str(req, "chesttype");
        if (!state.chests.ContainsKey(chest) || ChestsEarned(player, chest) <= 0)
        {
            return Json(Ret(1, "no chest to open"));
        }
        state.chestsClaimed.TryGetValue((player, chest), out int claimed);
        state.chestsClaimed[(player, chest)] = claimed + 1;
        return Json(Ret(0, "ok", Chest(chest)));
    }

    private static Answer Leaderboard(JObject req)
    {
        var standing = Standing(state.Period);
        int first = Math.Max(0, req.Value<int?>("firstpos") ?? 0);
        int end = Math.Min(standing.Count, Math.Max(first, req.Value<int?>("endpos") ?? 0));
        var items = new List<object>();
        for (int i = first; i < end; i++)
        {
            string player = standing[i].player;
            string name = state.profiles.TryGetValue(player, out JObject profile) ? profile.Value<string>("playerName") : null;
            items.Add(new
            {
                playerid = player,
                playername = string.IsNullOrEmpty(name) ? player : name,
                score = standing[i].cups.value.ToString(CultureInfo.InvariantCulture),
                order = i + 1
            });
        }
        return Json(Ret(0, "ok", new { leaderboard = items, rewards = state.prizes.Select(Chest).ToArray() }));
    }
}
