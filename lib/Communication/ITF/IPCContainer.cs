using System;

namespace SelneTro.Communication.ITF
{
    /// <summary>Starts the engine program for a port and exchanges commands with it.</summary>
    public interface IPCContainer
    {
        void Start(EPort port);
        void Stop(EPort port);
        void StopAll();
        bool ExistServer(EPort port);
        void LoadHardwareInfo();
        CommandModel BuildCommand(MovieCommand command, object content, bool needResult);
        string Send(EPort port, CommandModel command, int timeout);
        void SendAsync(EPort port, CommandModel command, Action<string> callback);
    }
}
