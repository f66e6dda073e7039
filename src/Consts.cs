/*
 * Collects the fixed values the licensing code shares: the license file name and the grace period
 * that Manager uses to locate and age the local license, plus the message texts it places into a
 * LicenseResult, grouped by the operation that reports them.
 */
namespace Belrezo.Licensing
{
	public class Consts
	{
		public class Manager
		{
			public const string ActivateUrl = "https://licensing.example/v2/";
			public const string DeactivateUrl = "https://licensing.example/v2/deactivate";

			public const string UserAgent = "Belrezo/LicenseManager";
			public const int Timeout = 120000;

			public const string Title = "Quaberia Software Licensing";
		}

		public class Encryption
		{
			public const string PassPhase = "PASSPHRASE_PLACEHOLDER";
		}

		public class License
		{
			/// <summary>
			/// Manager.LicenseFile joins this name onto Application.CommonAppDataPath, so the
			/// license sits in the common application data folder shared by all users.
			/// </summary>
			public const string File = "license.bin";

			/// <summary>
			/// This is the number of whole days allowed since the last successful update when the
			/// server can't be reached. CheckLocalLicenseLastUpdated compares TimeSpan.Days, which
			/// truncates, so 3 days 23 hours still passes and 4 days fails.
			/// </summary>
			public const int GraceDays = 3;
		}

		public class Validation
		{
			public const string NotActive = "License is not active.";
			public const string NotActivated = "License not activated, or already activated on another machine.";
			public const string NoSerial = "Serial number not specified, or not found on the license server.";
			public const string Deactived = "License has been deactivated.";
			public const string Expired = "License has expired.";
			public const string OutOfDate = "License file out of date.";
			public const string Validated = "License validated.";
			public const string GracePeriod = "Grace period has expired, license needs to be renewed.";
		}

		public class Activation
		{
			public const string Updated = "License updated.";
			public const string Successful = "Activation successful.";
			public const string Failed = "Activation failed.";
			public const string Unable = "Unable to activate.";
			public const string Cancelled = "Activation cancelled.";
			public const string Deactivated = "License deactivated";
			public const string NonUiMode = "Application not running in UI mode.";
			/// <summary>
			/// Reported as success when the stored license was updated today and its version
			/// matches the entry assembly's version; the server call is then skipped unless a
			/// refresh is forced.
			/// </summary>
			public const string AlreadyChecked = "License file already checked.";
		}

		public class Deactivation
		{
			public const string Successful = "Deactivation successful.";
			public const string Failed = "Deactivation failed.";
		}

		public class Component
		{
			public const string Valid = "Compoment is valid";
			public const string NotValid = "Component is not valid";
			public const string ValidTrial = "Trial License: component is valid";
			public const string ValidNFR = "Not For Resale License: component is valid";
		}
	}
}
