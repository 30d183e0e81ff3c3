/*
 * Static factories that check an audio operation with Unitity before building its command. They
 * return null when the input clip or material is null or when the check fails. Unitity may adjust
 * the requested values, and the command is built from the adjusted ones.
 */
using System;
using SelneTro.Bridge.Models;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    class AudioOper
    {
        public static AudioAddCommand AudioAdd(MaterialModel stMaterial, int startTime, ref int duration,
            Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (stMaterial == null)
            {
                return null;
            }
            // duration is reset to the material's full length, and then AudioCanAdd may change it
            // in place. The caller's variable therefore ends up with the checked length, even when
            // the check fails.
            duration = stMaterial.FpsLength;
            if (!Unitity.AudioCanAdd(startTime, ref duration))
            {
                return null;
            }
            return new AudioAddCommand(stMaterial, startTime, duration, afterExecCmd);
        }

        public static AudioTrimCommand AudioTrim(AudioClipContent audioClipContent,
            int leftChanged, int rightChanged, bool isSplit, Action<ProjectOperEntity> afterExecCmd)
        {
            if (audioClipContent == null)
            {
                return null;
            }
            int realChangedValue1 = 0;
            int realChangedValue2 = 0;
            // The requested edge changes are replaced by the values AudioCanTrim returns, and only
            // those reach the command.
            if (!Unitity.AudioCanTrim(audioClipContent, leftChanged, rightChanged, out realChangedValue1, out realChangedValue2))
            {
                return null;
            }
            return new AudioTrimCommand(audioClipContent, realChangedValue1, realChangedValue2, isSplit, afterExecCmd);
        }

        public static SplitAudioCommand AudioSplit(AudioClipContent audioClipContent, int splitTime,
            Action<ProjectOperEntity> afterExecCmd)
        {
            if (audioClipContent == null)
            {
                return null;
            }
            // Split has no check beyond the null test; splitTime is passed on as given.
            return new SplitAudioCommand(audioClipContent, splitTime, afterExecCmd);
        }

        public static AudioMoveCommand AudioMove(AudioClipContent audioClipContent, int beginTime, Action<ProjectOperEntity> afterExecCmd)
        {
            // There is no null check here; the clip goes straight to AudioCanMove, which supplies
            // the begin and end times that the move command uses.
            int realBeginTime, realEndTime;
            if (!Unitity.AudioCanMove(audioClipContent, beginTime, out realBeginTime, out realEndTime))
            {
                return null;
            }
            return new AudioMoveCommand(audioClipContent, realBeginTime, realEndTime, afterExecCmd);
        }

        public static AudioEditCommand AudioEdit(AudioClipContent audioClipContent, AudioEditPropertiesModel srcEditProperties,
            AudioEditPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            if (audioClipContent == null)
            {
                return null;
            }
            return new AudioEditCommand(audioClipContent, srcEditProperties, desEditProperties, afterExecCmd);
        }

        public static AudioSpeedCommand SetAudioSpeedReverse(AudioClipContent audioClipContent,
            double speed, bool reverse, Action<ProjectOperEntity> afterExecCmd)
        {
            if (audioClipContent == null)
            {
                return null;
            }
            double realSpeed, CloneSpeed, realCloneSpeed;
            int realIn, realOut;
            // The command gets both the requested speed and the values derived by CanAudioSpeed,
            // including the clone speeds and the new In and Out.
            if (!Unitity.CanAudioSpeed(audioClipContent, speed, out realSpeed, out CloneSpeed, out realIn, out realOut, out realCloneSpeed))
            {
                return null;
            }
            return new AudioSpeedCommand(audioClipContent,
                speed, realSpeed, CloneSpeed, realIn, realOut, realCloneSpeed, reverse, afterExecCmd);
        }
    }
}
