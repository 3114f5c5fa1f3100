/*
 * Wraps the game's calls to its backend. Each public method fills a serializable request object
 * and converts it to JSON with JsonUtility. It then passes the URL, a success callback, a failure
 * callback, an optional body and an optional timeout to Http.inst.Load. Most responses are parsed
 * into the matching ...Ret struct before they reach the caller; payment, order and ad-link calls
 * pass the raw text through instead. Every request depends on the base address from ServerAdd and
 * on the device id set in Awake, so Awake must run before any request is built. Between
 * GetServerTime calls, a coroutine advances serverTime locally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds no request queue or retry logic. Each call is independent, and its outcome reaches the
/// caller only through the callbacks it was given.
/// </summary>
public class ZalviToServer : MonoBehaviour
{
    /// <summary>
    /// The address pieces are joined by plain string concatenation with no separator added. So head
    /// carries the scheme, and each host string must end with "/".
    /// </summary>
    private string head = "https://";
    private string addressDev = "192.168.0.194/";
    private string addressChina = "cn-server.example/";
    private string addressOversea = "global-server.example/";

    /// <summary>
    /// Inserted between the base address and "/index.php/..." for the per-game endpoints. Calls
    /// under pay/, adstatistics/, developer/ and srvtime.php leave it out.
    /// </summary>
    private string game = "zombieblastcrew_android";
    private string ServerAdd => Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? (ModeSetting.inst.version == GameVersion.Dev ? head + addressDev : !ModeSetting.inst.isOversea ? head + addressChina : head + addressOversea);
    /// <summary>
    /// Sent only inside the Exchange request body.
    /// </summary>
    private string appsecret = "YOUR_APP_SECRET";

    /// <summary>
    /// Assigned in Awake. If several instances exist, the last one to wake is the one the rest of
    /// the game reaches.
    /// </summary>
    public static ZalviToServer inst;
    /// <summary>
    /// Set from the server by GetServerTime, then advanced by 1000 for each second the Start
    /// coroutine waits.
    /// </summary>
    public long serverTime;
    /// <summary>
    /// Written only by GetExchangeState. If that call fails, it keeps its previous value, which is
    /// false until the first success.
    /// </summary>
    public bool isExchangeEnable;
    /// <summary>
    /// Assigned only in Awake from BelveDex.Utils.GetUniqueDeviceId(). It is sent as both userid
    /// and playerid, so requests built before Awake carry no id.
    /// </summary>
    private string id;

    //获取活动标签：Activity/getactivitytag
    [Serializable]
    struct GetActivityReq
    {
        /// <summary>
        /// JsonUtility maps fields by exact name. Every field name in these request and response
        /// types is therefore the JSON key the server uses. Renaming one drops it from the payload,
        /// or leaves it at its default when a response is parsed.
        /// </summary>
        public string userid;
    }
    [Serializable]
    public struct ActivityTag
    {
        public bool redtag;
        public bool display;
    }
    [Serializable]
    public struct GetActivityRet
    {
        public int ret;
        public string msg;
        public ActivityTag data;
    }

    //获取活动详细数据：Activity/getactivitydata
    [Serializable]
    public struct GetActivityDataRet
    {
        public int ret;
        public string msg;
        public Activity[] data;
    }
    [Serializable]
    public struct Activity
    {
        public string description;
        public string start_disp;
        public string end_disp;
        public string start_time;
        public string end_time;
        public ActivityReward[] rewards;
        public string img;
        public string md5;
        public int activityid;
        public int status; //-2：已结束,活动已结束;-1：没有参加过活动, 准备结算中;0:已结算，奖励未领取;1：已经领取;2;参与中,活动进行中;
    }
    [Serializable]
    public struct ActivityReward
    {
        /// <summary>
        /// JsonUtility reads enum fields as their integer values. The server's number must match
        /// DailyRewardType's underlying value, not its name.
        /// </summary>
        public DailyRewardType category; //礼品类别
        public int type; //类别为gah时:(1:金币;2:宝石;3:卡牌,4体力;) 类别为相应商店时:随机到的ID
        public int count; //奖励数量
    }

    //领取奖励：Activity/getactivityreward
    [Serializable]
    struct GetActivityRewardReq
    {
        public string userid;
        public int activityid;
    }
    [Serializable]
    public struct GetActivityRewardRet
    {
        public int ret;
        public string msg;
        public ActivityRewardResult data;
    }
    [Serializable]
    public struct ActivityRewardResult
    {
        public int activityid;
        public int status;
        public ActivityReward[] rewards;
    }
    [Serializable]
    public class OrderInfo
    {
        public string appid;
        public string channel;
        public string productid;
        public string userid;
    }
    [Serializable]
    public class AppstoreVerifyReq
    {
        public string bill_id;
        public string receiptdata;
        public string packagename;
        public string version;
        public string price;
        public string currency;
    }

    [Serializable]
    public class AppstoreVerifyRet
    {
        public int code;
        public string productid;
    }

    [Serializable]
    public class AlipayOrderInfo
    {
        public string packagename;
        public string version;
        public string channel;
        public string productid;
        public string userid;
        public string price;
    }

    [Serializable]
    public class AlipayVerifyRet
    {
        public int code;
        public string msg;
        public string data;
    }

	/// <summary>
	/// Posts the device id to getactivitytag and hands the parsed reply to onSuccess. The
	/// transport's failure callback is forwarded unchanged.
	/// </summary>
	public void GetActivityTag(Action<GetActivityRet> onSuccess, Action onFail)
    {
        GetActivityReq info = new GetActivityReq
        {
            userid = id
        };
        Http.inst.Load(ServerAdd + game + "/index.php/Activity/getactivitytag", (result) =>
        {
            // Keys missing from the reply leave fields at their defaults: ret 0, msg null, data
            // with both flags false. Text that is not valid JSON makes FromJson throw inside this
            // lambda, so onSuccess never runs and this code does not call onFail.
            var ret = JsonUtility.FromJson<GetActivityRet>(result);
            onSuccess(ret);
        }, () =>
        {
            onFail();
        },
        JsonUtility.ToJson(info));
    }

    /// <summary>
    /// Uses the same device-id request as GetActivityTag but a different endpoint. The reply's data
    /// is parsed as an array of Activity.
    /// </summary>
    public void GetActivityData(Action<GetActivityDataRet> onSuccess, Action onFail)
    {
        GetActivityReq info = new GetActivityReq
        {
            userid = id
        };
        Http.inst.Load(ServerAdd + game + "/index.php/Activity/getactivitydata", (result) =>
        {
            var ret = JsonUtility.FromJson<GetActivityDataRet>(result);
            onSuccess(ret);
        }, () =>
        {
            onFail();
        },
        JsonUtility.ToJson(info));
    }
    /// <summary>
    /// Sends the chosen activity id with the device id. The result echoes the activity id and
    /// status with the granted rewards.
    /// </summary>
    public void GetActivityReward(int activityId, Action<GetActivityRewardRet> onSuccess, Action onFail)
    {
        GetActivityRewardReq info = new GetActivityRewardReq
        {
            userid = id,
            activityid = activityId
        };
        Http.inst.Load(ServerAdd + game + "/index.php/Activity/getactivityreward", (result) =>
        {
            GetActivityRewardRet ret = JsonUtility.FromJson<GetActivityRewardRet>(result);
            onSuccess(ret);
        }, () =>
        {
            onFail();
        },
        JsonUtility.ToJson(info));
    }

    /// <summary>
    /// Parsed straight from the getAdTag reply. Both ad lists are arrays of AdInfo, each with an
    /// index and its image files.
    /// </summary>
    [Serializable]
    public struct AdFlag
    {
        public float ratio;
        public bool flag;
        public AdInfo[] partnerad;
        public AdInfo[] selfad;
        public float partner_ratio;
    }

    [Serializable]
    public struct AdInfo
    {
        public int index;
        public AdImg[] filelist;
    }

    [Serializable]
    public struct AdImg
    {
        public string ad_img_url;
        public string md5;
    }

    /// <summary>
    /// Identifies the app by channel and package identifier only, with no user id. It calls the
    /// shared adstatistics service rather than the per-game path.
    /// </summary>
    public void GetLinkAdTag(Action<AdFlag> onSuccess, Action onFail)
    {
        AdFlagReq info = new AdFlagReq
        {
            channel = ModeSetting.inst.channel.ToString(),
            packagename = Application.identifier
        };
        Http.inst.Load(ServerAdd + "adstatistics/index.php/Advertising/getAdTag", (json) =>
        {
            var ret = JsonUtility.FromJson<AdFlag>(json);
            onSuccess(ret);
        }, () =>
        {
            onFail();
        },
        JsonUtility.ToJson(info));
    }
    [Serializable]
    public struct AdFlagReq
    {
        public string channel;
        public string packagename;

    }
    /// <summary>
    /// Fetches the ad URL from the server, passing the response text to onSuccess unparsed. Its
    /// AdUrlReq leaves tag empty and index at 0, unlike the overload below.
    /// </summary>
    public void GetLinkAdUrl(Action<string> onSuccess, Action onFail)
    {
        AdUrlReq info = new AdUrlReq
        {
            channel = ModeSetting.inst.channel.ToString(),
            packagename = Application.identifier,
            devicetype = SystemInfo.deviceType.ToString(),
            appversion = Application.version
        };
        // The request JSON travels as a query parameter, so it is URL-escaped and no body argument
        // is passed to Load.
        Http.inst.Load(ServerAdd + "adstatistics/index.php/Advertising/openadurl?data=" + WWW.EscapeURL(JsonUtility.ToJson(info)), (adUrl) =>
        {
            onSuccess(adUrl);
        }, () =>
        {
            onFail();
        });
    }
    [Serializable]
    public struct AdUrlReq
    {
        public string channel;
        public string packagename;
        public string devicetype;
        public string appversion;
        public string tag;
        public int index;
    }
    /// <summary>
    /// Builds the same kind of URL locally and returns it without sending any request. tag is
    /// "partnerad" when isPartnerAd is true, otherwise "selfad", and index selects the entry.
    /// Example: GetLinkAdUrl(2, true) encodes tag "partnerad" and index 2 into the data parameter.
    /// </summary>
    public string GetLinkAdUrl(int index, bool isPartnerAd)
    {
        AdUrlReq info = new AdUrlReq
        {
            channel = ModeSetting.inst.channel.ToString(),
            packagename = Application.identifier,
            devicetype = SystemInfo.deviceType.ToString(),
            appversion = Application.version,
            tag = isPartnerAd ? "partnerad" : "selfad",
            index = index
        };
        return ServerAdd + "adstatistics/index.php/Advertising/openadurl?data=" + WWW.EscapeURL(JsonUtility.ToJson(info));
    }
    


    [Serializable]
    struct ExchangeReq
    {
        public string appsecret;
        public string userid;
        public string cdkey;
    }
    [Serializable]
    public struct ExchangeRet
    {
        public int ret;
        public string msg;
        public ExchangeProduct[] productid;
    }
    [Serializable]
    public struct ExchangeProduct
    {
        public string productid;
        public string count;
    }

    //兑换码: developer/index.php/Admin/Ajax/usecdkey
    public void Exchange(string code, Action<ExchangeRet> onSuccess, Action onFail)
    {
        // Exchanges a redeem code. The body carries appsecret, the device id and the raw code, and
        // the reply lists products as string id and string count pairs.
        var req = new ExchangeReq
        {
            appsecret = appsecret,
            userid = id,
            cdkey = code
        };
        Http.inst.Load(ServerAdd + "developer/index.php/Admin/Ajax/usecdkey", (result) =>
        {
            var ret = JsonUtility.FromJson<ExchangeRet>(result);
            onSuccess(ret);
        }, () =>
        {
            onFail();
        },
        JsonUtility.ToJson(req));
    }

    /// <summary>
    /// Both callbacks are optional. On success, the parsed flag is stored in isExchangeEnable
    /// before onGetResult receives it.
    /// </summary>
    public void GetExchangeState(Action<bool> onGetResult = null, Action onFailed = null)
    {
        Http.inst.Load(ServerAdd + "pay/index.php/Gamecontroller/getredeemcodeswitch?" + "packagename=" + Application.identifier + "&channel=" + ModeSetting.inst.channel.ToString() + "&version=" + Application.version, (ret) =>
        {
            try
            {
                // bool.Parse accepts only "true" or "false", in any case and with surrounding
                // whitespace. A reply such as "1" or an empty body throws, and the catch sends it
                // to onFailed, leaving isExchangeEnable unchanged.
                isExchangeEnable = bool.Parse(ret);
                onGetResult?.Invoke(isExchangeEnable);
            }
            catch (System.Exception)
            {
                onFailed?.Invoke();
            }
        }, () =>
        {
            onFailed?.Invoke();
        });
        
    }
    [Serializable]
    struct RegisterTrackReq
    {
        public string cmd;
        public string userid;
        public string devicetype;
        public string mobile;
        public string address;
        public string channel;
        public string os;
        public string oslanguage;
        public string appid;
        public string appversion;
    }
    /// <summary>
    /// Sends a "pointregister" record describing the device, OS, language, app and channel. The
    /// success lambda is empty, so the caller only hears about failures, and address is always sent
    /// empty.
    /// </summary>
    public void RegisterTrack(Action onFail)
    {
        RegisterTrackReq info = new RegisterTrackReq
        {
            cmd = "pointregister",
            userid = id,
            devicetype = SystemInfo.deviceType.ToString(),
            mobile = SystemInfo.deviceModel,
            address = "",
            channel = ModeSetting.inst.channel.ToString(),
            os = SystemInfo.operatingSystem,
            oslanguage = Application.systemLanguage.ToString(),
            appid = Application.identifier,
            appversion = Application.version
        };
        Http.inst.Load(ServerAdd + game + "/index.php/Event", (result) =>
        {

        }, () =>
        {
            onFail();
        },
        JsonUtility.ToJson(info));
    }

    /// <summary>
    /// Member names are sent verbatim as the cmd string through ToString. Renaming a member changes
    /// the value the server receives.
    /// </summary>
    public enum TrackEventType
    {
        pointlogin,
        pointlogout,
        game_start,
        game_over,
        ad_offer,
        ad_start,
        ad_complete,
        store_opened,
        iap_transaction,
        enteractivity,
        finishactivity,
        get_reward,
        buy,
        buy_success,
        use,
        point,
        share_start,
        share_complete,
    }

    [Serializable]
    public struct TrackEventReq
    {
        public string cmd;
        public string userid;
        public string copyid; //游戏关卡ID
        public string advid; //广告商id
        public string productid; //产品id
        public string tournamentid; //竞赛活动id
        public string platform;
        public string desc;
        public bool flag;
    }
    /// <summary>
    /// Builds one event record and fills one or two fields from param, depending on cmd. Types
    /// without a case, such as pointlogin or buy, send only cmd and userid, and param is ignored.
    /// The reply is discarded, and onFail is optional.
    /// </summary>
    public void TrackEvent(TrackEventType cmd, string param, Action onFail = null)
    {
        TrackEventReq info = new TrackEventReq
        {
            cmd = cmd.ToString(),
            userid = id
        };
        switch (cmd)
        {
            case TrackEventType.game_start:
                info.copyid = param;
                break;
            case TrackEventType.game_over:
                // param must look like "copyid$flag". Example: "12$True" gives copyid "12" and
                // flag true. A missing "$" makes param_[1] throw, a flag that is not true or false
                // makes bool.Parse throw, and either way no request is sent.
                string[] param_ = param.Split('$');
                info.copyid = param_[0];
                info.flag = bool.Parse(param_[1]);
                break;
            case TrackEventType.ad_offer:
            case TrackEventType.ad_start:
            case TrackEventType.ad_complete:
                info.advid = param;
                break;
            case TrackEventType.store_opened:
            case TrackEventType.iap_transaction:
                info.productid = param;
                break;
            case TrackEventType.enteractivity:
            case TrackEventType.finishactivity:
                info.tournamentid = param;
                break;
            case TrackEventType.share_start:
                // param is read as "desc_platform", split on every underscore. Example:
                // "invite_wechat" gives desc "invite" and platform "wechat". A desc that itself
                // contains "_" shifts the parts, and a param with no "_" throws.
                string[] shareParam = param.Split('_');
                info.platform = shareParam[1];
                info.desc = shareParam[0];
                break;
            case TrackEventType.share_complete:
                // Same layout as share_start plus a third part for the flag. Example:
                // "invite_wechat_True" gives desc "invite", platform "wechat" and flag true.
                string[] shareResult = param.Split('_');
                info.platform = shareResult[1];
                info.desc = shareResult[0];
                info.flag = bool.Parse(shareResult[2]);
                break;
            default:
                break;
        }
        // Shares the Event endpoint with RegisterTrack; only the cmd value tells the two kinds of
        // record apart.
        Http.inst.Load(ServerAdd + game + "/index.php/Event", (result) =>
        {

        }, () =>
        {
            onFail?.Invoke();
        },
        JsonUtility.ToJson(info));
    }

    /// <summary>
    /// Requests a bill number for product pid under the shared pay service. The raw response text
    /// is handed to onGetOrderId as the order id.
    /// </summary>
    public void GetOrderId(string pid, Action<string> onGetOrderId, Action onFailed)
    {
        OrderInfo info = new OrderInfo
        {
            appid = Application.identifier,
            channel = ModeSetting.inst.channel.ToString(),
            productid = pid,
            userid = id
        };
        var data = JsonUtility.ToJson(info);
        // The order JSON is Base64-encoded with CryptoPrefs.Base64Encode and placed in the query
        // string. timeout is named, so no body is passed, and the limit is 20.
        Http.inst.Load(ServerAdd + "pay/index.php/GetBillNumber/getbillno?data=" + CryptoPrefs.Base64Encode(data), (ret) =>
        {
            onGetOrderId(ret);
        }, () =>
        {
            onFailed();
        },
        timeout: 20);
    }

    /// <summary>
    /// Sends the bill, receipt, price and currency with the package and app version for
    /// verification, and gives the raw reply text to onGetRet. Parsing it is left to the caller.
    /// </summary>
    public void AppstoreVerify(string bill, string receipt, string price, string currency, Action<string> onGetRet, Action onFailed)
    {
        AppstoreVerifyReq req = new AppstoreVerifyReq();
        req.packagename = Application.identifier;
        req.bill_id = bill;
        req.receiptdata = receipt;
        req.version = Application.version;
        req.price = price;
        req.currency = currency;
        // Dev builds call CallbackDev while all other versions call Callback. Both send the same
        // body with a 60 timeout.
        if (ModeSetting.inst.version == GameVersion.Dev)
        {
            Http.inst.Load(ServerAdd + "pay/index.php/CallbackDev/MulPlatformVerify", (ret) =>
            {
                onGetRet(ret);
            }, () =>
            {
                onFailed();
            },
            JsonUtility.ToJson(req), 60);
        }
        else
        {
            Http.inst.Load(ServerAdd + "pay/index.php/Callback/MulPlatformVerify", (ret) =>
            {
                onGetRet(ret);
            }, () =>
            {
                onFailed();
            },
            JsonUtility.ToJson(req), 60);
        }
    }

    /// <summary>
    /// Like GetOrderId but against the Alipay prepareorder endpoint. It adds version and price, and
    /// sends the Base64-encoded JSON as the body rather than in the URL.
    /// </summary>
    public void GetAliPayOrderId(string pid, string price, Action<string> onGetOrderId, Action onFailed)
    {
        AlipayOrderInfo info = new AlipayOrderInfo
        {
            packagename = Application.identifier,
            channel = ModeSetting.inst.channel.ToString(),
            productid = pid,
            userid = id,
            version = Application.version,
            price = price
        };
        // The body is Base64 of the JSON, not the JSON itself, so the server must decode before
        // parsing.
        var data = CryptoPrefs.Base64Encode(JsonUtility.ToJson(info));
        Http.inst.Load(ServerAdd + "pay/index.php/Alipay/prepareorder", (ret) =>
        {
            onGetOrderId(ret);
        }, () =>
        {
            onFailed();
        },
        data,
        timeout: 20);
    }

    /// <summary>
    /// Confirms a purchase by sending only the bill, Base64-encoded, as the body with a 60 timeout.
    /// The reply text is passed through raw.
    /// </summary>
    public void AlipayVerify(string bill, Action<string> onGetRet, Action onFailed)
    {
        Http.inst.Load(ServerAdd + "pay/index.php/Alipay/ConfirmPurchase", (ret) =>
        {
            onGetRet(ret);
        }, () =>
        {
            onFailed();
        },
        CryptoPrefs.Base64Encode(bill),
        60);
    }

    [Serializable]
    public struct RedeemLostRet
    {
        public List<ExchangeProduct> data;
    }

    /// <summary>
    /// Asks the pay service to return purchases not yet granted to this device id. The id and
    /// identifiers are concatenated into the query string unescaped.
    /// </summary>
    public void RedeemLostPurchase(Action<RedeemLostRet> onGetResult, Action onFailed = null)
    {
        Http.inst.Load(ServerAdd + "pay/index.php/Callback/retryrecharge?userid=" + id + "&channel=" + ModeSetting.inst.channel.ToString() + "&packagename=" + Application.identifier, (ret) =>
        {
            // The reply is parsed only if its text contains the substring "data" anywhere. Any
            // other reply, such as an empty body, goes to onFailed instead of onGetResult.
            if (ret.Contains("data"))
            {
                var info = JsonUtility.FromJson<RedeemLostRet>(ret);
                onGetResult?.Invoke(info);
            }
            else
            {
                onFailed?.Invoke();
            }
        }, () =>
        {
            onFailed?.Invoke();
        });

    }

    [Serializable]
    public struct SyncDataReq
    {
        public string playerid;
        public string type;
    }
    [Serializable]
    public struct SyncDataRet
    {
        public int ret;
        public string msg;
        public PlayerData data;
    }

    /// <summary>
    /// The body is whatever playerData.convertToJson() returns, sent with a 60 timeout. The reply
    /// is parsed as SyncDataRet, whose data is a PlayerData.
    /// </summary>
    public void UploadSyncData(PlayerData playerData, Action<SyncDataRet> onGetResult, Action onFailed = null)
    {
        Http.inst.Load(ServerAdd + game + "/index.php/Cloud/update", (ret) =>
        {
            onGetResult?.Invoke(JsonUtility.FromJson<SyncDataRet>(ret));
        }, () =>
        {
            onFailed?.Invoke();
        },
        playerData.convertToJson(),
        60);


    }

    [Serializable]
    public struct SyncData
    {
        public string playerid;
        public List<SyncTagData> updatefield;
    }
    [Serializable]
    public struct SyncTagData
    {
        public string attribute;
        public string val;
    }

    /// <summary>
    /// Sends only the given attributes. JsonUtility cannot serialise a Dictionary, so each pair is
    /// copied into a SyncTagData list first. An empty dictionary still sends a request with an
    /// empty updatefield.
    /// </summary>
    public void UploadSyncData(Dictionary<string,string> tags, Action<SyncDataRet> onGetResult, Action onFailed = null)
    {
        SyncData data = new SyncData();
        data.playerid = id;
        data.updatefield = new List<SyncTagData>();
        foreach(KeyValuePair<string, string> tag in tags)
        {
            var cell = new SyncTagData();
            cell.attribute = tag.Key;
            cell.val = tag.Value;
            data.updatefield.Add(cell);
        }
        Http.inst.Load(ServerAdd + game + "/index.php/Cloud/updateTag", (ret) =>
        {
            onGetResult?.Invoke(JsonUtility.FromJson<SyncDataRet>(ret));
        }, () =>
        {
            onFailed?.Invoke();
        },
        JsonUtility.ToJson(data),
        30);


    }

    /// <summary>
    /// Requests the stored PlayerData for this device id. type is left unset here, and the reply's
    /// data field carries the player data.
    /// </summary>
    public void DownloadSyncData(Action<SyncDataRet> onGetResult, Action onFailed = null)
    {
        SyncDataReq req = new SyncDataReq();
        req.playerid = id;
        Http.inst.Load(ServerAdd + game + "/index.php/Cloud/get", (ret) =>
        {
            onGetResult?.Invoke(JsonUtility.FromJson<SyncDataRet>(ret));
        }, () =>
        {
            onFailed?.Invoke();
        },
        JsonUtility.ToJson(req),
        60);


    }

    /// <summary>
    /// Filled from getshoplist. Array and list fields absent from the reply come back empty rather
    /// than null, because JsonUtility creates them during parsing.
    /// </summary>
    [Serializable]
    public struct ShopConfig
    {
        public SubscriptionItem[] feedback_characters;
        public ShopGift[] firstrechargebag;
        public ShopGift[] shop_giftpacks;
        public ShopChest[] shop_chests;
        public ShopCards shop_cards;
        public ShopCoin[] shop_coins;
        public ShopGem[] shop_gems;
    }
    [Serializable]
    public struct SubscriptionItem
    {
        public string giftid;
        public string description;
        public List<ShopUnit> daily_extrewards;
        public string price;
        public string productid;
    }
    [Serializable]
    public struct ShopGift
    {
        public string giftid;
        public string description;
        public List<ShopUnit> rewards;
        public string price;
        public string productid;
    }
    [Serializable]
    public struct ShopChest
    {
        public string chestid;
        public string description;
        public string chesttype;
        public string drop_rate;
        public List<ShopUnit> cost;
        public string adswitch;
        public long adcdtime;
    }
    [Serializable]
    public struct ShopCards
    {
        public List<ShopUnit> flushcost;
        public List<ShopUnit> cardcost;
        public long flushcd;
    }
    [Serializable]
    public struct ShopCoin
    {
        public string coinid;
        public string description;
        public List<ShopUnit> rewards;
        public List<ShopUnit> cost;
        public string adswitch;
        public long adcdtime;
    }
    [Serializable]
    public struct ShopGem
    {
        public string gemid;
        public string description;
        public string price;
        public string productid;
        public List<ShopUnit> rewards;
        public string discountdesc;
        public string hotdesc;
        public string adswitch;
        public long adcdtime;
        public int totaladcount;
        public int curadcount;
    }

    [Serializable]
    public struct ShopUnit
    {
        public string id;
        public int count;
    }
    public void GetShopConfig(Action<ShopConfig> onGetResult, Action onFailed = null)
    {
        SyncDataReq req = new SyncDataReq();
        req.playerid = id;
        // The only SyncDataReq sender that sets type explicitly, to an empty string. The other
        // callers leave it unassigned.
        req.type = "";
        Http.inst.Load(ServerAdd + game + "/index.php/Shop/getshoplist", (ret) =>
        {
            onGetResult?.Invoke(JsonUtility.FromJson<ShopConfig>(ret));
        }, () =>
        {
            onFailed?.Invoke();
        },
        JsonUtility.ToJson(req),
        30);
    }

    [Serializable]
    public struct RefreshShopTimeReq
    {
        public string playerid;
        public string tag; //刷新类别
        public int index; //顺序
        public bool flush; //1：刷新, 0：购买(无购买不请求)
        public string type;
    }
    [Serializable]
    public struct RefreshShopTimeRet
    {
        public int ret;
        public string msg;
        public string data;
    }
    /// <summary>
    /// Maps the reward type to the shop section tag. Chest, Coin and Card have their own tags, and
    /// every other DailyRewardType falls through to "shop_gems". Example:
    /// RefreshShopTime(DailyRewardType.Coin, 3, true, ...) sends tag "shop_coins", index 3 and
    /// flush true.
    /// </summary>
    public void RefreshShopTime(DailyRewardType type, int slotIndex, bool isClear, Action<RefreshShopTimeRet> onGetResult, Action onFailed = null)
    {
        RefreshShopTimeReq req = new RefreshShopTimeReq();
        req.playerid = id;
        if (type == DailyRewardType.Chest)
            req.tag = "shop_chests";
        else if (type == DailyRewardType.Coin)
            req.tag = "shop_coins";
        else if (type == DailyRewardType.Card)
            req.tag = "shop_cards";
        else
            req.tag = "shop_gems";

        req.type = "";
        req.index = slotIndex;
        req.flush = isClear;
        Http.inst.Load(ServerAdd + game + "/index.php/Shop/flushshop", (ret) =>
        {
            onGetResult?.Invoke(JsonUtility.FromJson<RefreshShopTimeRet>(ret));
        }, () =>
        {
            onFailed?.Invoke();
        },
        JsonUtility.ToJson(req),
        30);
    }

    [Serializable]
    public struct ShopCardsRet
    {
        public int ret;
        public string msg;
        public ShopCardsData data;
    }
    [Serializable]
    public struct ShopCardsData
    {
        public string cd;
    }
    /// <summary>
    /// Sends only the device id to flushcardswithgem. The reply's data holds the card cooldown as a
    /// string.
    /// </summary>
    public void GetShopCards(Action<ShopCardsRet> onGetResult, Action onFailed = null)
    {
        SyncDataReq req = new SyncDataReq();
        req.playerid = id;
        Http.inst.Load(ServerAdd + game + "/index.php/Shop/flushcardswithgem", (ret) =>
        {
            onGetResult?.Invoke(JsonUtility.FromJson<ShopCardsRet>(ret));
        }, () =>
        {
            onFailed?.Invoke();
        },
        JsonUtility.ToJson(req),
        30);
    }

    [Serializable]
    public struct WatchedGemAdReq
    {
        public string playerid;
        public string index;
    }
    [Serializable]
    public struct WatchedGemAdRet
    {
        public int ret;
        public string msg;
        public GemAdWatched data;
    }
    [Serializable]
    public struct GemAdWatched
    {
        public int curadcount;
    }
    /// <summary>
    /// Reports one gem-ad view for the slot given as a string index. The reply returns the updated
    /// curadcount.
    /// </summary>
    public void WatchedGemAd(string index, Action<WatchedGemAdRet> onGetResult, Action onFailed = null)
    {
        WatchedGemAdReq req = new WatchedGemAdReq();
        req.playerid = id;
        req.index = index;
        Http.inst.Load(ServerAdd + game + "/index.php/Shop/viewgemad", (ret) =>
        {
            onGetResult?.Invoke(JsonUtility.FromJson<WatchedGemAdRet>(ret));
        }, () =>
        {
            onFailed?.Invoke();
        },
        JsonUtility.ToJson(req),
        30);
    }

    [Serializable]
    public struct CharactersRet
    {
        public int ret;
        public string msg;
        public CharactersData[] data;
    }
    [Serializable]
    public struct CharactersData
    {
        public string name;
        public int cost;
    }
    /// <summary>
    /// Fetches the hero sale list, each entry a name with an integer cost.
    /// </summary>
    public void GetCharacters(Action<CharactersRet> onGetResult, Action onFailed = null)
    {
        SyncDataReq req = new SyncDataReq();
        req.playerid = id;
        Http.inst.Load(ServerAdd + game + "/index.php/Shop/getheroisaleconfig", (ret) =>
        {
            onGetResult?.Invoke(JsonUtility.FromJson<CharactersRet>(ret));
        }, () =>
        {
            onFailed?.Invoke();
        },
        JsonUtility.ToJson(req),
        30);
    }


    /// <summary>
    /// The member name is sent as leaguetype by GetLiveEventRewards, so renaming a member changes
    /// the request.
    /// </summary>
    public enum LiveEventType
    {
        Groupattack,
        GetCarter,
        Quickattack
    }
    [Serializable]
    public struct LiveEventInfo
    {
        public int ret;
        public string msg;
        public LiveEventData data;
    }
    [Serializable]
    public struct LiveEventData
    {
        public long curtime;
        public long settletime;
        public LevelEventChestReward leaguerewards;
        public string randadindex;
    }

    [Serializable]
    public struct LevelEventChestReward
    {
        public int bigbox;
        public int midbox;
    }
    public void GetLiveEventInfo(Action<LiveEventInfo> onGetResult, Action onFailed = null)
    {
        SyncDataReq req = new SyncDataReq();
        req.playerid = id;
        Http.inst.Load(ServerAdd + game + "/index.php/Leaderboard/getleagueinfo", (ret) =>
        {
            onGetResult?.Invoke(JsonUtility.FromJson<LiveEventInfo>(ret));
        }, () =>
        {
            onFailed?.Invoke();
        },
        JsonUtility.ToJson(req),
        30);
    }
    [Serializable]
    public struct GetLiveEventRewardsReq
    {
        public string playerid;
        public int usetime;
        public string leaguetype;
    }
    [Serializable]
    public struct GetLiveEventRewardsRet
    {
        public int ret;
        public string msg;
        public LiveEventRewards data;
    }
    [Serializable]
    public struct LiveEventRewards
    {
        public List<ShopUnit> keys;
        public List<ShopUnit> otherreward;
        public int cups;
        public int explevel;
    }
    /// <summary>
    /// Records a finished live event run. The elapsed value goes as usetime and the event kind as
    /// its enum name, for example "Quickattack". The reply lists keys, other rewards, cups and
    /// explevel.
    /// </summary>
    public void GetLiveEventRewards(LiveEventType type, int time, Action<GetLiveEventRewardsRet> onGetResult, Action onFailed = null)
    {
        GetLiveEventRewardsReq req = new GetLiveEventRewardsReq();
        req.playerid = id;
        req.usetime = time;
        req.leaguetype = type.ToString();
        Http.inst.Load(ServerAdd + game + "/index.php/Leaderboard/updateleaguerecord", (ret) =>
        {
            onGetResult?.Invoke(JsonUtility.FromJson<GetLiveEventRewardsRet>(ret));
        }, () =>
        {
            onFailed?.Invoke();
        },
        JsonUtility.ToJson(req),
        30);
    }

    [Serializable]
    public struct GetLiveEventChestReq
    {
        public string playerid;
        public string chesttype;
    }
    [Serializable]
    public struct GetLiveEventChestRet
    {
        public int ret;
        public string msg;
        public LiveEventChestReward data;
    }
    [Serializable]
    public struct LiveEventChestReward
    {
        public string chesttype;
        public List<ShopUnit> extdrop;
        public string drop_rate;
    }
    public void GetLiveEventChest(bool isMidChest, Action<GetLiveEventChestRet> onGetResult, Action onFailed = null)
    {
        GetLiveEventChestReq req = new GetLiveEventChestReq();
        req.playerid = id;
        // The two strings match the bigbox and midbox fields of LevelEventChestReward. Any false
        // value asks for the big chest.
        req.chesttype = isMidChest ? "midbox" : "bigbox";
        Http.inst.Load(ServerAdd + game + "/index.php/Leaderboard/getleaguechest", (ret) =>
        {
            onGetResult?.Invoke(JsonUtility.FromJson<GetLiveEventChestRet>(ret));
        }, () =>
        {
            onFailed?.Invoke();
        },
        JsonUtility.ToJson(req),
        30);
    }


    [Serializable]
    public struct GetLeaderboardReq
    {
        public string playerid;
        public int firstpos;
        public int endpos;
    }
    [Serializable]
    public struct GetLeaderboardRet
    {
        public int ret;
        public string msg;
        public LeaderboardData data;
    }
    [Serializable]
    public struct LeaderboardData
    {
        public List<LeaderboardItem> leaderboard;
        public List<LiveEventChestReward> rewards;
    }
    [Serializable]
    public struct LeaderboardItem
    {
        public string playerid;
        public string playername;
        public string score;
        public int order;
    }
    /// <summary>
    /// Requests the league leaderboard from position 0 up to num, for example num 50 sends firstpos
    /// 0 and endpos 50. The reply also carries the chest rewards list.
    /// </summary>
    public void GetLeaderboard(int num, Action<GetLeaderboardRet> onGetResult, Action onFailed = null)
    {
        GetLeaderboardReq req = new GetLeaderboardReq();
        req.playerid = id;
        req.firstpos = 0;
        req.endpos = num;
        Http.inst.Load(ServerAdd + game + "/index.php/Leaderboard/getleagueleaderboard", (ret) =>
        {
            onGetResult?.Invoke(JsonUtility.FromJson<GetLeaderboardRet>(ret));
        }, () =>
        {
            onFailed?.Invoke();
        },
        JsonUtility.ToJson(req),
        30);
    }

    [Serializable]
    public struct SVReq
    {
        public string srand;
        public string channel;
    }
    [Serializable]
    public struct SVRet
    {
        public int ret;
        public string msg;
        public string data;
	}
    public void SV(Action<SVRet> onGetResult, Action onFailed = null)
    {
        // srand is BelveDex.Utils.md5 applied to SignatureVerify.GetHash() with a fixed suffix
        // appended, sent with the channel to the Lock endpoint. The reply is parsed as SVRet.
        SVReq info = new SVReq
        {
            srand = BelveDex.Utils.md5(SignatureVerify.GetHash() + "YOUR_SV_SALT"),
            channel = ModeSetting.inst.channel.ToString()
        };
        Http.inst.Load(ServerAdd + game + "/index.php/Lock", (ret) =>
        {
            onGetResult?.Invoke(JsonUtility.FromJson<SVRet>(ret));
        }, () =>
        {
            onFailed?.Invoke();
        },
        JsonUtility.ToJson(info),
        30);
    }


    /// <summary>
    /// Sets the device id before inst, and both happen in Awake. Any script that calls inst from
    /// its own Start therefore finds an id already in place.
    /// </summary>
    void Awake()
    {
        id = BelveDex.Utils.GetUniqueDeviceId();
        inst = this;
    }
    /// <summary>
    /// Keeps serverTime moving between server fetches. WaitForSeconds follows scaled time, so a
    /// Time.timeScale of 0 halts the count. Example: a fetched value of 5000 reads 8000 about three
    /// seconds later. The loop ends once the object is inactive in the hierarchy.
    /// </summary>
    IEnumerator Start()
    {
        while (gameObject.activeInHierarchy)
        {
            yield return new WaitForSeconds(1);
            serverTime += 1000;
        }
    }

    /// <summary>
    /// Has no request body or timeout argument, and passes onFail straight through as the
    /// transport's failure callback.
    /// </summary>
    public void GetServerTime(Action<long> onGetTime, Action onFail)
    {
        Http.inst.Load(ServerAdd + "srvtime.php", (result) =>
        {
            // The reply must be a plain integer. Example: "5000" sets serverTime to 5000 before
            // onGetTime sees it. Any other text makes long.Parse throw, so neither callback runs
            // and serverTime keeps its old value.
            serverTime = long.Parse(result);
            onGetTime(serverTime);
        }, onFail);
    }
}
