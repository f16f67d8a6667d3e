/*
 * Gives a host app file and binary I/O helpers, text decoding, preferences kept in a JSON file,
 * console-printed dialogs and store pages, and a purchase flow; many other calls return fixed
 * values or do nothing. The host assigns the public static delegates and PreferencesFile; the
 * purchase methods share static result flags that InicializePurchaseSystem resets and
 * OnLicenseChanged sets. Set PreferencesFile before the first preference call, or the relative
 * default is read from the working directory. The #define makes the Debug.WriteLine calls in this
 * file compile in any build configuration.
 */
#define DEBUG

using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace WinPlugin {
    /// <summary>
    /// Static helpers wrapping System.IO, plus the thread-dispatch delegates that the host assigns.
    /// </summary>
    public class WinApp {
        public delegate bool IsUnityDebugBuild();
        public static IsUnityDebugBuild WinPluginDebugMode;
        public static Action<Action, bool> ExecuteOnUIThread;
        public static Action<Action, bool> ExecuteOnAppThread;

        public WinApp() {
            // Goes to attached debug listeners only, not to the console.
            Debug.WriteLine("WinPlugin Fake DLL Started");
        }

        /// <summary>
        /// Does nothing; the calling thread's culture is left unchanged.
        /// </summary>
        public static void SetCurrentThreadCulture(string culture) {
        }

        /// <summary>
        /// Turns \uXXXX escapes into their characters; then, if the text is UTF-8 bytes read as
        /// Latin-1, decodes those bytes as UTF-8. Other text comes back unchanged.
        /// </summary>
        public static string decodeToUtf8(string str) {
            if (str == null) return "";
            str = System.Text.RegularExpressions.Regex.Replace(str, @"\\u([0-9a-fA-F]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
            // Latin1.GetBytes would turn such characters into '?', so text that cannot be
            // Latin-1-read bytes is returned as it is.
            foreach (char c in str) if (c > 0xFF) return str;
            // The throwing decoder rejects invalid sequences: "Ã©" (bytes C3 A9) decodes to "é",
            // while a genuine "café" (lone byte E9) throws and comes back unchanged.
            try { return new UTF8Encoding(false, true).GetString(Encoding.Latin1.GetBytes(str)); }
            catch (DecoderFallbackException) { return str; }
        }
        
        public static string decodeHTML(string jsonString) {
            // Decodes named and numeric entities in one pass: "&amp;" becomes "&" and "&#233;"
            // becomes "é".
            return System.Net.WebUtility.HtmlDecode(jsonString);
        }

        public static int GetNetworkType() {
            return 0;
        }

        public static Stream GetFileStream(string fileName) {
            // Opens an existing file for reading and writing with no sharing; a missing file
            // throws, and the caller must dispose the stream.
            Stream filestream = File.Open(fileName, FileMode.Open);
            return filestream;
        }

        /// <summary>
        /// File.Create truncates an existing file; disposing the returned stream releases the
        /// handle at once.
        /// </summary>
        public static void CreateFile(string path) { File.Create(path).Dispose(); }

        public static void DeleteFile(string path) { File.Delete(path); }

        /// <summary>
        /// An existing destination file is replaced.
        /// </summary>
        public static void CopyFileWithOverwrite(string from, string to) { File.Copy(from, to, true); }

        public int MemoryUsageLimit() {
            return 0;
        }

        public static long GetFileSize(string path) {
            // A missing file and an empty one both give 0.
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        public static bool isFileExist(string path) {
            return File.Exists(path);
        }
        public class Filestream_metro {
            /// <summary>
            /// The casts work because both enums below use the same numbers as System.IO.FileMode
            /// and System.IO.FileAccess; a value changed here would open files in a different mode.
            /// </summary>
            public static Stream getStream(string path, FileMode mode, FileAccess access) {
                return new FileStream(path, (System.IO.FileMode)mode, (System.IO.FileAccess)access);
            }

            public enum FileMode {
                CreateNew = 1,
                Create = 2,
                Open = 3,
                OpenOrCreate = 4,
                Truncate = 5,
                Append = 6
            }

            public enum FileAccess {
                Read = 1,
                Write = 2,
                ReadWrite = 3
            }
        }

        /// <summary>
        /// Reads little-endian values in the order MetroBinaryWriter wrote them; a mismatched order
        /// reads garbage, and reading past the end throws. Close releases the file opened in the
        /// constructor.
        /// </summary>
        public class MetroBinaryReader {
            BinaryReader reader;

            public MetroBinaryReader(string path) { reader = new BinaryReader(File.OpenRead(path)); }

            /// <summary>
            /// This is the whole file length, not the bytes left to read.
            /// </summary>
            public int getBaseStreamLenght() {
                return (int)reader.BaseStream.Length;
            }

            public int ReadInt32() {
                int result = reader.ReadInt32();
                return result;
            }

            public long ReadInt64() {
                long result = reader.ReadInt64();
                return result;
            }

            public bool ReadBoolean() {
                bool result = reader.ReadBoolean();
                return result;
            }

            public float ReadSingle() {
                float result = reader.ReadSingle();
                return result;
            }

            public byte ReadByte() {
                byte result = reader.ReadByte();
                return result;
            }

            public sbyte ReadSByte() {
                sbyte result = reader.ReadSByte();
                return result;
            }

            public byte[] ReadBytes(int count) {
                // Near the end of the stream this returns fewer than count bytes instead of
                // throwing.
                byte[] result = reader.ReadBytes(count);
                return result;
            }

            public TimeSpan ReadTimeSpan() {
                // Ticks are 100 ns units, so one second is stored as 10,000,000.
                return new TimeSpan(reader.ReadInt64());
            }

            /// <summary>
            /// Reads the DateTime.ToBinary value that WriteDateTime writes, so the Kind comes back too.
            /// </summary>
            public DateTime ReadDateTime() {
                return DateTime.FromBinary(reader.ReadInt64());
            }

            public void Close() { reader.Close(); }
        }

        /// <summary>
        /// Creates or truncates the file; Close must run so buffered bytes reach disk and the
        /// handle is freed.
        /// </summary>
        public class MetroBinaryWriter {
            BinaryWriter writer;

            public MetroBinaryWriter(string path) { writer = new BinaryWriter(File.Create(path)); }

            public void WriteInt32(int value) { writer.Write(value); }

            public void WriteInt64(long value) { writer.Write(value); }

            public void WriteBoolean(bool value) { writer.Write(value); }

            public void WriteSingle(float value) { writer.Write(value); }
            
            public void WriteByte(byte value) { writer.Write(value); }

            public void WriteSByte(sbyte value) { writer.Write(value); }

            /// <summary>
            /// No length prefix is written, so the reader must already know the count to pass to
            /// ReadBytes.
            /// </summary>
            public void WriteBytes(byte[] value) { writer.Write(value); }

            /// <summary>
            /// ToBinary stores the Kind in the same 64 bits; a Local value comes back in the
            /// reading machine's time zone.
            /// </summary>
            public void WriteDateTime(DateTime value) { writer.Write(value.ToBinary()); }

            public void WriteTimeSpan(TimeSpan value) { writer.Write(value.Ticks); }

            public void Close() { writer.Close(); }
        }
    }

    /// <summary>
    /// Purchase state is static, so every instance and the static entry points see the same
    /// results.
    /// </summary>
    public class PurchaseManager {
        public delegate void PurchaseResult(bool result, string ProductID);
        public delegate void CompleteInitialization(System.Collections.Generic.Dictionary<string, string> pricesFromStore, System.Collections.Generic.List<string> ownedItems);
        public delegate void EnableFulfilledConsumable(string productID);

        /// <summary>
        /// Product ID reported to PurchaseCompleted for a purchase of the app itself.
        /// </summary>
        public const string APPLICATION = "APP";

        public static LicenseInformation license;

        public PurchaseManager(bool isNeedValidateApp = false) { }

        public static PurchaseResult PurchaseCompleted;
        public static CompleteInitialization returnProductInfoToWinPurchaseComponent;

        public static void RefreshCache() { }
        /// <summary>
        /// False, as IsProductAlreadyPurchased is for every product: this store sells nothing.
        /// </summary>
        public static bool IsFull {
            get {
                return false;
            }
        }

        public static EnableFulfilledConsumable FulfilledConsumableNeedEnable;

        public void ReportUnfulfilledConsumables() { }

        /// <summary>
        /// False for every ID, APPLICATION included, even after OnLicenseChanged.
        /// </summary>
        public static bool IsProductAlreadyPurchased(string ProductID) {
            return false;
        }

        /// <summary>
        /// Reports to PurchaseCompleted, if assigned, PurchaseAppResult, which stays false unless
        /// OnLicenseChanged has run since InicializePurchaseSystem.
        /// </summary>
        public void PurchaseApp(bool isNeedValidate = false) {
            if (PurchaseCompleted != null) PurchaseCompleted(PurchaseAppResult, APPLICATION);
        }

        /// <summary>
        /// Like PurchaseApp, it reports to PurchaseCompleted, if assigned, PurchaseProductResult
        /// for the given ID, which is false unless OnLicenseChanged has run since
        /// InicializePurchaseSystem.
        /// </summary>
        public void PurchaseProduct(string ProductID, bool isConsumable = false, bool isNeedValidate = false) {
            if (PurchaseCompleted != null) PurchaseCompleted(PurchaseProductResult, ProductID);
        }

        /// <summary>
        /// This is the only place that sets the two purchase results to true. The program never
        /// calls it; only tests do (internal, visible to Tests), to make a purchase succeed.
        /// </summary>
        internal static void OnLicenseChanged() {
            PurchaseAppResult = true;
            PurchaseProductResult = true;
        }

        /// <summary>
        /// Read by PurchaseApp, PurchaseProduct and StartPurchaseProductWithVerify.
        /// </summary>
        static bool PurchaseAppResult;
        static bool PurchaseProductResult;

        /// <summary>
        /// Set by InicializePurchaseSystem and never reset; none of the purchase methods check it.
        /// </summary>
        public static bool isSystemInicialized;
        /// <summary>
        /// Invoked only on a successful StartPurchaseProductWithVerify, before the result callback.
        /// </summary>
        static Action<string> finishPurchase;
        static Action<PluginConstants.PurchaseTransactionResult> restorePurchase;

        /// <summary>
        /// Starts a store session that answers unpaid: purchases fail until OnLicenseChanged runs.
        /// </summary>
        public static void InicializePurchaseSystem(string[] productIDs, Action<string> finish,
        Action<PluginConstants.PurchaseTransactionResult> restore, CompleteInitialization initialized) {
            finishPurchase = finish;
            restorePurchase = restore;
            // Resets both flags, so a second initialization returns to unpaid even after
            // OnLicenseChanged.
            PurchaseAppResult = PurchaseProductResult = false;
            isSystemInicialized = true;
            // Runs last, so the callback already sees isSystemInicialized true; it receives no
            // prices and no owned items.
            if (initialized != null) initialized(new Dictionary<string, string>(), new List<string>());
        }

        public static void StartPurchaseProduct(string ProductID, Action<PluginConstants.PurchaseTransactionResult> callBack,
        bool isConsumable = false) {
            // The null token has no effect; the verify variant never reads it.
            StartPurchaseProductWithVerify(ProductID, callBack, isConsumable, null);
        }

        /// <summary>
        /// A failed purchase reaches only callBack; a successful one also reaches the finish callback.
        /// </summary>
        public static void StartPurchaseProductWithVerify(string ProductID, Action<PluginConstants.PurchaseTransactionResult> callBack,
        bool isConsumable, string token) {
            // After OnLicenseChanged, StartPurchaseProduct("x", cb) calls finish("x") and then
            // cb(TransactionSuccess), so the product is delivered before the caller hears the
            // result.
            if (PurchaseProductResult && finishPurchase != null) finishPurchase(ProductID);
            if (callBack != null) callBack(PurchaseProductResult ? PluginConstants.PurchaseTransactionResult.TransactionSuccess
                : PluginConstants.PurchaseTransactionResult.TransactionFailed);
        }

        public class LicenseInformation {
            public bool isTrial;
            public bool isActive;
        }

        public static string getPrice(string ProductID, string defaultPrice) {
            // The store has no prices, so the caller's fallback text is shown.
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
            /// <summary>
            /// DialogOk is an alias of firstButton, so both compare equal to 0.
            /// </summary>
            DialogOk = firstButton,
            secondButton = 1
        }

        public delegate void OpenURLResult(bool result);

        public static bool IsNetworkAvailable() {
            // Returns true whatever the actual network state.
            return true;
        }

        public static string GetBundleName() {
            // Fixed name, printed by rateIt and showAppInTheStore.
            return "AppName";
        }

        /// <summary>
        /// This machine has no native dialogs: ShowAlert and ShowDialog print caption, message and
        /// buttons to the console and answer with the first (default) button.
        /// </summary>
        public static void ShowAlert(string caption, string message, string buttonTitle = "OK",
        ButtonListenerInDialog callBack = null) {
            Console.WriteLine("Alert: " + caption + " | " + message + " | [" + buttonTitle + "]");
            if (callBack != null) callBack(DialogResult.firstButton);
        }

        public static void ShowDialog(string caption, string message, string Button1Tag, string Button2Tag,
        ButtonListenerInDialog callBack) {
            Console.WriteLine("Dialog: " + caption + " | " + message + " | [" + Button1Tag + "] [" + Button2Tag + "]");
            if (callBack != null) callBack(DialogResult.firstButton);
        }

        public static void NSlog(string message) {
            Console.WriteLine(message);
        }

        public static void SetLocalNotification(string message, int seconds, int badgeNumber, string soundFile) {
            // badgeNumber is ignored, and CreateNewAlarm's false result is discarded; the fixed
            // name "defaultAlarm" is what ClearLocalNotifications cancels.
            NotificationManager.CreateNewAlarm(message, DateTime.Now.AddSeconds(seconds), "defaultAlarm", soundFile);
        }

        public static void ClearLocalNotifications() {
            NotificationManager.CanselAlarm("defaultAlarm");
        }

        public static string GetSystemLanguageInString() {
            // Culture name of the UI thread, e.g. "en-US".
            return CultureInfo.CurrentUICulture.Name;
        }

        public static void openURL(string URL, OpenURLResult callback) { }

        /// <summary>
        /// This machine has no store app: rateIt and showAppInTheStore print the store page they would open.
        /// </summary>
        public static void rateIt() {
            Console.WriteLine("Store: review page of " + GetBundleName());
        }

        public static void showAppInTheStore() {
            Console.WriteLine("Store: product page of " + GetBundleName());
        }

        public static string getBuildVersion() {
            // Fixed version text, not read from the assembly.
            return "0.0";
        }

        public static void disableOrientationChange(bool orientation) { }

        public static void enableOrientationChange() { }

        public static void AcquireWakeLock(bool prevent = true) { }

        /// <summary>
        /// Preferences live in PreferencesFile (plain JSON text), which the host sets beside its
        /// PlayerPrefs file; read when first used after the path is set, written on every change.
        /// </summary>
        public static string PreferencesFile = "preferences.json";
        /// <summary>
        /// Cache of the last file read; SavePreferences writes it back whole.
        /// </summary>
        static Dictionary<string, string> preferences;
        /// <summary>
        /// Compared with PreferencesFile on each access: switching from "a.json" to "b.json"
        /// reloads from b.json on the next call. No changes are lost, since every change is saved
        /// at once.
        /// </summary>
        static string preferencesLoadedFrom;

        static Dictionary<string, string> Preferences() {
            if (preferences == null || preferencesLoadedFrom != PreferencesFile) {
                preferencesLoadedFrom = PreferencesFile;
                // Every value in the file must be a JSON string, or deserialization throws.
                preferences = File.Exists(PreferencesFile)
                    ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(PreferencesFile))
                    : new Dictionary<string, string>();
            }
            return preferences;
        }

        /// <summary>
        /// Callers must call Preferences() first, so the cache is non-null and belongs to the
        /// current PreferencesFile.
        /// </summary>
        static void SavePreferences() {
            File.WriteAllText(PreferencesFile, System.Text.Json.JsonSerializer.Serialize(preferences,
                new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
        }

        public static bool isPreferencesContainsKey(string key) {
            return Preferences().ContainsKey(key);
        }

        public static string GetStringFromPreferences(string keyName, string defaultValue) {
            string value;
            return Preferences().TryGetValue(keyName, out value) ? value : defaultValue;
        }

        public static void SetStringToPreferences(string keyName, string newValue) {
            // Adds a new key or overwrites an existing one.
            Preferences()[keyName] = newValue;
            SavePreferences();
        }

        public static void RemoveStringFromPreferences(string keyName) {
            // Removing an absent key is not an error, and the file is rewritten anyway.
            Preferences().Remove(keyName);
            SavePreferences();
        }

        public static void plugin_clearStringParameters() {
            // Leaves an empty JSON object in the file.
            Preferences().Clear();
            SavePreferences();
        }
    }

    /// <summary>
    /// Both calls report success at once; login calls neither loginResult nor callBackDelegate.
    /// </summary>
    public class Social {
        public delegate void LoginResult(bool result, string token, string expirationDate = "", string userID = "");

        public static LoginResult loginResult;

        public static bool VK_init() {
            return true;
        }

        public static bool login(Uri loginUri, Uri callBackUri, Delegate callBackDelegate) {
            return true;
        }
    }

    /// <summary>
    /// Each scheduling and cancelling method returns false without doing anything, so callers must
    /// not treat false as an error of their own input.
    /// </summary>
    public class NotificationManager {
        public static string pushChannelUri;

        public delegate void WinPushRecieved(string pushMessage);

        public static WinPushRecieved RecieveWinPush;

        public static void Init() { }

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

    /// <summary>
    /// Has no members.
    /// </summary>
    public class Analytics {

    }
}
