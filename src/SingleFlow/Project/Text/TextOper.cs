/*
 * Builds text-clip commands. Each static method checks its inputs and the project state through
 * Unitity, then returns the matching command, or null when the operation is not allowed. Because
 * no command is built when a check fails, constructor work such as TextMoveCommand's track and
 * overlap lookups is also skipped.
 */
namespace SelneTro.Bridge.SingleFlow.Project.Text
{
    using SelneTro.Bridge.Models;
    using SelneTro.Models;
    using SelneTro.Models.JsonModels;
    using SelneTro.Models.Model.PropertyEditModel;
    using SelneTro.ProjectService.TrackOper.Logic.Text;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 文本操作
    /// </summary>
    internal class TextOper
    {
        /// <summary>
        /// 根据源素材新增文本命令
        /// </summary>
        /// <param name="stMaterial">源素材</param>
        /// <param name="startTime">时间起点</param>
        /// <param name="duration">时间长度</param>
        /// <param name="level">轨道索引;如果为-1新建轨道</param>
        /// <param name="afterExecCmd">新增命令</param>
        /// <returns></returns>
        public static TextAddCommand AddTextFromMaterial(MaterialModel stMaterial, int startTime, int duration, int level, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Text can only be added when a source material is given and the project has a main
            // clip.
            if (stMaterial == null || !Unitity.HasMainClip())
            {
                return null;
            }
            // Level -1 asks for a new track, so that case also needs room for another track.
            if (level == -1 && !Unitity.CanAddTrack())
            {
                return null;
            }
            return new TextAddCommand(stMaterial, startTime, duration, level, afterExecCmd);
        }

        /// <summary>
        /// 批量删除文本命令
        /// </summary>
        /// <param name="lstClipContent">文本list</param>
        /// <param name="afterExecCmd">新增命令</param>
        /// <returns>命令</returns>
        public static TextDeleteCommand TextDelete(List<AddClipContent> lstClipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // A null or empty list gives no command, rather than one that deletes nothing.
            if (lstClipContent == null || lstClipContent.Count==0)
            {
                return null;
            }
            return new TextDeleteCommand(lstClipContent, afterExecCmd);
        }

        /// <summary>
        /// 修剪文本命令
        /// </summary>
        /// <param name="clipContent">被修剪文本片段</param>
        /// <param name="leftChanged">左边变化量</param>
        /// <param name="rightChanged">右边变化量</param>
        /// <param name="afterExecCmd">修剪命令</param>
        /// <returns>命令</returns>
        public static TextTrimCommand TextTrim(AddClipContent clipContent, int leftChanged, int rightChanged, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null)
            {
                return null;
            }
            var left = 0;
            var right = 0;
            // Unitity both validates the trim and supplies, through its out values, the left and
            // right changes that are passed to the command in place of the requested ones.
            if (!Unitity.TextAnimationCanTrim(clipContent, leftChanged, rightChanged, out left, out right))
            {
                return null;
            }
            return new TextTrimCommand(clipContent, left, right, afterExecCmd);
        }

        /// <summary>
        /// 文本流程分割
        /// </summary>
        /// <param name="clipContent">被分割文本片段</param>
        /// <param name="splitTime">分割时间</param>
        /// <param name="afterExecCmd">分割命令</param>
        /// <returns>命令</returns>
        public static SplitTextCommand TextSplit(AddClipContent clipContent,
            int splitTime,Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null)
            {
                return null;
            }
            // The split time is passed on as given; only a null clip is refused.
            return new SplitTextCommand(clipContent, splitTime, afterExecCmd);
        }

        /// <summary>
        /// 文本轨迹移动（工作流）
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="destTime"></param>
        /// <param name="desTrackId"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static TextMoveCommand TextMove(AddClipContent clipContent, int destTime, string desTrackId, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null)
            {
                return null;
            }
            // The move must pass Unitity's check for the target time and track before any command
            // is built.
            if (!Unitity.TextAnimationCanMove(clipContent,destTime,desTrackId))
            {
                return null;
            }
            // An empty desTrackId means the clip goes onto a new track, so there must be room for
            // one more track.
            if (string.IsNullOrEmpty(desTrackId) && !Unitity.CanAddTrack())
            {
                return null;
            }
            return new TextMoveCommand(clipContent, destTime, desTrackId, afterExecCmd);
        }

        /// <summary>
        /// 编辑文本命令
        /// </summary>
        /// <param name="clipContent">被编辑的文本块</param>
        /// <param name="srcEditProperties">编辑前属性</param>
        /// <param name="desEditProperties">编辑后属性</param>
        /// <param name="afterExecCmd">编辑后事件</param>
        /// <returns>编辑命令</returns>
        public static EditTextCommand TextEdit(AddClipContent clipContent, TextEditPropertiesModel srcEditProperties, TextEditPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            // Editing needs the clip to still exist in the project, as checked by
            // Unitity.ExistsText.
            if (clipContent == null || !Unitity.ExistsText(clipContent))
            {
                return null;
            }
            return new EditTextCommand(clipContent, srcEditProperties, desEditProperties, afterExecCmd);
        }
    }
}
