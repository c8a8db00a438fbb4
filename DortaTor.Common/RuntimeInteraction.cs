using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace DortaTor.Common {
	/// <summary>
	/// Provides interaction with the installed .NET Framework runtimes.
	/// </summary>
	public static class RuntimeInteraction {
		#region FIELDS

		/// <summary>
		/// Key prefix.
		/// </summary>
		private const string _KEY_PREFIX = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";

		/// <summary>
		/// Version key.
		/// </summary>
		private const string _KEY_VERSION = "Version";

		/// <summary>
		/// Service pack key.
		/// </summary>
		private const string _KEY_SP = "SP";

		#endregion // FIELDS

		#region METHODS

		/// <summary>
		/// Finds the current versions of the installed runtime.
		/// </summary>
		/// <returns>An array of values representing the Versions. An empty array is returned if the runtimes are not found.</returns>
		public static Version[] GetRuntimeVersions() {
			// Entries appear in registry subkey order, not sorted.
			List<Version> versions = new List<Version>();

			//Generate key for base path; without it no runtime is found
			using RegistryKey rkPrefix = Registry.LocalMachine.OpenSubKey(_KEY_PREFIX);
			if (rkPrefix == null) {
				return versions.ToArray();
			}

			//Iterate through version subkeys
			foreach (String sSubKey in rkPrefix.GetSubKeyNames()) {
				//Check special version
				if (sSubKey[1] == '1') {
					//Add version of subkey name
					versions.Add(new Version(sSubKey.TrimStart('v')));
				}
				else {
					//Generate a key for current version subkey
					using RegistryKey rkVer = rkPrefix.OpenSubKey(sSubKey);

					//Check version of key value; a key without one is no version key
					Version ver;
					if (Version.TryParse(rkVer.GetValue(_KEY_VERSION) as String, out ver)) {
						versions.Add(ver);
					}
				}
			}

			return versions.ToArray();
		}

		/// <summary>
		/// Checks if a specific runtime version is available.
		/// </summary>
		/// <param name="major">Major version number.</param>
		/// <param name="minor">Minor version number.</param>
		/// <returns>True if the version of the runtime is available; otherwise, false.</returns>
		/// <seealso cref="CheckForRuntime(Int32, Int32, Int32)"/>
		public static Boolean CheckForRuntime(Int32 major, Int32 minor) {
			return CheckForRuntime(major, minor, 0);
		}

		/// <summary>
		/// Checks if a specific runtime version is available.
		/// </summary>
		/// <param name="major">Major version number.</param>
		/// <param name="minor">Minor version number.</param>
		/// <param name="servicePack">Service pack version number.</param>
		/// <returns>True if the version of the runtime is available; otherwise, false.</returns>
		public static Boolean CheckForRuntime(Int32 major, Int32 minor, Int32 servicePack) {
			// The service pack is checked separately from the version. A value of 0 or less means
			// any service pack is accepted.
			return _ContainsVersion(new Version(major, minor), servicePack);
		}

		#endregion // METHODS

		#region HELPERS

		/// <summary>
		/// Indicates if a specific runtime version is available.
		/// </summary>
		/// <param name="version">Version to check.</param>
		/// <param name="servicePack">Service pack version.</param>
		/// <returns>True if the versions is available; otherwise, false.</returns>
		private static bool _ContainsVersion(Version version, Int32 servicePack) {
			//Generate key for base path; without it no runtime is found
			using RegistryKey rkPrefix = Registry.LocalMachine.OpenSubKey(_KEY_PREFIX);
			if (rkPrefix == null) {
				return false;
			}

			//Iterate through version subkeys
			foreach (String sSubKey in rkPrefix.GetSubKeyNames()) {
				//Get version from subkey name; a name such as "v4" or "CDF" is no major.minor version
				Version ver;
				if (!Version.TryParse(sSubKey.TrimStart('v'), out ver)) {
					continue;
				}

				//Check version first
				if (ver.Major != version.Major || ver.Minor != version.Minor) {
					//ERROR: Version does not match; continue;
					continue;
				}

				//Generate a key for current version subkey
				using RegistryKey rkVer = rkPrefix.OpenSubKey(sSubKey);

				//Check special version
				if (sSubKey[1] == '1') {
					//Check version of subkey name
					if (ver.CompareTo(version) >= 0) {
						//Check service pack
						return _CheckServicePack(rkVer, servicePack);
					}
				}
				else {
					//Check version of key value; a key without one is passed over
					Version verMajMin;
					if (!Version.TryParse(rkVer.GetValue(_KEY_VERSION) as String, out verMajMin)) {
						continue;
					}
					// The first matching subkey decides the result. Later subkeys are not
					// examined, even when the service pack check fails.
					if (verMajMin.CompareTo(version) >= 0) {
						//Check service pack
						return _CheckServicePack(rkVer, servicePack);
					}
				}
			}

			//NOT FOUND: Check all subkeys or version is not available
			return false;
		}

		/// <summary>
		/// Checks that the version of the key meets the indicated service pack version.
		/// </summary>
		/// <param name="keyVersion">Service pack version key.</param>
		/// <param name="servicePack">Required service pack version.</param>
		/// <returns>True if the service pack matches.</returns>
		private static bool _CheckServicePack(RegistryKey keyVersion, Int32 servicePack) {
			// Check indicated
			if (servicePack > 0) {
				// Check service pack
				// A key with no service pack value has none
				return (keyVersion.GetValue(_KEY_SP) as Int32?) >= servicePack;
			}
			else {
				// A requested service pack of 0 or less is always met.
				return true;
			}
		}

		#endregion // HELPERS
	}
}
