/*
 * Input for routed handlers: Path selects the controller and method, and Data carries
 * handler-specific input.
 */
using System.Threading;

namespace SelneTro.Bridge
{
    public class RequestEntity
    {
        /// <summary>
        /// 应该定义为Controller.Path 的格式
        /// </summary>
        public string Path { get; set; }
        public object Data { get; set; }
        public bool IsSaveAs { get; set; }
        public CancellationToken Token { get; set; }
    }
}
