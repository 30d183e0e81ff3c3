/*
 * A two-value outcome code: fail is 0 and success is 1.
 */
namespace SelneTro.Clog
{
    public enum ResponseCode
    {
        fail = 0,
        success = 1
    }
}
