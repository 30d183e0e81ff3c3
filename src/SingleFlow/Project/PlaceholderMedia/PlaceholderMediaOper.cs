/*
 * Decides how the placeholder clip must change to match the length computed by
 * MediaLogic.CalcPlaceholderDuration. Both methods read the computed length and the current
 * placeholder inside one MediaLogic scope, then branch the same way. A zero length with a
 * placeholder means delete, a positive length with none means add, and a positive length that
 * differs from the stored one means alter. CheckCanUpdatePlaceholderMedia only reports whether a
 * change is due, while UpdatePlaceholderMedia builds the matching command.
 */
namespace SelneTro.Bridge.SingleFlow.Project.PlaceholderMedia
{
    using System;
    using SelneTro.Bridge.Models;
    using SelneTro.Infrastructure.Helpers;
    using SelneTro.ProjectService.TrackOper.Logic.Media;

    /// <summary>
    /// 占位素材操作
    /// </summary>
    internal class PlaceholderMediaOper
    {
        /// <summary>
        /// 检查是否需要更新占位素材
        /// </summary>
        /// <returns></returns>
        internal static bool CheckCanUpdatePlaceholderMedia()
        {
            // 计算占位素材时间
            int duration = 0;
            // Mirrors UpdatePlaceholderMedia's decision and reports true when that method would
            // return a command.
            SelneTro.Models.JsonModels.AddClipContent placeholder = null;
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                duration = mediaLogic.CalcPlaceholderDuration();
                placeholder = mediaLogic.GetPlaceholder();
            }
            // 计算完占位素材时间为0
            if (duration == 0)
            {
                // 不存在占位素材
                if (placeholder != null)
                {
                    return true;
                }
            }
            else if (duration > 0)
            {
                var frame = TimeConverter.GetFPSLength(duration);
                // 转换成帧数大于0
                if (placeholder == null)
                {
                    return true;
                }
                else
                {
                    // A placeholder counts as in step only when its length equals the
                    // computed duration, e.g. 5000 computed matches a stored 5000.
                    if (placeholder.Duration != duration)
                    {
                        return true;
                    }
                }
            }
            // Reached when nothing needs to change: a zero length with no placeholder, a matching
            // length, or a negative computed length, which neither branch handles.
            return false;
        }

        /// <summary>
        /// 更新占位素材
        /// </summary>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static BaseCommand UpdatePlaceholderMedia(Action<ProjectOperEntity> afterExecCmd)
        {
            // 计算占位素材时间
            int duration = 0;
            SelneTro.Models.JsonModels.AddClipContent placeholder = null;
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                duration = mediaLogic.CalcPlaceholderDuration();
                placeholder = mediaLogic.GetPlaceholder();
            }
            // 计算完占位素材时间为0
            if (duration == 0)
            {
                // 不存在占位素材
                if (placeholder != null)
                {
                    // A computed length of 0 while a placeholder exists means it must go. The
                    // delete command records the old length first, so undo can restore it.
                    return new DeletePlaceholderMediaCommand(afterExecCmd);
                }
            }
            else if (duration > 0)
            {
                // 转换成帧数大于0
                if (placeholder == null)
                {
                    // Example: a computed length of 3000 with no placeholder yet adds one of 3000.
                    return new AddPlaceholderMediaCommand(duration, afterExecCmd);
                }
                else
                {
                    if (placeholder.Duration != duration)
                    {
                        // Example: a stored length of 5000 with a computed 3000 alters it to 3000,
                        // and undo returns it to 5000.
                        return new AlterPlaceholderMediaCommand(duration, afterExecCmd);
                    }
                }
            }
            // Null tells the caller there is no placeholder command to run.
            return null;
        }
    }
}
