using System;
using System.Collections.Generic;

/// <summary>
/// The parts of an app URL scheme link such as "scheme://playgame?u=1&amp;f=1": the host
/// ("playgame") and the query parameters.
/// </summary>
public class UriParam
{
	Dictionary<string, string> queryParams = new Dictionary<string, string>();

	public string Host { get; private set; }

	public UriParam(string url)
	{
		int queryStart = url.IndexOf('?');
		string path = queryStart < 0 ? url : url.Substring(0, queryStart);
		int schemeEnd = path.IndexOf("://");
		if(schemeEnd >= 0)
			path = path.Substring(schemeEnd + 3);
		Host = path.Trim('/').Split('/')[0];

		if(queryStart < 0)
			return;
		string[] pairs = url.Substring(queryStart + 1).Split('&');
		for(int i = 0; i < pairs.Length; ++i)
		{
			int eq = pairs[i].IndexOf('=');
			if(eq <= 0)
				continue;
			queryParams[Uri.UnescapeDataString(pairs[i].Substring(0, eq))] = Uri.UnescapeDataString(pairs[i].Substring(eq + 1));
		}
	}

	/// <summary>
	/// The value of a query parameter, or null when the link has none of that name.
	/// </summary>
	public string GetQueryParam(string name)
	{
		string value;
		return queryParams.TryGetValue(name, out value) ? value : null;
	}
}
