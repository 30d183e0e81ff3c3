/*
 * Groups the string names of PTProject requests into static classes by feature: main track, video,
 * audio, filter, effect, motion, animation, text, transition, preview, track and project. Every
 * value follows the Module.Action form used in APIRoute. All but one start with PTProject;
 * PreviewGetCurrentFrameIndex holds the same Preview.GetCurrentFrameIndex string as APIRoute. The
 * classes hold no state and no logic, so their only contract is that each value stays identical to
 * the name the other side of the request expects. Because these are const, their values are copied
 * into each assembly that uses them at compile time, so an edited value reaches other assemblies
 * only after they are rebuilt.
 */
namespace SelneTro.Bridge.Route.ProfessionalTrack
{
    /// <summary>
    /// Main-track edits. Each value names a different request from the similarly worded ones in
    /// VideoRoute and TextRoute, for example MoveMainTrackMedia versus MediaMove.
    /// </summary>
    public static class MainTrackRoute
    {
        public const string PTProject_SetMainMediaPicBscEffect = "PTProject.SetMainMediaPicBscEffect";
        public const string PTProject_TrimMainTrackMedia = "PTProject.TrimMainTrackMedia";
        public const string PTProject_MoveMainTrackMedia = "PTProject.MoveMainTrackMedia";
        public const string PTProject_SetMainImageBasicProperties = "PTProject.SetMainImageBasicProperties";
    }

    /// <summary>
    /// Per-clip video and image edits. SetMediaSpeedReverse sits beside separate SetMediaSpeed and
    /// SetMediaReverse values, so all three are distinct request names.
    /// </summary>
    public static class VideoRoute
    {
        public const string PTProject_SetMediaMute = "PTProject.SetMediaMute";
        public const string PTProject_MediaCropEdit = "PTProject.MediaCropEdit";
        public const string PTProject_SetClipAudioProperties = "PTProject.SetClipAudioProperties";
        public const string PTProject_SetMediaSpeedReverse = "PTProject.SetMediaSpeedReverse";
        public const string PTProject_MediaTrim = "PTProject.MediaTrim";
        public const string PTProject_MediaMove = "PTProject.MediaMove";
        public const string PTProject_SetMediaSpeed = "PTProject.SetMediaSpeed";
        public const string PTProject_SetMediaReverse = "PTProject.SetMediaReverse";
        public const string PTProject_SetMedisLocationScale = "PTProject.SetMedisLocationScale";
        public const string PTProject_SetAttachImageBasicProperties = "PTProject.SetAttachImageBasicProperties";
        public const string PTProject_SetVideoBasicProperties = "PTProject.SetVideoBasicProperties";
        public const string PTProject_SetVideoColorProperties = "PTProject.SetVideoColorProperties";
        public const string PTProject_SetImageColorProperties = "PTProject.SetImageColorProperties";

    }

    /// <summary>
    /// Audio clip requests. As in VideoRoute, a combined speed-and-reverse name sits beside
    /// separate speed and reverse names.
    /// </summary>
    public static class AudioRoute
    {
        /// <summary>
        /// These parallel APIRoute's Project.AudioEdit, AudioTrim, AudioMove and
        /// SetAudioSpeedReverse but are different strings, since the module part is PTProject.
        /// </summary>
        public const string PTProject_AudioEdit = "PTProject.AudioEdit";
        public const string PTProject_AudioTrim = "PTProject.AudioTrim";
        public const string PTProject_AudioMove = "PTProject.AudioMove";
        public const string PTProject_SetAudioSpeedReverse = "PTProject.SetAudioSpeedReverse";
        public const string PTProject_SetAudioSpeed = "PTProject.SetAudioSpeed";
        public const string PTProject_SetAudioReverse = "PTProject.SetAudioReverse";
    }

    /// <summary>
    /// Two constants here drop the PTProject_ prefix from their C# names while their values still
    /// begin with PTProject. A search for the prefix among names therefore misses them.
    /// </summary>
    public static class FilterRoute
    {
        public const string PTProject_TrimTrackFilter = "PTProject.TrimTrackFilter";
        public const string PTProject_MoveTrackFilter = "PTProject.MoveTrackFilter";
        public const string ProjectFilterApplyToAll = "PTProject.FilterApplyToAll";
        public const string ProjectFilterApplyToSelected = "PTProject.FilterApplyToSelected";
    }

    /// <summary>
    /// Mirrors FilterRoute: apply-to-all and apply-to-selected, plus trim and move along a track,
    /// with the same split between prefixed and unprefixed C# names.
    /// </summary>
    public static class EffectRoute
    {
        public const string ProjectEffectApplyToAll = "PTProject.EffectApplyToAll";
        public const string ProjectEffectApplyToSelected = "PTProject.EffectApplyToSelected";
        public const string PTProject_TrimTrackEffect = "PTProject.TrimTrackEffect";
        public const string PTProject_MoveTrackEffect = "PTProject.MoveTrackEffect";
    }

