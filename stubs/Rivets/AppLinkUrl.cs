// Stand-in for the Rivets App Links library: the target URL of an App Link.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;

namespace Rivets
{
	public class AppLinkUrl
	{
		public AppLinkUrl(string url)
		{
			var uri = new Uri(url);
			var data = HttpUtility.ParseQueryString(uri.Query)["al_applink_data"];
			TargetUrl = data == null ? uri : new Uri((string)new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(data)["target_url"]);
		}

		public Uri TargetUrl { get; private set; }
	}
}
