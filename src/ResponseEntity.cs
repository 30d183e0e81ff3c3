/*
 * Handler result: Code 1 is success, and Entry uses 404 for unknown routes and 500 for exceptions.
 */
namespace SelneTro.Bridge
{
    public class ResponseEntity
    {
        /// <summary>
        /// 返回code。1表示正常
        /// </summary>
        public int Code { get; set; }
        public string Msg { get; set; }
        public object Data { get; set; }

        public bool IsSuccess()
        {
            return Code == 1;
        }
    }
}
