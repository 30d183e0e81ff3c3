using System;
using System.IO;
using SelneTro.Common.Utls;
using SelneTro.ElementsManager.Impl;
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

    public class ProductRegisterCommand : IRegister
    {
        private readonly ILog _log;

        public ProductRegisterCommand(ILog log)
        {
            _log = log;
        }

        public bool IsRegister(out string licenseCode, out string usableDate, out string productName, out string versionInfo) => throw new NotImplementedException();
        public string GetAppFullName() => throw new NotImplementedException();
        public bool CheckingExpired() => throw new NotImplementedException();
        public bool CheckingLicenseCode(string licenseCode, out string msg) => throw new NotImplementedException();
        public bool Activate(string licenseCode, out string msg) => throw new NotImplementedException();
        public bool ActiveOffline(string licenseCode, string activationCode, out string msg) => throw new NotImplementedException();
        public string GetEncryptedLicenseInformation(string licenseCode) => throw new NotImplementedException();
        /// <summary>
        /// Asks the licence server about the activated licence; a copy without the activation key that a
        /// registration leaves in the PasCheck cache has no licence to ask about, and the result stays empty.
        /// </summary>
        public void CheckingOnline(out string result)
        {
            result = string.Empty;
            if (!File.Exists(Path.Combine(PathUtils.PasCheckCachePath, "SelneTro.PasCheck.exe.key")))
                return;
            throw new NotImplementedException();
        }
    }

    public class BuyRuleImpl : IBuyRule
    {
        public bool LimitTotalTimeRule(long totalFrame, int fps) => throw new NotImplementedException();
    }

    public class FreeRuleImpl : IFreeRule
    {
        private readonly SecurityRoleManager _securityRole;

        public FreeRuleImpl(SecurityRoleManager securityRole)
        {
            _securityRole = securityRole;
        }

        public void LimitExportFreeNum() => throw new NotImplementedException();
        public bool LimitFreeNum() => throw new NotImplementedException();
    }
}
