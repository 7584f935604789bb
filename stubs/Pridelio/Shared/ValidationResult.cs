// Stand-in for the vendor's activation tool, which cannot be had: what a process ends with.
using System.Collections.Generic;

namespace Pridelio.Shared
{
	public class ValidationResult
	{
		public bool Result;
		public LicenseProcessType ProcessType;
		/// <summary>The paths of the licence files found valid.</summary>
		public List<string> Licenses = new List<string>();
		public int ErrorCode;
		public int ErrorSubCode;
	}
}
