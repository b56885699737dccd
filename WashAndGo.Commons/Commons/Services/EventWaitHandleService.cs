/*
 * Opens an already existing named event wait handle, or yields null when none has that name;
 * nothing is ever created here.
 */
using System.Threading;

namespace WashAndGo.Commons.Services
{
  public class EventWaitHandleService
  {
    public static EventWaitHandle GetEventWaitHandle(string name)
    {
      if (EventWaitHandle.TryOpenExisting(name, out var ewh))
      {
        return ewh;
      }

      return null;
    }

    public static bool EventWaitHandleExists(string name)
    {
      return GetEventWaitHandle(name) != null;
    }
  }
}
