/*
 * Plain holder for a JSON reply with Status, To, Html, Data and Message values.
 */
namespace SelfEvaluation.Helpers;

public class JsonResponse
{
    public string Status { get; set; }
    public string To { get; set; }
    public string Html { get; set; }
    public object Data { get; set; }
    public string Message { get; set; }
}
