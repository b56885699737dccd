/*
 * Starts, stops and later restores Windows services by name, remembering each service's running
 * state as first seen. StartService and StopService record that state once per name before
 * changing it, so repeated calls keep the earliest value; RestoreServiceStatus brings the service
 * back to it and forgets it on success. Checks and changes go through ServiceController, and
 * failures are logged and reported as false or null instead of thrown.
 */
using AbLog.Commons.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;

namespace WashAndGo.Commons.Services
{
  public class ServiceManagementService
  {
    /// <summary>
    /// Windows service names of BITS and Windows Update.
    /// </summary>
    public const string BitsServiceName = "bits";
    public const string WindowsUpdateServiceName = "wuauserv";

    private readonly IAbLog _log;
    /// <summary>
    /// Per service name, the running state recorded before the first start or stop: true running,
    /// false stopped, null unknown because the check failed.
    /// </summary>
    private readonly Dictionary<string, bool?> _serviceStatus = new Dictionary<string, bool?>();

    public ServiceManagementService(IAbLog log)
    {
      _log = log;
    }

    public bool StartService(string service)
    {
      _log?.Info("Starting service " + service);
      StoreServiceStatus(service);
      return ToggleService(service, true);
    }

    public bool StopService(string service)
    {
      _log?.Info("Stopping service " + service);
      StoreServiceStatus(service);
      return ToggleService(service, false);
    }

    public bool RestoreServiceStatus(string service)
    {
      _log?.Info("Restoring service " + service);
      // Nothing recorded means nothing to restore, reported as false.
      if (string.IsNullOrWhiteSpace(service) || !_serviceStatus.ContainsKey(service))
      {
        return false;
      }

      _serviceStatus.TryGetValue(service, out var requestedStatus);

      // An unknown original state cannot be restored, and the entry stays.
      if (!requestedStatus.HasValue)
      {
        return false;
      }

      // A service already in its stored state needs no start or stop.
      var result = IsServiceRunning(service) == requestedStatus || ToggleService(service, requestedStatus);
      if (result)
      {
        // The entry is dropped only when the service is back in its stored state; otherwise a later
        // restore can try again.
        _serviceStatus.Remove(service);
      }

      return result;
    }

    public bool? IsServiceRunning(string service)
    {
      if (string.IsNullOrWhiteSpace(service))
      {
        return null;
      }

      try
      {
        var sc = new ServiceController(service);
        // Stopped and StopPending count as not running; every other status, including StartPending
        // and Paused, counts as running.
        return !(sc.Status.Equals(ServiceControllerStatus.Stopped) || sc.Status.Equals(ServiceControllerStatus.StopPending));
      }
      catch (Win32Exception ex)
      {
        _log?.Error("Error while checking service status for " + service + ".", ex);
      }
      catch (Exception ex)
      {
        _log?.Error("Error while checking service status for " + service + ".", ex);
      }

      return null;
    }

    private void StoreServiceStatus(string service)
    {
      // Only the first recording per name is kept, so StopService followed by StartService
      // restores the state from before StopService.
      if (_serviceStatus.ContainsKey(service))
      {
        return;
      }

      _serviceStatus.Add(service, IsServiceRunning(service));
    }

    private bool ToggleService(string service, bool? requestedStatus = null)
    {
      if (string.IsNullOrWhiteSpace(service))
      {
        return false;
      }

      try
      {
        var sc = new ServiceController(service);
        var status = sc.Status;

        // With no requested state the service is flipped, using the same stopped test as
        // IsServiceRunning.
        if (!requestedStatus.HasValue)
        {
          if (sc.Status.Equals(ServiceControllerStatus.Stopped) || sc.Status.Equals(ServiceControllerStatus.StopPending))
          {
            sc.Start();
          }
          else
          {
            sc.Stop();
          }
        }
        else if (requestedStatus.HasValue && requestedStatus.Value)
        {
          sc.Start();
        }
        else
        {
          sc.Stop();
        }

        // Start and Stop return without waiting; after a 500 ms pause a change such as Stopped to
        // StartPending counts as success.
        Thread.Sleep(500);
        sc.Refresh();
        // Example: Running before Stop and StopPending after the pause gives true; a status that
        // has not moved yet gives false.
        return status != sc.Status;
      }
      catch (Win32Exception ex)
      {
        _log?.Error("Error while changing service status for " + service + ".", ex);
      }
      catch (Exception ex)
      {
        _log?.Error("Error while changing service status for " + service + ".", ex);
      }

      return false;
    }
  }
}
