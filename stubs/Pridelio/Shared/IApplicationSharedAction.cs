// Stand-in for the vendor's activation tool, which cannot be had: the callbacks that the tool
// makes on the application that hosts it.
namespace Pridelio.Shared
{
	public interface IApplicationSharedAction
	{
		string[] GetSWIDs();
		void LicenseValidationResult(ValidationResult result);
	}
}
