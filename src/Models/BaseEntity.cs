using System;
using System.Drawing;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 暂停播放请求实体类
    /// </summary>
    public class PauseRequestEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }
        /// <summary>
        /// 是否通知外部播放器状态改变
        /// </summary>
        public bool NotifyStatus { get; set; } = true;

        /// <summary>
        /// Callback run once the pause has been carried out; it may be left null.
        /// </summary>
        public Action ExecFinish { get; set; }
    }

    /// <summary>
    /// 停止播放请求实体类
    /// </summary>
    public class StopRequestEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }

        /// <summary>
        /// Callback run once the stop has been carried out; it may be left null.
        /// </summary>
        public Action ExecFinish { get; set; }
    }

    /// <summary>
    /// 复位请求实体类
    /// </summary>
    public class PreResetRequestEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }
    }

    /// <summary>
    /// 上一帧请求实体类
    /// </summary>
    public class UpFrameRequestEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }

        /// <summary>
        /// Callback run once the player has stepped back one frame; it may be left null.
        /// </summary>
        public Action ExecFinish { get; set; }
    }

    /// <summary>
    /// 下一帧请求实体类
    /// </summary>
    public class NextFrameRequestEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }

        /// <summary>
        /// Callback run once the player has stepped forward one frame; it may be left null.
        /// </summary>
        public Action ExecFinish { get; set; }
    }

    /// <summary>
    /// 调整画面比例请求实体类
    /// </summary>
    public class SetAspectRatioEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }
        /// <summary>
        /// 画布宽
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 画布高
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// 比例x
        /// </summary>
        public int RatioX { get; set; }
        /// <summary>
        /// 比例y
        /// </summary>
        public int RatioY { get; set; }
    }

    /// <summary>
    /// Request to open the timeline in a preview player bound to a native window.
    /// </summary>
    public class PreviewOpenMovieRequestEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }

        /// <summary>
        /// 播放器句柄
        /// </summary>
        public int WndHanle { get; set; }
        /// <summary>
        /// 播放窗口尺寸
        /// </summary>
        public Size ViewSize { get; set; }

        /// <summary>
        /// Size used when the preview is switched to full screen, kept apart from the normal view
        /// size.
        /// </summary>
        public Size FullScreenBound { get; set; }
        /// <summary>
        /// 配置文件名称
        /// </summary>
        public string Profile { get; set; } = "atsc_450p_25";
    }

    /// <summary>
    /// 清空播放器资源
    /// </summary>
    public class ClearProjectEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }
        /// <summary>
        /// 是否保留音频轨道
        /// </summary>
        public bool AudioTrack { get; set; }
        /// <summary>
        /// 保留附加字幕轨道的个数
        /// </summary>
        public int AttachTrackCount { get; set; }
        /// <summary>
        /// 背景图片水平位置方式
        /// </summary>
        public string Halign { get; set; }
        /// <summary>
        /// 背景图片垂直位置方式
        /// </summary>
        public string Valign { get; set; }

        /// <summary>
        /// 是否自动重新播放
        /// </summary>
        public bool Replay { get; set; }
    }

    /// <summary>
    /// Request to start preview playback at a given position with a given window size.
    /// </summary>
    public class PrePlayEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }
        /// <summary>
        /// 播放窗口宽度
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 播放窗口高度
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// 开始播放位置
        /// </summary>
        public int Position { get; set; }
        /// <summary>
        /// 是否自动播放
        /// </summary>
        public bool AutoPlay { get; set; }
    }

    /// <summary>
    /// Request to load a project file into the engine for the given player.
    /// </summary>
    public class LoadCppProjectEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }
        /// <summary>
        /// Path of the project file to read.
        /// </summary>
        public string FileName { get; set; }
    }

    /// <summary>
    /// Request to write the engine's current project for the given player to a file.
    /// </summary>
    public class SaveCppProjectEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }
        /// <summary>
        /// Path of the project file to write.
        /// </summary>
        public string FileName { get; set; }
    }

    /// <summary>
    /// Request sent when the preview panel is resized in the interface.
    /// </summary>
    public class PreviewResizeRequestEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }
        /// <summary>
        /// ui面板宽度
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// ui面板高度
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// 强制刷新
        /// </summary>
        public bool ForcRefresh { get; set; }
    }

    /// <summary>
    /// Full-screen size recorded for a preview player.
    /// </summary>
    public class FullScreenBoundEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }
        /// <summary>
        /// 全屏尺寸宽
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 全屏尺寸高
        /// </summary>
        public int Height { get; set; }
    }

    /// <summary>
    /// Request to move a preview player to a frame.
    /// </summary>
    public class PreviewSeekRequestEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }
        /// <summary>
        /// Media source that the seek applies to.
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// Target position, counted in frames.
        /// </summary>
        public int Frame { get; set; }
        public bool ForcRefresh { get; set; }
        public Action Complete { get; set; }
    }

    /// <summary>
    /// Request to switch a preview player into full screen on the given window.
    /// </summary>
    public class PreviewFullScreenRequestEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }
        /// <summary>
        /// Native window handle, passed as an int.
        /// </summary>
        public int WndHanle { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Frame at which playback resumes in full screen.
        /// </summary>
        public int Frame { get; set; }
    }

    /// <summary>
    /// Request to set the playback volume of a preview player.
    /// </summary>
    public class PreviewVolumeRequestEntity
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }
        /// <summary>
        /// 音量
        /// </summary>
        public double Volume { get; set; }
    }
}
