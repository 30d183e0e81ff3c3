using SelneTro.Communication;

namespace SelneTro.DependencyInjection
{
    /// <summary>A command the undo/redo stack runs; Execute and UnExecute give what goes to the engine.</summary>
    public interface IExecuteCommand
    {
        bool IsBatchUpdate { get; set; }
        CommandModel Execute();
        CommandModel UnExecute();
        void AfterExecuteCmd();
        void AfterCPPCmd(string msg);
        void BeginTransaction();
        void EndTransaction();
        void Dispose();
    }

    /// <summary>The engine's answer to MovieCommand.GetOpenGLInfo.</summary>
    public class CheckOpenGlInfoResp
    {
        public string Version { get; set; }
        public bool IsSupport { get; set; }
    }
}
