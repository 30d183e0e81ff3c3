using System.Collections.Generic;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;

namespace SelneTro.Bll.UndoRedo
{
    public interface IURControl
    {
        void Push(IExecuteCommand command);
        void Undo();
        void Redo();
        bool CanUndo();
        bool CanRedo();
        void Dispose();
    }

    /// <summary>
    /// The undo/redo history. Each step runs a command: Execute (or UnExecute) changes the project and gives the
    /// engine's commands, which are sent on the port; AfterCPPCmd gets the engine's answer, then AfterExecuteCmd runs.
    /// </summary>
    public class URControl : IURControl
    {
        private const int Timeout = 60000;
        private readonly IPCContainer _container;
        private readonly EPort _port;
        private readonly Stack<IExecuteCommand> _undo = new Stack<IExecuteCommand>();
        private readonly Stack<IExecuteCommand> _redo = new Stack<IExecuteCommand>();

        /// <summary>The simple track's stack: its commands go out on EPort.Unknown, as RestoreProjectController sends them.</summary>
        public URControl(IPCContainer container) : this(container, EPort.Unknown)
        {
        }

        public URControl(IPCContainer container, EPort port)
        {
            _container = container;
            _port = port;
        }

        /// <summary>Runs the command and records it; what was undone can then no longer be redone. A null command (a clip that is gone) is nothing to run.</summary>
        public void Push(IExecuteCommand command)
        {
            if (command == null)
                return;
            lock (_undo)
            {
                Run(command, command.Execute());
                _undo.Push(command);
                Clear(_redo);
            }
        }

        public void Undo()
        {
            lock (_undo)
            {
                if (_undo.Count == 0)
                    return;
                IExecuteCommand command = _undo.Pop();
                Run(command, command.UnExecute());
                _redo.Push(command);
            }
        }

        public void Redo()
        {
            lock (_undo)
            {
                if (_redo.Count == 0)
                    return;
                IExecuteCommand command = _redo.Pop();
                Run(command, command.Execute());
                _undo.Push(command);
            }
        }

        public bool CanUndo()
        {
            lock (_undo)
                return _undo.Count > 0;
        }

        public bool CanRedo()
        {
            lock (_undo)
                return _redo.Count > 0;
        }

        /// <summary>Drops the whole history.</summary>
        public void Dispose()
        {
            lock (_undo)
            {
                Clear(_undo);
                Clear(_redo);
            }
        }

        private void Run(IExecuteCommand command, CommandModel engineCommand)
        {
            command.AfterCPPCmd(_container.Send(_port, engineCommand ?? new CommandModel(), Timeout));
            command.AfterExecuteCmd();
        }

        private static void Clear(Stack<IExecuteCommand> commands)
        {
            while (commands.Count > 0)
                commands.Pop().Dispose();
        }
    }
}
