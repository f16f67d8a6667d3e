#define DEBUG

using System;
using System.IO;
using System.Diagnostics;

namespace WinPlugin {
    public class WinApp {
        /// <summary>
        /// Assigned by the host. Nothing in this file reads it or ExecuteOnUIThread or
        /// ExecuteOnAppThread, so leaving them unset has no effect here.
        /// </summary>
        public delegate bool IsUnityDebugBuild();
        public static IsUnityDebugBuild WinPluginDebugMode;
        public static Action<Action, bool> ExecuteOnUIThread;
        public static Action<Action, bool> ExecuteOnAppThread;

        /// <summary>
        /// Debug.WriteLine is conditional on DEBUG. The #define at the top of the file keeps this
        /// call compiled in whatever the build configuration.
        /// </summary>
        public WinApp() {
            Debug.WriteLine("WinPlugin Fake DLL Started");
        }

        public static void SetCurrentThreadCulture(string culture) {
        }

        /// <summary>
        /// Returns an empty string for any input, so the decoded text is never recovered.
        /// </summary>
        public static string decodeToUtf8(string str) {
            return "";
        }
        
        public static string decodeHTML(string jsonString) {
            return "";
        }

        public static int GetNetworkType() {
            return 0;
        }

        public static Stream GetFileStream(string fileName) {
            Stream filestream = null;
            return filestream;
        }

        public static void CreateFile(string path) { }

        public static void DeleteFile(string path) { }

        public static void CopyFileWithOverwrite(string from, string to) { }

        public int MemoryUsageLimit() {
            return 0;
        }

        public static long GetFileSize(string path) {
            return 0;
        }

        /// <summary>
        /// Always true, even for paths that CreateFile never produced, while GetFileStream and
        /// Filestream_metro.getStream return null. Callers that check existence first and then open
        /// the file will get a null Stream.
        /// </summary>
        public static bool isFileExist(string path) {
            return true;
        }
        public class Filestream_metro {
            public static Stream getStream(string path, FileMode mode, FileAccess access) {
                return null;
            }

            /// <summary>
            /// The numeric values match System.IO.FileMode, so casting between the two enums keeps
            /// the meaning.
            /// </summary>
            public enum FileMode {
                CreateNew = 1,
                Create = 2,
                Open = 3,
                OpenOrCreate = 4,
                Truncate = 5,
                Append = 6
            }

            /// <summary>
            /// The numeric values match System.IO.FileAccess. ReadWrite is Read | Write.
            /// </summary>
            public enum FileAccess {
                Read = 1,
                Write = 2,
                ReadWrite = 3
            }
        }

        public class MetroBinaryReader {
            public MetroBinaryReader(string path) { }

            public int getBaseStreamLenght() {
                return 0;
            }

            public int ReadInt32() {
                int result = 0;
                return result;
            }

            public long ReadInt64() {
                long result = 0;
                return result;
            }

            public bool ReadBoolean() {
                bool result = false;
                return result;
            }

            public float ReadSingle() {
                float result = 0.0f;
                return result;
            }

            public byte ReadByte() {
                byte result = 0;
                return result;
            }

            public sbyte ReadSByte() {
                sbyte result = 0;
                return result;
            }

            public byte[] ReadBytes(int count) {
                byte[] result = new byte[0];
                return result;
            }

            public TimeSpan ReadTimeSpan() {
                return TimeSpan.Zero;
            }

            /// <summary>
            /// Returns the current local time, not a fixed value, so two reads never give the same
            /// result and the value changes between runs.
            /// </summary>
            public DateTime ReadDateTime() {
                return DateTime.Now;
            }

            public void Close() { }
        }

        public class MetroBinaryWriter {
            public MetroBinaryWriter(string path) { }

            public void WriteInt32(int value) { }

            /// <summary>
            /// Takes an int, not a long, so a long argument needs an explicit cast to compile.
            /// </summary>
            public void WriteInt64(int value) { }

            public void WriteBoolean(bool value) { }

            public void WriteSingle(float value) { }
            
            public void WriteByte(byte value) { }

            public void WriteSByte(sbyte value) { }

            public void WriteBytes(byte[] value) { }

            public void WriteDateTime(DateTime value) { }

            public void WriteTimeSpan(TimeSpan value) { }

            public void Close() { }
        }
    }

    public class PurchaseManager {
        public delegate void PurchaseResult(bool result, string ProductID);
        public delegate void CompleteInitialization(System.Collections.Generic.Dictionary<string, string> pricesFromStore, System.Collections.Generic.List<string> ownedItems);
        public delegate void EnableFulfilledConsumable(string productID);

        public const string APPLICATION = "APP";

        public static LicenseInformation license;

        public PurchaseManager(bool isNeedValidateApp = false) { }

        public static PurchaseResult PurchaseCompleted;
        public static CompleteInitialization returnProductInfoToWinPurchaseComponent;

        public static void RefreshCache() { }
        /// <summary>
        /// Always true, so callers treat the app as fully licensed even though isProductActive
        /// reports every product as inactive.
        /// </summary>
        public static bool IsFull {
            get {
                return true;
            }
        }

