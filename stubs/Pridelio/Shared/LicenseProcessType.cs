// Stand-in for the vendor's activation tool, which cannot be had: the process that a result
// reports on.
namespace Pridelio.Shared
{
	public enum LicenseProcessType
	{
		Validation,
		GenericValidation,
		Activation,
		AccountRetrieval,
		UpdateLicenses,
		Cancellation,
		Uninstallation
	}
}
