/*
 * Configures a guest machine by running text commands over SSH. Connect opens a password session
 * and asks the machine for its protocol version. Each public configure method then builds a
 * command with CreateCommand, escaping arguments by that version, and runs it through RunCommand.
 * RunCommand expects "KLCONFIG " plus a status in the reply: OK returns and FAILED throws
 * SshConfigureException. Any command sent before Connect fails with that exception.
 * MigrateFilesFromOldSvm also opens its own sessions to a second machine, backs files up there,
 * copies the archive here through a local temp file, and extracts it on this machine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using EVVIVO.ObleTro.Common.CertificateValidation;
using Renci.SshNet;


namespace EVVIVO.ObleTro.MachineConfiguration
{
  public class VmConfigurator : IDisposable
  {
    #region Constants

    /// <summary>
    /// Marker found with an ordinal IndexOf in the reply. The text before its first occurrence
    /// becomes the command output, and the text after it holds the status.
    /// </summary>
    private const string ResultPrefix = "KLCONFIG ";

    /// <summary>
    /// The success and failure words are matched with StartsWith on the text right after the
    /// marker. Any other text there throws nothing, so RunCommand just returns.
    /// </summary>
    private const string CommandSuccess = "OK";
    private const string CommandFailed = "FAILED";

    private const string KlconfigPasswdCommand = "passwd";
    private const string RootPasswdCommand = "root";
    private const string VShieldRegisterCommand = "register";
    private const string VShieldUnregisterCommand = "unregister";
    private const string NagentCommand = "nagent";
    private const string NorvevelConfigureCommand = "norvevel";
    private const string StorageConfigureCommand = "storage";

    private const string NorvevelReconfigureCommand = "ksvremote";
    private const string NorvevelCredsCommand = "testcreds";
    private const string HostnameCommand = "hostname";
    private const string ConnectorCommand = "connector";
    private const string TimezoneCommand = "timezone";
    private const string WaitPolicyCommand = "waitpolicy";
    private const string BackupCommand = "backup";
    private const string ExtractCommand = "extract";
    private const string UpdateBasesCommand = "update";
    private const string EnableNorvevelDebugCommand = "enable_norvevel_debug";
    private const string EnableConnectorDebugCommand = "enable_connector_debug";
    private const string EnableNagentDebugCommand = "enable_nagent_debug";
    private const string PingCommand = "ping";
    private const string VersionCommand = "version";

    /// <summary>
    /// Lowest protocol version that gets shell-style single quoting; lower or unknown (null)
    /// versions get URI escaping instead.
    /// </summary>
    private const int CurrentVersion = 1;

    /// <summary>
    /// Archive name used on both machines by the SCP download and upload in MigrateFilesFromOldSvm.
    /// </summary>
    private const string BackupFileName = "backup.tar.gz";

    private const string NoConnectionMessage = "SSH connection is not estableshed. Unable to configure";

    #endregion

    /// <summary>
    /// Turns the strategy into the mode token passed as the last argument of the vCenter credential
    /// commands; any value not listed falls through to the deny mode.
    /// </summary>
    public static string GetSslCheckMode(SslErrorsStartegy strategy)
    {
      switch (strategy)
      {
        case SslErrorsStartegy.Ignore:
          return "no-check-cert";
        case SslErrorsStartegy.ContinueConnectionAndRaiseMessage:
          return "allow-invalid-cert";
        case SslErrorsStartegy.StopConnectionAndRaiseMessage:
        default:
          return "deny-invalid-cert";
      }
    }

    /// <summary>
    /// Set by Connect from the version query. It stays null if that query failed or Connect was
    /// never called, and then commands use the old escaping.
    /// </summary>
    public int? ProtocolVersion { get; private set; }

    public bool IsConnected
    {
      get { return _sshClient != null && _sshClient.IsConnected; }
    }

    private readonly string _machineIp;
    private SshClient _sshClient;

    public VmConfigurator(string ip)
    {
      _machineIp = ip;
    }

    /// <summary>
    /// Any earlier client is disposed before a new one replaces it. The version is read only after
    /// the new session is connected, because the query itself runs over that session.
    /// </summary>
    public void Connect(string login, string password)
    {
      var connectionInfo =
        new PasswordConnectionInfo(_machineIp, login, password);

      if (_sshClient != null)
      {
        _sshClient.Dispose();
      }

      _sshClient = new SshClient(connectionInfo);
      _sshClient.Connect();
      ProtocolVersion = GetProtocolVersion();
    }
    
    public int? GetProtocolVersion()
    {
      return GetProtocolVersion(_sshClient);
    }

    /// <summary>
    /// Sends the bare version command with no CreateCommand step, then parses the output text
    /// before the marker. Example: reply "1\nKLCONFIG OK" gives output "1\r\n", which trims to 1.
    /// Any exception is swallowed into null, whether from a missing session, a missing marker, a
    /// FAILED status or non-numeric text.
    /// </summary>
    private int? GetProtocolVersion(SshClient client)
    {
      try
      {
        string result;
        RunCommand(VersionCommand, client, out result);
        return int.Parse(result.Trim());
      }
      catch
      {
        return null;
      }
    }

    public void ConfigurePasswords(string rootPassword, string klconfigPassword)
    {
      ConfigureKlconfig(klconfigPassword); // must configure klconfig before root, because root-password can contain
                                           // some special characters (", ;, $), which partialy breaks scripting in 'passwd'
      string rootCommand = CreateCommand(RootPasswdCommand, rootPassword);
      RunCommand(rootCommand);
    }

    public void ConfigureKlconfig(string newPassword)
    {
      string command = CreateCommand(KlconfigPasswdCommand, newPassword);
      RunCommand(command);
    }

    public void RegisterInVShield(
      string moid,
      string vshieldIp,
      string vshieldLogin,
      string vshieldPassword)
    {
      string command = CreateCommand(VShieldRegisterCommand, moid, vshieldIp,
        vshieldLogin, vshieldPassword);

      RunCommand(command);
    }

    public void UnregisterInVShield(
      string moid,
      string vshieldIp,
      string vshieldLogin,
      string vshieldPassword)
    {
      string command = CreateCommand(VShieldUnregisterCommand, moid, vshieldIp,
        vshieldLogin, vshieldPassword);

      RunCommand(command);
    }

    public void ConfigureNagentConnect(string securityCenterIp, uint sslPort)
    {
      // The port is a uint and therefore IFormattable, so CreateCommand writes it in the invariant
      // culture.
      string command = CreateCommand(NagentCommand, securityCenterIp, sslPort);
      RunCommand(command);
    }

    public void TestVCenterCreds(
      string address,
      string login,
      string password,
      CertificateInfo certificateInfo,
      string uuid,
      bool useVims, 
      SslErrorsStartegy sslErrorsStrategy)
    {
      var type = useVims ? "vims" : "vcenter";
      var sslCheckMode = GetSslCheckMode(sslErrorsStrategy);
      // The certificate travels as one string argument, escaped like the other parameters.
      var certificateAsString = CertificateUtils.CertificateAsPemLinuxBase64String(certificateInfo);
      // Argument order: address, login, password, certificate, uuid, vims/vcenter type, SSL check
      // mode. ConfigureNorvevel and ReconfigureNorvevel send the same order under their own
      // command words.
      string command = CreateCommand(NorvevelCredsCommand, address, login, password, certificateAsString, uuid, type, sslCheckMode);
      RunCommand(command);
    }

    public void ConfigureNorvevel(
      string vcenterAddress,
      string login,
      string password,
      CertificateInfo certificateInfo,
      string uuid,
      bool useVims, 
      SslErrorsStartegy sslErrorsStrategy)
    {
      var type = useVims ? "vims" : "vcenter";
      var sslCheckMode = GetSslCheckMode(sslErrorsStrategy);
      var certificateAsString = CertificateUtils.CertificateAsPemLinuxBase64String(certificateInfo);
      string command = CreateCommand(NorvevelConfigureCommand, vcenterAddress, login, password, certificateAsString, uuid,
        type, sslCheckMode);
      RunCommand(command);
    }

    public void ConfigureStorage(string locale)
    {
      string command = CreateCommand(StorageConfigureCommand, locale);
      RunCommand(command);
    }

    public void ReconfigureNorvevel(
      string vcenterAddress,
      string login,
      string password,
      CertificateInfo certificateInfo,
      string uuid,
      bool useVims, 
      SslErrorsStartegy sslErrorsStrategy)
    {
      var type = useVims ? "vims" : "vcenter";
      var sslCheckMode = GetSslCheckMode(sslErrorsStrategy);
      var certificateAsString = CertificateUtils.CertificateAsPemLinuxBase64String(certificateInfo);
      string command = CreateCommand(NorvevelReconfigureCommand, vcenterAddress, login, password, certificateAsString, uuid, type, sslCheckMode);
      RunCommand(command);
    }

    public void ConfigureHostName(string hostname)
    {
      string command = CreateCommand(HostnameCommand, hostname);
      RunCommand(command);
    }

    public void ConfigureConnector(string locale, string clusterName, string clusterId)
    {
      string command = CreateCommand(ConnectorCommand, locale, clusterName, clusterId);
      RunCommand(command);
    }

    public void ConfigureTimezone(string tzid)
    {
      string command = CreateCommand(TimezoneCommand, tzid);
      RunCommand(command);
    }

    public void WaitForSolvenoPolicy(TimeSpan timeout, TimeSpan checkPeriod)
    {
      // TotalSeconds is a double and is written in the invariant culture: 90 seconds gives "90",
      // 1.5 seconds gives "1.5". At protocol 1 these become '90' and '1.5'.
      string command = CreateCommand(WaitPolicyCommand, timeout.TotalSeconds,
        checkPeriod.TotalSeconds);

      RunCommand(command);
    }

    /// <summary>
    /// Returns one entry per file, in the order of files: null when that file went through,
    /// otherwise the exception it raised. Failures inside one file do not stop the loop, but failed
    /// connections at the start throw out of the method. The destination host comes from the
    /// current session, so Connect must have been called first.
    /// </summary>
    public IList<Exception> MigrateFilesFromOldSvm(
     string srcHost,
     string srcLogin,
     string srcPassword,
     string dstLogin,
     string dstPassword,
     string[] files)
    {
      var backupMigrationExceptions = new List<Exception>();
      Exception fileException = null;

      using (SshClient srcSsh = new SshClient(srcHost, srcLogin, srcPassword))
      using (ScpClient srcScp = new ScpClient(srcHost, srcLogin, srcPassword))
      using (ScpClient dstScp = new ScpClient(_sshClient.ConnectionInfo.Host, dstLogin, dstPassword))
      {
        srcSsh.Connect();
        srcScp.Connect();
        dstScp.Connect();

        // don't use VMConfigurator.GetProtocolVersion: var take protocol version from saved binding to ip
        int? version = GetProtocolVersion(srcSsh);

        foreach (string file in files)
        {
          try
          {
            // Escaping uses the source machine's version, because the backup command runs there
            // and not on this machine.
            string backupCommand = CreateCommand(version, BackupCommand, file);
            RunCommand(backupCommand, srcSsh);

            // A fresh GUID name in the temp folder keeps separate files and calls from sharing one
            // local copy.
            string tempFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var info = new FileInfo(tempFileName);
            try
            {
              srcScp.Download(BackupFileName, info);
              dstScp.Upload(info, BackupFileName);
            }
            finally
            {
              // The local copy is removed whether or not the download or upload failed.
              if (info.Exists)
                info.Delete();
            }

            // Extraction runs on this machine through _sshClient, escaped by this machine's
            // ProtocolVersion; with no parameters the command is "extract ".
            RunCommand(CreateCommand(ExtractCommand));
          }

          catch (Exception inner)
          {
            fileException = inner;
          }

          // Adding before resetting keeps exactly one list entry per file, null on success.
          backupMigrationExceptions.Add(fileException);
          fileException = null;
        }
        srcSsh.Disconnect();
        dstScp.Disconnect();
        srcScp.Disconnect();
      }

      return backupMigrationExceptions;
    }

    public void UpdateBases(TimeSpan timeout, TimeSpan checkPeriod)
    {
      string command = CreateCommand(UpdateBasesCommand, timeout.TotalSeconds, checkPeriod.TotalSeconds);

      RunCommand(command);
    }

    public void EnableNorvevelDebug()
    {
      string command = CreateCommand(EnableNorvevelDebugCommand);
      RunCommand(command);
    }

    public void EnableConnectorDebug()
    {
      string command = CreateCommand(EnableConnectorDebugCommand);
      RunCommand(command);
    }

    public void EnableNagentDebug()
    {
      string command = CreateCommand(EnableNagentDebugCommand);
      RunCommand(command);
    }

    public void PingFromSvm(string address)
    {
      string command = CreateCommand(PingCommand, address);
      RunCommand(command);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    
    /// <summary>
    /// At version 1 or later the value is wrapped in single quotes, with each inner quote written
    /// as '\''. For example it's becomes 'it'\''s', and empty or null becomes ''. Older versions
    /// URI-escape the value ("a b" becomes "a%20b") and reject empty values with ArgumentException.
    /// </summary>
    private static string EscapeParamStr(string param, int? protocolVersion)
    {
      // The lifted >= on a nullable is false for null, so an unknown version takes the old branch.
      if (protocolVersion.HasValue && protocolVersion >= CurrentVersion)
      {
        // NORVEVEL>=3.1
        if (string.IsNullOrEmpty(param))
          return "''";

        // here: we must to escape string with backslashes (not empty, not null)
        return string.Format("'{0}'", param.Replace("'", "'\\''"));
      }
      
      // NORVEVEL<=3.0 (old):
      if (string.IsNullOrEmpty(param))
        throw new ArgumentException("Empty parameters was not supported in NORVEVEL 3.0 and older");

      // use unescape (simple)
      return Uri.EscapeDataString(param);
    }

    #region Private

    /// <summary>
    /// Uses the version stored by Connect; before Connect it is null, which selects the old
    /// escaping.
    /// </summary>
    private string CreateCommand(string command, params object[] parameters)
    {
      return CreateCommand(ProtocolVersion, command, parameters);
    }

    /// <summary>
    /// Parameters are turned into text with ToString, numbers in the invariant culture (1.5 gives
    /// "1.5" under any locale); a null parameter throws. With no parameters the result is the
    /// command plus one trailing space. Example: ("hostname", "svm 1") at protocol 1 gives
    /// hostname 'svm 1'.
    /// </summary>
    private static string CreateCommand(int? protocolVersion, string command, params object[] parameters)
   {
      var paramsAsStrings = parameters.Select(p => p is IFormattable ? ((IFormattable)p).ToString(null, CultureInfo.InvariantCulture) : p.ToString());
      var escapedParams = paramsAsStrings.Select(s => EscapeParamStr(s, protocolVersion));

      string paramsString = string.Join(" ", escapedParams.ToArray());

      return command + " " + paramsString;
   }


    private void RunCommand(string command)
    {
      RunCommand(command, _sshClient);
    }

    private void RunCommand(string command, out string output)
    {
      RunCommand(command, _sshClient, out output);
    }

    private static void RunCommand(string command, SshClient client)
    {
      string output;
      RunCommand(command, client, out output);
    }

    /// <summary>
    /// Throws SshConfigureException if the client is null or disconnected. It turns each \n into
    /// \r\n and splits the reply at the first marker. Example: "done\nKLCONFIG OK\n" gives output
    /// "done\r\n" and status "OK\r\n", so it returns. "KLCONFIG FAILED ..." throws with the whole
    /// reply, and a reply with no marker throws too.
    /// </summary>
    private static void RunCommand(string command, SshClient client, out string output)
    {
      if (client == null || !client.IsConnected)
      {
        throw new SshConfigureException(NoConnectionMessage);
      }

      string answer;
      // The SshCommand is disposed once its Result text has been read.
      using (var sshCommand = client.RunCommand(command))
      {
        answer = sshCommand.Result;
      }

      answer = answer.Replace("\n", "\r\n"); // NORVEVEL returns not normalized 'newline' sequence

      int resultPosition = answer.IndexOf(ResultPrefix, StringComparison.Ordinal);
      if (resultPosition == -1)
      {
        throw new SshConfigureException("Configure result not found in ssh answer");
      }

      output = answer.Substring(0, resultPosition);
      string result = answer.Substring(resultPosition + ResultPrefix.Length);

      if (result.StartsWith(CommandSuccess))
      {
        return;
      }

      if (result.StartsWith(CommandFailed))
      {
        throw new SshConfigureException(answer);
      }
    }

    /// <summary>
    /// Disconnect runs on both paths, but only an explicit Dispose (disposing = true) releases the
    /// client and clears the field. A second call therefore returns at the null check.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (_sshClient == null)
      {
        return;
      }

      if (_sshClient.IsConnected)
      {
        _sshClient.Disconnect();
      }

      if (disposing)
      {
        _sshClient.Dispose();
        _sshClient = null;
      }
    }

    /// <summary>
    /// Reached only if Dispose was never called, since Dispose suppresses finalization.
    /// </summary>
    ~VmConfigurator()
    {
      Dispose(false);
    }

    #endregion
  }
}
