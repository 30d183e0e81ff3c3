using SelneTro.Models;
using System;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 注册状态检测结果返回值实体
    /// </summary>
    public class RegisterResponseEntity
    {
        /// <summary>
        /// 注册状态
        /// </summary>
        public bool IsRegister { get; set; }

        /// <summary>
        /// app名称
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// 试用码
        /// </summary>
        public string LicenseCode { get; set; }
        /// <summary>
        /// app到作
        /// </summary>
        public string UsableDate { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// 产品版本
        /// </summary>
        public string VersionInfo { get; set; }

    }

    /// <summary>
    /// 在线注册请求实体
    /// </summary>
    public class OnlineRegisterRequestEntity
    {
        /// <summary>
        /// 试用码
        /// </summary>
        public string LicenseCode { get; set; }

        /// <summary>
        /// 对话框提示信息Action
        /// </summary>
        public Action<string, string> DialogMessageAction { get; set; }

        /// <summary>
        /// 注册成功的回调
        /// </summary>
        public Action RegisterSuccessAction { get; set; }
        /// <summary>
        /// 无权限的回调
        /// </summary>
        public Action NewworkAction { get; set; }
    }

    /// <summary>
    /// 离线注册请求实体
    /// </summary>
    public class OfflineRegisterRequestEntity
    {
        /// <summary>
        /// 试用码
        /// </summary>
        public string LicenseCode { get; set; }

        /// <summary>
        /// Activation code entered for offline registration alongside the trial code.
        /// </summary>
        public string ActivationCode { get; set; }
        /// <summary>
        /// 对话框提示信息Action
        /// </summary>
        public Action<string, string> DialogMessageAction { get; set; }

        /// <summary>
        /// 注册成功的回调
        /// </summary>
        public Action RegisterSuccessAction { get; set; }
    }

    /// <summary>
    /// 客户端硬件信息请求实体参数
    /// </summary>
    public class OfflineMachineRequestEntity
    {
        /// <summary>
        /// 试用码
        /// </summary>
        public string LicenseCode { get; set; }
        /// <summary>
        /// 对话框提示信息Action
        /// </summary>
        public Action<string, string> DialogMessageAction { get; set; }
        /// <summary>
        /// 获取硬件信息的回调
        /// </summary>
        public Action<string> MachineCodeAction { get; set; }
    }

    /// <summary>
    /// 邮箱订阅实体参数
    /// </summary>
    public class MailRequestEntity
    {
        /// <summary>
        /// Called with a success flag and a message.
        /// </summary>
        public Action<bool, string> MailAction { get; set; }
    }

    /// <summary>
    /// 注册限制回调请求实体参数
    /// </summary>
    public class LimitEventRequestEntity
    {
        /// <summary>
        /// 导出超出限制时间范围的回调
        /// </summary>
        public Action ShowExportAction { get; set; }

        /// <summary>
        /// 时间轴超出限制时间范围的回调
        /// </summary>
        public Action ShowTimeLimitAction { get; set; }
    }

    /// <summary>
    /// 导出检测时间请求实体参数
    /// </summary>
    public class CheckingExportRequestEntity
    {
        /// <summary>
        /// Total time checked against the export limit.
        /// </summary>
        public long TotalTime { get; set; }

        /// <summary>
        /// 回调 true 可以导出
        /// </summary>
        public Action<bool> CalBackAction { get; set; }
    }

    public class CheckingOperateRequestEntity
    {
        public long TotalFrame { get; set; }

        public Action UpgradeAction { get; set; }
    }
}
