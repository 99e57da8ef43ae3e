namespace Perception.Hasp
{
	/// <summary>
	///	Strongly-typed & parameterized string resources.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class SecurityKeyHelperResources
	{
		private static global::System.Resources.ResourceManager	_resourceMan;
		private static global::System.Globalization.CultureInfo	_resourceCulture;
		/// <summary>
		///	Initializes a new instance of the SecurityKeyHelperResources class.
		/// </summary>
		/// <remarks>
		///		The default constructor is intentionally privatized to restrict access to the static resource manager.
		/// </remarks>
		internal SecurityKeyHelperResources()
		{
		}

		/// <summary>
		///	Representation of the cached resource manager instance for this class.
		/// </summary>
		/// <returns>
		///	The cached resource manager instance.
		/// </returns>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(_resourceMan, null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Perception.Hasp.SecurityKeyHelperResources",
						typeof(SecurityKeyHelperResources).Assembly);
					_resourceMan = temp;
				}
				return _resourceMan;
			}
		}

		/// <summary>
		///	Overrides the current threads <see cref="global::System.Threading.Thread.CurrentUICulture"/> property for all
		///	resource lookups using this strongly typed resource class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return	_resourceCulture;
			}
			set
			{
				_resourceCulture =	value;
			}
		}
		/// <summary>
		///	Looks up a localized string similar to Perception Key File (*.pkf)|*.pkf.
		/// </summary>
		internal static string IDS_IMPORTLICENSE_FILTER
		{
			get
			{
				return ResourceManager.GetString("IDS_IMPORTLICENSE_FILTER", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to Import License File.
		/// </summary>
		internal static string IDS_IMPORTLICENSE_TITLE
		{
			get
			{
				return ResourceManager.GetString("IDS_IMPORTLICENSE_TITLE", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to An unknown error occured while accessing the security key..
		/// </summary>
		internal static string IDS_KEYERROR_EXPIRED
		{
			get
			{
				return ResourceManager.GetString("IDS_KEYERROR_EXPIRED", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to An unknown error occured while accessing the security key..
		/// </summary>
		internal static string IDS_KEYERROR_STATUS
		{
			get
			{
				return ResourceManager.GetString("IDS_KEYERROR_STATUS", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to There is a problem with your Perception license. Please contact your system administrator for further information..
		/// </summary>
		internal static string IDS_KEYSTATUS_CORRUPTED
		{
			get
			{
				return ResourceManager.GetString("IDS_KEYSTATUS_CORRUPTED", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to The license belongs to a different PC..
		/// </summary>
		internal static string IDS_KEYSTATUS_INVALIDSYSTEM
		{
			get
			{
				return ResourceManager.GetString("IDS_KEYSTATUS_INVALIDSYSTEM", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to There is currently no license installed on this Perception Station..
		/// </summary>
		internal static string IDS_KEYSTATUS_NOLICENSE
		{
			get
			{
				return ResourceManager.GetString("IDS_KEYSTATUS_NOLICENSE", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to A client station was attempting to start, but the number of client stations already registered is already equal to that specified by the current license..
		/// </summary>
		internal static string IDS_KEYSTATUS_STATIONCOUNTEXCEEDED
		{
			get
			{
				return ResourceManager.GetString("IDS_KEYSTATUS_STATIONCOUNTEXCEEDED", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to The license has been successfully installed..
		/// </summary>
		internal static string IDS_KEYSTATUS_SUCCESFUL
		{
			get
			{
				return ResourceManager.GetString("IDS_KEYSTATUS_SUCCESFUL", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to A Perception beta version is expiring in four days, you must stop using Perception Software before the following date: {0}.
		/// </summary>
		internal static string IDS_MSG_BETA_EXPIRATION
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_BETA_EXPIRATION", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to Perception beta license has been expired. You can cancel the software starting process or use the software to view / analyse the data which has been recorded in the software. All other functionality will be disabled..
		/// </summary>
		internal static string IDS_MSG_BETA_EXPIRATION_POPUP
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_BETA_EXPIRATION_POPUP", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to Your Perception software is running under a private beta license that is set to expire on {0}, you must restart your Perception software and download a new release version of the software.
		/// </summary>
		internal static string IDS_MSG_BETA_EXPIRED
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_BETA_EXPIRED", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to You need a private beta license to use the Perception beta software. For more information, please contact your Perception representative..
		/// </summary>
		internal static string IDS_MSG_BETA_REQUIRED
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_BETA_REQUIRED", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to An error occured while importing the Perception license..
		/// </summary>
		internal static string IDS_MSG_IMPORTLICENSEFAILED_MESSAGE
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_IMPORTLICENSEFAILED_MESSAGE", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to Do you want to retry accessing the security key file?.
		/// </summary>
		internal static string IDS_MSG_IMPORTLICENSEFAILED_RETRY
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_IMPORTLICENSEFAILED_RETRY", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to An unknown error occured while importing the Perception license..
		/// </summary>
		internal static string IDS_MSG_IMPORTLICENSEFAILED_UNKNOWN
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_IMPORTLICENSEFAILED_UNKNOWN", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to You have received a license for a transport key instead of a Perception Security Key. Please send the correct key information file (KIF) to your Perception Representative..
		/// </summary>
		internal static string IDS_MSG_NOT_PCBASED_LICENSE
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_NOT_PCBASED_LICENSE", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to Your Perception software is running under a private license that is now expired, you must obtain a new private key..
		/// </summary>
		internal static string IDS_MSG_PRIVATE_EXPIRED
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_PRIVATE_EXPIRED", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to A Perception release candidate version is expiring in four days, you must stop using Perception Software before the following date: {0}.
		/// </summary>
		internal static string IDS_MSG_RC_EXPIRATION
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_RC_EXPIRATION", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to Perception release candidate version has been expired. You can cancel the software starting process or use the software to view / analyse the data which has been recorded in the software. All other functionality will be disabled..
		/// </summary>
		internal static string IDS_MSG_RC_EXPIRATION_POPUP
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_RC_EXPIRATION_POPUP", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to You can insert a stand by key in this station by inserting one into the USB port.&lt;BR&gt;A notice of license violation will be generated on this station if the key is not replaced in ten days..
		/// </summary>
		internal static string IDS_MSG_UPDATEKEY
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_UPDATEKEY", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to You are running Perception Software in demo mode.&lt;BR&gt;Insert a Perception security key into the USB port to enter Perception Software..
		/// </summary>
		internal static string IDS_MSG_UPDATEKEY_DEMO
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_UPDATEKEY_DEMO", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to An error occured while importing the Perception security key..
		/// </summary>
		internal static string IDS_MSG_UPDATEKEYFAILED_MESSAGE
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_UPDATEKEYFAILED_MESSAGE", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to Do you want to retry accessing the security key?.
		/// </summary>
		internal static string IDS_MSG_UPDATEKEYFAILED_RETRY
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_UPDATEKEYFAILED_RETRY", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to An unknown error occured while extracting the Perception security key..
		/// </summary>
		internal static string IDS_MSG_UPDATEKEYFAILED_UNKNOWN
		{
			get
			{
				return ResourceManager.GetString("IDS_MSG_UPDATEKEYFAILED_UNKNOWN", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to Unkown.
		/// </summary>
		internal static string IDS_STATUS_ERROR_UNKOWN
		{
			get
			{
				return ResourceManager.GetString("IDS_STATUS_ERROR_UNKOWN", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to Unspecified.
		/// </summary>
		internal static string IDS_UNSPECIFIED
		{
			get
			{
				return ResourceManager.GetString("IDS_UNSPECIFIED", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to Perception Package File (*.ppk)|*.ppk.
		/// </summary>
		internal static string IDS_UPDATEKEY_FILTER
		{
			get
			{
				return ResourceManager.GetString("IDS_UPDATEKEY_FILTER", _resourceCulture);
			}
		}


		/// <summary>
		///	Looks up a localized string similar to Update Perception Key.
		/// </summary>
		internal static string IDS_UPDATEKEY_TITLE
		{
			get
			{
				return ResourceManager.GetString("IDS_UPDATEKEY_TITLE", _resourceCulture);
			}
		}
	}
}
