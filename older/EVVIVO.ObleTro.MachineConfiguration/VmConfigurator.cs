using System;
using System.Linq;
using Renci.SshNet;

namespace EVVIVO.ObleTro.MachineConfiguration
{
	/// <summary>
	/// Performs machine configuration via ssh connection.
	/// </summary>
	public class VmConfigurator : IDisposable
	{
        // Prefix of command result.
        private const string ResultPrefix = "KLCONFIG ";

        // Expected value of command result for success.
        private const string CommandSuccess = "OK";

        // Expected value of command result for failed.
        private const string CommandFailed = "FAILED";

        // Command to set klconfig password. Script inside machine.
        private const string KlconfigPasswdCommand = "passwd";

        // Command to set root password. Script inside machine.
        private const string RootPasswdCommand = "root";

        // Command to register application in VShield. 
        // Script inside machine.
        private const string VShieldRegisterCommand = "register";

        // Command to unregister application in VShield.
        // Script inside machine.
        private const string VShieldUnregisterCommand = "unregister";

        // Command to setup username, password and connection address for agent.
        private const string NagentCommand = "nagent";

        // Command to initially configure norvevel after installation.
        private const string NorvevelConfigureCommand = "norvevel";

        // Command to reconfigure norvevel.
        private const string NorvevelReconfigureCommand = "ksvremote";

        // Command to test vcenter username and password.
        private const string NorvevelCredsCommand = "testcreds";

        // Command to configure machine hostname.
        private const string HostnameCommand = "hostname";

        // Command to configure connector.
        private const string ConnectorCommand = "connector";

        // Command to configure hardware clock timezone.
        private const string TimezoneCommand = "timezone";

        // Exception text if connection wasn't established.
        private const string NoConnectionMessage = "SSH connection is not estableshed. Unable to configure";

        // IP address of target machine.
        private readonly string _machineIp;
 
		// SSH client.
		private SshClient _sshClient;

		/// <summary>
		/// Is ssh connection establishen.
		/// </summary>
		public bool IsConnected
		{
			get
			{
			    // False before Connect has created the client and after Dispose has dropped it.
			    return _sshClient != null && _sshClient.IsConnected;
			}
		}

        /// <summary>
        /// Creates new VmConfigurator to connect to specified IP address.
        /// </summary>
        /// <param name="ip">IP address of machine.</param>
        public VmConfigurator(string ip)
        {
            _machineIp = ip;
        }

        /// <summary>
        /// Establish connection to machine.
        /// </summary>
        /// <param name="login">Machine login.</param>
        /// <param name="password">Machine password.</param>
        public void Connect(string login, string password)
		{
			// Password authentication only. Connect must succeed before any configuration method,
			// because RunCommand refuses to run without a live connection.
			var connectionInfo = new PasswordConnectionInfo(_machineIp, login, password);
			if (_sshClient != null)
			{
				_sshClient.Dispose();
			}
			_sshClient = new SshClient(connectionInfo);
			_sshClient.Connect();
		}

		/// <summary>
		/// Sets klconfig and root password.
		/// </summary>
		/// <param name="rootPassword">New root password.</param>
		/// <param name="klconfigPassword">New klconfig password.</param>
		public void ConfigurePasswords(string rootPassword, string klconfigPassword)
		{
		    // The klconfig password is set before the root password, so if the klconfig command
		    // fails the root password is left unchanged.
		    ConfigureKlconfig(klconfigPassword);

			var rootCommand = CreateCommand(RootPasswdCommand, rootPassword);

            RunCommand(rootCommand);
		}

        /// <summary>
        /// Sets klconfig password.
        /// </summary>
        /// <param name="newPassword">New klconfig password.</param>
        public void ConfigureKlconfig(string newPassword)
        {
            var klconfigCommand = CreateCommand(KlconfigPasswdCommand, newPassword);

            RunCommand(klconfigCommand);
        }

