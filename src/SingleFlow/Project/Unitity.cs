/*
 * Static helpers that answer timeline questions and compute seek times and view box sizes. The
 * questions cover whether media, text, animation, audio, transitions and tracks can be added,
 * moved, trimmed, re-speeded or have effects applied to them. Each helper creates a short-lived
 * logic object in a using block, delegates to it and disposes it before returning, so no state is
 * kept between calls. Some helpers add their own rules. Trims that change neither edge count as
 * impossible, a media move onto an empty index falls back one index, and video seek points are
 * shifted by the lengths of adjacent transitions.
 */
using System;
using System.Collections.Generic;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.Models;
using SelneTro.ProjectService.TrackOper.Logic.AspectRatio;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.Models.Model.RatioModel;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using SelneTro.Models.Model.EnumType;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.ProjectService.Helper;
using SelneTro.Infrastructure.Helpers;
using System.Windows;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.DependencyInjection;

namespace SelneTro.Bridge.SingleFlow.Project
{
    /// <summary>
    /// 工程中用到的一些工具方法
    /// </summary>
    internal class Unitity
    {
        public static bool HasMainClip()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                // A main clip is taken to exist when the timeline's maximum time is above zero, so
                // an empty timeline gives false.
                return logic.GetMaxTime() > 0;
            }
        }

        public static bool MediaCheckCanSetSpeed(AddClipContent stClipContent, SpeedEditPropertiesModel srcModel, SpeedEditPropertiesModel destModel, double speed, bool reverse)
        {
            using (MediaLogic logic = new MediaLogic())
            {
                // Both lengths start as the raw frame length. Each is replaced by a speed-adjusted
                // length only when its model's speed differs from 1.0, so a clip going from 1.0 to
                // 2.0 keeps the raw source length and gets an adjusted target length.
                int length = stClipContent.RawModel.FpsLength;
                int destLength = length;
                if (destModel.MediaSpeed != 1.0)
                {
                    destLength = ClipHelper.GetSpeedPropertyLength(stClipContent, destModel.MediaSpeed);
                }
                if (srcModel.MediaSpeed != 1.0)
                {
                    length = ClipHelper.GetSpeedPropertyLength(stClipContent, srcModel.MediaSpeed);
                }

                return logic.CheckCanSetSpeed(stClipContent, speed, length, destLength, reverse);
            }
        }

        public static bool CheckMediaCanSetSpeed(AddClipContent stClipContent, double speed)
        {
            using (MediaLogic logic = new MediaLogic())
            {
                // Here the source length is always the raw frame length and reverse is always
                // false; only the target length depends on the requested speed.
                int length = stClipContent.RawModel.FpsLength;
                int destLength = length;
                if (speed!=1.0)
                {
                    destLength = ClipHelper.GetSpeedPropertyLength(stClipContent, speed);
                }

                return logic.CheckCanSetSpeed(stClipContent, speed, length, destLength, false);
            }
        }

        public static bool MediaCanTrim(AddClipContent clipContent, int trimLeft, int trimRight, out int leftChange, out int rightChange)
        {
            // Zeroed first; whenever CanTrim is called, it overwrites both values.
            leftChange = 0;
            rightChange = 0;
            using (MediaLogic logic = new MediaLogic())
            {
                if (!logic.CanTrim(clipContent, trimLeft, trimRight, out leftChange, out rightChange))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 媒体是否可移动
        /// </summary>
        public static bool MediaCanMove(AddClipContent clipContent, int toIndex, out int realIndex)
        {
            int oldIndex = clipContent.Index;
            realIndex = toIndex;
            using (MediaLogic logic = new MediaLogic())
            {
                // If a clip already sits at the target index, the move is allowed unchanged.
                // Otherwise the index just before it is tried.
                AddClipContent destMedia = logic.FindByIndex(toIndex);
                if (destMedia == null)
                {
                    // Example: with clips at indexes 0 to 3, moving index 1 to 4 finds nothing at
                    // 4 but a clip at 3, so realIndex becomes 3. Moving index 3 to 4 is refused,
                    // because the fallback is the clip itself, and an empty fallback index is
                    // refused too.
                    int newIndex = toIndex - 1;
                    AddClipContent nextMedia = logic.FindByIndex(newIndex);
                    if (nextMedia == null)
                    {
                        return false;
                    }

                    if (oldIndex == newIndex)
                    {
                        return false;
                    }
                    realIndex = newIndex;
                }
            }
            return true;
        }

        /// <summary>
        /// 判断文字是使否可以进行裁剪
        /// </summary>
        public static bool TextAnimationCanTrim(AddClipContent stClipContent, int iLeftChange, int iRightChange, out int leftChange, out int rightChange)
        {
            using (TrackLogic logic = new TrackLogic())
            {
                // Whenever CanTrimOfTextAndElement is called, it assigns both out values.
                if (!logic.CanTrimOfTextAndElement(stClipContent, iLeftChange, iRightChange, out leftChange, out rightChange))
                {
                    return false;
                }
            }

            // Even when the logic allows the trim, a result that moves neither edge is reported as
            // not trimmable; for example, a request adjusted down to 0 and 0 returns false.
            if (leftChange == 0 && rightChange == 0)
            {
                return false;
            }
            return true;
        }

        public static bool TextAnimationCanAdd(int startTime, int trackLevel, int duration, out int changeDuration)
        {
            using (TrackLogic logic = new TrackLogic())
            {
                // The arguments are passed as start time, duration, then track level, and the
                // possibly adjusted duration comes back through changeDuration.
                return logic.CanAddTextAnimation(startTime, duration, trackLevel, out changeDuration);
            }
        }

        /// <summary>
        /// 文字或动画能否移动
        /// </summary>
        public static bool TextAnimationCanMove(AddClipContent clipContent, int destTime, string desTrackId)
        {
            using (MediaLogic logic = new MediaLogic())
            {
                // Only destTime affects the result. A media clip, placeholders included, must
                // cover that time and must not be text; no clip, or a text clip, gives false.
                AddClipContent destMedia = logic.FindByTimeContainPlaceholderMedia(destTime);
                if (destMedia != null && destMedia.RawModel._Type != MaterialType.MT_Text)
                {
                    //不是文字 可以移动
                    return true;
                }
            }
            return false;
        }

        public static int GetDefaultTextTime()
        {
            return 100;
        }

        /// <summary>
        /// 判断当前媒体，与next媒体，in out有关的转场数据
        /// </summary>
        public static Tuple<AddClipContent, AddClipContent> FinTranThisNextMediaClip(int medisClipIndex)
        {
            
            using (MediaLogic logic = new MediaLogic())
            {
                // The pair comes straight from MediaLogic for the given clip index.
                return logic.FindThisAndNextMedia(medisClipIndex);
            }
        }

        /// <summary>
        /// 当前素材是否已经有转场数据
        /// </summary>
        public static bool TransitionsExist(MaterialModel stMaterial, string clipAID)
        {
            using (TransitionLogic logic = new TransitionLogic())
            {
                return logic.TransitionsExist(stMaterial, clipAID);
            }
        }

        /// <summary>
        /// 能否快速应用转场 
        /// 判断应用的视频长度是否够用
        /// </summary>
        public static bool CanApplyTransionType(MaterialModel stMaterial, double duration, TransitionType transitionType, int iIndex)
        {
            using (TransitionLogic logic = new TransitionLogic())
            {
                return logic.CanApplyTransionType(stMaterial, duration, transitionType, iIndex);
            }
        }

        /// <summary>
        /// 音频是否可添加
        /// </summary>
        public static bool AudioCanAdd(int beginTime, ref int duration)
        {
            using (AudioLogic logic = new AudioLogic())
            {
                // Duration is passed by ref, so any value CanAdd writes back reaches the caller.
                return logic.CanAdd(beginTime, ref duration);
            }
        }

        /// <summary>
        /// 音频可用添加位置
        /// </summary>
        public static int GetAudioAddStartTime(int beginTime)
        {
            using (AudioLogic logic = new AudioLogic())
            {
                // The start time returned is whatever AudioLogic computes from the requested begin
                // time.
                return logic.GetAudioAddStartTime(beginTime);
            }
        }

        /// <summary>
        /// 判断音频素材是使否可以进行裁剪
        /// </summary>
        public static bool AudioCanTrim(AudioClipContent audioClipContent, int leftChanged, int rightChanged, out int newLeftChanged, out int newRightChanged)
        {
            newLeftChanged = 0;
            newRightChanged = 0;

            using (AudioLogic logic = new AudioLogic())
            {
                // The check runs on the audio clip's ClipData rather than on the wrapper itself.
                if (!logic.CanTrim(audioClipContent.ClipData, leftChanged, rightChanged, out newLeftChanged, out newRightChanged))
                {
                    return false;
                }
            }

            // As with text trimming, a trim that changes neither edge is reported as not possible.
            if (newLeftChanged == 0 && newRightChanged == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 能否移动位置
        /// </summary>
        public static bool TransitionCanMove(AddTransitionContent transitionContent, int toIndex)
        {
            using (TransitionLogic logic = new TransitionLogic())
            {
                // Plain delegation to TransitionLogic.CanMoveTransition, with its result passed
                // through unchanged.
                if (!logic.CanMoveTransition(transitionContent, toIndex))
                {
                    return false;
                }
            }
            return true;
        }


        public static bool TransitionCanApplyAll(List<AddClipContent> lstMedia)
        {
            bool canApply = false;
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                if (lstMedia == null || lstMedia.Count == 0)
                {
                    // A null or empty list means all clips on the timeline are checked.
                    lstMedia = mediaLogic.GetAllClip();
                }

                int length = lstMedia.Count;
                // The result is true if any listed clip has a clip at the next index; for example,
                // a one-clip timeline gives false, while clips at 0 and 1 give true.
                for (int i = 0; i < length; i++)
                {
                    int index = lstMedia[i].Index;
                    AddClipContent cur = lstMedia[i];
                    AddClipContent next = mediaLogic.FindByIndex(index + 1);
                    if (cur != null && next != null)
                    {
                        canApply = true;
                    }
                }
            }
            return canApply;
        }

        public static bool MediaEffectCanApplyAll(List<AddClipContent> lstMedia)
        {
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // The result is false only when the list is empty after falling back to all clips,
                // which means the timeline has no clips.
                if (lstMedia == null || lstMedia.Count == 0)
                {
                    lstMedia = mediaLogic.GetAllClip();
                }
                return lstMedia.Count > 0;
            }
        }

        /// <summary>
        /// 音频能否变速
        /// </summary>
        public static bool CanAudioSpeed(AudioClipContent audioClipContent, double speed, out double srcSpeed, out double srcRealSpeedValue, out int srcSpeedLength, out int speedLength, out double realSpeedValue)
        {
            srcSpeed = audioClipContent.ClipData.Resource.GetSpeed();
            // A stored speed of 0 is treated the same as normal speed and reported as 1.
            if (srcSpeed == 0 || srcSpeed == 1)
            {
                srcRealSpeedValue = 1;
            }
            else
            {
                int srcLength = ClipHelper.GetSpeedPropertyLength(audioClipContent.ClipData, srcSpeed, true);
                // The effective source ratio is the raw frame length divided by the speed-adjusted
                // length, rounded to 2 decimals; for example, a raw length of 300 and an adjusted
                // length of 200 give 1.5.
                double srcSpeedValue = (double)audioClipContent.ClipData.RawModel.FpsLength / srcLength;
                srcRealSpeedValue = Math.Round(srcSpeedValue, 2);
            }
            // The clip's Out value is parsed as an integer, so non-numeric text throws here before
            // any check runs.
            srcSpeedLength = TimeConverter.GetFPSLength(int.Parse(audioClipContent.ClipData.Out));

            speedLength = ClipHelper.GetSpeedPropertyLength(audioClipContent.ClipData, speed, true);

            // The same ratio is computed for the requested speed, and only this rounded value is
            // passed to CheckUseSpeed.
            double speedValue = (double)audioClipContent.ClipData.RawModel.FpsLength / speedLength;
            realSpeedValue = Math.Round(speedValue, 2);

            using (AudioLogic logic = new AudioLogic())
            {
                // Every out value is already assigned here, so the caller receives them even when
                // the check fails.
                if (!logic.CheckUseSpeed(audioClipContent, realSpeedValue))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool CanAddTrack()
        {
            using (TrackLogic logic = new TrackLogic())
            {
              // Track capacity rules live entirely in TrackLogic.CanAddTrack.
              return logic.CanAddTrack();
             }

        }

        public static bool CanDeleteTrack()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                // The deletion rules likewise come entirely from TrackLogic.CanDeleteTrack.
                return logic.CanDeleteTrack();
            }
        }

        /// <summary>
        /// 判断文字是否存在
        /// </summary>
        public static bool ExistsText(AddClipContent addClip)
        {
            using (TextLogic logic = new TextLogic())
            {
                // Existence is decided by TextLogic for the given clip.
                return logic.Exists(addClip);
            }
        }

        /// <summary>
        /// 判断动画是否存在
        /// </summary>
        public static bool ExistsAnimation(AddClipContent addClip)
        {
            using (AnimationLogic logic = new AnimationLogic())
            {
                // Existence is decided by AnimationLogic for the given clip.
                return logic.Exists(addClip);
            }
        }

        /// <summary>
        /// 计算媒体，文字，动画，元素 in 点
        /// </summary>
        public static int CalcBeginSeekTime(AddClipContent stClipContent)
        {
            // Only video clips are adjusted. The transition is looked up with this clip's ID as
            // the second argument, and its Out length is added; for example, BeginTime 500 with a
            // TT_Double transition whose Out is "20" gives 520.
            int sTime = stClipContent.BeginTime;
            if (stClipContent.RawModel._Type == MaterialType.MT_Video)
            {
                //转场是添加到下一帖的前尾部，故媒体坐标起点需调整
                using (TransitionLogic logic = new TransitionLogic())
                {
                    AddTransitionContent transition = null;
                    transition = logic.FindTransition("", stClipContent.ID);
                    if (transition != null)
                    {
                            //in 部分，时间前移transition
                        sTime += CalcTranOut(transition);
                    }
                }
            }

            return sTime;
        }

        /// <summary>
        /// 计算媒体，文字，动画，元素 out 点
        /// </summary>
        public static int CalcEndSeekTime(AddClipContent stClipContent)
        {
            // For video clips, the transition found with this clip's ID as the first argument has
            // its In length subtracted; for example, EndTime 900 with In "15" gives 885.
            int eTime = stClipContent.EndTime;

            if (stClipContent.RawModel._Type == MaterialType.MT_Video)
            {
                //转场是添加到下一帖的前尾部，故媒体坐标终点需调整
                using (TransitionLogic logic = new TransitionLogic())
                {
                    AddTransitionContent transition = null;
                    transition = logic.FindTransition(stClipContent.ID, "");
                    if (transition != null)
                    {
                        //out 部分，时间后移
                        eTime -= CalcTranIn(transition);
                    }
                }
            }
            return eTime;
        }

        private static int CalcTranOut(AddTransitionContent transition)
        {
            int out_ = 0;
            // Only TT_Double and TT_OneContact contribute their parsed Out value; any other type
            // adds 0. int.Parse throws on non-numeric text.
            switch ((transition.TransitionType))
            {
                case TransitionType.TT_Double:
                    out_ = int.Parse(transition.Out);
                    break;
                case TransitionType.TT_OneContact:
                    out_ = int.Parse(transition.Out);
                    break;
                default:
                    break;
            }
            return out_;
        }

        private static int CalcTranIn(AddTransitionContent transition)
        {
            int in_ = 0;
            // Mirrors CalcTranOut for the In value: the same two types are parsed, and any other
            // type gives 0.
            switch ((transition.TransitionType))
            {
                case TransitionType.TT_Double:
                    in_ = int.Parse(transition.In);
                    break;
                case TransitionType.TT_OneContact:
                    in_ = int.Parse(transition.In);
                    break;
                default:
                    break;
            }
            return in_;
        }




        public static Size ConvertViewBoxSize(Size srcRect, Size ratioRect)
        {
            // The converter is resolved from the application's services on every call.
            return Application.Current.GetService<RatioService.IResolutionConverter>().ConvertSize(srcRect, ratioRect);
        }

        public static bool IsRatioEquals(AspectRatioModel destRatioModel)
        {
            using (AspectRatioLogic logic = new AspectRatioLogic())
            {
                // The comparison against the target ratio is made by AspectRatioLogic.
                return logic.IsRatioEquals(destRatioModel);
            }
        }

        public static bool AudioCanMove(AudioClipContent audioClipContent, int destTime, out int beginTime, out int endTime)
        {
            using (AudioLogic logic = new AudioLogic())
            {
                // The resulting begin and end times come from AudioLogic through the out
                // parameters.
                return logic.AudioCanMove(audioClipContent, destTime, out beginTime, out endTime);
            }
        }
    }
}
