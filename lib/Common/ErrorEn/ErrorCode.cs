/*
 * A two-value outcome code: Failed is 0 and Succeed is 1.
 */
namespace SelneTro.Common.ErrorEn
{
    public enum ErrorCode
    {
        Failed = 0,
        Succeed = 1
    }
}
