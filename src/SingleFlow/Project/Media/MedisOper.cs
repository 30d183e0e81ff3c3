/*
 * Static factory for timeline media commands. Each method checks its inputs, mostly through
 * Unitity helpers, and returns either a new command object or null when the edit does not apply.
 * No method here runs the command: callers execute it and must treat null as nothing to do. The
 * afterExecCmd callback goes unchanged into the command being built. Several methods use the
 * IsApplyAll flag of the new properties to choose between a single-clip command and an apply-all
 * command. The add-effect factories also require Unitity.HasMainClip.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Media.Apply;
using SelneTro.Bridge.SingleFlow.Project.Media.Effects;
using SelneTro.Bridge.SingleFlow.Project.Media.Filters;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.Crop;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    class MedisOper
    {
        /// <summary>
        /// Add command
        /// Import medis from material
        /// </summary>
        /// <param name="lstMaterial"></param>
        /// <param name="iIndex">Insert Index</param>
        /// <param name="indexTitleCerdits"></param>
        /// <param name="afterExecCmd"></param>
        public static BatchMedisAddCommand MedisAddFromMaterial(List<MaterialModel> lstMaterial, int iIndex, int indexTitleCerdits, Action<ProjectOperEntity> afterExecCmd)
        {
            // && binds tighter than ||, so every Video material is kept, while a Title material is
            // kept only with a non-empty TextType; other types are dropped. Example: Video, Title
            // with empty TextType, and Title with TextType set give a list of two.
            List<MaterialModel> lstVideo = lstMaterial.FindAll(t => t._Type == MaterialType.Video || t._Type == MaterialType.Title && !string.IsNullOrEmpty(t.TextType));
            // A negative insert index or no usable material gives null. Any non-negative iIndex is
            // passed on as is, and so is indexTitleCerdits.
            if (iIndex < 0 || lstVideo.Count == 0)
            {
                return null;
            }
            return new BatchMedisAddCommand(lstVideo, iIndex, indexTitleCerdits, afterExecCmd);
        }
        /// <summary>
        /// Switch clip reverse
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static MedisReverseEditCommand SwitchClipReverse(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Only a null clip is rejected here.
            if (clipContent == null)
            {
                return null;
            }
            var cmd = new MedisReverseEditCommand(clipContent, afterExecCmd);
            return cmd;
        }
        /// <summary>
        /// Delete Medis command
        /// </summary>
        /// <param name="lstClipContent"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static BatchMedisDeleteCommand MedisDelete(List<AddClipContent> lstClipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // This factory has no check: the list is passed on as it is, whether null or empty.
            return new BatchMedisDeleteCommand(lstClipContent, afterExecCmd);
        }
        public static MedisFilterAddCommand MedisEffectAdd(AddClipContent clipContent, MaterialModel stMaterial, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Adding needs Unitity.HasMainClip to be true. stMaterial is not checked, and a
            // NoneEffect material makes the built command plain removal of the clip's Effect-type
            // material.
            if (!Unitity.HasMainClip() || clipContent == null)
            {
                return null;
            }
            var cmd = new MedisFilterAddCommand(clipContent, stMaterial, afterExecCmd);
            return cmd;
        }
        public static MedisFilterDeleteCommand MedisEffectDelete(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Deleting needs only a clip, with no main-clip check.
            if (clipContent == null)
            {
                return null;
            }
            return new MedisFilterDeleteCommand(clipContent, afterExecCmd);
        }

        /// <summary>
        /// Delete motion effect command
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static MedisMotionDeleteCommand MedisMotionDelete(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null)
            {
                return null;
            }
            var cmd = new MedisMotionDeleteCommand(clipContent, afterExecCmd);
            return cmd;
        }

        /// <summary>
        /// Add motion effect command
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="stMaterial"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static MedisMotionAddCommand MedisMotionAdd(AddClipContent clipContent, MaterialModel stMaterial, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Same check as MedisEffectAdd: Unitity.HasMainClip must hold and the clip must be
            // non-null.
            if (!Unitity.HasMainClip() || clipContent == null)
            {
                return null;
            }
            var cmd = new MedisMotionAddCommand(clipContent, stMaterial, afterExecCmd);
            return cmd;
        }
        /// <summary>
        /// Command for set media speed
        /// </summary>
        /// <param name="stClipContent"></param>
        /// <param name="srcModel"></param>
        /// <param name="destModel"></param>
        /// <param name="speed"></param>
        /// <param name="reverse"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static MedisSpeedCommand SetMedisSpeedReverse(AddClipContent stClipContent, SpeedEditPropertiesModel srcModel, SpeedEditPropertiesModel destModel, double speed, bool reverse, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // srcModel and destModel are used only by the Unitity check. The command receives just
            // the speed and reverse values.
            if (stClipContent == null || !Unitity.MediaCheckCanSetSpeed(stClipContent, srcModel, destModel, speed, reverse))
            {
                return null;
            }
            return new MedisSpeedCommand(stClipContent, speed, reverse, afterExecCmd);
        }

        /// <summary>
        /// Command for set pic basic effect raw
        /// </summary>
        /// <param name="stClipContent"></param>
        /// <param name="srcPropertiesModel"></param>
        /// <param name="changePropertiesModel"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static BaseCommand SetMediaPicBscEffect(AddClipContent stClipContent, MedisBasicEditPropertiesModel srcPropertiesModel, MedisBasicEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (stClipContent == null)
            {
                return null;
            }
            // The clip category picks the command family. Videos get the basic-effect commands,
            // Pictures get the picture-effect commands, and any other category returns null.
            // Within each family, IsApplyAll selects the apply-all variant.
            var mediaType = stClipContent.RawModel.Category;
            if (mediaType == MediaType.Videos)
            {
                // changePropertiesModel is read without a null check, so it must be non-null for
                // Videos and Pictures clips.
                if (changePropertiesModel.IsApplyAll)
                {
                    return new MedisBscEffectApplyAllCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
                }
                return new MedisBscEffectCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
            }
            else if (mediaType == MediaType.Pictures)
            {
                if (changePropertiesModel.IsApplyAll)
                {
                    return new PicEffectApplyAllCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
                }
                else
                {
                    return new PicEffectCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
                }
            }
            return null;
        }


        public static BaseCommand SetMediaPicRotation(AddClipContent stClipContent, MedisRotationEditPropertiesModel srcPropertiesModel, MedisRotationEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (stClipContent == null)
            {
                return null;
            }
            // There is no category check here: the rotation commands are built for any clip, and
            // changePropertiesModel must be non-null.
            if (changePropertiesModel.IsApplyAll)
            {
                return new MedisRotationApplyAllCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
            }
            return new MedisRotationCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
        }

        /// <summary>
        /// Command for set audio basic effect raw
        /// </summary>
        /// <param name="stClipContent"></param>
        /// <param name="srcPropertiesModel"></param>
        /// <param name="changePropertiesModel"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static MedisAudioEditCommand SetMedisBscAudio(AddClipContent stClipContent, AudioEditPropertiesModel srcPropertiesModel, AudioEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (stClipContent == null)
            {
                return null;
            }
            // Both property models go to the command without a check.
            return new MedisAudioEditCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
        }

        /// <summary>
        /// Command for trim media
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="trimLeft"></param>
        /// <param name="trimRight"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static BaseCommand TrimMedia(AddClipContent clipContent, int trimLeft, int trimRight, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null)
            {
                return null;
            }
            int newIn = 0, newOut = 0;
            // Unitity.MediaCanTrim turns the left and right trim amounts into new in and out
            // points. The command receives those points, not the trim amounts.
            bool bCanTrim = Unitity.MediaCanTrim(clipContent, trimLeft, trimRight, out newIn, out newOut);
            if (!bCanTrim)
            {
                return null;
            }
            return new TrimMediaCommand(clipContent, newIn, newOut, afterExecCmd);
        }


        /// <summary>
        /// Command for trim media
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="newIn"></param>
        /// <param name="newOut"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static BaseCommand MediaFullTrim(AddClipContent clipContent, int newIn, int newOut, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (clipContent == null)
            {
                return null;
            }
            // Unlike TrimMedia, newIn and newOut go straight to the command without a Unitity
            // check.
            return new FullTrimMediaCommand(clipContent, newIn, newOut, afterExecCmd);
        }

        public static BaseCommand SetMedisMute(AddClipContent clipContent, bool mute, Action<ProjectOperEntity> afterExecCmd)
        {
            if (clipContent == null)
            {
                return null;
            }
            var cmd = new MuteMediaCommand(clipContent, mute, afterExecCmd);
            return cmd;
        }

        /// <summary>
        /// Example: with BeginTime 100 and EndTime 200, a splitTime of 100 or 201 returns null,
        /// while 101 through 200 build a command.
        /// </summary>
        public static SplitMediaCommand SplitMedia(AddClipContent clipContent, int splitTime, Action<ProjectOperEntity> afterExecCmd)
        {
            // Both parts keep at least one frame: the first ends at splitTime - 1.
            if (clipContent == null || splitTime <= clipContent.BeginTime || splitTime > clipContent.EndTime)
            {
                return null;
            }
            var cmd = new SplitMediaCommand(clipContent, splitTime, afterExecCmd);
            return cmd;
        }



        /// <summary>
        /// Add transition command
        /// </summary>
        /// <param name="stMaterial"></param>
        /// <param name="index"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static TransitionAddCommand TransAdd(MaterialModel stMaterial, int index, Action<ProjectOperEntity> afterExecCmd)
        {
            // Only Transition-type material is accepted.
            if (stMaterial == null || stMaterial._Type != MaterialType.Transition)
            {
                return null;
            }
            // The helper gives the clip at index and the clip after it. A transition needs both,
            // so if either is missing the result is null.
            var tuple = Unitity.FinTranThisNextMediaClip(index);
            var clipContent = tuple.Item1;
            var nextClipContent = tuple.Item2;
            if (clipContent == null || nextClipContent == null)
            {
                return null;
            }
            // A transition of this material already tied to the first clip's ID gives null, so the
            // same transition is not added twice.
            bool isExist = Unitity.TransitionsExist(stMaterial, clipContent.ID);
            if (isExist)
            {
                return null;
            }
            // Both values are fixed here, and the same pair goes to the check and to the command,
            // so the command is built with exactly what was checked.
            var transType = TransitionType.Time;
            var clipTransType = 1;
            if (!Unitity.CanApplyTransionType(stMaterial, clipTransType, transType, index))
            {
                return null;
            }
            var cmd = new TransitionAddCommand(clipContent, nextClipContent, stMaterial, transType, clipTransType, index, afterExecCmd);
            return cmd;
        }

        /// <summary>
        /// Command for moving  media 
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="toIndex"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static MediaMoveCommand MediaMove(AddClipContent clipContent, int toIndex, Action<ProjectOperEntity> afterExecCmd)
        {
            // resultIndex starts as toIndex and may be replaced by Unitity.MediaCanMove. The
            // command gets that result, not the requested index. With a null clip the helper is
            // not called.
            int resultIndex = toIndex;
            if (clipContent == null || !Unitity.MediaCanMove(clipContent, toIndex, out resultIndex))
            {
                return null;
            }
            return new MediaMoveCommand(clipContent, resultIndex, afterExecCmd);
        }

        /// <summary>
        /// Command for moving transition
        /// </summary>
        /// <param name="transitionContent"></param>
        /// <param name="toIndex"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static MoveTransitionCommand TransitionMove(AddTransitionContent transitionContent, int toIndex, Action<ProjectOperEntity> afterExecCmd)
        {
            if (transitionContent == null || !Unitity.TransitionCanMove(transitionContent, toIndex))
            {
                return null;
            }
            // Once Unitity.TransitionCanMove accepts it, the target index goes to the command
            // unchanged.
            return new MoveTransitionCommand(transitionContent, toIndex, afterExecCmd);
        }


        /// <summary>
        /// Command for applying all transition
        /// </summary>
        /// <param name="stMaterial"></param>
        /// <param name="lstMedia"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static TransitionApplyAllCommand TransitionApplyAll(MaterialModel stMaterial, List<AddClipContent> lstMedia = null, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // lstMedia defaults to null and is handed to both the check and the command as it is.
            // Only the material itself must be non-null.
            if (stMaterial == null || !Unitity.TransitionCanApplyAll(lstMedia))
            {
                return null;
            }
            return new TransitionApplyAllCommand(stMaterial, lstMedia, afterExecCmd);
        }

        /// <summary>
        /// Command for applying all media visual effect
        /// </summary>
        /// <param name="stMaterial"></param>
        /// <param name="lstMedia"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static MediaEffectApplyAllCommand MediaEffectApplyAll(MaterialModel stMaterial, List<AddClipContent> lstMedia = null, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Same pattern as TransitionApplyAll, using the media-effect check instead.
            if (stMaterial == null || !Unitity.MediaEffectCanApplyAll(lstMedia))
            {
                return null;
            }
            return new MediaEffectApplyAllCommand(stMaterial, lstMedia, afterExecCmd);
        }


        /// <summary>
        /// Command for transition properies modified
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="srcEditProperties"></param>
        /// <param name="desEditProperties"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static BaseCommand TransitionEdit(AddTransitionContent clipContent, TransitionPropertiesModel srcEditProperties, TransitionPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            if (clipContent == null)
            {
                return null;
            }
            // desEditProperties must be non-null. Its IsApplyAll flag chooses between the
            // apply-all command and the single-transition command, and both receive the source and
            // new properties.
            if (desEditProperties.IsApplyAll)
            {
                return new TransitionEditApplyAllCommand(clipContent, srcEditProperties, desEditProperties, afterExecCmd);
            }
            else
            {
                return new TransitionEditCommand(clipContent, srcEditProperties, desEditProperties, afterExecCmd);
            }
        }



        /// <summary>
        /// Command for adding crop on media 
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="srcEditProperties"></param>
        /// <param name="desEditProperties"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static MedisCropEditCommand MedisCropEdit(AddClipContent clipContent, CropEditModel srcEditProperties, CropEditModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            if (clipContent == null)
            {
                return null;
            }
            // The crop models are not checked here; only the clip must exist.
            return new MedisCropEditCommand(clipContent, srcEditProperties, desEditProperties, afterExecCmd);
        }


        public static MedisCropDeleteCommand MedisCropDelete(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            if (clipContent == null)
            {
                return null;
            }
            return new MedisCropDeleteCommand(clipContent, afterExecCmd);
        }

        public static FullSplitMediaCommand MediaFullSplit(AddClipContent clipContent, List<Tuple<int, int, string, string>> lstSplitTime, Action<ProjectOperEntity> afterExecCmd)
        {
            if (clipContent == null)
            {
                return null;
            }
            // lstSplitTime goes to the command without a check, unlike SplitMedia, which checks
            // its single split time against the clip bounds.
            return new FullSplitMediaCommand(clipContent, lstSplitTime, afterExecCmd);
        }


        /// <summary>
        /// Media apply vsiaul effect
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="stMaterial"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static EffectAddCommand MedisVisualEffectAdd(AddClipContent clipContent, MaterialModel stMaterial, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Same main-clip check as MedisEffectAdd, but it builds an EffectAddCommand rather
            // than the MedisFilterAddCommand that MedisEffectAdd builds.
            if (!Unitity.HasMainClip() || clipContent == null)
            {
                return null;
            }
            var cmd = new EffectAddCommand(clipContent, stMaterial, afterExecCmd);
            return cmd;
        }

        /// <summary>
        /// Media delete visual effect
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static EffectDeleteCommand MedisVisualEffectDelete(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // As in MedisEffectDelete, no main-clip check is made before deleting.
            if (clipContent == null)
            {
                return null;
            }
            return new EffectDeleteCommand(clipContent, afterExecCmd);
        }
    }
}
