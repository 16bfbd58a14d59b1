/*
 * Error type that VmConfigurator throws when no SSH session is connected, a reply lacks its result
 * marker, or a command reports failure; it only forwards the usual constructors.
 */
using System;
using System.Runtime.Serialization;
using EVVIVO.ObleTro.Common;

namespace EVVIVO.ObleTro.MachineConfiguration
{
  public class SshConfigureException : VCenterException
  {
    public SshConfigureException()
    {
    }

    public SshConfigureException(string message) : base(message)
    {
    }

    public SshConfigureException(string message, Exception inner) : base(message, inner)
    {
    }

    public SshConfigureException(SerializationInfo serInfo, StreamingContext context)
      : base(serInfo, context)
    {
    }
  }
}
