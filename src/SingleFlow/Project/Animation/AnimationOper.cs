/*
 * Static factories for animation clip commands. Each one checks its preconditions through Unitity
 * and returns null instead of a command when a check fails, so every caller must test the result
 * before executing it. Add, trim, split, move and property edit each map to one command class.
 */
using System;
using SelneTro.Bridge.Models;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.TrackOper.Logic.Track;

namespace SelneTro.Bridge.SingleFlow.Project.Animation
{
    class AnimationOper
    {
        /// <summary>
        /// 动画新增
        /// </summary>
        public static AnimationAddCommand AnimationAdd(MaterialModel materialModel,
            int startTime,
            int duration,
            int trackLevel,
            Action<ProjectOperEntity> afterExecCmd)
        {
            // Adding requires a material and an existing main clip.
            if (materialModel == null || !Unitity.HasMainClip())
            {
                return null;
            }

            // A level of -1 is the only value checked against CanAddTrack, so that request is
            // refused when no further track can be created.
            if (trackLevel == -1 && !Unitity.CanAddTrack())
            {
                return null;
            }

            return new AnimationAddCommand(materialModel, startTime, duration, trackLevel, afterExecCmd);
        }

        /// <summary>
        /// 动画Trim
        /// </summary>
        public static AnimationTrimCommand AnimationTrim(AddClipContent clipContent,
            int leftChanged,
            int rightChanged,
            Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null)
            {
                return null;
            }
            int trimLength = 0;
            int trimmedLength = 0;
            // TextAnimationCanTrim both validates the change and computes the two lengths. Those
            // lengths are passed to the command in the places of its left and right change
            // arguments.
            if (!Unitity.TextAnimationCanTrim(clipContent, leftChanged, rightChanged, out trimLength, out trimmedLength))
            {
                return null;
            }

            return new AnimationTrimCommand(clipContent, trimLength, trimmedLength, afterExecCmd);
        }

        /// <summary>
        /// 动画分割裁剪
        /// </summary>
        public static SplitAnimationCommand AnimationSplit(AddClipContent clipContent,
            int splitTime,
            Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null)
            {
                return null;
            }

            // No range check happens here; SplitAnimationCommand itself leaves its parts unset
            // when either piece would be shorter than the minimum length.
            return new SplitAnimationCommand(clipContent, splitTime, afterExecCmd);
        }

        /// <summary>
        /// 动画时间移动
        /// </summary>
        public static AnimationMoveCommand AnimationMove(AddClipContent clipContent,
            int destTime,
            string desTrackId,
            Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Rejects the move when Unitity reports that the clip cannot move to that time and
            // track.
            if (clipContent == null || !Unitity.TextAnimationCanMove(clipContent, destTime, desTrackId))
            {
                return null;
            }

            // An empty track id makes AnimationMoveCommand create a new track, so the command is
            // refused when adding a track is not allowed.
            if (String.IsNullOrEmpty(desTrackId) && !Unitity.CanAddTrack())
            {
                return null;
            }
            return new AnimationMoveCommand(clipContent, destTime, desTrackId, afterExecCmd);
        }
        /// <summary>
        /// 属性编辑命令
        /// </summary>
        public static EditAnimationCommand AnimationEdit(AddClipContent clipContent,
            ResizeEditPropertiesModel srcEditProperties,
            ResizeEditPropertiesModel desEditProperties,
            Action<ProjectOperEntity> afterExecCmd)
        {
            // Editing is refused when Unitity does not report the clip as existing.
            if (clipContent == null || !Unitity.ExistsText(clipContent))
            {
                return null;
            }

            return new EditAnimationCommand(clipContent, srcEditProperties, desEditProperties, afterExecCmd);
        }
    }
}
