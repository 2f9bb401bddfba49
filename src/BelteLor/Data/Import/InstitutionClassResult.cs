using System.Collections.Generic;

namespace BelteLor.Data.Import
{
	public class InstitutionClassResult
	{
		public string Error { get; set; }
		public List<Class> Classes { get; set; }
		public List<Institution> Institutions { get; set; }
	}
}
