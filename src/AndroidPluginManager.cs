/*
 * Bridges Unity to the Android activity for in-app purchases, ads, region lookup, toasts and
 * quitting. Awake caches the current activity in _plugin. The static methods call named Java
 * methods on it, so they must run after Awake on Android. Purchase asks the server for an order id
 * and stores the caller's callbacks both in single static slots and in per-order maps. It then
 * either hands a formatted payment string to the activity or runs the Alipay SDK on a Java thread
 * and parses its result string. Results come back through the OnPurchase and OnGetRegionSuccess
 * methods, which fire the stored callbacks or update the shared region and currency.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidPluginManager : MonoBehaviour
{
    /// <summary>
    /// Java class whose static currentActivity field supplies _plugin; the other strings below are
    /// Java method names passed to _plugin.Call.
    /// </summary>
    static string activity = "com.unity3d.player.UnityPlayer";
    static string instFuncName = "getInstance";
    static string initFuncName = "Init";

    static string initAdFuncName = "InitAd";
    static string adReadyFuncName = "IsAdReady";
    static string showAdFuncName = "ShowAds";
    static string loadAdFuncName = "LoadAd";
    static string setTestFuncName = "SetTest";

    static string purchaseFuncName = "Buy";
    static string purchaseWithPriceFuncName = "BuyWithPrice";

    static string quitFuncName = "Quit";
    static string getRegionFuncName = "GetRegion";

    /// <summary>
    /// Product id of the latest Purchase call; every call overwrites it.
    /// </summary>
    public static string lastPid;
    /// <summary>
    /// out_trade_no from the last parsed Alipay result. It is set before the response code is
    /// checked, so it is filled for failed trades too.
    /// </summary>
    public static string lastAlipayOrderInfo;
    /// <summary>
    /// The Android activity taken in Awake, null off Android. GetRegion and DoPurchase call it
    /// without a null check, so they need Awake to have run on Android first.
    /// </summary>
    public static AndroidJavaObject _plugin;

    /// <summary>
    /// Shape of the response object in the result= part of the Alipay pay result. JsonUtility maps
    /// fields by name, so each field name must match its JSON key exactly.
    /// </summary>
    [Serializable]
    struct AlipayResponse
    {
        public string code;    /// 默认返回码
        public string msg;    /// 默认返回码
        public string app_id;    /// 商户App ID
        public string auth_app_id;    /// 授权商户App ID
        public string charset;    /// 编码类型
        public string timestamp;    /// 时间戳
        public string out_trade_no;    /// 商户交易ID
        public string total_amount;    /// 交易金额
        public string trade_no;    /// 交易流水号
        public string seller_id;    /// 商户PID
    }

    /// <summary>
    /// Top-level object parsed from that part; JudgeAlipayResult reads only the response's code and
    /// out_trade_no.
    /// </summary>
    [Serializable]
    struct AlipayResult
    {
        public AlipayResponse alipay_trade_app_pay_response;    /// 支付结果链
        public string sign;    /// 加密结果
        public string sign_type;    /// 加密类型
    }

    /// <summary>
    /// Defaults used until OnGetRegionSuccess replaces them. Both go into the DoPurchase payload,
    /// and SWRVE reads region for its tier check.
    /// </summary>
    public static Region region = Region.CN;
    public static Currency currency = Currency.CNR;

    static string adAppToken = "YOUR_AD_APP_TOKEN";
    static string pidPre = "com.zalvito.modernpioneer.";
    static string adAppId = "YOUR_AD_APP_ID";
    static string adUnitId = "YOUR_AD_UNIT_ID";
    static bool isAdTest = true;

    /// <summary>
    /// Callbacks of the most recent Purchase call; each new call overwrites them, so only the
    /// latest purchase's handlers fire through these.
    /// </summary>
    static System.Action onPurchaseSuccess;
    static System.Action onPurchaseFailed;
    static System.Action onPurchaseCancelled;

    /// <summary>
    /// Per-order callbacks keyed by the server order id, and Add throws on a key already present.
    /// Only the failure and cancel maps are consumed, by the handlers below, which remove an entry
    /// after firing it.
    /// </summary>
    static Dictionary<string, System.Action> onSuccessDict = new Dictionary<string, System.Action>();
    static Dictionary<string, System.Action> onFailedDict = new Dictionary<string, System.Action>();
    static Dictionary<string, System.Action> onCancelDict = new Dictionary<string, System.Action>();

    void Awake()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The using block disposes the class handle; the activity object read from it stays in
            // _plugin.
            using (AndroidJavaClass jc = new AndroidJavaClass(activity))
            {
                _plugin = jc.GetStatic<AndroidJavaObject>("currentActivity");
                if (null == _plugin)
                {
                    Debug.LogError("No _plugin!");
                }
            }
        }
    }

    void Start()
    {

    }

    public static void GetRegion()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _plugin.Call(getRegionFuncName);
        }
    }

    /// <summary>
    /// Stores the callbacks, then requests an order id from the server, and the channel setting
    /// chooses between the native buy flow and Alipay. If the server request fails, onFailed runs
    /// and nothing is bought. isWithPrice selects which native buy method DoPurchase calls.
    /// </summary>
    public static void Purchase(string pid, System.Action onSuccess, System.Action onFailed, System.Action onCancelled, bool isWithPrice = true)
    {
        lastPid = pid;
        onPurchaseSuccess = onSuccess;
        onPurchaseFailed = onFailed;
        onPurchaseCancelled = onCancelled;
        if (ModeSetting.inst.channel == Channel.Transsian)
        {
            ZalviToServer.inst.GetOrderId(pid, (obj) =>
            {
                try
                {
                    // Only the first line of the server reply is used as the order id, e.g.
                    // "A123\n" becomes "A123".
                    obj = obj.Split('\n')[0].Trim();
                    onSuccessDict.Add(obj, onSuccess);
                    onFailedDict.Add(obj, onFailed);
                    onCancelDict.Add(obj, onCancelled);
                    SavedTexts savedTexts = new SavedTexts();
                    // The id is appended to the JSON list persisted in SaveManager.OrderList, and
                    // a new list is started when nothing is saved yet.
                    if (string.IsNullOrEmpty(SaveManager.OrderList))
                    {
                        savedTexts.textList = new List<string>();
                    }
                    else
                    {
                        savedTexts = JsonUtility.FromJson<SavedTexts>(SaveManager.OrderList);
                    }
                    savedTexts.textList.Add(obj);
                    SaveManager.OrderList = JsonUtility.ToJson(savedTexts);
                    DoPurchase(pid, obj, isWithPrice);
                }
                catch (Exception e)
                {
                    // Any exception above, such as a duplicate order id or unreadable saved JSON,
                    // falls back to an id built from the product name plus the current local time.
                    // That fallback id is not added to the saved order list.
                    Debug.LogError(e.Message);
                    var orderId = IapConfig.GetName(pid) + DateTime.Now.ToString();
                    onSuccessDict.Add(orderId, onSuccess);
                    onFailedDict.Add(orderId, onFailed);
                    onCancelDict.Add(orderId, onCancelled);
                    DoPurchase(pid, orderId, isWithPrice);
                }
            }, () =>
            {
                if (onFailed != null)
                {
                    onFailed();
                }
            });
        }
        else
        {
            // Alipay path: the server returns an order string for this product and its server
            // price, and DoAlipayPurchase passes it to the SDK unchanged. The per-order maps are
            // not used here.
            ZalviToServer.inst.GetAliPayOrderId(pid, IapConfig.GetServerPrice(pid).ToString(), (obj) =>
            {
                DoAlipayPurchase(obj, onSuccess, onFailed, onCancelled);
            }, () =>
            {
                onFailed();
            });
        }
    }

    /// <summary>
    /// With isWithPrice, sends one string of six underscore-joined parts: order id, item name,
    /// description, region, currency and price. For example, region CN, currency CNR and price 6
    /// give orderId_Name_Desc_CN_CNR_6. Otherwise only the product id goes to the plain buy method.
    /// </summary>
    static void DoPurchase(string pid, string orderId, bool isWithPrice = true)
    {
        if (isWithPrice)
        {
            Debug.LogWarning("purchase item " + orderId + "_" + IapConfig.GetName(pid) + "_" + IapConfig.GetDesc(pid) + "_" + region + "_" + currency + "_" + IapConfig.GetPrice(pid, currency));
            _plugin.Call(purchaseWithPriceFuncName, orderId + "_" + IapConfig.GetName(pid) + "_" + IapConfig.GetDesc(pid) + "_" + region + "_" + currency + "_" + IapConfig.GetPrice(pid, currency));
        }
        else
        {
            Debug.LogWarning("purchase item " + pid);
            _plugin.Call(purchaseFuncName, pid);
        }
    }

    /// <summary>
    /// Runs PayTask.pay with the activity on a newly started java.lang.Thread, so the calling Unity
    /// code does not wait. The result string, and so every callback, is handled on that thread.
    /// </summary>
    static void DoAlipayPurchase(string orderInfo, System.Action onSuccess, System.Action onFailed, System.Action onCancelled)
    {
        AndroidJavaRunnable runOnUiThread = () =>
        {
            JudgeAlipayResult(new AndroidJavaObject("com.alipay.sdk.app.PayTask", _plugin).Call<string>("pay", orderInfo, true), onSuccess, onFailed, onCancelled);
        };
        AndroidJavaObject jo = new AndroidJavaObject("java.lang.Thread", runOnUiThread);
        jo.Call("start");
    }

    /// <summary>
    /// Walks the semicolon-separated parts of the pay result. A resultStatus part ends the walk
    /// with onCancelled for 6001 and onFailed for any value other than 9000. A 9000 status lets the
    /// loop go on to the result part, where response code 10000 means success and anything else
    /// failure. If no part settles it, no callback runs.
    /// </summary>
    static void JudgeAlipayResult(string result, System.Action onSuccess, System.Action onFailed, System.Action onCancelled)
    {
        var strs = result.Split(';');
        Debug.LogWarning("JudgeAlipayResult " + strs.Length + " " + result);
        for (int i = 0; i < strs.Length; i++)
        {
            if (strs[i].Contains("resultStatus"))
            {
                // Strips the prefix and the last character, e.g. "resultStatus={9000}" becomes
                // "9000".
                var resultStatus = strs[i].Replace("resultStatus={", "");
                resultStatus = resultStatus.Remove(resultStatus.Length - 1);
                switch (resultStatus)
                {
                    case "9000":
                        break;
                    case "6001":
                        onCancelled();
                        return;
                    default:
                        Debug.LogError(strs[i]);
                        onFailed();
                        return;
                }
            }
            else if (strs[i].Contains("result="))
            {
                // Same stripping for the result part; an empty payload counts as a failure.
                var resultJson = strs[i].Replace("result={", "");
                resultJson = resultJson.Remove(resultJson.Length - 1);
                Debug.LogWarning("Json " + resultJson);
                if (string.IsNullOrEmpty(resultJson))
                {
                    onFailed();
                    return;
                }
                else
                {
                    AlipayResult alipayResult = JsonUtility.FromJson<AlipayResult>(resultJson);
                    Debug.LogWarning("Code " + alipayResult.alipay_trade_app_pay_response.code);
                    var responseType = alipayResult.alipay_trade_app_pay_response;
                    lastAlipayOrderInfo = responseType.out_trade_no;
                    switch (responseType.code)
                    {
                        case "10000":
                            Debug.LogWarning("TradeId " + alipayResult.alipay_trade_app_pay_response.out_trade_no);
                            onSuccess();
                            Resources.UnloadUnusedAssets();
                            GC.Collect();
                            return;
                        default:
                            onFailed();
                            return;
                    }
                }
            }
        }
    }

    public static void Quit()
    {
        if (_plugin != null)
        {
            _plugin.Call(quitFuncName);
        }
    }

    /// <summary>
    /// Tells the activity to quit when Unity quits; Quit does nothing while _plugin is null.
    /// </summary>
    void OnApplicationQuit()
    {
        Quit();
    }

    /// <summary>
    /// Runs the single success callback from the latest Purchase; the order id is not used to look
    /// up onSuccessDict.
    /// </summary>
    void OnPurchaseSuccess(string orderId)
    {
        onPurchaseSuccess();
    }

    /// <summary>
    /// Runs the latest Purchase's failure callback, then the one registered for this order id if
    /// there is one, removing it so it fires once. The order id is confirmed with IapItemManager in
    /// every case, and a failed confirmation is only logged.
    /// </summary>
    void OnPurchaseFailed(string orderId)
    {
        onPurchaseFailed();
        if (onFailedDict.ContainsKey(orderId))
        {
            onFailedDict[orderId]();
            onFailedDict.Remove(orderId);
            Debug.LogError("Purchase Failed");
        }

        IapItemManager.inst.ConfirmOrderId(orderId, (obj) => { }, () =>
        {
            Debug.LogError("Confirmed OrderId failed");
        });
    }

    /// <summary>
    /// Works like the failure handler, but it null-checks the latest callback and does not confirm
    /// the order id.
    /// </summary>
    void OnPurchaseCancelled(string orderId)
    {
        if (onPurchaseCancelled != null)
        {
            onPurchaseCancelled();
        }
        if (onCancelDict.ContainsKey(orderId))
        {
            onCancelDict[orderId]();
            onCancelDict.Remove(orderId);
            Debug.LogWarning("Purchase Cancelled");
        }
    }

    void OnGetRegionSuccess(string r)
    {
        // The region name is upper-cased before parsing, e.g. "cn" becomes Region.CN. A name with
        // no matching Region member makes Enum.Parse throw, leaving region and currency unchanged.
        region = (Region)Enum.Parse(typeof(Region), r.ToUpper());
        currency = IapConfig.GetCurrency(region);
    }

    public static void ShowAds()
    {
        if (_plugin != null)
        {
            _plugin.Call(showAdFuncName);
        }
    }

    public static void LoadAds()
    {
        if (_plugin != null)
        {
            // The ad unit id is the only argument passed.
            _plugin.Call(loadAdFuncName, adUnitId);
        }
    }

    /// <summary>
    /// Returns false when there is no plugin, otherwise the value the native method reports.
    /// </summary>
    public static bool IsAdReady()
    {
        var b = false;
        if (_plugin != null)
        {
            b = _plugin.Call<bool>(adReadyFuncName);
        }
        return b;
    }

    /// <summary>
    /// Looks the activity up again instead of using _plugin, then posts a LENGTH_LONG toast to the
    /// Android UI thread through runOnUiThread.
    /// </summary>
    public static void MakeToast(string info)
    {
        AndroidJavaClass unity_player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity_player.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");
        currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            Toast.CallStatic<AndroidJavaObject>("makeText", currentActivity, info, Toast.GetStatic<int>("LENGTH_LONG")).Call("show");
        }));
    }
}
