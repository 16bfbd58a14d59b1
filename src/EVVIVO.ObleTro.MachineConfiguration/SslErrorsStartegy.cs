namespace EVVIVO.ObleTro.MachineConfiguration
{
  /// <summary> SSL errors handling strategies
  /// </summary>
  public enum SslErrorsStartegy
  {
    /// <summary> Stop connection and raise message
    /// </summary>
    StopConnectionAndRaiseMessage,

    /// <summary> Continue connection and raise message
    /// </summary>
    ContinueConnectionAndRaiseMessage, 

    /// <summary> Continue connection without any notification
    /// </summary>
    Ignore
  }
}
