/*
 * Runs the licence flows: status lookup, online activation, offline activation through a machine
 * code and an activation code, and choice of a mail link. LoadUrl reads four URLs from the exe's
 * appSettings during construction, and a missing key leaves that URL empty. Results mostly go back
 * through actions on the request entity, not through return values. Both activation paths, on
 * success, record the completion URL through RecordGA, show a thank-you dialog and then call
 * RegisterSuccessAction.
 */
using SelneTro.Bridge.Models;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Permission;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace SelneTro.Bridge.SingleFlow.Register
{
    internal class RegisterController : IDisposable
    {
        /// <summary>
        /// The appSettings keys that LoadUrl reads into the four URL fields below.
        /// </summary>
        private const string MailKey = "mail_url";
        private const string ExpiredMailKey = "expired_url";
        private const string RegisterShowKey = "re_show_url";
        private const string RegisterCompleteKey = "re_complete_url";
        private ILog _Logger;
        private IRegister _Register;
        private IRecordGA _RecordGA;
        private IGAService _gAService;
        private string _MailUrl;
        private string _ExpiredMailUrl;
        private string _RegisterShowGAUrl;
        private string _RegisterCompleteGAUrl;

        public RegisterController()
        {
            _Logger = Application.Current.GetService<ILog>();
            _Register = Application.Current.GetService<IRegister>();
            _RecordGA = Application.Current.GetService<IRecordGA>();
            _gAService = Application.Current.GetService<IGAService>();

            // The URLs are read once, so a config change made later is not seen by this instance.
            LoadUrl();
        }

        public RegisterResponseEntity IsRegister()
        {
            // The four out values are copied into the response together with the flag and the
            // app's full name.
            bool isregister = _Register.IsRegister(out string licensecode, out string usabledate, out string productname, out string versioninfo);
            string appname = _Register.GetAppFullName();
            var response = new RegisterResponseEntity()
            {
                LicenseCode = licensecode,
                UsableDate = usabledate,
                ProductName = productname,
                VersionInfo = versioninfo,
                IsRegister = isregister,
                AppName = appname
            };
            return response;
        }

        public void RecordShowRegisterGA()
        {
            _gAService?.RecordBehavior(new RegisterMenuClick());
        }

        public bool CheckingExpired()
        {
            return _Register.CheckingExpired();
        }

        public void GetMailUrl(MailRequestEntity entity)
        {
            var expired = CheckingExpired();
            // An expired licence selects the expired-mail URL. The callback receives both the flag
            // and the chosen URL.
            var mailurl = expired ? _ExpiredMailUrl : _MailUrl;
            entity?.MailAction?.Invoke(expired, mailurl);
        }

        public void ShowOnlineRegister()
        {
            string url = "https://selnetro.vendor.example/pricing/";
            // Passes a fixed page address to DisplayRecord; this page does not come from
            // configuration.
            _RecordGA.DisplayRecord(url);
        }

        public void OnlineRegister(OnlineRegisterRequestEntity requestEntity)
        {
            // Normalised before use, so " ab12-cd " becomes "AB12-CD". GetMachineCode and
            // OfflineRegister use the same trim and upper-case step.
            string LicenseCode = requestEntity.LicenseCode.Trim().ToUpper();
            // A code that fails validation is logged, the message is shown, and the method stops
            // before any network check.
            if (!_Register.CheckingLicenseCode(LicenseCode, out string msg))
            {
                _Logger.Log(LogType.WARN, "license error[" + msg + "]", null);
                requestEntity?.DialogMessageAction?.Invoke("Error", msg);
                return;
            }

            // Connectivity is checked only after the code has passed validation.
            if (InternetUtil.IsConnectInternet())
            {
                if (!_Register.Activate(LicenseCode, out msg))
                {
                    // A failed Activate with an empty message is handled as a network problem,
                    // calling NewworkAction. A non-empty message is shown as an error dialog.
                    if (string.IsNullOrEmpty(msg))
                    {
                        requestEntity?.NewworkAction?.Invoke();
                        _Logger.Log(LogType.INFO, "register fail[error code:-1].");
                        return;
                    }
                    else
                    {
                        requestEntity?.DialogMessageAction?.Invoke("Error", msg);
                        _Logger.Log(LogType.INFO, "register fail.");
                        return;
                    }
                }
                else
                {
                    // After a successful Activate the registration state is queried again. The
                    // thank-you dialog and RegisterSuccessAction run only if the query reports
                    // registered; otherwise the caller hears nothing.
                    if (_Register.IsRegister(out string username, out string userdate, out string mod, out string ver))
                    {
                        _Logger.Log(LogType.INFO, "register success.");
                        RecordGA(_RegisterCompleteGAUrl);
                        requestEntity?.DialogMessageAction?.Invoke("Thank you", "Thank you for your registration!");
                        requestEntity?.RegisterSuccessAction?.Invoke();
                    }
                }
            }
            else
            {
                _Logger.Log(LogType.INFO, "the network is not connected.");
                requestEntity?.NewworkAction?.Invoke();
            }
        }
        /// <summary>
        /// 跳转离线激活页面
        /// </summary>
        public void ActivateURL1()
        {
            _RecordGA.DisplayRecord("http://www.vendor.example/offlineactivation/active.php");
        }

        public void ActivateURL2()
        {
            // Same as ActivateURL1 but with a second fixed page address.
            _RecordGA.DisplayRecord("http://pas2.vendor-mirror.example/offlineactivation/active.php");
        }

        public void GetMachineCode(OfflineMachineRequestEntity entity)
        {
            // Starts empty, so when the service throws, the error dialog is shown and
            // MachineCodeAction still runs with an empty string.
            string machinecode = string.Empty;
            string LicenseCode = entity.LicenseCode.Trim().ToUpper();
            try
            {
                machinecode = _Register.GetEncryptedLicenseInformation(LicenseCode);
                _Logger.Log(LogType.INFO, "offline get machinecode success.");
            }
            catch (Exception e)
            {
                _Logger.Log(LogType.WARN, "GetEncryptedLicenseInformation fail.", e);
                entity?.DialogMessageAction?.Invoke("Error", e.Message);
            }
            entity?.MachineCodeAction?.Invoke(machinecode);
        }

        public void OfflineRegister(OfflineRegisterRequestEntity entity)
        {
            // The second test rejects a whitespace-only code. The service is never called without
            // some non-blank text.
            if (string.IsNullOrEmpty(entity.ActivationCode) || string.IsNullOrEmpty(entity.ActivationCode.Trim()))
            {
                entity?.DialogMessageAction?.Invoke("Error", "Invalid activation code. Please copy & paste your activation code to the edit box.");
                return;
            }
            string msg = string.Empty;
            bool isok = false;
            try
            {
                isok = _Register.ActiveOffline(entity.LicenseCode.Trim().ToUpper(), entity.ActivationCode.Trim(), out msg);
            }
            catch (Exception e)
            {
                _Logger.Log(LogType.WARN, "ActiveOffline fail.", e);
                entity?.DialogMessageAction?.Invoke("Error", e.Message);
                // An exception ends the method after its error dialog, so neither the failure
                // message nor the success path runs.
                return;
            }

            if (!isok)
            {
                _Logger.Log(LogType.INFO, entity.LicenseCode + " activeoffline fail.");
                entity?.DialogMessageAction?.Invoke("Error", msg);
            }
            else
            {
                _Logger.Log(LogType.INFO, "activeoffline success.");
                RecordGA(_RegisterCompleteGAUrl);
                entity?.DialogMessageAction?.Invoke("Thank you", "Thank you for your registration!");
                var path = PathUtils.PasCheckCachePath;
                var iniPath = Path.Combine(path, "SelneTro.PasCheck.exe.ini");
                var keyPath = Path.Combine(path, "SelneTro.PasCheck.exe.key");
                // The presence of the .ini and .key files only changes the log text.
                // RegisterSuccessAction runs whether or not they exist.
                if (File.Exists(iniPath) && File.Exists(keyPath))
                {
                    _Logger.Log(LogType.INFO, "offline register success,exsit activate files");
                }
                else
                {
                    _Logger.Log(LogType.INFO, "offline register success,but without .ini and .key files.");
                }
                entity?.RegisterSuccessAction?.Invoke();
            }
        }

        public void Dispose()
        {
            // Dispose only blanks the URLs. After it runs, GetMailUrl passes an empty URL and
            // RecordGA does nothing, while the services stay usable.
            _MailUrl = string.Empty;
            _ExpiredMailUrl = string.Empty;
            _RegisterShowGAUrl = string.Empty;
            _RegisterCompleteGAUrl = string.Empty;
        }

        private void LoadUrl()
        {
            var config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            _MailUrl = GetConfig(config, MailKey);
            _ExpiredMailUrl = GetConfig(config, ExpiredMailKey);
            _RegisterShowGAUrl = GetConfig(config, RegisterShowKey);
            _RegisterCompleteGAUrl = GetConfig(config, RegisterCompleteKey);
        }

        private string GetConfig(System.Configuration.Configuration config, string key)
        {
            // Gives an empty string when the key is absent from appSettings.
            var r = string.Empty;
            if (config.AppSettings.Settings.AllKeys.Contains(key))
            {
                r = config.AppSettings.Settings[key].Value;
            }
            return r;
        }

        private void RecordGA(string url)
        {
            // Empty URLs are skipped, so a missing config key quietly turns off that record.
            if (!string.IsNullOrEmpty(url))
            {
                _RecordGA?.HideRecordAsync(url);
            }
        }
    }
}
