namespace SelvaVia
{
    /// <summary>
    /// Status of a GET answer; a key of HttpService.error_code_dict shows that message.
    /// </summary>
    public interface FBHttpIF
    {
        int Status { get; set; }
    }

    /// <summary>
    /// Envelope of the GET answers: Status and the answer's Data.
    /// </summary>
    public class FBHttp<T> : FBHttpIF
    {
        public int Status { get; set; }
        public T Data { get; set; }
    }
}
