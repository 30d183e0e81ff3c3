/*
 * Creates an AspectRatioCommand for a requested ratio, or returns null when Unitity.IsRatioEquals
 * reports no change.
 */
using SelneTro.Bridge.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.RatioModel;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.AspectRatio
{
    class AspectRatioOper
    {
        /// <summary>
        ///     设置宽高比
        /// </summary>
        public static AspectRatioCommand SetAspectRatio(AspectRatioModel aspectRatio, Action<ProjectOperEntity> afterExecCmd)
        {

            //如果比例相同则跳过
            if (Unitity.IsRatioEquals(aspectRatio))
            {
                // Callers must handle null, which means no command is needed.
                return null;
            }

            var aspectCommand = new AspectRatioCommand(aspectRatio, afterExecCmd);
            return aspectCommand;
        }

    }
}
