using System.Text;

/// <summary>
/// The outcome of one HTTP request: the response body as text, and an error code and message
/// (code 0 means the request succeeded).
/// </summary>
public class FGHttpResult
{
	public int err_code;

	public FGHttpResult(byte[] bytes, string error_msg, int error_code)
	{
		if(bytes != null)
			text = Encoding.UTF8.GetString(bytes);
		errorMsg = error_msg;
		err_code = error_code;
	}

	public int errorCode
	{
		get { return err_code; }
		set { err_code = value; }
	}

	public string errorMsg { get; set; }

	public string text { get; set; }

	public bool isError
	{
		get { return err_code != 0; }
	}

	public bool isSuccess
	{
		get { return err_code == 0; }
	}
}
