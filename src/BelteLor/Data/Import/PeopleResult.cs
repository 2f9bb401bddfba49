using System.Collections.Generic;

namespace BelteLor.Data.Import
{
	public class PeopleResult
	{
		public string Error { get; set; }
		public List<Person> People { get; set; }
	}
}
