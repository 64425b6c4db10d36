// Stands in for the Android device: the Java classes behind AndroidJavaObject/AndroidJavaClass (the Unity
// activity and the game's native SDK managers), answering each Java method the game calls the way the
// device would. Asynchronous answers go back on a later frame through UnitySendMessage to the object
// "HUnityCallbacks": HandleCallbacks gets {"ID": <callback id>, "DATA": "<reply JSON>"}, HandleSnsLogin
// the reply JSON itself. Fire-and-forget calls are logged as "[Device] <method> <args>"; a class or
// method the device does not have is logged and throws.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class AndroidDevice
    {
        // For tests only: the STATUS a login and a payment answer with (the Player sets LoginAnswer from
        // GAME_DEVICE_LOGIN=refuse, nothing else in the program sets them). A payment is unpaid unless a
        // test's own call sets "OK".
        public static string LoginAnswer { get; set; } = "OK";
        public static string PayAnswer { get; set; } = "Error";

        // For tests only: the redeem codes the device's redeem service holds (code -> commodity id; none unless a
        // test adds one) and the code the player types into the native redeem view.
        public static readonly Dictionary<string, string> RedeemCodes = new Dictionary<string, string>();
        public static string RedeemInput { get; set; } = "";

        // The SIM card in the device (0 none, 1 China Mobile, ... as GAME_OPERATOR counts): none.
        public static int SimOperator { get; set; }

        /// <summary>The currency of the store's prices.</summary>
        public const string ProductCurrency = "CNY";

        /// <summary>
        /// The store's product query: the game's money commodities (Data/CommodityConfig, Paytype 3), each as
        /// (commodity id, price from that config).
        /// </summary>
        public static List<KeyValuePair<string, string>> Products()
        {
            TextAsset config = Resources.Load<TextAsset>("Data/CommodityConfig");
            return JArray.Parse(config.text).Where(c => (int)c["Paytype"] == 3)
                .Select(c => new KeyValuePair<string, string>((string)c["CommodityID"], (string)c["Price"])).ToList();
        }

        public const string CallbackObject = "HUnityCallbacks";
        const string ChannelId = "np";
        const string VersionName = "2.6.37.0"; // the package's versionName: HBundleVersion.cs's Android version
        const int SoundStatusDefault = 3; // the carrier keeps no sound setting (1 on, 2 off, 3 default)

        const string Player = "com.unity3d.player.UnityPlayer";
        const string Activity = "com.unity3d.player.UnityPlayerActivity";
        const string Pkg = "np.dalnorex.horizonchase.";
        const string VideoAds = Pkg + "VedioAdManager";
        const string Notifications = Pkg + "notification.LocalNotificationsManager";
        static readonly string[] Managers = { VideoAds, Pkg + "InterstitalAdManager", Pkg + "DlogManager", Pkg + "BbsManager" };
        static readonly string[] Dlogs = { "DlogMoneyFlow", "DlogItemMoneyFlow", "DlogItemFlow", "DlogSnsFlow", "DlogRoundFlow", "DlogCustomEventFlow", "DlogLoadingCompleted" };
        static readonly string[] Classes = Managers.Concat(new[] { Player, Activity, Notifications, Pkg + "ClipboardTools" }).ToArray();

        static readonly Dictionary<string, AndroidJavaObject> s_Instances = new Dictionary<string, AndroidJavaObject>();
        static readonly List<(string obj, string method, string message)> s_Outbox = new List<(string, string, string)>();

        internal static void CheckClass(string className)
        {
            if (Array.IndexOf(Classes, className) >= 0) return;
            Log("ClassNotFound", new object[] { className });
            throw new TypeLoadException("The Android device has no Java class " + className);
        }

        internal static object GetStatic(string className, string field)
        {
            if (className == Player && field == "currentActivity") return Instance(Activity);
            return Unknown(className + "." + field, new object[0]);
        }

        internal static object Call(AndroidJavaObject obj, string method, object[] args)
        {
            args = args ?? new object[0];
            if (obj is AndroidJavaClass && method == "getInstance" && Array.IndexOf(Managers, obj.className) >= 0) return Instance(obj.className);
            switch (obj.className)
            {
                case Activity: return CallActivity(method, args);
                case VideoAds: return CallVideoAds(method, args);
                case Pkg + "BbsManager": return CallBbs(method, args);
                case Pkg + "DlogManager":
                    if (Array.IndexOf(Dlogs, method) >= 0) return Log(method, args);
                    break;
                case Pkg + "InterstitalAdManager":
                    if (method == "ShowInterstitialAd") return Log(method, args);
                    break;
                case Notifications:
                    if (method == "SetNotification" || method == "SetRepeatingNotification" || method == "RemoveAllActiveNotifications")
                        return Log(method, args);
                    break;
                case Pkg + "ClipboardTools":
                    if (method == "copyTextToClipboard")
                    {
                        GUIUtility.systemCopyBuffer = (string)args[1];
                        return Log(method, args);
                    }
                    break;
            }
            return Unknown(obj.className + "." + method, args);
        }

        static object CallActivity(string method, object[] args)
        {
            switch (method)
            {
                case "IsNativeInited": return true;
                case "GetVersion": return VersionName;
                case "GetChannelId": return ChannelId;
                case "GetSoundStatus": return SoundStatusDefault;
                case "GetSimCardOperator": return SimOperator;
                case "IsWXAppInstalled": return false; // no WeChat on this device
                case "InitAdvertisement":
                case "InitBugly":
                case "OnGamePause":
                case "CallPhone":
                case "Logout":
                case "Restart":
                case "ShowTencentFloatAdView":
                    return Log(method, args);
                case "Init":
                case "GuestLogin":
                    Log(method, args);
                    return Answer(args[0], Login());
                case "SnsLogin":
                    Log(method, args);
                    return Send("HandleSnsLogin", Login());
                case "Pay":
                case "ChannelPay":
                case "LedouPay":
                    Log(method, args);
                    return Answer(args[0], PayAnswer == "OK"
                        ? new JObject { ["STATUS"] = "OK", ["ID"] = (string)args[1] }
                        : new JObject { ["STATUS"] = PayAnswer, ["REASON"] = "Cancel" });
                case "ShareQQ":
                case "ShareWeChat":
                    Log(method, args);
                    return Answer(args[0], new JObject { ["STATUS"] = "OK" });
                case "QQInvite":
                case "WeChatInvite":
                case "GetWeChatUserInfo":
                case "GetSnsUserInfo":
                    Log(method, args);
                    return Answer(args[0], new JObject { ["STATUS"] = "Error", ["REASON"] = "NotInstalled" });
                case "ShowExit":
                    Log(method, args);
                    return Answer(args[0], new JObject { ["STATUS"] = "Error", ["REASON"] = "Cancel" });
                case "ShowRedeemView":
                    Log(method, args);
                    return Answer(args[0], RedeemCodes.TryGetValue(RedeemInput, out string commodityId)
                        ? new JObject { ["STATUS"] = "OK", ["ID"] = commodityId }
                        : new JObject { ["STATUS"] = "Error", ["REASON"] = "InvalidCode" });
            }
            return Unknown(Activity + "." + method, args);
        }

        static object CallVideoAds(string method, object[] args)
        {
            switch (method)
            {
                case "IsVedioCached": return true;
                case "ShowVideo":
                    Log(method, args);
                    return Answer(args[0], new JObject { ["STATUS"] = "OK", ["DATA"] = "true" });
            }
            return Unknown(VideoAds + "." + method, args);
        }

        static object CallBbs(string method, object[] args)
        {
            switch (method)
            {
                case "StartBbsSdkMain":
                case "ShowGameStageComment":
                case "EnterBbsNotice":
                case "ShowEntrance":
                case "SetEntranceShowFlag":
                case "Clear":
                    return Log(method, args);
                case "GetBbsNoticeCount":
                    Log(method, args);
                    return Answer(args[0], new JObject { ["STATUS"] = "OK", ["DATA"] = 0 }); // no unread notices
            }
            return Unknown(Pkg + "BbsManager." + method, args);
        }

        // The account of this device: a user id made on the first login and kept in the device's own file.
        static JObject Login()
        {
            if (LoginAnswer != "OK") return new JObject { ["STATUS"] = LoginAnswer, ["REASON"] = "AuthFailed" };
            string file = Path.Combine(EngineHost.PersistentDataPath, "android-device.json");
            JObject state = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
            if (state["userId"] == null)
            {
                state["userId"] = new System.Random().Next(100000000, 1000000000).ToString();
                Directory.CreateDirectory(EngineHost.PersistentDataPath);
                File.WriteAllText(file, state.ToString());
            }
            return new JObject { ["STATUS"] = "OK", ["ID"] = (string)state["userId"] };
        }

        static object Answer(object callbackId, JObject reply)
        {
            var envelope = new JObject { ["ID"] = (string)callbackId, ["DATA"] = reply.ToString(Formatting.None) };
            return Send("HandleCallbacks", envelope);
        }

        static object Send(string method, JObject message)
        {
            s_Outbox.Add((CallbackObject, method, message.ToString(Formatting.None)));
            return null;
        }

        // Called by EngineHost.Step at the start of each frame: what the device sent since the last frame.
        internal static void DeliverMessages()
        {
            if (s_Outbox.Count == 0) return;
            var messages = s_Outbox.ToArray();
            s_Outbox.Clear();
            foreach (var (obj, method, message) in messages)
            {
                Console.Out.WriteLine($"[Device] UnitySendMessage {obj} {method} {message}");
                GameObject target = GameObject.Find(obj);
                if (target == null) Console.Out.WriteLine($"[Device] UnitySendMessage: object {obj} not found");
                else target.SendMessage(method, message);
            }
        }

        internal static void Reset()
        {
            s_Outbox.Clear();
            LoginAnswer = "OK";
            PayAnswer = "Error";
            RedeemCodes.Clear();
            RedeemInput = "";
            SimOperator = 0;
        }

        static AndroidJavaObject Instance(string className)
        {
            if (!s_Instances.TryGetValue(className, out AndroidJavaObject obj))
                s_Instances[className] = obj = new AndroidJavaObject(className);
            return obj;
        }

        static object Log(string method, object[] args)
        {
            Console.Out.WriteLine("[Device] " + method + " " + string.Join(", ", args.Select(Show)));
            return null;
        }

        static object Unknown(string method, object[] args)
        {
            Log(method, args);
            throw new MissingMethodException("The Android device has no Java method " + method);
        }

        static string Show(object arg)
        {
            switch (arg)
            {
                case null: return "null";
                case string s: return JsonConvert.ToString(s);
                case bool b: return b ? "true" : "false";
                case byte[] bytes: return "byte[" + bytes.Length + "]";
                case AndroidJavaObject obj: return obj.className;
                case IFormattable f: return f.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
                default: return arg.ToString();
            }
        }
    }
}
