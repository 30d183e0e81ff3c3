/*
 * Implements IFileOpration, storing the logger and IPC container handed to its constructor in
 * read-only fields.
 */
using System;
using System.Collections.Generic;
using SelneTro.Communication.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;

namespace SelneTro.Communication.Impl
{
    public class FileOprationImpl : IFileOpration
    {
        private readonly ILog _logger;
        private readonly IPCContainer _container;

        /// <summary>
        /// Both references are stored as given; nothing is checked or copied.
        /// </summary>
        public FileOprationImpl(ILog logger, IPCContainer container)
        {
            _logger = logger;
            _container = container;
        }

        public List<string> GetFilesByCommDialog(string filter, bool multiselect) => throw new NotImplementedException();
    }
}
