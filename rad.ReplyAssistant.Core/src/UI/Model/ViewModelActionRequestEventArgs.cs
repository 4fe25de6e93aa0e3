/*
 * Event data carrying a single action name, set once in the constructor and read-only afterwards.
 */
using System;

namespace rad.ReplyAssistant.Core.UI.Model
{
  public class ViewModelActionRequestEventArgs : EventArgs
  {
    public ViewModelActionRequestEventArgs(string actionName)
    {
      ActionName = actionName;
    }
    public string ActionName { get; private set; }
  }
}
