using System;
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

    public class URControl : IURControl
    {
        private readonly IPCContainer _container;
        private readonly EPort _port;

        /// <summary>The simple track's stack: its commands go out on EPort.Unknown, as RestoreProjectController sends them.</summary>
        public URControl(IPCContainer container) : this(container, EPort.Unknown)
        {
        }

        public URControl(IPCContainer container, EPort port)
        {
            _container = container;
            _port = port;
        }

        public void Push(IExecuteCommand command) => throw new NotImplementedException();
        public void Undo() => throw new NotImplementedException();
        public void Redo() => throw new NotImplementedException();
        public bool CanUndo() => throw new NotImplementedException();
        public bool CanRedo() => throw new NotImplementedException();
        public void Dispose() => throw new NotImplementedException();
    }
}
