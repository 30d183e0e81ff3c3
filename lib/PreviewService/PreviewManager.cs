/*
 * Drives the engine's player synchronously: each public action takes _lock and sends one or more
 * "Player"-prefixed commands through the IPC container. After actions that can change the
 * timeline, Refresh reads GetState and updates the cached total and current frame. Progress,
 * status and completion events go to handlers registered per source string, and Raise can skip the
 * source that caused a change. Entering Play starts a 40 ms timer whose Poll follows the engine
 * until it reports it has stopped. Events raised during a poll are queued and run after _lock is
 * released.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.PreviewService.Models;

namespace SelneTro.PreviewService
{
    /// <summary>
    /// Client of the engine's player on one port: each action goes to the engine as a "Player..." command;
    /// it keeps the status, total and current frame, view and full-screen sizes, polls the position while
    /// playing and raises the events registered per source.
    /// </summary>
    public class PreviewManager : IDisposable
    {
        /// <summary>
        /// The three callbacks one source registered; any of them may be null, and each is invoked
        /// through ?. so a missing one is skipped.
        /// </summary>
        private class Handlers
        {
            public Action<PlayStatus> Status;
            public Action<PlayProgressInfo> Progress;
            public Action Completed;
        }

        /// <summary>
        /// Passed as the wait limit of every _container.Send call.
        /// </summary>
        private const int Timeout = 10000;
        /// <summary>
        /// Poll period in milliseconds, used both as the timer's first delay and as its interval:
        /// 25 polls a second.
        /// </summary>
        private const int PollMs = 40;
        private readonly EPort _port;
        /// <summary>Start again from frame 0 when playback reaches the end, instead of stopping.</summary>
        private readonly bool _loop;
        /// <summary>
        /// Resolved once from Host.Current; it stays null when there is no current host.
        /// </summary>
        private readonly IPCContainer _container;
        /// <summary>
        /// Keyed by source, with a null source stored as the empty string; it has its own lock, so
        /// registering and raising don't need _lock.
        /// </summary>
        private readonly Dictionary<string, Handlers> _handlers = new Dictionary<string, Handlers>();
        /// <summary>
        /// Guards the engine conversation, the cached frames, the status and the timer. Public
        /// methods nest calls (Play inside PrePlay, Pause inside Step), which works because Monitor
        /// locks are re-entrant on the same thread.
        /// </summary>
        private readonly object _lock = new object();
        private Timer _timer;
        /// <summary>
        /// Number of Send calls in flight on any thread, changed only with Interlocked.
        /// </summary>
        private int _pending;
        /// <summary>
        /// 1 while a Poll runs, so a tick that arrives meanwhile returns at once instead of queuing
        /// behind _lock.
        /// </summary>
        private int _polling;
        /// <summary>
        /// Set only by Poll while it holds _lock; while it is set, Raise queues events here instead
        /// of invoking them.
        /// </summary>
        private List<Action> _deferred;
        /// <summary>
        /// Frame rate used to turn a material's duration into frames; 25 until OpenMovie parses one
        /// from the profile.
        /// </summary>
        private double _fps = 25;
        private int _totalFrame;
        private int _currentFrame;
        private Size _viewSize;
        private Size _fullScreenBound;

        public PreviewManager(EPort port, bool loop)
        {
            _port = port;
            _loop = loop;
            _container = Host.Current?.GetService<IPCContainer>();
        }

        public PlayStatus Status { get; private set; } = PlayStatus.None;

        public int GetCurrentFrame() => _currentFrame;
        public int GetTotalFrame() => _totalFrame;
        /// <summary>
        /// Reads the in-flight count without taking _lock, so it can be asked while another thread
        /// is talking to the engine.
        /// </summary>
        public bool IsCommandComplete() => Volatile.Read(ref _pending) == 0;

        /// <summary>The position the engine reports now.</summary>
        public int GetCppCurrentFrame()
        {
            // Asks the engine directly, unlike GetCurrentFrame, and leaves the cached
            // _currentFrame untouched.
            lock (_lock)
                return (int)State()["Position"];
        }

        public bool OpenMovie(int wndHandle, Size playSize, Size fullScreenBound, string profile)
        {
            lock (_lock)
            {
                _viewSize = playSize;
                _fullScreenBound = fullScreenBound;
                // The rate is the text after the last underscore: a profile ending in "_30" gives
                // 30. A profile with no underscore is parsed whole, since LastIndexOf gives -1 and
                // Substring(0) returns all of it. A null profile, a non-numeric rate or one of 0
                // or below keeps the previous _fps.
                if (int.TryParse(profile?.Substring(profile.LastIndexOf('_') + 1), out int fps) && fps > 0)
                    _fps = fps;
                // On failure nothing is refreshed and the status stays as it was.
                if (!Run("Open", new { WndHandle = wndHandle, playSize.Width, playSize.Height, Profile = profile, Fps = _fps }))
                    return false;
                Refresh(null);
                // SetStatus does nothing when the status is already Stop, so handlers hear Stop on
                // the first open (status None) or after playing.
                SetStatus(PlayStatus.Stop, true);
                return true;
            }
        }

        public bool SetAspectRatio(int width, int height, int ratioX, int ratioY)
        {
            if (width <= 0 || height <= 0 || ratioX <= 0 || ratioY <= 0)
                return false;
            lock (_lock)
                return Run("SetAspectRatio", new { Width = width, Height = height, RatioX = ratioX, RatioY = ratioY });
        }

        /// <summary>Reads the timeline length from the engine again; seekFrame -1 keeps the position. The tag goes to the progress handlers.</summary>
        public void UpdateTotalFrame(int seekFrame, object tag = null)
        {
            lock (_lock)
            {
                // A negative seekFrame skips the seek. A non-negative one is sent unclamped, and
                // Refresh then clamps the position the engine reports.
                if (seekFrame >= 0)
                    Send("Seek", new { Frame = seekFrame });
                // Refresh forces a progress event whenever a tag is given, even if neither the
                // length nor the position changed.
                Refresh(tag);
            }
        }

        public bool ClearProject(bool audioTrack, int attachTrackCount, string halign, string valign, bool replay)
        {
            lock (_lock)
            {
                // Stop is set first: the poll timer is disposed and handlers are told before the
                // engine clears the timeline.
                SetStatus(PlayStatus.Stop, true);
                bool ok = Run("Clear", new { AudioTrack = audioTrack, AttachTrackCount = attachTrackCount, Halign = halign, Valign = valign, Replay = replay });
                Refresh(null);
                return ok;
            }
        }

        public void CreateEmptyTrack(bool onlyPrimaryTrack, int attachTrackCount, string halign, string valign)
        {
            lock (_lock)
                Run("CreateTrack", new { OnlyPrimaryTrack = onlyPrimaryTrack, AttachTrackCount = attachTrackCount, Halign = halign, Valign = valign });
        }

        public bool PrePlay(int width, int height, int position, bool autoPlay)
        {
            lock (_lock)
            {
                _viewSize = new Size(width, height);
                bool ok = Run("PrePlay", new { Width = width, Height = height, Frame = position });
                Refresh(null);
                // Play comes after Refresh, so handlers get the new length and position before the
                // Play status.
                if (ok && autoPlay)
                    Play();
                return ok;
            }
        }

        public bool PreReset()
        {
            lock (_lock)
            {
                SetStatus(PlayStatus.Stop, true);
                bool ok = Run("Reset", null);
                Refresh(null);
                return ok;
            }
        }

        public bool LoadProject(string projectFile)
        {
            lock (_lock)
            {
                SetStatus(PlayStatus.Stop, true);
                bool ok = Run("Load", new { ProjectFile = projectFile });
                Refresh(null);
                return ok;
            }
        }

        public bool SaveProject(string projectFile)
        {
            lock (_lock)
                return Run("Save", new { ProjectFile = projectFile });
        }

        public bool ResizeWin(int width, int height, bool forcRefresh)
        {
            if (width <= 0 || height <= 0)
                return false;
            lock (_lock)
            {
                // An unchanged size reports success without contacting the engine unless
                // forcRefresh is set.
                if (_viewSize == new Size(width, height) && !forcRefresh)
                    return true;
                _viewSize = new Size(width, height);
                return Run("Resize", new { Width = width, Height = height });
            }
        }

        public bool SendFullScreenBound(int width, int height)
        {
            if (width <= 0 || height <= 0)
                return false;
            // The size is only cached for SwitchFullScreen; the engine is not told.
            lock (_lock)
                _fullScreenBound = new Size(width, height);
            return true;
        }

        /// <summary>Moves to frame (kept within 0..total); the progress goes to every source but the one that asked.</summary>
        public void Seek(string source, int frame, bool forcRefresh)
        {
            lock (_lock)
            {
                // With 500 total frames, 620 becomes 500 and -3 becomes 0; an unchanged frame is
                // skipped unless forcRefresh is set.
                frame = Math.Max(0, Math.Min(frame, _totalFrame));
                if (frame == _currentFrame && !forcRefresh)
                    return;
                Send("Seek", new { Frame = frame });
                // force is true so a forced refresh to the same frame still notifies; Raise leaves
                // out the source that asked.
                Progress(source, frame, null, true);
            }
        }

        public void Play()
        {
            lock (_lock)
            {
                // Status becomes Play, and the poll timer starts, only when the engine accepts the
                // command.
                if (Run("Play", null))
                    SetStatus(PlayStatus.Play, true);
            }
        }

        public bool Pause(bool notifyStatus, Action execFinish)
        {
            lock (_lock)
            {
                // execFinish runs inside Run right after the engine answers, while _lock is held,
                // before the status changes and before Refresh.
                bool ok = Run("Pause", null, execFinish);
                // With notifyStatus false the status still changes and the timer stops, but
                // handlers are not told.
                SetStatus(PlayStatus.Stop, notifyStatus);
                Refresh(null);
                return ok;
            }
        }

        /// <summary>The user takes the slider: playback halts without a status change being shown.</summary>
        public void DragStart()
        {
            lock (_lock)
            {
                if (Status == PlayStatus.Play)
                    Pause(false, null);
            }
        }

        public bool Stop(Action execFinish)
        {
            lock (_lock)
            {
                bool ok = Run("Stop", null, execFinish);
                SetStatus(PlayStatus.Stop, true);
                Refresh(null);
                return ok;
            }
        }

        public bool UpFrame(Action execFinish) => Step(-1, execFinish);

        public bool NextFrame(Action execFinish) => Step(1, execFinish);

        private bool Step(int step, Action execFinish)
        {
            lock (_lock)
            {
                // Pausing first stops the poll timer and notifies Stop before the step is sent.
                if (Status == PlayStatus.Play)
                    Pause(true, null);
                // At frame 0 UpFrame stays at 0, and at the last frame NextFrame stays there, yet
                // the seek is still sent.
                int frame = Math.Max(0, Math.Min(_currentFrame + step, _totalFrame));
                bool ok = Run("Seek", new { Frame = frame }, execFinish);
                // With force false, a clamped frame equal to the current one raises no progress.
                Progress(null, frame, null, false);
                return ok;
            }
        }

        /// <summary>Renders into another window; a size of 0 takes the full-screen bound sent before.</summary>
        public bool SwitchFullScreen(int playHandle, int width, int height, int frame)
        {
            lock (_lock)
            {
                // Both sides must be positive: 800 by 0 also falls back to _fullScreenBound, which
                // is 0 by 0 until OpenMovie or SendFullScreenBound sets it.
                var size = width > 0 && height > 0 ? new Size(width, height) : _fullScreenBound;
                frame = Math.Max(0, Math.Min(frame, _totalFrame));
                bool ok = Run("FullScreen", new { WndHandle = playHandle, size.Width, size.Height, Frame = frame });
                Progress(null, frame, null, false);
                return ok;
            }
        }

        /// <summary>Volume 0..100, kept by the engine.</summary>
        public bool SetVolume(double volume)
        {
            // Values outside 0..100 are refused. Math.Round rounds halves to even, so 50.5 is sent
            // as 50 and 51.5 as 52.
            if (volume < 0 || volume > 100)
                return false;
            lock (_lock)
                return Run("SetVolume", new { Volume = (int)Math.Round(volume) });
        }

        /// <summary>Plays a material on its own: the engine takes it as the whole timeline.</summary>
        public void PreviewMaterial(MaterialModel material)
        {
            if (material == null)
                return;
            lock (_lock)
            {
                SetStatus(PlayStatus.Stop, true);
                // The material's own FpsLength wins; otherwise its duration is converted at the
                // current _fps.
                int length = material.FpsLength > 0 ? material.FpsLength : material.Duration.ConvertToFrame(_fps);
                // PreviewPath is preferred; FileName is used when it is null.
                Run("Material", new { Source = material.PreviewPath ?? material.FileName, Type = material._Type.ToString(), Length = length });
                Refresh(null);
                // Play re-enters _lock, which this thread already holds.
                Play();
            }
        }

        /// <summary>Writes the frame at the current position to info.FilePath, at info's size.</summary>
        public bool Screenshot(ScreenshotInfo info)
        {
            if (string.IsNullOrEmpty(info?.FilePath))
                return false;
            lock (_lock)
                return Run("Screenshot", new { OutFile = info.FilePath, info.Width, info.Height, Frame = _currentFrame });
        }

        /// <summary>Writes the picture the player shows to info.FilePath; a size of 0 takes the view size.</summary>
        public bool TakePlayerViewImage(ScreenshotInfo info)
        {
            if (string.IsNullOrEmpty(info?.FilePath))
                return false;
            lock (_lock)
            {
                var size = info.Width > 0 && info.Height > 0 ? new Size(info.Width, info.Height) : _viewSize;
                return Run("ViewImage", new { OutFile = info.FilePath, size.Width, size.Height });
            }
        }

        public void AddPreviewEvent(string source, Action<PlayStatus> playStatusChange, Action<PlayProgressInfo> playProgressChange, Action commandCompleted)
        {
            // A second registration under the same source replaces the first; null and empty
            // sources share one slot.
            lock (_handlers)
                _handlers[source ?? string.Empty] = new Handlers { Status = playStatusChange, Progress = playProgressChange, Completed = commandCompleted };
        }

        public void RemovePreviewEvent(string source)
        {
            lock (_handlers)
                _handlers.Remove(source ?? string.Empty);
        }

        public void Dispose()
        {
            lock (_lock)
            {
                // Only the poll timer and the handlers are dropped: the status stays as it was and
                // no command reaches the engine.
                _timer?.Dispose();
                _timer = null;
            }
            lock (_handlers)
                _handlers.Clear();
        }

        private string Send(string command, object content)
        {
            // Counted before the send and uncounted in finally, so the count drops back even when
            // _container.Send throws.
            Interlocked.Increment(ref _pending);
            try
            {
                var model = new CommandModel();
                // Every command asks for a result, and the reply text is returned as it is.
                model.Commands.Add(new CommandItem { Command = "Player" + command, Content = content, NeedResult = true });
                return _container.Send(_port, model, Timeout);
            }
            finally
            {
                Interlocked.Decrement(ref _pending);
            }
        }

        /// <summary>Sends an action, runs its callback and tells the handlers the command is done.</summary>
        private bool Run(string command, object content, Action execFinish = null)
        {
            // execFinish and the Completed handlers run whether the reply is true or false, but
            // not when Send throws.
            bool ok = Send(command, content).ToBoolean();
            execFinish?.Invoke();
            Raise(null, h => h.Completed?.Invoke());
            return ok;
        }

        /// <summary>
        /// Refresh and Follow read TotalFrame, Position and Playing from this reply.
        /// </summary>
        private JObject State() => JObject.Parse(Send("GetState", null));

        /// <summary>Takes the engine's length and position.</summary>
        private void Refresh(object tag)
        {
            JObject state = State();
            // The old length is compared before it is overwritten, so a new length forces a
            // progress event even at the same position.
            bool changed = _totalFrame != (int)state["TotalFrame"];
            _totalFrame = (int)state["TotalFrame"];
            Progress(null, (int)state["Position"], tag, changed || tag != null);
        }

        private void Progress(string source, int frame, object tag, bool force)
        {
            // Clamped to the current total: with 200 total frames a reported 250 is stored as 200.
            frame = Math.Max(0, Math.Min(frame, _totalFrame));
            if (frame == _currentFrame && !force)
                return;
            _currentFrame = frame;
            var info = new PlayProgressInfo { CurrentFrame = frame, TotalFrame = _totalFrame, Tag = tag };
            Raise(source, h => h.Progress?.Invoke(info));
        }

        private void SetStatus(PlayStatus status, bool notify)
        {
            // A repeated status does nothing: the timer is kept and no one is told.
            if (Status == status)
                return;
            Status = status;
            _timer?.Dispose();
            // Leaving Play disposes the timer; entering Play starts a new one that first fires
            // after PollMs.
            _timer = status == PlayStatus.Play ? new Timer(Poll, null, PollMs, PollMs) : null;
            if (notify)
                Raise(null, h => h.Status?.Invoke(status));
        }

        /// <summary>While playing: follows the engine's position and notices the end of the timeline. Events are raised outside the lock.</summary>
        private void Poll(object state)
        {
            // Skips this tick while a previous Poll is still running.
            if (Interlocked.Exchange(ref _polling, 1) == 1)
                return;
            var events = new List<Action>();
            lock (_lock)
            {
                // While this is set, every Raise, including those from SetStatus and Progress, is
                // queued instead of run under _lock.
                _deferred = events;
                try
                {
                    Follow();
                }
                catch (Exception)
                {
                    // The engine is gone: playback has ended.
                    SetStatus(PlayStatus.Stop, true);
                }
                finally
                {
                    _deferred = null;
                }
            }
            // Cleared before the queued events run, so the next tick may start while handlers are
            // still running.
            Volatile.Write(ref _polling, 0);
            // Handlers run on the timer thread outside _lock, so a handler that calls back into
            // this manager doesn't wait on the poll that raised it.
            events.ForEach(e => e());
        }

        private void Follow()
        {
            // The status may have changed between the tick and taking the lock; nothing is done
            // unless it is still Play.
            if (Status != PlayStatus.Play)
                return;
            JObject engine = State();
            _totalFrame = (int)engine["TotalFrame"];
            Progress(null, (int)engine["Position"], null, false);
            // While the engine still reports Playing, the poll ends here.
            if ((bool)engine["Playing"])
                return;
            // At the end, with _loop on and a non-empty timeline, the player seeks to 0 and plays
            // again, keeping Play and the timer. Without a loop, with an empty timeline or when
            // Play fails, the status becomes Stop and the timer is disposed from inside its own
            // callback.
            if (_loop && _totalFrame > 0)
                Send("Seek", new { Frame = 0 });
            if (!_loop || _totalFrame == 0 || !Send("Play", null).ToBoolean())
                SetStatus(PlayStatus.Stop, true);
        }

        private void Raise(string except, Action<Handlers> raise)
        {
            List<Handlers> handlers;
            lock (_handlers)
                handlers = _handlers.Where(h => h.Key != (except ?? "\0")).Select(h => h.Value).ToList();
            // Handlers are copied under their lock and invoked without it, so a handler may add or
            // remove registrations.
            if (_deferred != null)
                _deferred.Add(() => handlers.ForEach(raise));
            else
                handlers.ForEach(raise);
        }
    }
}