        public static EnableFulfilledConsumable FulfilledConsumableNeedEnable;

        public void ReportUnfulfilledConsumables() { }

        public static bool isProductActive(string ProductID) {
            return false;
        }

        /// <summary>
        /// Invokes PurchaseCompleted without a null check, so a caller must assign that delegate
        /// before calling, or this throws NullReferenceException. The result passed is
        /// PurchaseAppResult, which stays false unless OnLicenseChanged has run on this instance.
        /// </summary>
        public void PurchaseApp(bool isNeedValidate = false) {
            PurchaseCompleted(PurchaseAppResult, APPLICATION);
        }

        /// <summary>
        /// Like PurchaseApp, this requires PurchaseCompleted to be assigned first. It reports
        /// PurchaseProductResult for the given ID, which is false unless OnLicenseChanged has run
        /// on this instance.
        /// </summary>
        public void PurchaseProduct(string ProductID, bool isConsumable = false, bool isNeedValidate = false) {
            PurchaseCompleted(PurchaseProductResult, ProductID);
        }

        /// <summary>
        /// This is the only place that sets the two purchase results to true. It is private and not
        /// called from the shown code, so on a fresh instance both purchase methods report failure.
        /// </summary>
        void OnLicenseChanged() {
            PurchaseAppResult = true;
            PurchaseProductResult = true;
        }

        bool PurchaseAppResult;
        bool PurchaseProductResult;

        public class LicenseInformation {
            public bool isTrial;
            public bool isActive;
        }

        /// <summary>
        /// Returns the caller's default unchanged, so whatever the caller passes in is the price
        /// that gets shown.
        /// </summary>
        public static string GetPrice(string ProductID, string defaultPrice) {
            return defaultPrice;
        }

    }

    public class BaseFunctions {
        public enum MessageBoxButton {
            OK = 0,
            OKCancel
        }

        public delegate void ButtonListenerInDialog(DialogResult result);

        public enum DialogResult {
            firstButton = 0,
            secondButton = 1
        }

        public delegate void OpenURLResult(bool result);

        public static bool isNetworkAvaliable() {
            return true;
        }

        public static string GetCurrentAppName() {
            return "AppName";
        }

        public static void messageBox(string message, string caption, string buttonTitle = "OK",
        ButtonListenerInDialog callBack = null) { }

        public static void dialog(string message, string caption, string Button1Tag, string Button2Tag,
        ButtonListenerInDialog callBack) { }

        public static string GetCurrentLanguage() {
            return "CurrentLanguage";
        }

        public static void openURL(string URL, OpenURLResult callback) { }

        public static void rateIt() { }

        public static void showAppInTheStore() { }

        public static string getBuildVersion() {
            return "0.0";
        }

        public static void disableOrientationChange(bool orientation) { }

        public static void enableOrientationChange() { }

        public static void PreventScreenLock(bool prevent) { }

        /// <summary>
        /// Always true, yet plugin_getStringPreferenceParameter ignores its default and returns an
        /// empty string. Callers that check the key first and then read the value will see ""
        /// rather than their default.
        /// </summary>
        public static bool isPreferencesContainsKey(string key) {
            return true;
        }

        public static string plugin_getStringPreferenceParameter(string keyName, string defaultValue) {
            return string.Empty;
        }

        public static void plugin_setStringPreferenceParameter(string keyName, string newValue) {
        }

        public static void plugin_removeStringParameter(string keyName) {
        }

        public static void plugin_clearStringParameters() {
        }
    }

    public class Social {
        public delegate void LoginResult(bool result, string token, string expirationDate = "", string userID = "");

        public static LoginResult loginResult;

        public static bool VK_init() {
            return true;
        }

        /// <summary>
        /// Reports success without invoking callBackDelegate or loginResult, so callers waiting for
        /// a token callback never receive one.
        /// </summary>
        public static bool login(Uri loginUri, Uri callBackUri, Delegate callBackDelegate) {
            return true;
        }
    }

    public class NotificationManager {
        public static string pushChannelUri;

        public delegate void WinPushRecieved(string pushMessage);

        public static WinPushRecieved RecieveWinPush;

        public static void Init() { }

        /// <summary>
        /// All scheduling and cancel calls return false to report that nothing was scheduled or
        /// cancelled.
        /// </summary>
        public static bool CreateNewAlarm(string message, DateTime showTime, string alarmName = "defaultAlarm", string soundFile = "") {
            return false;
        }

        public static bool CreateNewReminder(String title, String message, DateTime showTime, string remindermName = "defaultReminder") {
            return false;
        }

        public static bool CreateNewLocalToast(string message, string image, DateTime showTime, string toastName) {
            return false;
        }

        public static bool CanselLocalToast(string toastName) {
            return false;
        }

        public static bool CanselAlarm(string alarmName) {
            return false;
        }

        public static bool CandelReminder(string reminderName) {
            return false;
        }
    }

    public class Analytics {

    }
}
