/*
 * Rebuilds a saved project on the timeline by turning its stored operation log into editing
 * commands. OpenProject loads and resets a project through the project manager, reporting lost
 * online materials on the way. RestoreProject swaps in a fresh, empty operation log and then
 * replays the saved log one category at a time: main-track media, transitions, extra tracks, text
 * and animation, audio, and finally placeholder media. Every command's result is merged into one
 * CommandModel that is sent over IPC in a single call. The caller's callback gets the restored
 * operations grouped by category, and the method waits up to one minute for the IPC reply.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Bridge.SingleFlow.Project.Audio;
using SelneTro.Bridge.SingleFlow.Project.Media;
using SelneTro.Bridge.SingleFlow.Project.PlaceholderMedia;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Bridge.SingleFlow.Project.Track;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.PropertyEffects;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using SelneTro.ProjectService.TrackOper.Models;
using SelneTro.ProjectService.TrackOper.Models.Track;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

namespace SelneTro.Bridge.SingleFlow.Project
{
    /// <summary>
    /// 还原工程的控制器
    /// </summary>
    internal class RestoreProjectController
    {
        /// <summary>
        /// Returns the current project's first operation log, or null when no project is open;
        /// after RestoreProject this is the fresh log placed by AttachProjectManager.
        /// </summary>
        protected OperationLog _projectFile
        {
            get
            {
                var project = _projectManager.CurrentProject;
                if (project == null)
                    return null;
                return project._OperationLogs.FirstOrDefault();
            }
        }

        private IProjectManager _projectManager;
        protected ILog _logger;
        private IPCContainer _ipcContainer;
        private IGAService _gAService;
        /// <summary>
        /// Used only by GetResourceRealFileName, which removes every match from a file name.
        /// </summary>
        private readonly Regex regResource = new("(\\+||\\-)*([0-9]+||(.)*)[0-9]+:");
        /// <summary>
        /// Empty log created by RestoreProject; the restore commands record into it, while the
        /// saved log passed in is only read.
        /// </summary>
        private OperationLog _stProjectFile;

        /// <summary>
        /// Receives status notifications and is also handed to every restore command, so the
        /// commands report through the same callback.
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd = null;

        /// <summary>
        /// Services are resolved from the WPF application's service container, so
        /// Application.Current must already be set up when this is constructed.
        /// </summary>
        public RestoreProjectController(Action<ProjectOperEntity> afterExecCmd)
        {
            _projectManager = Application.Current.GetService<IProjectManager>();
            _logger = Application.Current.GetService<ILog>();
            _ipcContainer = Application.Current.GetService<IPCContainer>();
            _gAService = Application.Current.GetService<IGAService>();
            _afterExecCmd = afterExecCmd;
        }

        /// <summary>
        /// Makes _stProjectFile the only operation log of the current project; when no project is
        /// open both lines do nothing.
        /// </summary>
        private void AttachProjectManager()
        {
            _projectManager.CurrentProject?._OperationLogs.Clear();
            _projectManager.CurrentProject?._OperationLogs.Add(_stProjectFile);
        }

        /// <summary>
        /// 打开工程
        /// </summary>
        /// <param name="projectPath"></param>
        /// <param name="isAutoSave"></param>
        /// <returns></returns>
        public ProjectManagementModel OpenProject(string projectPath, bool isAutoSave)
        {
            // A usage event is recorded before the open is tried, so it is logged even when
            // opening fails.
            _gAService?.RecordBehavior(new OpenprojectModel());
            // NotifyLostOnlineResources is passed as a callback that the project manager runs on
            // the loaded model.
            var projectModel = _projectManager.OpenProject(projectPath, NotifyLostOnlineResources);
            if (projectModel != null)
            {
                // ResetProject runs only on success; a failed open returns null and leaves the
                // current project untouched.
                _projectManager.ResetProject(projectModel, isAutoSave);
            }
            return projectModel;
        }

        /// <summary>
        /// 找到网络资源丢失的素材并通知上层
        /// </summary>
        /// <param name="projectModel"></param>
        private void NotifyLostOnlineResources(ProjectManagementModel projectModel)
        {
            // The notification goes out with the list of lost materials before they are deleted
            // from the model, so the listener still sees what was removed.
            var lostMaterials = _projectManager.FindLostOnlineResources(projectModel);
            if (lostMaterials.Any())
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity()
                {
                    Status = ProjectOperStatus.FindLostOnlineResources,
                    Tag = lostMaterials
                });
                _projectManager.DeleteLostOnlineMaterial(projectModel);
            }
        }

        public void RestoreProject(OperationLog in_stProjectFile, string projectVersion)
        {
            // The new log is created before it is attached, so the restore commands do not write
            // into the log being replayed.
            _stProjectFile = new();
            AttachProjectManager();
            RestoreStoryTimeline(in_stProjectFile, projectVersion);
        }



        #region 还原各种类型数据

        /// <summary>
        /// 还原story timeline
        /// </summary>
        /// <param name="in_stProjectFile"></param>
        /// <returns></returns>
        private void RestoreStoryTimeline(OperationLog in_stProjectFile, string projectVersion)
        {
            // One RestoreProjectEntity per category is collected here and passed to the callback
            // as Tag once everything has been queued.
            var ret = new List<RestoreProjectEntity>();
            // Collects the results of every Execute call, so the whole restore goes to the other
            // process as one message.
            var command = new CommandModel();
            var video = new RestoreProjectEntity()
            {
                Type = RestoreEnum.Video,
            };
            ret.Add(video);
            var mediaCommands = RestoreMedia(in_stProjectFile, projectVersion);
            // In each category, all commands run Execute first, and AfterExecuteCmd runs only
            // after the whole group has executed.
            foreach (var item in mediaCommands)
            {
                command.Combine(item.Execute());
            }
            foreach (var item in mediaCommands)
            {
                item.AfterExecuteCmd();
                // Placeholder media commands are executed but add nothing to the video group; only
                // MedisAddCommand results are listed.
                if (item is MedisAddCommand medisCmd)
                {
                    video.ProjectOpers.Add(medisCmd.ProjectOper);
                }
            }

            var transition = new RestoreProjectEntity
            {
                Type = RestoreEnum.Transition,
            };
            ret.Add(transition);
            var transitionCommands = RestoreTransition(in_stProjectFile);
            foreach (var item in transitionCommands)
            {
                command.Combine(item.Execute());
            }
            foreach (var item in transitionCommands)
            {
                item.AfterExecuteCmd();
                // RestoreTransition only creates AddTransitionCommand instances, so this cast
                // holds for every item.
                var transitionCmd = item as AddTransitionCommand;
                transition.ProjectOpers.Add(transitionCmd.ProjectOper);
            }

            RestoreProjectEntity track = new()
            {
                Type = RestoreEnum.Track,
            };
            ret.Add(track);
            var textTrackAnimationCommands = RestoreTextTrackAnimation(in_stProjectFile);
            foreach (var item in textTrackAnimationCommands)
            {
                command.Combine(item.Execute());
            }
            foreach (var item in textTrackAnimationCommands)
            {
                item.AfterExecuteCmd();
                // RestoreTextTrackAnimation only creates AddTrackCommand instances, so this cast
                // holds.
                var textCmd = item as AddTrackCommand;
                track.ProjectOpers.Add(textCmd.ProjectOper);
            }

            RestoreProjectEntity text = new()
            {
                Type = RestoreEnum.TextAnimation,
            };
            ret.Add(text);
            var textAnimationCommands = RestoreTextAnimation(in_stProjectFile);
            foreach (var item in textAnimationCommands)
            {
                command.Combine(item.Execute());
            }
            foreach (var item in textAnimationCommands)
            {
                item.AfterExecuteCmd();
                // Text and animation segments share one group; any other command type would be
                // skipped here.
                if (item is AddTextCommand textCmd1)
                    text.ProjectOpers.Add(textCmd1.ProjectOper);
                else if (item is AddAnimationCommand textCmd2)
                    text.ProjectOpers.Add(textCmd2.ProjectOper);
            }

            RestoreProjectEntity audio = new()
            {
                Type = RestoreEnum.Audio,
            };
            ret.Add(audio);
            var audioCommands = RestoreAudio(in_stProjectFile);
            foreach (var item in audioCommands)
            {
                command.Combine(item.Execute());
            }
            foreach (var item in audioCommands)
            {
                item.AfterExecuteCmd();
                if (item is RestoreAudioCommand cmd)
                {
                    // A single RestoreAudioCommand holds every audio clip, so its whole list of
                    // operations is added at once.
                    audio.ProjectOpers.AddRange(cmd.ProjectOpers);
                }
            }

            //更新替换素材占位符
            var placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(r => { });
            if (placeholderMediaCommand != null)
                command.Combine(placeholderMediaCommand.Execute());

            using var manualResetEvent = new ManualResetEventSlim(false);
            // The reply callback only releases the wait; the content of the reply is ignored.
            _ipcContainer.SendAsync(EPort.Unknown, command, msg =>
            {
                manualResetEvent.Set();
            });
            // The callback is raised before the IPC reply is awaited, so listeners may run while
            // the other side is still applying the commands.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterRestoreProject,
                TotalTime = GetTotalTime(),
                Tag = ret
            });
            // If no reply comes within one minute, Wait returns false and the method returns
            // anyway, with no error.
            manualResetEvent.Wait(TimeSpan.FromMinutes(1));

        }

        private int GetTotalTime()
        {
            // The track logic is created for this single query and disposed right after; the
            // result is the largest timeline time it reports.
            using (var logic = new SelneTro.ProjectService.TrackOper.Logic.Track.TrackLogic())
            {
                return logic.GetMaxTime();
            }
        }
        /// <summary>
        /// 还原轨道为主轨道（画中画、视频片段）
        /// </summary>
        /// <param name="in_stProjectFile"></param>
        private List<BaseCommand> RestoreMedia(OperationLog in_stProjectFile, string projectVersion)
        {
            List<BaseCommand> ret = new();
            TrackVideos td = in_stProjectFile._videos;
            if (td != null)
            {
                // Sorting by BeginTime keeps clips in timeline order; clips that are not on
                // "Track0" are then dropped, so only the main track is restored here.
                List<AddClipContent> t_datas = [.. td.OrderBy(t => t.BeginTime)];
                t_datas.RemoveAll(t => t.TrackID != "Track0");
                for (int i = 0; i < t_datas.Count; i++)
                {
                    AddClipContent t_Data = t_datas[i];
                    if (t_Data.AttributeInfo == null)
                    {
                        // Gives every clip an attribute model, so the commands created below never
                        // receive a null one.
                        t_Data.AttributeInfo = new EffectAttributeModel();
                    }
                    //COMOEXPORT-5284 修改属性面板-图片时长-没有保存，重启还原之后还原出来的图片时长是1秒
                    if (t_Data.RawModel.Category.Equals("pictures", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Pictures always restart at 0 with 5 * 25 = 125 frames, whatever length
                        // was saved.
                        t_Data.RawModel.In = 0;
                        t_Data.RawModel.FpsLength = 5 * 25;//图片默认截取5秒时长
                    }
                    else if (t_Data.RawModel.In != 0)
                    {
                        // A clip saved with a nonzero In is widened back to its full source: In
                        // becomes 0 and FpsLength becomes the whole duration in frames, when that
                        // is positive.
                        var duration = t_Data.RawModel.Duration.ConvertToFrame(t_Data.RawModel.Fps); //修改in/out不对
                        t_Data.RawModel.In = 0;
                        if (duration > 0)
                        {
                            t_Data.RawModel.FpsLength = duration;
                        }
                    }
                    CalculateSource(t_Data, projectVersion);
                    BaseCommand cmd = null;
                    // Placeholder clips are rebuilt from their duration alone; all other clips
                    // pass the whole clip content to MedisAddCommand.
                    if (t_Data.PlaceholderMedia)
                    {
                        cmd = new AddPlaceholderMediaCommand(t_Data.Duration, _afterExecCmd, true);
                    }
                    else
                    {
                        cmd = new MedisAddCommand(t_Data, _afterExecCmd);
                    }
                    // Every restore command is flagged as part of a batch, matching the single
                    // combined send in RestoreStoryTimeline.
                    cmd.IsBatchUpdate = true;
                    ret.Add(cmd);
                }
            }
            return ret;
        }

        private void CalculateSource(AddClipContent clipContent, string projectVersion)
        {
            //重启素材恢复进度不准修改重启恢复后素材进度的计算方式
            //为了区分之前版本的进度，视频片段没有加速的计算方式不变，加速的需要进行倍速计算
            int in_value = int.Parse(clipContent.In);
            // In and Out are stored as strings; int.Parse throws on any value that is not an
            // integer, which stops the whole restore.
            var out_value = TimeConverter.GetFPSLength(int.Parse(clipContent.Out) - in_value);
            if (clipContent.RawModel.Category.Equals("pictures", StringComparison.InvariantCultureIgnoreCase))
            {
                // Pictures get a fixed source window: start 0 and duration 750.
                clipContent.SourceStart = 0;
                clipContent.SourceDuration = 750;//图片默认截取5秒时长
            }
            else
            {
                // Only projects saved before 7.4.0 get their source range scaled by the clip
                // speed; newer ones keep their stored values. new Version throws on a string
                // without at least a major and minor part, such as "7" or "".
                if (new Version(projectVersion) < new Version("7.4.0"))
                {
                    var speed = ClipHelper.GetSpeed(clipContent.Resource);
                    var rate = ClipHelper.CalculationActualSpeed(clipContent.RawModel.FpsLength, speed);
                    // Example: In 100 with rate 2 gives SourceStart 200; an out_value of 50 with
                    // rate 1.5 gives SourceDuration 75, rounded half away from zero.
                    clipContent.SourceStart = (int)(in_value * rate);
                    clipContent.SourceDuration = (int)Math.Round(out_value * rate, MidpointRounding.AwayFromZero);
                }
            }
        }
        private string GetResourceRealFileName(string filename)
        {
            return regResource.Replace(filename, "");
        }
        /// <summary>
        /// 还原转场
        /// </summary>
        /// <param name="in_stProjectFile"></param>
        /// <returns></returns>
        private List<BaseCommand> RestoreTransition(OperationLog in_stProjectFile)
        {
            List<BaseCommand> ret = new();
            // The cast assumes _transitions is a List; only video transitions are kept.
            List<AddTransitionContent> t_datas = ((List<AddTransitionContent>)in_stProjectFile._transitions)
                .FindAll(t => t.TrackType == TransitionCategory.Video);
            Dictionary<string, string> curVideos = new Dictionary<string, string>();
            foreach (var item in t_datas)
            {
                // The key is the two clip IDs joined, so only the first transition for each clip
                // pair is restored. The key is marked as seen before the clip lookup, so a skipped
                // pair is not tried again.
                var key = item.ClipAID + item.ClipBID;
                if (!curVideos.ContainsKey(key))
                {
                    curVideos[key] = key;
                    // Find returns null when no saved video has ID equal to ClipAID, and that
                    // transition is skipped; the transition is placed by the index of its first clip.
                    var firstVideo = ((List<AddClipContent>)in_stProjectFile._videos).Find(t => t.ID == item.ClipAID);
                    if (firstVideo == null)
                        continue;
                    // Transitions are placed by the index of their first clip and not by time.
                    var firstVideoIndex = firstVideo.Index;
                    var transitionCmd = new AddTransitionCommand(item.RawModel, item.TransitionType, item.Duration, firstVideoIndex, _afterExecCmd, true, true);
                    transitionCmd.IsBatchUpdate = true;
                    ret.Add(transitionCmd);
                }
            }
            return ret;
        }



        /// <summary>
        /// 还原文字动画轨道
        /// </summary>
        /// <param name="in_stProjectFile"></param>
        /// <returns></returns>
        private List<BaseCommand> RestoreTextTrackAnimation(OperationLog in_stProjectFile)
        {
            List<BaseCommand> ret = new();
            if (in_stProjectFile.Tracks == null || in_stProjectFile.Tracks.Count == 0)
            {
                //未添加不用添加轨道
                return ret;
            }
            // One AddTrackCommand is made per saved track; the commands take no track data, so
            // only the number of tracks matters.
            List<AddTrackContent> t_datas = [.. in_stProjectFile.Tracks.OrderBy(t => t.Level)];
            if (t_datas != null && t_datas.Count > 0)
            {
                for (int i = 0; i < t_datas.Count; i++)
                {
                    var cmd = new AddTrackCommand(_afterExecCmd);
                    cmd.IsBatchUpdate = true;
                    ret.Add(cmd);
                }
            }
            return ret;
        }

        /// <summary>
        /// 还原文字动画
        /// </summary>
        /// <param name="in_stProjectFile"></param>
        /// <returns></returns>
        private List<BaseCommand> RestoreTextAnimation(OperationLog in_stProjectFile)
        {
            List<BaseCommand> ret = new();
            var tracks = in_stProjectFile.Tracks;
            if (tracks == null)
                return ret;
            foreach (AddTrackContent item in tracks)
            {
                // Null tracks and tracks without segments add nothing.
                if (item == null || item.Segments.Count == 0)
                    continue;
                //按开始时间排序
                item.Segments = [.. item.Segments.OrderBy(t => t.BeginTime)];
                foreach (var t_Data in item.Segments)
                {
                    AddClipContent addtextMode = t_Data;
                    int oldBeginTime = int.Parse(t_Data.BlankLength);

                    //存在添加数据时间和空白时间不一致的问题，倒计时与空白时间不符，倒计时出现负数问题；
                    if (addtextMode.BeginTime != oldBeginTime)
                    {
                        // The start time always comes from BlankLength; a differing saved
                        // BeginTime is overwritten.
                        addtextMode.BeginTime = oldBeginTime;//添加数据时间应该以空白时间为主；
                    }

                    //修改剩余时长的空白段无法还原问题，CheckBlanc方法中会对file.In<temp1的值进行重置
                    int in_value = Math.Max(int.Parse(addtextMode.In) - addtextMode.RawModel.In, 0);
                    int out_value = int.Parse(addtextMode.Out) - in_value;

                    addtextMode.EndTime = addtextMode.BeginTime + out_value;
                    // Only text and animation segments become commands; other material types are
                    // skipped.
                    switch (addtextMode.RawModel._Type)
                    {

                        case MaterialType.Text:
                            {
                                var textCmd = new AddTextCommand(addtextMode, _afterExecCmd);
                                textCmd.IsBatchUpdate = true;
                                ret.Add(textCmd);
                                break;
                            }
                        case MaterialType.Animation:
                            {
                                var animationCmd = new AddAnimationCommand(addtextMode, _afterExecCmd);
                                animationCmd.IsBatchUpdate = true;
                                ret.Add(animationCmd);
                                break;
                            }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 还原音频
        /// </summary>
        /// <param name="projectData"></param>
        /// <returns></returns>
        private List<BaseCommand> RestoreAudio(OperationLog projectData)
        {
            var ret = new List<BaseCommand>();
            // With no audio, no command is made, so the audio group reported to the caller stays
            // empty.
            if (projectData == null || !projectData._Audios.Any())
                return ret;
            // The audio list is re-sorted in place before the clips are adjusted and handed to the
            // command.
            projectData.UpdateAudioSort();
            foreach (var item in projectData._Audios)
            {
                // A frame rate of 1 or less falls back to 25.
                var fps = item.ClipData.RawModel.Fps > 1 ? item.ClipData.RawModel.Fps : 25;
                var duration = item.ClipData.RawModel.Duration.ConvertToFrame(fps); //修改in/out不对
                // Clips shorter than their full source are widened to it: with a duration of 250
                // frames and a FpsLength of 100, In becomes 0 and FpsLength becomes 250. Longer or
                // equal clips are left as they are.
                if (item.ClipData.RawModel.FpsLength < duration)
                {
                    item.ClipData.RawModel.In = 0;
                    item.ClipData.RawModel.Fps = fps;
                    item.ClipData.RawModel.FpsLength = duration;
                }
            }
            // All audio clips go into one command, in the order set by UpdateAudioSort.
            var command = new RestoreAudioCommand(projectData._Audios, _afterExecCmd, true);
            ret.Add(command);
            return ret;
        }
        #endregion

    }



}