        /// <summary>
		/// Registeres virtual machine in VShiled.
		/// </summary>
		/// <param name="moid">Virtual machine moid.</param>
		/// <param name="vshieldIp">VShield machine ip.</param>
		/// <param name="vshieldLogin">VShield machine login.</param>
		/// <param name="vshieldPassword">VShield machine password.</param>
        public void RegisterInVShield(string moid, string vshieldIp, string vshieldLogin, string vshieldPassword)
		{
		    // The moid and the vShield credentials travel as escaped command-line arguments to the
		    // script on the machine.
		    var registerCommand = CreateCommand(VShieldRegisterCommand, moid, vshieldIp, vshieldLogin, vshieldPassword);

			RunCommand(registerCommand);
		}

		/// <summary>
		/// Unregisteres virtual machine in VShiled.
		/// </summary>
        /// <param name="moid">Machine moid.</param>
        /// <param name="vshieldIp">Vshield ip address.</param>
        /// <param name="vshieldLogin">Vshield login.</param>
        /// <param name="vshieldPassword">Vshield password.</param>
        public void UnregisterInVShield(string moid, string vshieldIp, string vshieldLogin, string vshieldPassword)
		{
		    var unregisterCommand = CreateCommand(VShieldUnregisterCommand, moid, vshieldIp, vshieldLogin,
		        vshieldPassword);

			RunCommand(unregisterCommand);
		}

        /// <summary>
        /// Confitures connection from nagent to security center.
        /// </summary>
        /// <param name="securityCenterIp">Security center IP address.</param>
        /// <param name="sslPort">Server SSL port.</param>
        public void ConfigureNagentConnect(string securityCenterIp, uint sslPort)
        {
            // The port is a uint and goes through ToString like any other argument.
            var nagentCommand = CreateCommand(NagentCommand, securityCenterIp, sslPort);

            RunCommand(nagentCommand);
        }

        /// <summary>
        /// Tests vCenter username and password against KVM connection.
        /// </summary>
        /// <param name="address">vCenter address</param>
        /// <param name="login">vCenter login</param>
        /// <param name="password">vCenter password</param>
        public void TestVCenterCreds(string address, string login, string password)
        {
            var testCredsCommand = CreateCommand(NorvevelCredsCommand, address, login, password);

            RunCommand(testCredsCommand);
        }

        /// <summary>
        /// Configures KVM to work with specified vCenter.
        /// </summary>
        /// <param name="vcenterAddress">vCenter address</param>
        /// <param name="login">vCenter login</param>
        /// <param name="password">vCenter password</param>
        public void ConfigureNorvevel(string vcenterAddress, string login, string password)
        {
            var norvevelCommand = CreateCommand(NorvevelConfigureCommand, vcenterAddress, login, password);

            RunCommand(norvevelCommand);
        }

        /// <summary>
        /// Reconfigures KVM to work with new vCenter
        /// </summary>
        /// <param name="vcenterAddress">New vCenter address</param>
        /// <param name="login">New vCenter login</param>
        /// <param name="password">New vCenter password</param>
        public void ReconfigureNorvevel(string vcenterAddress, string login, string password)
        {
            var reconfigureCommand = CreateCommand(NorvevelReconfigureCommand, vcenterAddress, login, password);

            RunCommand(reconfigureCommand);
        }

        /// <summary>
        /// Configures a new system hostname.
        /// </summary>
        /// <param name="hostname">New hostname.</param>
        public void ConfigureHostName(string hostname)
        {
            var hostnameCommand = CreateCommand(HostnameCommand, hostname);

            RunCommand(hostnameCommand);
        }

        /// <summary>
        /// Configures connector on the target machine.
        /// </summary>
        /// <param name="locale">The locale to run in.</param>
        /// <param name="clusterName">A cluster name or an IP address where the master node is running.</param>
        /// <param name="clusterId">Unid of the master node running the cluster.</param>
        public void ConfigureConnector(string locale, string clusterName, string clusterId)
        {
            var connectorCommand = CreateCommand(ConnectorCommand, locale, clusterName, clusterId);

            RunCommand(connectorCommand);
        }

