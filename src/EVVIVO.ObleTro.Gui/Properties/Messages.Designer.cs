namespace EVVIVO.ObleTro.Gui.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EVVIVO.ObleTro.Gui.Properties.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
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
        ///   Ищет локализованную строку, похожую на Beta version of product image is not supported in release version of the installer.
        /// </summary>
        internal static string BetaProductImageIsNotSupportedInRelease {
            get {
                return ResourceManager.GetString("BetaProductImageIsNotSupportedInRelease", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Value cannot be empty.
        /// </summary>
        internal static string CellValueEmpty {
            get {
                return ResourceManager.GetString("CellValueEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error occured while trying to configure installed product.
        /// </summary>
        internal static string ConfiguringErrors {
            get {
                return ResourceManager.GetString("ConfiguringErrors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to establish connection with {0}: {1}.
        /// </summary>
        internal static string ConnectFailed {
            get {
                return ResourceManager.GetString("ConnectFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vCenter should be registered in VIMS.
        /// </summary>
        internal static string CurrentVCenterNotFoundInVims {
            get {
                return ResourceManager.GetString("CurrentVCenterNotFoundInVims", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error occured while trying to deploy virtual applicance: {0}.
        /// </summary>
        internal static string DeployError {
            get {
                return ResourceManager.GetString("DeployError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Two or more table rows have same name of object.
        /// </summary>
        internal static string DublicateItemName {
            get {
                return ResourceManager.GetString("DublicateItemName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vShield Endpoint 3.0 or higher version must be installed.
        /// </summary>
        internal static string EndpointSecurityComponentExpected {
            get {
                return ResourceManager.GetString("EndpointSecurityComponentExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error.
        /// </summary>
        internal static string ERROR {
            get {
                return ResourceManager.GetString("ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Provided service account belongs to Administrator role. Use account with minimum required priviliges.
        /// </summary>
        internal static string ExcessivePrivilegesForSvm {
            get {
                return ResourceManager.GetString("ExcessivePrivilegesForSvm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to establish connection.
        /// </summary>
        internal static string FailedToEstablishConnection {
            get {
                return ResourceManager.GetString("FailedToEstablishConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cannot login on vCenter {0}: {1}.
        /// </summary>
        internal static string FailedToLoginOnVCenter {
            get {
                return ResourceManager.GetString("FailedToLoginOnVCenter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to register vShield Manager: {0}.
        /// </summary>
        internal static string FailedToRegisterInVShield {
            get {
                return ResourceManager.GetString("FailedToRegisterInVShield", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specified hostname {0} cannot be resolved by DNS.
        /// </summary>
        internal static string FailedToResolveHostname {
            get {
                return ResourceManager.GetString("FailedToResolveHostname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specified proxy hostname {0} cannot be resolved by DNS.
        /// </summary>
        internal static string FailedToResolveProxyHostname {
            get {
                return ResourceManager.GetString("FailedToResolveProxyHostname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to set cluster counts.
        /// </summary>
        internal static string FailedTosetClusterInfo {
            get {
                return ResourceManager.GetString("FailedTosetClusterInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to set localization parameters: {0}.
        /// </summary>
        internal static string FailedToSetLocalizationParameters {
            get {
                return ResourceManager.GetString("FailedToSetLocalizationParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to set application logon parameters: {0}.
        /// </summary>
        internal static string FailedToSetPasswords {
            get {
                return ResourceManager.GetString("FailedToSetPasswords", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to set Security Center connection parameters: {0}.
        /// </summary>
        internal static string FailedToSetScConnect {
            get {
                return ResourceManager.GetString("FailedToSetScConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to set timezone: {0}.
        /// </summary>
        internal static string FailedToSetTimezone {
            get {
                return ResourceManager.GetString("FailedToSetTimezone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to set vCenter credentials: {0}.
        /// </summary>
        internal static string FailedToSetVCenterCreds {
            get {
                return ResourceManager.GetString("FailedToSetVCenterCreds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to update antivirus databases: {0}.
        /// </summary>
        internal static string FailedToUpdateBases {
            get {
                return ResourceManager.GetString("FailedToUpdateBases", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Access to file {0} is denied.
        /// </summary>
        internal static string FileAccessDenied {
            get {
                return ResourceManager.GetString("FileAccessDenied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Could not find file {0}.
        /// </summary>
        internal static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Http method POST not found.
        /// </summary>
        internal static string HttpNotFoundError {
            get {
                return ResourceManager.GetString("HttpNotFoundError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid IP address value.
        /// </summary>
        internal static string IncorrectIpValue {
            get {
                return ResourceManager.GetString("IncorrectIpValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid port value.
        /// </summary>
        internal static string IncorrectPortValue {
            get {
                return ResourceManager.GetString("IncorrectPortValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid subnet mask value.
        /// </summary>
        internal static string IncorrectSubnetMaskValue {
            get {
                return ResourceManager.GetString("IncorrectSubnetMaskValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid vCenter login or password.
        /// </summary>
        internal static string IncorrectVCenterCreds {
            get {
                return ResourceManager.GetString("IncorrectVCenterCreds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vShield IP address in not within virutal machine network.
        /// </summary>
        internal static string IncorrectVShieldIp {
            get {
                return ResourceManager.GetString("IncorrectVShieldIp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vShield IP network mask does not match virutal machine network.
        /// </summary>
        internal static string IncorrectVShieldNetworkMask {
            get {
                return ResourceManager.GetString("IncorrectVShieldNetworkMask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Installation is not complete. Do you want to cancel installation?.
        /// </summary>
        internal static string InstallerClosingConfirmation {
            get {
                return ResourceManager.GetString("InstallerClosingConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на An error occurred. Refer to Windows Application Events log for details.
        /// </summary>
        internal static string InstallerInternalError {
            get {
                return ResourceManager.GetString("InstallerInternalError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid username or password.
        /// </summary>
        internal static string InvalidCredentials {
            get {
                return ResourceManager.GetString("InvalidCredentials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service account name is not a valid NT Security Account SID.
        /// </summary>
        internal static string InvalidSvmName {
            get {
                return ResourceManager.GetString("InvalidSvmName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unsupported webserver address.
        /// </summary>
        internal static string InvalidUriFormat {
            get {
                return ResourceManager.GetString("InvalidUriFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unsupported webserver address format. Use &quot;{0}:{1}&quot;..
        /// </summary>
        internal static string InvalidUriSchemeTemplate {
            get {
                return ResourceManager.GetString("InvalidUriSchemeTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Incorrect VIMS registration credentials specified.
        /// </summary>
        internal static string InvalidVimsCredentials {
            get {
                return ResourceManager.GetString("InvalidVimsCredentials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vShield NetX integration applications are not registered in VIMS.
        /// </summary>
        internal static string DaldarioForNetXNotRegistered {
            get {
                return ResourceManager.GetString("DaldarioForNetXNotRegistered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cannot install license keys from previous software version..
        /// </summary>
        internal static string MigrateLicenseError {
            get {
                return ResourceManager.GetString("MigrateLicenseError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Value must be specified.
        /// </summary>
        internal static string MustSpecifyValue {
            get {
                return ResourceManager.GetString("MustSpecifyValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Network connection error.
        /// </summary>
        internal static string NetworkError {
            get {
                return ResourceManager.GetString("NetworkError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vShield App 4.0 or higher version must be installed.
        /// </summary>
        internal static string NetworkProtectionComponentExpected {
            get {
                return ResourceManager.GetString("NetworkProtectionComponentExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vShield App Protection.
        /// </summary>
        internal static string NetworkProtectionWillBeRemovedCaption {
            get {
                return ResourceManager.GetString("NetworkProtectionWillBeRemovedCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vShield App Protection for vShield Manager {0} will be uninstalled. Do you want to proceed?.
        /// </summary>
        internal static string NetworkProtectionWillBeRemovedMessage {
            get {
                return ResourceManager.GetString("NetworkProtectionWillBeRemovedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service configuration corrupted. Click &quot;Configure&quot; button..
        /// </summary>
        internal static string NetXServiceConfigCorrupted {
            get {
                return ResourceManager.GetString("NetXServiceConfigCorrupted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vCenter has no clusters to install product.
        /// </summary>
        internal static string NoClustersFound {
            get {
                return ResourceManager.GetString("NoClustersFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vCenter has no distributed port groups to install product.
        /// </summary>
        internal static string NoDistributedPortGroupsFound {
            get {
                return ResourceManager.GetString("NoDistributedPortGroupsFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unpacking failed, no *.ovf found in {0}.
        /// </summary>
        internal static string NoOvfFile {
            get {
                return ResourceManager.GetString("NoOvfFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Not enough priviliges.
        /// </summary>
        internal static string NotEnoughPrivileges {
            get {
                return ResourceManager.GetString("NotEnoughPrivileges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service account does not have required priviliges. Minimum required role is Read-only.
        /// </summary>
        internal static string NotEnoughPrivilegesForSvm {
            get {
                return ResourceManager.GetString("NotEnoughPrivilegesForSvm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Feature not supported in Beta software version.
        /// </summary>
        internal static string NotSupportedInBetaVersion {
            get {
                return ResourceManager.GetString("NotSupportedInBetaVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на OVA image not supported..
        /// </summary>
        internal static string NotSupportedOvaImage {
            get {
                return ResourceManager.GetString("NotSupportedOvaImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unpacking failed, no *.vmdk found in {0}.
        /// </summary>
        internal static string NoVmdkFile {
            get {
                return ResourceManager.GetString("NoVmdkFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на OVA image corrupted. Click &quot;Download image&quot; to retry downloading.
        /// </summary>
        internal static string OvaImageCorrupted {
            get {
                return ResourceManager.GetString("OvaImageCorrupted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на OVA file expected, but {0} extension provided.
        /// </summary>
        internal static string OvfFileExtensionExpected {
            get {
                return ResourceManager.GetString("OvfFileExtensionExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на A Password must be specified.
        /// </summary>
        internal static string PasswordNotSpecified {
            get {
                return ResourceManager.GetString("PasswordNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Entered passwords do not match.
        /// </summary>
        internal static string PasswordsMismatch {
            get {
                return ResourceManager.GetString("PasswordsMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The virtual appliance will be deployed and configured..
        /// </summary>
        internal static string PerformDeploySummary {
            get {
                return ResourceManager.GetString("PerformDeploySummary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The virtual appliance will be stopped and uninstalled.
        /// </summary>
        internal static string PerformRemovalSummary {
            get {
                return ResourceManager.GetString("PerformRemovalSummary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Network credentials cannot be verified because connection prohibited by proxy server settings.
        /// </summary>
        internal static string ProhibitedByProxyServer {
            get {
                return ResourceManager.GetString("ProhibitedByProxyServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Release version of product image not supported in beta version of the installer.
        /// </summary>
        internal static string ReleaseProductImageIsNotSupportedInBeta {
            get {
                return ResourceManager.GetString("ReleaseProductImageIsNotSupportedInBeta", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to establish SSL connection with {0}.
        /// </summary>
        internal static string SecureChannelFailed {
            get {
                return ResourceManager.GetString("SecureChannelFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Some of the table values are invalid.
        /// </summary>
        internal static string SomeTableValuesAreInvalid {
            get {
                return ResourceManager.GetString("SomeTableValuesAreInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to connect to {0}port {1}.
        /// </summary>
        internal static string SshConnectFailed {
            get {
                return ResourceManager.GetString("SshConnectFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Value cannot be empty.
        /// </summary>
        internal static string SvmNameEmpty {
            get {
                return ResourceManager.GetString("SvmNameEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Value must be less than 255 characters.
        /// </summary>
        internal static string SvmNameTooLong {
            get {
                return ResourceManager.GetString("SvmNameTooLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Task has been declined by vCenter.
        /// </summary>
        internal static string TaskExecutionFailed {
            get {
                return ResourceManager.GetString("TaskExecutionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Timezone configuring failed.
        /// </summary>
        internal static string TimeZoneConfiguringFailedTemplate {
            get {
                return ResourceManager.GetString("TimeZoneConfiguringFailedTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Vims versions older then 5.0 are not supported.
        /// </summary>
        internal static string TooOldVersionForVimsConnection {
            get {
                return ResourceManager.GetString("TooOldVersionForVimsConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unable to get machine IP address. Probably network adapter is misconfigured..
        /// </summary>
        internal static string UnableToGetMachineIP {
            get {
                return ResourceManager.GetString("UnableToGetMachineIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на There are registered feature application instances in VIMS. Uninstall them and then click cancel to close this window..
        /// </summary>
        internal static string UninstallAllClustersAndPortGroupsFirst {
            get {
                return ResourceManager.GetString("UninstallAllClustersAndPortGroupsFirst", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Product image version check failed. Unsupported product image..
        /// </summary>
        internal static string UnsupportedImageVersion {
            get {
                return ResourceManager.GetString("UnsupportedImageVersion", resourceCulture);
            }
        }
        
        internal static string Update_EulaPrompt {
            get {
                return ResourceManager.GetString("Update_EulaPrompt", resourceCulture);
            }
        }
        
        internal static string Update_VShieldPrompt {
            get {
                return ResourceManager.GetString("Update_VShieldPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Update process includes product removal and downtime of security policy enforcement. Proceed?.
        /// </summary>
        internal static string UpdateWarningConfirm {
            get {
                return ResourceManager.GetString("UpdateWarningConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Update.
        /// </summary>
        internal static string UpdateWarningMessage {
            get {
                return ResourceManager.GetString("UpdateWarningMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Expected fault info: {0}.
        /// </summary>
        internal static string VCenterExpectedError {
            get {
                return ResourceManager.GetString("VCenterExpectedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cannot communicate with VMWare vCenter: {0}.
        /// </summary>
        internal static string VCenterInteractionError {
            get {
                return ResourceManager.GetString("VCenterInteractionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service account name has incorrect format.
        /// </summary>
        internal static string VCenterInvalidObjectName {
            get {
                return ResourceManager.GetString("VCenterInvalidObjectName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vCenter session timeout reached.
        /// </summary>
        internal static string VCenterSessionTimedOut {
            get {
                return ResourceManager.GetString("VCenterSessionTimedOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vCenter version must be 4.0 or higher.
        /// </summary>
        internal static string VCenterUnsupportedVersion {
            get {
                return ResourceManager.GetString("VCenterUnsupportedVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to connect to {0}: {1}.
        /// </summary>
        internal static string VimsConnectFailed {
            get {
                return ResourceManager.GetString("VimsConnectFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cannot communicate with VMware vShied Manager: {0}.
        /// </summary>
        internal static string VimsInteractionError {
            get {
                return ResourceManager.GetString("VimsInteractionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на VIMS not detected or has invalid version (must be 5.0 or higher).
        /// </summary>
        internal static string VimsNotDetectedOrVersionMismatch {
            get {
                return ResourceManager.GetString("VimsNotDetectedOrVersionMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IP address {0} already in use (by {1}).
        /// </summary>
        internal static string VmIpAddressConflictFormat {
            get {
                return ResourceManager.GetString("VmIpAddressConflictFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vShield Endpoint Service Insertion requires vShield 5.0 or higher version and host installation. Use vShield Agent.
        /// </summary>
        internal static string VShieldDoesNotSupportServiceInsertion {
            get {
                return ResourceManager.GetString("VShieldDoesNotSupportServiceInsertion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vShield Endpoint license missing.
        /// </summary>
        internal static string VShieldEndpoindLicenseMissing {
            get {
                return ResourceManager.GetString("VShieldEndpoindLicenseMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cannot communicate with VMware vShield Manager: {0}.
        /// </summary>
        internal static string VShieldInteractionError {
            get {
                return ResourceManager.GetString("VShieldInteractionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vShield internal server error occured. Refer to product administration guide for information about error {0}.
        /// </summary>
        internal static string VShieldInternalError {
            get {
                return ResourceManager.GetString("VShieldInternalError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vShield Manager webserver not found.
        /// </summary>
        internal static string VShieldManagerServiceNotFound {
            get {
                return ResourceManager.GetString("VShieldManagerServiceNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vShield Manager version 5.0 or higher must be installed.
        /// </summary>
        internal static string VShieldManagerVersionNotSupported {
            get {
                return ResourceManager.GetString("VShieldManagerVersionNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Required modules are missing.
        /// </summary>
        internal static string VShieldModulesMissing {
            get {
                return ResourceManager.GetString("VShieldModulesMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на vShield Manager already registered by another instance of the product.
        /// </summary>
        internal static string VShieldRegistrationConflict {
            get {
                return ResourceManager.GetString("VShieldRegistrationConflict", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Timeout reached.
        /// </summary>
        internal static string WaitPolicyTimeoutReachedError {
            get {
                return ResourceManager.GetString("WaitPolicyTimeoutReachedError", resourceCulture);
            }
        }
    }
}
