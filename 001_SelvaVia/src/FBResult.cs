/*
 * Holds a text message together with a flag telling whether the operation succeeded.
 */
namespace SelvaVia
{
    public class FBResult
    {
        public string Message { get; set; }
        public bool IsSuccess;
    }
}
