/// <summary>
/// Sorts the error code: 1 to 599 is an HTTP status error, 600 and up or negative is an API error,
/// and zero is neither.
/// </summary>
public class ApiHttpResult : FGHttpResult
{
	public ApiHttpResult(byte[] bytes = null, string error_msg = null, int error_code = 0) : base(bytes, error_msg, error_code)
	{
	}

	public Newtonsoft.Json.Linq.JObject json { get; set; }

	public bool isHttpStatusError
	{
		get { return 0 < err_code && err_code < 600; }
	}

	public bool isApiError
	{
		get {  return 600 <= err_code || err_code < 0; }
	}
}
