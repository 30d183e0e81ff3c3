/*
 * Static factories that build batch add, paste and delete commands from their input data and the
 * shared after-execution callback, leaving execution to the caller.
 */
using SelneTro.Bridge.Models;
using SelneTro.Models.JsonModels;
using System;
using System.Collections.Generic;

namespace SelneTro.Bridge.SingleFlow.Project
{
    class BatchMaterialOperController
    {
        /// <summary>
        /// 素材批量添加
        /// </summary>
        /// <param name="materialAddEntity"></param>
        /// <returns></returns>
        public static BatchMaterialAddCommand AddMaterial(BatchMaterialAddEntity materialAddEntity, Action<ProjectOperEntity> afterExecCmd)
        {
            // Any exception from the add command's constructor is swallowed and null is returned,
            // so callers must check for null before executing.
            try
            {
                BatchMaterialAddCommand moveMaterialCommand = new BatchMaterialAddCommand(materialAddEntity, afterExecCmd);
                return moveMaterialCommand;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 素材批量粘贴
        /// </summary>
        /// <param name="clipEntity"></param>
        /// <returns></returns>
        public static BatchPasteClipCommand BatchPasteClips(BatchPasteClipEntity clipEntity, Action<ProjectOperEntity> afterExecCmd)
        {
            // Same as the add factory: a failure while building the paste command gives null
            // instead of an exception.
            try
            {
                BatchPasteClipCommand batchPasteClip = new BatchPasteClipCommand(clipEntity, afterExecCmd);
                return batchPasteClip;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// 素材批量删除
        /// </summary>
        /// <param name="lstMedia"></param>
        /// <param name="lstText"></param>
        /// <param name="lstAnimation"></param>
        /// <param name="lstAudio"></param>
        /// <param name="lstTransitionContent"></param>
        /// <param name="afterExecCmd"></param>
        /// <param name="currentFrame"></param>
        /// <returns></returns>
        public static BatchMaterialDeleteCommand MaterialBatchDelete(List<AddClipContent> lstMedia, List<AddClipContent> lstText, List<AddClipContent> lstAnimation, List<AudioClipContent> lstAudio, List<AddTransitionContent> lstTransitionContent, Action<ProjectOperEntity> afterExecCmd, int currentFrame)
        {
            // Unlike the other two factories, errors here are not caught. Any exception from the
            // constructor, which queries transitions and the track during classification, reaches
            // the caller.
            BatchMaterialDeleteCommand batchDeleteCommand = new BatchMaterialDeleteCommand(lstMedia, lstText, lstAnimation, lstAudio, lstTransitionContent, afterExecCmd, currentFrame);
            return batchDeleteCommand;
        }
    }
}