        /// <summary>
        /// Configures machine timezone.
        /// </summary>
        /// <param name="tzid">Olson's tzid of timezone (Europe/Moscow)</param>
        public void ConfigureTimezone(string tzid)
        {
            var timezoneCommand = CreateCommand(TimezoneCommand, tzid);

            RunCommand(timezoneCommand);
        }

        /// <summary>
		/// Dispose object. Disconnects SSH.
		/// </summary>
		public void Dispose()
		{
		    Dispose(true);
			GC.SuppressFinalize(this);
		}

        /// <summary>
        /// Creates array of parameters for passing as parameters through SSH connection.
        /// </summary>
        /// <param name="sshParameters">Raw parameter array.</param>
        /// <returns>Parameter array with converted non-standard symbols.</returns>
        private static string[] EscapeParameters(params string[] sshParameters)
        {
			// Percent-encoding keeps spaces and shell characters inside one argument, so a value
			// can never split into extra arguments. For example, "my host" becomes "my%20host".
			return sshParameters.Select(Uri.EscapeDataString).ToArray();
        }

        /// <summary>
        /// Creates string presentation of command and parameters for executing via ssh.
        /// </summary>
        /// <param name="command">Command name.</param>
        /// <param name="parameters">Command parameters.</param>
        /// <returns>String ssh command.</returns>
        private static string CreateCommand(string command, params object[] parameters)
        {
            // Every parameter is converted with ToString, so a null parameter throws here before
            // anything is sent.
            var parameterStrings = parameters.Select(p => p.ToString()).ToArray();
            var actualParameters = string.Join(" ", EscapeParameters(parameterStrings));

            // Only the parameters are escaped, not the command name. For example, ("hostname", "my
            // host") gives "hostname my%20host".
            return command + " " + actualParameters;
        }

		/// <summary>
		/// Runs SSH command.
		/// </summary>
		/// <param name="command">Command to run.</param>
		private void RunCommand(string command)
		{
            // Checked on every call because the connection can drop between commands.
            if (_sshClient == null || !_sshClient.IsConnected)
            {
                throw new SshConfigureException(NoConnectionMessage);
            }

            // Runs synchronously and reads only standard output; the script reports its status
            // there.
            string commandResult;
            using (var sshCommand = _sshClient.RunCommand(command))
            {
                commandResult = sshCommand.Result;
            }
			
			// The marker may follow other output, so it is searched for anywhere and the first
			// occurrence is used.
			int prefixIndex = commandResult.IndexOf(ResultPrefix, StringComparison.Ordinal);
			if (prefixIndex == -1)
			{
				throw new SshConfigureException("Configure result not found in ssh answer");
			}

			// For output "...\nKLCONFIG OK\n", the answer starts with "OK".
			string answer = commandResult.Substring(prefixIndex + ResultPrefix.Length);
			if (answer.StartsWith(CommandSuccess))
			{
				return;
			}
			
			if (answer.StartsWith(CommandFailed))
			{
				// The whole output goes into the exception so any text the script printed before
				// the marker is kept.
				throw new SshConfigureException(commandResult);
			}
		}

		private void Dispose(bool disposing)
		{
			if (_sshClient == null)
			{
				return;
			}

			// The finalizer also runs this path; disconnecting only happens while the client is
			// still connected.
			if (_sshClient.IsConnected)
			{
				_sshClient.Disconnect();
			}

			// Only an explicit Dispose disposes the client and drops the reference; a second Dispose
			// then returns early.
			if (disposing)
			{
				_sshClient.Dispose();
				_sshClient = null;
			}
		}

		~VmConfigurator()
		{
			Dispose(false);
		}
	}
}
