using System;
using System.Drawing;
using SelneTro.Communication;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.PreviewService
{
    public class PreviewManager : IDisposable
    {
        private readonly EPort _port;
        private readonly bool _flag;

        public PreviewManager(EPort port, bool flag)
        {
            _port = port;
            _flag = flag;
        }

        public PlayStatus Status => throw new NotImplementedException();

        public int GetCurrentFrame() => throw new NotImplementedException();
        public int GetTotalFrame() => throw new NotImplementedException();
        public bool IsCommandComplete() => throw new NotImplementedException();
        public bool OpenMovie(int wndHandle, Size playSize, Size fullScreenBound, string profile) => throw new NotImplementedException();
        public bool SetAspectRatio(int width, int height, int ratioX, int ratioY) => throw new NotImplementedException();
        public void UpdateTotalFrame(int seekFrame) => throw new NotImplementedException();
        public bool ClearProject(bool audioTrack, int attachTrackCount, string halign, string valign, bool replay) => throw new NotImplementedException();
        public void CreateEmptyTrack(bool onlyPrimaryTrack, int attachTrackCount, string halign, string valign) => throw new NotImplementedException();
        public bool PrePlay(int width, int height, int position, bool autoPlay) => throw new NotImplementedException();
        public bool PreReset() => throw new NotImplementedException();
        public bool LoadProject(string projectFile) => throw new NotImplementedException();
        public bool SaveProject(string projectFile) => throw new NotImplementedException();
        public bool ResizeWin(int width, int height, bool forcRefresh) => throw new NotImplementedException();
        public bool SendFullScreenBound(int width, int height) => throw new NotImplementedException();
        public void Seek(string source, int frame, bool forcRefresh) => throw new NotImplementedException();
        public void Play() => throw new NotImplementedException();
        public bool Pause(bool notifyStatus, Action execFinish) => throw new NotImplementedException();
        public void DragStart() => throw new NotImplementedException();
        public bool Stop(Action execFinish) => throw new NotImplementedException();
        public bool UpFrame(Action execFinish) => throw new NotImplementedException();
        public bool NextFrame(Action execFinish) => throw new NotImplementedException();
        public bool SwitchFullScreen(int playHandle, int width, int height, int frame) => throw new NotImplementedException();
        public bool SetVolume(double volume) => throw new NotImplementedException();
        public void AddPreviewEvent(string source, Action<PlayStatus> playStatusChange, Action<PlayProgressInfo> playProgressChange, Action commandCompleted) => throw new NotImplementedException();
        public void RemovePreviewEvent(string source) => throw new NotImplementedException();
        public void Dispose() => throw new NotImplementedException();
    }
}
