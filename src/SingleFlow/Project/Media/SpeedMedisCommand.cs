/*
 * Applies a speed and reverse change to one clip by writing precomputed timing. At construction it
 * stores the clip's current in, out, source start, source duration, service and resource, and asks
 * MediaLogic for the target values. Execute writes the target set and UnExecute writes the stored
 * set back, both through the same SetMediaSpeedAndReverse call. Both post-execute hooks are empty.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    internal class SpeedMedisCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private double _speed;
        private double _srcSpeed;

        private bool _reverse;

        private int _speedLength;
        private int _srcSpeedLength;

        private int _srcIn;
        private int _srcOut;

        private int _inFrame;
        private int _outFrame;

        private Tuple<int, int, int, int, string, string> _srcData;
        private Tuple<int, int, int, int, string, string> _destData;

        public SpeedMedisCommand(AddClipContent stClipContent, double speed, int speedLength, double srcSpeed, int srcSpeedLength, bool reverse, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;

            _speed = speed;
            _speedLength = speedLength;
            _srcSpeed = srcSpeed;
            _srcSpeedLength = srcSpeedLength;
            _reverse = reverse;

            _afterExecCmd = afterExecCmd;

            // In and Out are strings on the clip; int.Parse throws if either is not an integer, so
            // building the command fails before anything changes.
            _srcIn = int.Parse(_stClipContent.In);
            _srcOut = int.Parse(_stClipContent.Out);

            Init();
        }

        private void Init()
        {
            // This snapshot is taken once, at construction; later edits to the clip are not
            // captured, so undo writes back exactly these values.
            _srcData = Tuple.Create(_srcIn, _srcOut, _stClipContent.SourceStart, _stClipContent.SourceDuration, _stClipContent.MltService, _stClipContent.Resource);
            using (MediaLogic logic = new MediaLogic())
            {
                _destData = logic.CalcMediaSpeedAndReverse(_stClipContent, _speed, _srcSpeedLength, _speedLength, _reverse);
            }
        }
        public override void AfterExecuteCmd()
        {
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCommand = new CommandModel();
            SetSpeed(stCommand);
            return stCommand;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCommand = new CommandModel();
            Recover(stCommand);
            return stCommand;
        }

        private void SetSpeed(CommandModel stCmd)
        {
            using (MediaLogic logic = new MediaLogic())
            {
                // Only items 1, 2, 3, 5 and 6 are passed, so the fourth item of each tuple is not
                // sent. Both directions pass the requested reverse flag, and the logic writes in
                // and out frames back through the ref fields.
                var result = logic.SetMediaSpeedAndReverse(_stClipContent, _destData.Item1, _destData.Item2, _destData.Item3, _destData.Item5, _destData.Item6, _reverse, ref _inFrame, ref _outFrame);
                stCmd.Combine(result);
            }
        }

        private void Recover(CommandModel stCmd)
        {
            using (MediaLogic logic = new MediaLogic())
            {
                var result = logic.SetMediaSpeedAndReverse(_stClipContent, _srcData.Item1, _srcData.Item2, _srcData.Item3, _srcData.Item5, _srcData.Item6, _reverse, ref _inFrame, ref _outFrame);
                stCmd.Combine(result);
            }
        }
    }
}
