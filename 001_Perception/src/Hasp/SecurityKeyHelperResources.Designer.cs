namespace Perception.Hasp {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class SecurityKeyHelperResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal SecurityKeyHelperResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Perception.Hasp.SecurityKeyHelperResources", typeof(SecurityKeyHelperResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HASP Update key|*.v2c.
        /// </summary>
        internal static string IDS_IMPORTLICENSE_FILTER {
            get {
                return ResourceManager.GetString("IDS_IMPORTLICENSE_FILTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .
        /// </summary>
        internal static string IDS_IMPORTLICENSE_TITLE {
            get {
                return ResourceManager.GetString("IDS_IMPORTLICENSE_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License expired.
        /// </summary>
        internal static string IDS_KEYERROR_EXPIRED {
            get {
                return ResourceManager.GetString("IDS_KEYERROR_EXPIRED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License verification failed.
        /// </summary>
        internal static string IDS_KEYERROR_STATUS {
            get {
                return ResourceManager.GetString("IDS_KEYERROR_STATUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License has been modified.
        /// </summary>
        internal static string IDS_KEYSTATUS_CORRUPTED {
            get {
                return ResourceManager.GetString("IDS_KEYSTATUS_CORRUPTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License is not valid on this PC.
        /// </summary>
        internal static string IDS_KEYSTATUS_INVALIDSYSTEM {
            get {
                return ResourceManager.GetString("IDS_KEYSTATUS_INVALIDSYSTEM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No license.
        /// </summary>
        internal static string IDS_KEYSTATUS_NOLICENSE {
            get {
                return ResourceManager.GetString("IDS_KEYSTATUS_NOLICENSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The number of client stations exceeded the number indicated by the license.
        /// </summary>
        internal static string IDS_KEYSTATUS_STATIONCOUNTEXCEEDED {
            get {
                return ResourceManager.GetString("IDS_KEYSTATUS_STATIONCOUNTEXCEEDED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Successful.
        /// </summary>
        internal static string IDS_KEYSTATUS_SUCCESFUL {
            get {
                return ResourceManager.GetString("IDS_KEYSTATUS_SUCCESFUL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This version of Perception Test Workbench has expired but you are running a maintenance release version.
        /// </summary>
        internal static string IDS_MSG_BETA_EXPIRATION {
            get {
                return ResourceManager.GetString("IDS_MSG_BETA_EXPIRATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This version of Perception Test Workbench has expired but you are running a Maintenance Release version.
        ///
        ///****** Maintenance Release: TestWB is running with a fixed number of users. It is not possible to login using a different number of users. ******.
        /// </summary>
        internal static string IDS_MSG_BETA_EXPIRATION_POPUP {
            get {
                return ResourceManager.GetString("IDS_MSG_BETA_EXPIRATION_POPUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This version of Perception Test Workbench has expired.
        /// </summary>
        internal static string IDS_MSG_BETA_EXPIRED {
            get {
                return ResourceManager.GetString("IDS_MSG_BETA_EXPIRED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This version of Perception Test Workbench has expired.
        ///This version requires a new license.
        ///
        ///Press OK to select a license file.
        /// </summary>
        internal static string IDS_MSG_BETA_REQUIRED {
            get {
                return ResourceManager.GetString("IDS_MSG_BETA_REQUIRED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import failed with the following error.
        ///
        ///{0}.
        /// </summary>
        internal static string IDS_MSG_IMPORTLICENSEFAILED_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_MSG_IMPORTLICENSEFAILED_MESSAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 
        ///Click &apos;Yes&apos; to try again.
        ///Click &apos;No&apos; to open the license manager.
        ///Click &apos;Cancel&apos; to continue execution and run in as a demo key..
        /// </summary>
        internal static string IDS_MSG_IMPORTLICENSEFAILED_RETRY {
            get {
                return ResourceManager.GetString("IDS_MSG_IMPORTLICENSEFAILED_RETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 
        ///Click &apos;OK&apos; to continue execution and run in as a demo key..
        /// </summary>
        internal static string IDS_MSG_IMPORTLICENSEFAILED_UNKNOWN {
            get {
                return ResourceManager.GetString("IDS_MSG_IMPORTLICENSEFAILED_UNKNOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This version of Perception Test Workbench requires a new NON PC based license (Ethernet License).
        /// </summary>
        internal static string IDS_MSG_NOT_PCBASED_LICENSE {
            get {
                return ResourceManager.GetString("IDS_MSG_NOT_PCBASED_LICENSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This version of Perception Test Workbench has expired.
        /// </summary>
        internal static string IDS_MSG_PRIVATE_EXPIRED {
            get {
                return ResourceManager.GetString("IDS_MSG_PRIVATE_EXPIRED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This version of Perception Test Workbench has expired.
        ///You have requested a Maintenance Release version, please enter a valid Maintenance Release Key.
        ///
        ///Press OK to select the license file.
        /// </summary>
        internal static string IDS_MSG_RC_EXPIRATION {
            get {
                return ResourceManager.GetString("IDS_MSG_RC_EXPIRATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This version of Perception Test Workbench has expired.
        ///You have requested a Maintenance Release version, please enter a valid Maintenance Release Key.
        ///
        ///Press OK to select a license file.
        ///
        ///****** Maintenance Release &quot;LITE&quot;! TestWB will run with a fixed number of users. It is not possible to login using a different number of users. ******.
        /// </summary>
        internal static string IDS_MSG_RC_EXPIRATION_POPUP {
            get {
                return ResourceManager.GetString("IDS_MSG_RC_EXPIRATION_POPUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This version of Perception Test Workbench is missing a valid license.
        ///
        ///Press OK to select a license file..
        /// </summary>
        internal static string IDS_MSG_UPDATEKEY {
            get {
                return ResourceManager.GetString("IDS_MSG_UPDATEKEY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This version of Perception Test Workbench is missing a valid license.
        ///Press OK to select a license file.
        ///Press cancel to run in Demo mode..
        /// </summary>
        internal static string IDS_MSG_UPDATEKEY_DEMO {
            get {
                return ResourceManager.GetString("IDS_MSG_UPDATEKEY_DEMO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  License update failed with the following error.
        ///{0}.
        /// </summary>
        internal static string IDS_MSG_UPDATEKEYFAILED_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_MSG_UPDATEKEYFAILED_MESSAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click &apos;Yes&apos; to try again.
        ///Click &apos;No&apos; to open the license manager.
        ///Click &apos;Cancel&apos; to continue execution and run in as a demo key..
        /// </summary>
        internal static string IDS_MSG_UPDATEKEYFAILED_RETRY {
            get {
                return ResourceManager.GetString("IDS_MSG_UPDATEKEYFAILED_RETRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 
        ///Click &apos;OK&apos; to continue execution and run in as a demo key..
        /// </summary>
        internal static string IDS_MSG_UPDATEKEYFAILED_UNKNOWN {
            get {
                return ResourceManager.GetString("IDS_MSG_UPDATEKEYFAILED_UNKNOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error verifying license.
        /// </summary>
        internal static string IDS_STATUS_ERROR_UNKOWN {
            get {
                return ResourceManager.GetString("IDS_STATUS_ERROR_UNKOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not Specified.
        /// </summary>
        internal static string IDS_UNSPECIFIED {
            get {
                return ResourceManager.GetString("IDS_UNSPECIFIED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HASP Update key|*.v2c.
        /// </summary>
        internal static string IDS_UPDATEKEY_FILTER {
            get {
                return ResourceManager.GetString("IDS_UPDATEKEY_FILTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Perception.
        /// </summary>
        internal static string IDS_UPDATEKEY_TITLE {
            get {
                return ResourceManager.GetString("IDS_UPDATEKEY_TITLE", resourceCulture);
            }
        }
    }
}
