using SelneTro.Communication;
using SelneTro.Models.Model.Export;
using SelneTro.Models.Model.RatioModel;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 导出配置实体
    /// Version: v1.0.0
    /// CreateTime: 2016-02-23 16:15:42
    /// </summary>
    public class ExportConfigEntity
    {
        /// <summary>
        /// 保存路径
        /// </summary>
        public string SavePath { get; set; }

        /// <summary>
        /// 平台类型
        /// </summary>
        public ExportConfigPlatformType PlatformType { get; set; }

        /// <summary>
        /// 导出类型
        /// </summary>
        public TypeItem PlatFormTypeItem { get; set; }

        /// <summary>
        /// 音频
        /// </summary>
        public ExportConfigAudioDecoder AudioDecoder { get; set; }

        /// <summary>
        /// 视频
        /// </summary>
        public ExportConfigDecoderItem VideoDecoderItem { get; set; }

        /// <summary>
        /// 预估导出文件大小（单位：MB）
        /// </summary>
        public double ExportSize { set; get; }

        /// <summary>
        /// 预估导出视频长度
        /// </summary>
        public string ExportDuration { set; get; }

        /// <summary>
        /// 是否是模板导出
        /// </summary>
        public bool IsTemplateExport { set; get; }

        /// <summary>
        /// 是否是视频
        /// </summary>
        public bool IsVideo { get; set; }

        /// <summary>
        /// 通讯端口
        /// </summary>
        public EPort Port { get; set; }

        /// <summary>
        /// 导出比例
        /// </summary>
        public AspectRatioModel RatioModel { get; set; }

        /// <summary>
        /// 是否将视频截取成10秒
        /// </summary>
        public bool IsTrimAudio { get; set; }
    }
}
