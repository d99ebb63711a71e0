/*
 * Event arguments carrying an error flag and message, with a constructor that copies both from
 * another instance.
 */
using System;

namespace TorsaNex.Steam.Data
{
  public class EventArgsBase : EventArgs
  {
    #region -- Constructor & finalizer --
    public EventArgsBase()
    {}

    public EventArgsBase(EventArgsBase p_copyFromArgs)
    {
      // A null source leaves the defaults: no error and a null message.
      if (p_copyFromArgs != null)
      {
        IsError = p_copyFromArgs.IsError;
        ErrorMessage = p_copyFromArgs.ErrorMessage;
      }
    }
    #endregion

    #region -- General vars --
    public bool IsError { get; set; }
    public string ErrorMessage { get; set; }
    #endregion
  }
}