    /// <summary>
    /// Motion items have only trim and move requests here.
    /// </summary>
    public static class MotionRoute
    {
        public const string PTProject_TrimTrackMotion = "PTProject.TrimTrackMotion";
        public const string PTProject_MoveTrackMotion = "PTProject.MoveTrackMotion";
    }

    /// <summary>
    /// Adds SetAnimationLocationScale to trim and move, matching the location-scale names in
    /// VideoRoute and TextRoute.
    /// </summary>
    public static class AnimationRoute
    {
        /// <summary>
        /// Distinct from APIRoute's Project.AnimationTrim and Project.AnimationMove, which use the
        /// Project module instead of PTProject.
        /// </summary>
        public const string PTProject_AnimationTrim = "PTProject.AnimationTrim";
        public const string PTProject_AnimationMove = "PTProject.AnimationMove";
        public const string PTProject_SetAnimationLocationScale = "PTProject.SetAnimationLocationScale";
    }

    /// <summary>
    /// Text requests include a reset and a location-scale setter besides edit, trim and move.
    /// </summary>
    public static class TextRoute
    {
        public const string PTProject_TextEdit = "PTProject.TextEdit";
        public const string PTProject_ResetText = "PTProject.ResetText";
        public const string PTProject_TextTrim = "PTProject.TextTrim";
        public const string PTProject_TextMove = "PTProject.TextMove";
        /// <summary>
        /// MainTrackTextMove and MainTrackTextTrim are separate strings from TextMove and TextTrim,
        /// even though all four sit in one class.
        /// </summary>
        public const string PTProject_MainTrackTextMove = "PTProject.MainTrackTextMove";
        public const string PTProject_SetTextLocationScale = "PTProject.SetTextLocationScale";
        public const string PTProject_MainTrackTextTrim = "PTProject.MainTrackTextTrim";
    }

    /// <summary>
    /// Pairs move and edit with apply-to-selected and apply-to-all; as in FilterRoute, the apply
    /// pair has unprefixed C# names.
    /// </summary>
    public static class TransitionRoute
    {
        public const string PTProject_TransitionMove = "PTProject.TransitionMove";
        public const string PTProject_TransitionEdit = "PTProject.TransitionEdit";
        public const string ProjectTransitionApplyToSelected = "PTProject.TransitionApplyToSelected";
        public const string ProjectTransitionApplyToAll = "PTProject.TransitionApplyToAll";
    }

    /// <summary>
    /// 【合并】预览界面管理
    /// </summary>
    public static class PreviewRoute
    {
        /// <summary>
        /// 合并：预览界面，获取预览当前播放帧
        /// GET：Preview.GetCurrentFrameIndex
        /// {"code":"Ok","data":0,"message":"Successfully"}
        /// </summary>
        public const string PreviewGetCurrentFrameIndex = "Preview.GetCurrentFrameIndex";
        /// <summary>
        /// 合并：预览界面切换预览，全屏预览，素材预览窗口
        /// POST：PTProject.SwitchPreviewEditView/{"key1"：val1，"key2"：val2}
        /// 请求参数：
        /// {PreviewViewStatus}
        /// public int EditStatusStatus {get;set;}
        /// public string SelectMediaItemId{get;set;}
        /// {"code":"Ok","data":null,"message":"Successfully"}
        /// </summary>
        public const string PTProject_SwitchPreviewEditView = "PTProject.SwitchPreviewEditView";
        /// <summary>
        /// 合并：预览界面，更新预览窗口
        /// POST：PTProject.UpdatePreviewEdit/{"Flag":1}
        /// 请求参数：{"Flag":1}
        /// {PreviewViewStatus}
        /// public int EditStatusStatus {get;set;}
        /// public string SelectMediaItemId{get;set;}
        /// Ret Code = Ok
        /// </summary>
        public const string PTProject_UpdatePreviewEdit = "PTProject.UpdatePreviewEdit";
        /// <summary>
        /// 合并：预览界面，预览窗口界面强制刷新
        /// </summary>
        public const string PTProject_UpdateSwitchPreviewEditView = "PTProject.UpdateSwitchPreviewEditView";
        /// <summary>
        /// 合并：预览界面，通知CLIENT预览属性编辑器编辑
        /// </summary>
        public const string PTProject_UpdatePropertyEdit = "PTProject.UpdatePropertyEdit";
        /// <summary>
        /// 预览界面：预览调整预览宽度
        /// </summary>
        public const string PTProject_SetAspectRatio = "PTProject.SetAspectRatio";
        /// <summary>
        /// 预览界面截图
        /// </summary>
        public const string PTProject_TakePlayViewScreenshot = "PTProject.TakePlayViewScreenshot";
        /// <summary>
        /// 专业模式删除素材时清除缓存
        /// </summary>
        public const string PTProject_ClearPropertyEditCacheEditPreview = "PTProject.ClearPropertyEditCacheEditPreview";
        /// <summary>
        /// Like every constant in this class except PreviewGetCurrentFrameIndex, this value carries
        /// the PTProject module prefix.
        /// </summary>
        public const string PTProject_ShadowControlBringToFront = "PTProject.ShadowControlBringToFront";
    }

