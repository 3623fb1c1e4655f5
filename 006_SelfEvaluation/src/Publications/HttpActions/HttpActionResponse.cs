/*
 * A generic response wrapper that pairs a status string and a message with a typed data payload.
 */
namespace SelfEvaluation.HttpActions
{
    public class HttpActionResponse<ResponseDataType>
    {
        public string Status { get; set; }
        public string Message { get; set; }
        public ResponseDataType Data { get; set; }
    }    
}
