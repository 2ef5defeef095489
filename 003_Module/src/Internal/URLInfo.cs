/*
 * Holds debug and release URLs and an integer-keyed map of extra strings, created empty.
 */
using System.Collections.Generic;
using ValnoRex;
namespace Internal
{
	public class URLInfo
	{
		public string DebugURL { get; set; }

		public string ReleaseURL { get; set; }

		public Dictionary<int, string> Extras;

		public URLInfo()
		{
			Extras = new Dictionary<int, string>();
		}
	}
}
