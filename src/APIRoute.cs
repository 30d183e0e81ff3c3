namespace SelneTro.Bridge
{
    /// <summary>
    /// 路由方法-路径
    /// </summary>
    public struct APIRoute
    {
        #region App生命周期
        /// <summary>
        /// Each value has the form "&lt;ControllerRoute&gt;.&lt;MethodRoute&gt;". It must match,
        /// character for character, the Route names on the handling controller. A renamed method or
        /// misspelled constant only fails when the route is looked up.
        /// </summary>
        public const string AppStart_InitRunEnvironment = "AppStart.InitRunEnvironment";
        /// <summary>
        /// Constants in a struct are compile-time values copied into callers. Changing a value
        /// requires rebuilding every assembly that uses it.
        /// </summary>
        public const string AppStart_StartResourceTask = "AppStart.StartResourceTask";
        /// <summary>
        /// 开始加载界面数据
        /// 返回：StartLoadingDataResponeResult
        /// </summary>
        public const string AppStart_LoadingData = "AppStart.LoadingData";
        /// <summary>
        /// Part of the AppStart route group, so it is handled by the controller whose Route name is
        /// "AppStart".
        /// </summary>
        public const string AppStart_CheckOnlineResult = "AppStart.CheckOnlineResult";
        /// <summary>
        /// The stop and start routes for the Cpp process are separate strings, so callers control
        /// their order themselves.
        /// </summary>
        public const string AppStart_StopAllCppProcess = "AppStart.StopAllCppProcess";
        public const string AppStart_StartCppService = "AppStart.StartCppService";
        public const string AppStart_StopCppService = "AppStart.StopCppService";
        /// <summary>
        /// Exit is the last lifecycle route listed here.
        /// </summary>
        public const string AppStart_Exit = "AppStart.Exit";
        #endregion

        #region Update
        /// <summary>
        /// 注册下载升级包
        /// 请求参数：UpdateRequestEntity
        /// </summary>
        public const string Update_Register = "Update.Register";
        /// <summary>
        /// ios提供，取消注册下载升级包
        /// </summary>
        public const string Update_Ungister = "Update.Ungister";
        /// <summary>
        /// 检查更新
        /// 请求参数：Version string
        /// 返回：UpdateResponseEntity
        /// </summary>
        public const string Update_CheckUpdate = "Update.CheckUpdate";
        /// <summary>
        /// 开始更新
        /// </summary>
        public const string Update_StartDownload = "Update.StartDownload";
        /// <summary>
        /// 取消更新
        /// </summary>
        public const string Update_CancelDownload = "Update.CancelDownload";
        /// <summary>
        /// 清除升级包
        /// </summary>
        public const string Update_ClearUp = "Update.ClearUp";
        #endregion

        #region 最近工程
        /// <summary>
        /// 加载最近工程
        /// 返回：RecentProjectResponeResult
        /// </summary>
        public const string RecentProject_LoadRecentProject = "RecentProject.LoadRecentProject";
        #endregion

        #region 工程管理
        /// <summary>
        /// 模板检查
        /// </summary>
        public const string ProjectManage_CheckTemplateProject = "ProjectManage.CheckTemplateProject";
        #endregion

        #region 素材商店

        #region 首页，素材类型
        /// <summary>
        /// 获取在线素材分类
        /// </summary>
        public const string Material_LoadOnlineMaterialType = "Material.LoadOnlineMaterialType";
        #endregion

        #region 素材各个分类视图
        /// <summary>
        /// 加载分类素材
        /// 返回：CategoryMaterialsRespResult
        /// </summary>
        public const string Material_LoadCategoryItems = "Material.LoadCategoryItems";
        /// <summary>
        /// 获取资源下分类
        /// 请求：K
        /// 返回：GetResourceCategoryResp
        /// </summary>
        public const string Material_LoadCategory = "Material.LoadCategory";
        #endregion

        #region 设置
        /// <summary>
        /// 设置Material事件
        /// 请求参数：CategoryItemRequestStatus
        /// 返回：OpCode PropertyPath
        /// </summary>
        public const string Material_SetMaterialEvent = "Material.SetMaterialEvent";
        /// <summary>
        /// 设置Bubble时间
        /// 请求参数：CategoryItemRequestStatus
        /// 返回：OpCode PropertyPath
        /// </summary>
        public const string Material_SetBubbleTextMaterialEvent = "Material.SetBubbleTextMaterialEvent";
        /// <summary>
        /// 保存最近的素材
        /// 请求参数：string
        /// </summary>
        public const string Material_SaveMaterial = "Material.SaveMaterial";
        #endregion

        #region 下载，在线监控，导入本地素材
        /// <summary>
        /// 下载在线素材
        /// 请求：OnlineMaterialObj
        /// 返回：string onlineMaterialId
        /// </summary>
        public const string Material_Download = "Material.Download";
        /// <summary>
        /// 设置素材下载进度
        /// 参数：{Percent:int} * 100
        /// </summary>
        public const string Material_SetDownLoadProgressUp = "Material.SetDownLoadProgressUp";
        /// <summary>
        /// 获取本地音乐
        /// 返回：LocationMusicReqResult
        /// </summary>
        public const string Material_LoadImportMusic = "Material.LoadImportMusic";
        /// <summary>
        /// 过滤导入素材
        /// </summary>
        public const string Material_FilterImportMaterial = "Material.FilterImportMaterial";
        /// <summary>
        /// 导入本地素材
        /// </summary>
        public const string Material_ImportMaterial = "Material.ImportMaterial";
        /// <summary>
        /// 搜素
        /// 请求：PageStatus
        /// 返回：CategoryMaterialsRespResult
        /// </summary>
        public const string Material_Search = "Material.Search";
        /// <summary>
        /// 排序
        /// 请求：PageStatus
        /// 返回：CategoryMaterialsRespResult
        /// </summary>
        public const string Material_Sort = "Material.Sort";
        /// <summary>
        /// 删除本地素材
        /// 请求：string
        /// </summary>
        public const string Material_DeleteMaterial = "Material.DeleteMaterial";
        /// <summary>
        /// 下载丢失的在线素材
        /// 请求：OnlineMaterialItem
        /// </summary>
        public const string Material_DownloadLostOnlineResources = "Material.DownloadLostOnlineResources";
        #endregion
        #endregion

        #region 预览

        /// <summary>
        /// 获取预览界面截图
        /// </summary>
        public const string Preview_TakePalyerViewImage = "Preview.TakePalyerViewImage";
        /// <summary>
        /// 截屏
        /// </summary>
        public const string Preview_Screenshot = "Preview.Screenshot";
        /// <summary>
        /// 创建播放器
        /// </summary>
        public const string Preview_Create = "Preview.Create";
        /// <summary>
        /// 打开视频
        /// </summary>
        public const string Preview_OpenMovie = "Preview.OpenMovie";
        /// <summary>
        /// 响应：预览预览宽度调整
        /// 请求参数：Size
        /// 返回：新的比例值
        /// </summary>
        public const string Preview_SetAspectRatio = "Preview.SetAspectRatio";
        /// <summary>
        /// 工程：预览
        /// </summary>
        public const string Preview_ClearProject = "Preview.ClearProject";
        /// <summary>
        /// 预览播放
        /// </summary>
        public const string Preview_PrePlay = "Preview.PrePlay";
        /// <summary>
        /// 加载工程
        /// </summary>
        public const string Preview_LoadProject = "Preview.LoadProject";
        /// <summary>
        /// 保存工程
        /// </summary>
        public const string Preview_SaveProject = "Preview.SaveProject";
        /// <summary>
        /// 获取工程总帧数
        /// </summary>
        public const string Preview_GetTotalFrame = "Preview.GetTotalFrame";
        /// <summary>
        /// 播放器状态
        /// </summary>
        public const string Preview_PlayerStatus = "Preview.PlayerStatus";
        /// <summary>
        /// 调整预览窗口大小
        /// </summary>
        public const string Preview_ResizeWin = "Preview.ResizeWin";
        /// <summary>
        /// 设置全屏预览播放器大小
        /// </summary>
        public const string Preview_SendFullScreenBound = "Preview.SendFullScreenBound";
        /// <summary>
        /// 跳帧
        /// </summary>
        public const string Preview_Seek = "Preview.Seek";
        /// <summary>
        /// 跳帧（主轨）
        /// </summary>
        public const string Preview_SeekMainPreview = "Preview.SeekMainPreview";
        /// <summary>
        /// 播放视频
        /// </summary>
        public const string Preview_Play = "Preview.Play";
        /// <summary>
        /// 暂停视频
        /// </summary>
        public const string Preview_Pause = "Preview.Pause";
        /// <summary>
        /// 停止视频
        /// </summary>
        public const string Preview_Stop = "Preview.Stop";
        /// <summary>
        /// 显示CPP上报图层
        /// </summary>
        public const string Preview_DragStart = "Preview.DragStart";
        /// <summary>
        /// 预览状态初始化
        /// </summary>
        public const string Preview_PreReset = "Preview.PreReset";
        /// <summary>
        /// 向上跳一帧
        /// </summary>
        public const string Preview_UpFrame = "Preview.UpFrame";
        /// <summary>
        /// 向下跳一帧
        /// </summary>
        public const string Preview_NextFrame = "Preview.NextFrame";
        /// <summary>
        /// 显示全屏预览界面
        /// </summary>
        public const string Preview_SwitchFullScreen = "Preview.SwitchFullScreen";
        /// <summary>
        /// 预览/全屏预览工程/素材预览 音量
        /// </summary>
        public const string Preview_SetVolume = "Preview.SetVolume";
        /// <summary>
        /// 指令是否完成
        /// </summary>
        public const string Preview_IsCommandComplete = "Preview.IsCommandComplete";
        /// <summary>
        /// 添加预览操作处理事件
        /// </summary>
        public const string Preview_AddPreviewEvent = "Preview.AddPreviewEvent";
        /// <summary>
        /// 添加主预览操作处理事件
        /// </summary>
        public const string Preview_AddMainPreviewEvent = "Preview.AddMainPreviewEvent";
        /// <summary>
        /// 移除预览操作处理事件
        /// </summary>
        public const string Preview_RemovePreviewEvent = "Preview.RemovePreviewEvent";
        /// <summary>
        /// 移除主预览操作处理事件
        /// </summary>
        public const string Preview_RemoveMainPreviewEvent = "Preview.RemoveMainPreviewEvent";
        /// <summary>
        /// 合并：主预览播放状态
        /// </summary>
        public const string Preview_MainPreviewStatus = "Preview.MainPreviewStatus";
        /// <summary>
        /// 合并：暂停主播放
        /// </summary>
        public const string Preview_PauseMainPreview = "Preview.PauseMainPreview";
        /// <summary>
        /// 合并：播放主预览
        /// </summary>
        public const string Preview_PlayMainPreview = "Preview.PlayMainPreview";
        /// <summary>
        /// 合并：预览变化
        /// </summary>
        public const string Preview_DragStartMainPreview = "Preview.DragStartMainPreview";
        /// <summary>
        /// 合并：预览变化
        /// </summary>
        public const string Preview_DragStartPreview = "Preview.DragStartPreview";
        /// <summary>
        /// 获取主预览当前位置
        /// </summary>
        public const string Preview_GetCurrentFrameIndex = "Preview.GetCurrentFrameIndex";
        /// <summary>
        /// MO全屏预览播放器
        /// </summary>
        public const string Preview_PreviewMaterial = "Preview.PreviewMaterial";
        /// <summary>
        /// 更新总帧数总时长
        /// </summary>
        public const string Preview_UpdateTotalFrame = "Preview.UpdateTotalFrame";
        /// <summary>
        /// 接取CPP通知
        /// </summary>
        public const string Preview_GetCppCurrentFrame = "Preview.GetCppCurrentFrame";
#endregion

        #region 工程
        #region 撤销重做
        /// <summary>
        /// 更新当前的工程操作状态
        /// </summary>
        public const string Project_SaveCurrentStatus = "Project.SaveCurrentStatus";
        /// <summary>
        /// 撤消时设置操作状态
        /// </summary>
        public const string Project_RestoreUpStatus = "Project.RestoreUpStatus";
        #endregion

        #region 工程

        /// <summary>
        /// 创建工程
        /// 参数：h5类：projectName（项目名称）projectPath（项目路径）aspectRatio(AspectRatio宽高比) resolution(分辨率)
        /// </summary>
        public const string Project_CreateProject = "Project.CreateProject";
        /// <summary>
        /// 是否新工程
        /// </summary>
        public const string Project_IsNewProject = "Project.IsNewProject";
        /// <summary>
        /// 工程是否发生了变化
        /// </summary>
        public const string Project_ProjectChanged = "Project.ProjectChanged";
        /// <summary>
        /// 保存工程
        /// </summary>
        public const string Project_SaveProject = "Project.SaveProject";
        /// <summary>
        /// 打开工程
        /// </summary>
        public const string Project_RestoreProject = "Project.RestoreProject";
        /// <summary>
        /// 素材添加素材到工程
        /// </summary>
        public const string Project_MaterialAddFromMaterial = "Project.MaterialAddFromMaterial";
        /// <summary>
        /// 删除收藏素材（素材批量删除）
        /// </summary>
        public const string Project_MaterialBatchDelete = "Project.MaterialBatchDelete";
        /// <summary>
        /// 设置项目（工程）操作
        /// </summary>
        public const string Project_SetProjectOperEvent = "Project.SetProjectOperEvent";
        /// <summary>
        /// 获取整个项目（工程）的总时长(播放器显示总时长)
        /// </summary>
        public const string Project_GetProjectTotalTime = "Project.GetProjectTotalTime";
        #endregion
        #region 编辑器
        /// <summary>
        /// 工程：倒放素材
        /// </summary>
        public const string Project_SwitchMedisReverse = "Project.SwitchMedisReverse";
        /// <summary>
        /// 工程：裁切素材
        /// </summary>
        public const string Project_MedisCropEdit = "Project.MedisCropEdit";
        /// <summary>
        /// 工程：删除裁切
        /// </summary>
        public const string Project_MedisCropDelete = "Project.MedisCropDelete";
        /// <summary>
        /// 工程：设置素材速率、倒放
        /// </summary>
        public const string Project_SetMedisSpeedReverse = "Project.SetMedisSpeedReverse";
        /// <summary>
        /// 工程：设置图片色彩
        /// </summary>
        public const string Project_SetMediaPicBscEffect = "Project.SetMediaPicBscEffect";
        /// <summary>
        /// 工程：设置素材顺时针旋转
        /// </summary>
        public const string Project_SetMediaPicRotation = "Project.SetMediaPicRotation";
        /// <summary>
        /// 工程：设置视频声音大小
        /// </summary>
        public const string Project_SetMedisBscAudio = "Project.SetMedisBscAudio";
        /// <summary>
        /// 工程：素材全局剪辑
        /// </summary>
        public const string Project_MediaFullTrim = "Project.MediaFullTrim";
        /// <summary>
        /// 工程：素材编辑器裁切素材
        /// </summary>
        public const string Project_TrimMedia = "Project.TrimMedia";
        /// <summary>
        /// 工程：素材静音
        /// </summary>
        public const string Project_SetMedisMute = "Project.SetMedisMute";
        /// <summary>
        /// 工程全局拆分
        /// </summary>
        public const string Project_MediaFullSplit = "Project.MediaFullSplit";
        /// <summary>
        /// 工程、编辑器：批量拆分（全局剪辑的批量剪辑提供）
        /// </summary>
        public const string Project_BatchSplit = "Project.BatchSplit";
        /// <summary>
        /// 工程：素材编辑器价动画裁切动画
        /// </summary>
        public const string Project_AnimationTrim = "Project.AnimationTrim";
        /// <summary>
        /// 工程：素材编辑器价动画移动动画
        /// </summary>
        public const string Project_AnimationMove = "Project.AnimationMove";
        /// <summary>
        /// 工程：素材编辑器价文字裁切动画
        /// </summary>
        public const string Project_TextTrim = "Project.TextTrim";
        /// <summary>
        /// 工程：素材编辑器价文字移动动画
        /// </summary>
        public const string Project_TextMove = "Project.TextMove";
        /// <summary>
        /// 工程：音频裁切（单个、全局提供）
        /// </summary>
        public const string Project_AudioTrim = "Project.AudioTrim";
        /// <summary>
        /// 工程：素材移动
        /// </summary>
        public const string Project_MediaMove = "Project.MediaMove";
        /// <summary>
        /// 工程：转场转场编辑器裁切动画
        /// </summary>
        public const string Project_TransitionMove = "Project.TransitionMove";
        /// <summary>
        /// 工程：音乐轨剪辑移动
        /// </summary>
        public const string Project_AudioMove = "Project.AudioMove";
        /// <summary>
        /// 工程：转场应用全部
        /// </summary>
        public const string Project_TransitionApplyAll = "Project.TransitionApplyAll";
        /// <summary>
        /// 工程：特效应用全部
        /// </summary>
        public const string Project_MediaEffectApplyAll = "Project.MediaEffectApplyAll";
        /// <summary>
        /// 工程：素材编辑器移除特效
        /// </summary>
        public const string Project_MedisEffectDelete = "Project.MedisEffectDelete";
        /// <summary>
        /// 工程：素材编辑器移除动画
        /// </summary>
        public const string Project_MedisMotionDelete = "Project.MedisMotionDelete";
        /// <summary>
        /// 工程：素材编辑器动画编辑
        /// </summary>
        public const string Project_AnimationEdit = "Project.AnimationEdit";
        /// <summary>
        /// 工程：素材编辑器文字编辑
        /// </summary>
        public const string Project_TextEdit = "Project.TextEdit";
        /// <summary>
        /// 工程：轨道上转场编辑
        /// </summary>
        public const string Project_TransitionEdit = "Project.TransitionEdit";
        /// <summary>
        /// 工程、素材编辑器：音乐轨剪辑编辑
        /// </summary>
        public const string Project_AudioEdit = "Project.AudioEdit";
        /// <summary>
        /// 工程、素材编辑器：音频数据设置、倒放
        /// </summary>
        public const string Project_SetAudioSpeedReverse = "Project.SetAudioSpeedReverse";
        #endregion

        #region 轨道

        /// <summary>
        /// 添加素材轨
        /// </summary>
        public const string Project_AddEmptyTrack = "Project.AddEmptyTrack";
        /// <summary>
        /// 删除空闲轨道
        /// </summary>
        public const string Project_DeleteEmptyTrack = "Project.DeleteEmptyTrack";
        #endregion

        #region 撤销重做
        /// <summary>
        /// 是否可撤销
        /// </summary>
        public const string Project_CanUndo = "Project.CanUndo";
        /// <summary>
        /// 是否可回退
        /// </summary>
        public const string Project_CanRedo = "Project.CanRedo";
        /// <summary>
        /// 撤销
        /// </summary>
        public const string Project_Undo = "Project.Undo";
        /// <summary>
        /// 回退
        /// </summary>
        public const string Project_Redo = "Project.Redo";
        #endregion
        #region 已删除
        /// <summary>
        /// 删除工程文件
        /// </summary>
        public const string Project_DeleteProjectFile = "Project.DeleteProjectFile";
        /// <summary>
        /// 设置工程比例
        /// </summary>
        public const string Project_SetAspectRatio = "Project.SetAspectRatio";
        /// <summary>
        /// 自动保存工程
        /// </summary>
        public const string Project_AutoSaveProject = "Project.AutoSaveProject";
        #endregion
        #endregion

        #region 预览窗口编辑器
        /// <summary>
        /// 合并：预览窗口界面注册和更新
        /// </summary>
        public const string PreivewEdit_RegisterUpdateEdit = "PreivewEdit.RegisterUpdateEdit";
        /// <summary>
        /// 预览窗口编辑器截图
        /// </summary>
        public const string PreivewEdit_GetImageByPosition = "PreivewEdit.GetImageByPosition";
        #endregion
        #region 注册

        /// <summary>
        /// 检查是否已注册
        /// </summary>
        public const string Register_IsRegister = "Register.IsRegister";
        /// <summary>
        /// 显示GA执行
        /// </summary>
        public const string Register_RecordShowRegisterGA = "Register.RecordShowRegisterGA";
        /// <summary>
        /// 注册弹窗过期判断
        /// </summary>
        public const string Register_CheckingExpired = "Register.CheckingExpired";
        /// <summary>
        /// 获取邮件URL
        /// </summary>
        public const string Register_GetMailUrl = "Register.GetMailUrl";
        /// <summary>
        /// 显示在线注册
        /// </summary>
        public const string Register_ShowOnlineRegister = "Register.ShowOnlineRegister";
        /// <summary>
        /// 在线注册
        /// </summary>
        public const string Register_OnlineRegister = "Register.OnlineRegister";
        /// <summary>
        /// 首次激活回调
        /// </summary>
        public const string Register_ActivateURL1 = "Register.ActivateURL1";
        /// <summary>
        /// 离线激活GA
        /// </summary>
        public const string Register_ActivateURL2 = "Register.ActivateURL2";
        /// <summary>
        /// 获取机器码
        /// </summary>
        public const string Register_GetMachineCode = "Register.GetMachineCode";
        /// <summary>
        /// 离线注册
        /// </summary>
        public const string Register_OfflineRegister = "Register.OfflineRegister";
        /// <summary>
        /// 限制事件
        /// </summary>
        public const string Register_RegisterLimitEvent = "Register.RegisterLimitEvent";
        /// <summary>
        /// 检测是否可导出
        /// </summary>
        public const string Register_CheckingExport = "Register.CheckingExport";
        /// <summary>
        /// 检测是否可操作
        /// </summary>
        public const string Register_CheckingOperate = "Register.CheckingOperate";
        /// <summary>
        /// 重置操作
        /// </summary>
        public const string Register_ResetOperate = "Register.ResetOperate";
        /// <summary>
        /// 检测导出过程
        /// </summary>
        public const string Register_CheckingExportComplete = "Register.CheckingExportComplete";
        #endregion

        #region CPP和CLIENT共用
        /// <summary>
        /// 各模块之间的通信状态（和控制有区别）
        /// 请求参数：EditStatusEvent(注册后不会删除，直接置为null)
        /// 返回：Response{ string code, object Data }
        /// </summary>
        public const string ModulesStatus_AddStatusEvent = "ModulesStatus.AddStatusEvent";
        /// <summary>
        /// 请求参数：EditStatusEvent
        /// </summary>
        public const string ModulesStatus_RemoveStatusEvent = "ModulesStatus.RemoveStatusEvent";
        /// <summary>
        /// 预览界面：APP选中素材，
        /// </summary>
        public const string ModulesStatus_SelectedClipContent = "ModulesStatus.SelectedClipContent";

        /// <summary>
        /// 预览界面，App选中主预览
        /// </summary>
        public const string ModulesStatus_SelectedPreview = "ModulesStatus.SelectedPreview";
        /// <summary>
        /// 预览界面，显示播放器
        /// </summary>
        public const string ModulesStatus_ShowPreviewPlayer = "ModulesStatus.ShowPreviewPlayer";
        /// <summary>
        /// 更新所有的预览编辑器
        /// </summary>
        public const string ModulesStatus_UpdatePreviewEdit = "ModulesStatus.UpdatePreviewEdit";
        #endregion

        #region 导出
        /// <summary>
        /// 设置渲染事件
        /// 返回码：OpCode
        /// </summary>
        public const string Export_SetExportEvent = "Export.SetExportEvent";
        /// <summary>
        /// 加载导出配置
        /// </summary>
        public const string Export_LoadExportConfig = "Export.LoadExportConfig";
        /// <summary>
        /// 获取默认帧率
        /// </summary>
        public const string Export_GetDefauleFrameRate = "Export.GetDefauleFrameRate";
        /// <summary>
        /// 获取平台支持的编码器
        /// </summary>
        public const string Export_GetPlatformVideoDecoder = "Export.GetPlatformVideoDecoder";
        /// <summary>
        /// 根据视频宽高计算导出的分辨率
        /// </summary>
        public const string Export_CalcExportSize = "Export.CalcExportSize";
        /// <summary>
        /// 导出工程
        /// </summary>
        public const string Export_Export = "Export.Export";
        /// <summary>
        /// 取消渲染或导出
        /// </summary>
        public const string Export_Cancel = "Export.Cancel";
        /// <summary>
        /// 开启消费流程
        /// </summary>
        public const string Export_StartConsumer = "Export.StartConsumer";
        /// <summary>
        /// 停止消费流程
        /// </summary>
        public const string Export_StopConsumer = "Export.StopConsumer";
        /// <summary>
        /// 设置是否可以将所有任务转换为离线渲染
        /// </summary>
        public const string Export_ConverImage = "Export.ConverImage";
        /// <summary>
        /// 判断可否裁剪音频
        /// </summary>
        public const string Export_CanTrimAudio = "Export.CanTrimAudio";
        #endregion

        #region 等比缩放
        //现有的比例列表
        public const string AspectRatio_GetAspectRatioModelList = "AspectRatio.GetAspectRatioModelList";
        //根据比例类型获取具体的比例
        public const string AspectRatio_GetAspectRatioModel = "AspectRatio.GetAspectRatioModel";
        //要转换的尺寸; 
        public const string AspectRatio_ConvertSize = "AspectRatio.ConvertSize";
        //  计算分辨率
        public const string AspectRatio_ConvertResolution = "AspectRatio.ConvertResolution";

        #endregion
    }
}
