namespace Pronounce {
	/// <summary>
	/// An enum whose members are the IDs of all
	/// nationalized pronouncements issued by
	/// the library in the course of notifying
	/// the client process about events.
	/// </summary>
	internal enum TextId {
		/// <summary>
		/// Members are kept in this order; if any code converts a TextId to or from an int,
		/// inserting or reordering members changes those values.
		/// </summary>
		titleLicenses,
		product,
		size,
		status,
		id,
		registration,
		btnActivateNew,
		btnRestoreLicenses,
		btnCancelActivation,
		btnRemoveLicenses,
		btnRegister,
		linkGetHelp,
		linkVisitAccount,
		linkGetAccount,
		tipRefreshList,
		tipActivateNew,
		tipRestoreLicenses,
		tipCancelActivation,
		tipRemoveLicenses,
		tipRegister,
		tipLinkGetHelp,
		tipLinkGetAccount,
		tipLinkVisitAccount,
		titleElevatedPermissions,
		expires,
		expired,
		perpetual,
		pleaseregister,
		statReady,
		statStart,
		statActivateNew,
		statRestoring,
		statRegistering,
		statCancel,
		statRefresh,
		msgLaunchFailed,
		msgTitleError,
		statHintSelectLicense,
		msgAboutToRemove,
		msgWantToContinue,
		msgTitleWarning,
		statRemove,
		/// <summary>
		/// Same name as the resource key ATErrNoErrorMessage in Resources.
		/// </summary>
		ATErrNoErrorMessage
	}
}
