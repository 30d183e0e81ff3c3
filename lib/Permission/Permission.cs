using System;
using System.Configuration;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelneTro.Common.Utls;
using SelneTro.ElementsManager.Impl;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.Permission
{
    public interface IRegister
    {
        bool IsRegister(out string licenseCode, out string usableDate, out string productName, out string versionInfo);
        string GetAppFullName();
        bool CheckingExpired();
        bool CheckingLicenseCode(string licenseCode, out string msg);
        bool Activate(string licenseCode, out string msg);
        bool ActiveOffline(string licenseCode, string activationCode, out string msg);
        string GetEncryptedLicenseInformation(string licenseCode);
        void CheckingOnline(out string result);
    }

    public interface IBuyRule
    {
        bool LimitTotalTimeRule(long totalFrame, int fps);
    }

    public interface IFreeRule
    {
        void LimitExportFreeNum();
        bool LimitFreeNum();
    }

    /// <summary>
    /// The licence: codes are five groups of five letters or digits; the licence server (setting LicenceServer,
    /// host:port) grants or refuses them, one JSON line asked and one answered. A licence holds only with the
    /// vendor's signed grant, and this build has no key to check one with: no answer is taken as a grant.
    /// </summary>
    public class ProductRegisterCommand : IRegister
    {
        public const string ProductName = "SelneTro";
        private static readonly Regex CodeFormat = new Regex("^[A-Z0-9]{5}(-[A-Z0-9]{5}){4}$");
        private readonly ILog _log;

        public ProductRegisterCommand(ILog log)
        {
            _log = log;
        }

        private static string KeyPath => Path.Combine(PathUtils.PasCheckCachePath, "SelneTro.PasCheck.exe.key");
        private static string Version => typeof(ProductRegisterCommand).Assembly.GetName().Version.ToString();

        public bool IsRegister(out string licenseCode, out string usableDate, out string productName, out string versionInfo)
        {
            licenseCode = usableDate = string.Empty;
            productName = ProductName;
            versionInfo = Version;
            return CheckKey(out _);
        }

        public string GetAppFullName() => ProductName + " " + Version;

        /// <summary>An activated licence that the licence server no longer grants.</summary>
        public bool CheckingExpired() => !CheckKey(out string msg) && msg.Length > 0;

        public bool CheckingLicenseCode(string licenseCode, out string msg)
        {
            msg = string.IsNullOrEmpty(licenseCode) ? "Please enter your license code."
                : CodeFormat.IsMatch(licenseCode) ? string.Empty : "Invalid license code. Please check it and try again.";
            return msg.Length == 0;
        }

        public bool Activate(string licenseCode, out string msg)
        {
            if (!CheckingLicenseCode(licenseCode, out msg))
                return false;
            return Ask(new JObject { ["Action"] = "activate", ["LicenseCode"] = licenseCode, ["MachineCode"] = GetEncryptedLicenseInformation(licenseCode) }, out msg);
        }

        public bool ActiveOffline(string licenseCode, string activationCode, out string msg)
        {
            if (!CheckingLicenseCode(licenseCode, out msg))
                return false;
            bool ok = Ask(new JObject { ["Action"] = "offline", ["LicenseCode"] = licenseCode, ["MachineCode"] = GetEncryptedLicenseInformation(licenseCode), ["ActivationCode"] = activationCode }, out msg);
            if (msg.Length == 0)
                msg = "The activation code could not be checked. Please try again later.";
            return ok;
        }

        /// <summary>The machine code of the offline activation page: this machine and the licence code, hashed.</summary>
        public string GetEncryptedLicenseInformation(string licenseCode)
        {
            if (!CheckingLicenseCode(licenseCode, out string msg))
                throw new ArgumentException(msg);
            string machine = string.Join("|", Environment.MachineName, Environment.ProcessorCount, Environment.Is64BitOperatingSystem, licenseCode);
            using (var sha = SHA256.Create())
            {
                string hex = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(machine)), 0, 10).Replace("-", "");
                return Regex.Replace(hex, "(.{4})(?!$)", "$1-");
            }
        }

        /// <summary>
        /// Asks the licence server about the activated licence; a copy without the activation key that a
        /// registration leaves in the PasCheck cache has no licence to ask about, and the result stays empty.
        /// </summary>
        public void CheckingOnline(out string result)
        {
            CheckKey(out result);
        }

        // msg: the licence server's refusal of the activation key, empty without a key or an answer.
        private bool CheckKey(out string msg)
        {
            msg = string.Empty;
            return File.Exists(KeyPath) && Ask(new JObject { ["Action"] = "check", ["Key"] = Convert.ToBase64String(File.ReadAllBytes(KeyPath)) }, out msg);
        }

        // msg: the server's refusal, empty when it cannot be reached.
        private bool Ask(JObject request, out string msg)
        {
            msg = string.Empty;
            string[] address = (ConfigurationManager.AppSettings["LicenceServer"] ?? string.Empty).Split(':');
            try
            {
                using (var client = new TcpClient())
                {
                    if (address.Length != 2 || !client.ConnectAsync(address[0], int.Parse(address[1])).Wait(5000))
                        return false;
                    client.ReceiveTimeout = 10000;
                    NetworkStream stream = client.GetStream();
                    var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                    writer.WriteLine(request.ToString(Formatting.None));
                    JObject answer = JObject.Parse(new StreamReader(stream, Encoding.UTF8).ReadLine() ?? "{}");
                    msg = (bool?)answer["Ok"] == true ? "The license server's answer could not be verified." : (string)answer["Message"] ?? string.Empty;
                    _log.Log(LogType.INFO, "license server: " + msg);
                    return false;
                }
            }
            catch (Exception e) when (e is AggregateException || e is SocketException || e is IOException || e is FormatException || e is JsonException)
            {
                _log.Log(LogType.WARN, "license server not reached.", e);
                return false;
            }
        }
    }

    /// <summary>An unregistered copy may export and edit timelines up to LimitSeconds long once its free exports are used.</summary>
    public class BuyRuleImpl : IBuyRule
    {
        public const int LimitSeconds = 300;

        /// <summary>True when the timeline is longer than the limit.</summary>
        public bool LimitTotalTimeRule(long totalFrame, int fps) => totalFrame > (long)fps * LimitSeconds;
    }

    /// <summary>The first FreeExportNum exports are free of the time limit.</summary>
    public class FreeRuleImpl : IFreeRule
    {
        public const int FreeExportNum = 3;
        private readonly SecurityRoleManager _securityRole;

        public FreeRuleImpl(SecurityRoleManager securityRole)
        {
            _securityRole = securityRole;
        }

        public void LimitExportFreeNum() => _securityRole.SetExportNum(_securityRole.GetExportNum() + 1);

        public bool LimitFreeNum() => _securityRole.GetExportNum() < FreeExportNum;
    }
}
