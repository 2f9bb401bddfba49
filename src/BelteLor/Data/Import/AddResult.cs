using System.Collections.Generic;

namespace BelteLor.Data.Import
{
	public class AddResult
	{
		public string Error { get; set; }
		public List<Add> Added { get; set; }
	}
}