    /// <summary>
    /// Track management: adding media and audio tracks, deleting empty or selected tracks, reading
    /// track counts, locking, copy-paste, and a move check between main and attach tracks.
    /// </summary>
    public static class TrackRoute
    {
        /// <summary>
        /// 添加素材轨道
        /// </summary>
        public const string PTProject_AddMediaTrack = "PTProject.AddMediaTrack";
        /// <summary>
        /// 添加音乐轨道
        /// </summary>
        public const string PTProject_AddAudioTrack = "PTProject.AddAudioTrack";
        /// <summary>
        /// 删除空轨道
        /// </summary>
        public const string PTProject_DeleteEmptyTrack = "PTProject.DeleteEmptyTrack";
        /// <summary>
        /// 工程轨道管理，获取素材轨道数
        /// </summary>
        public const string ProjectGetMaterialTrackMaxCount = "PTProject.GetMaterialTrackMaxCount";
        /// <summary>
        /// 工程轨道管理，获取音乐轨道数
        /// </summary>
        public const string ProjectGetAudioTrackMaxCount = "PTProject.GetAudioTrackMaxCount";
        /// <summary>
        /// 工程检查是否可删除素材轨/音乐轨
        /// </summary>
        public const string ProjectCanDeleteEmptyTrack = "PTProject.CanDeleteEmptyTrack";
        /// <summary>
        /// 工程删除选中的素材或音乐
        /// </summary>
        public const string PTProject_DeleteSelectedTrack = "PTProject.DeleteSelectedTrack";
        /// <summary>
        /// 工程设置轨道锁
        /// </summary>
        public const string PTProject_LockTrack = "PTProject.LockTrack";
        /// <summary>
        /// 工程选中的轨道素材拷贝和粘贴
        /// </summary>
        public const string PTProject_CopyPaste = "PTProject.CopyPaste";

        /// <summary>
        /// The only TrackRoute value that checks a move from the main track to an attach track.
        /// </summary>
        public const string PTProject_CheckMainTrackCanMoveToAttachTrack = "PTProject.CheckMainTrackCanMoveToAttachTrack";
    }

    /// <summary>
    /// Project-level requests: create, open, save, auto-save and save-as; change and new-project
    /// queries; adding material; splitting; batch delete; templates; and lookups by clip id.
    /// </summary>
    public static class ProjectRoute
    {
        /// <summary>
        /// 项目处理相关事件
        /// 请求参数：ClipboardStatus
        /// 返回码：OpCode
        /// </summary>
        public const string PTProject_ProfessionalTrackEvent = "PTProject.ProfessionalTrackEvent";
        /// <summary>
        /// 创建工程
        /// </summary>
        public const string PTProject_CreateProject = "PTProject.CreateProject";
        /// <summary>
        /// 打开工程
        /// </summary>
        public const string PTProject_OpenProject = "PTProject.OpenProject";
        /// <summary>
        /// 是否新工程
        /// </summary>
        public const string PTProject_IsNewProject = "PTProject.IsNewProject";
        /// <summary>
        /// 工程是否发生了变化
        /// </summary>
        public const string PTProject_ProjectChanged = "PTProject.ProjectChanged";
        /// <summary>
        /// 保存工程
        /// </summary>
        public const string PTProject_SaveProject = "PTProject.SaveProject";
        /// <summary>
        /// 另存为工程
        /// </summary>
        public const string PTProject_SaveAsProject = "PTProject.SaveAsProject";
        /// <summary>
        /// 保存工程
        /// </summary>
        public const string PTProject_AutoSaveProject = "PTProject.AutoSaveProject";
        /// <summary>
        /// 素材库选中素材添加素材到工程
        /// </summary>
        public const string PTProject_MaterialAddFromMaterial = "PTProject.MaterialAddFromMaterial";
        /// <summary>
        /// 已拆分的剪辑第一次拆分回调
        /// </summary>
        public const string PTProject_BatchSplit = "PTProject.BatchSplit";
        /// <summary>
        /// 选中素材是否可以拆分
        /// </summary>
        public const string PTProject_CanShowSplit = "PTProject.CanShowSplit";
        /// <summary>
        /// 批量删除
        /// </summary>
        public const string PTProject_BatchDelete = "PTProject.BatchDelete";
        /// <summary>
        /// 我的-另存为模板
        /// MA-->CPP
        /// </summary>
        public const string PTProject_SaveAsTemplate = "PTProject.SaveAsTemplate";
        /// <summary>
        /// Tips： Out Need To CPP
        /// 描述: 获取专业版RootLayer信息
        /// </summary>
        public const string PTProject_GetProjectInfo = "PTProject.GetProjectInfo";
        /// <summary>
        /// 根据素材ID获取素材
        /// </summary>
        public const string PTProject_GetClipContentById = "PTProject.GetClipContentById";
    }
}
