using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using AbLog.Commons.Interfaces;

namespace WashAndGo.Services
{
    public class ServiceManagementService
    {
        public const string BitsServiceName = "bits";
        public const string WindowsUpdateServiceName = "wuauserv";
        private readonly IAbLog _log;
        /// <summary>
        /// Remembers each service's running state from before the first start or stop; null means
        /// the state could not be read.
        /// </summary>
        private readonly Dictionary<string, bool?> _serviceStatus = new Dictionary<string, bool?>();

        public ServiceManagementService(IAbLog log)
        {
            _log = log;
        }

        /// <summary>
        /// Starts a service
        /// </summary>
        /// <param name="service">Name of the service</param>
        /// <returns>True if successful</returns>
        public bool StartService(string service)
        {
            _log.Info("Starting service " + service);
            // Stored before toggling so a later restore returns to the original state, not an
            // intermediate one.
            StoreServiceStatus(service);
            return ToggleService(service, true);
        }

        /// <summary>
        /// Stops a service
        /// </summary>
        /// <param name="service">Name of the service</param>
        /// <returns>True if successful</returns>
        public bool StopService(string service)
        {
            _log.Info("Stopping service " + service);
            StoreServiceStatus(service);
            return ToggleService(service, false);
        }

        /// <summary>
        /// Restores the service status to 
        /// its state before StartService or StopService
        /// was called
        /// </summary>
        /// <param name="service">Name of the service</param>
        /// <returns>True if successful</returns>
        public bool RestoreServiceStatus(string service)
        {
            _log.Info("Restoring service " + service);
            if (string.IsNullOrWhiteSpace(service) || !_serviceStatus.ContainsKey(service))
            {
                return false;
            }

            // A null entry means the original state is unknown, so nothing is restored and the
            // entry stays.
            _serviceStatus.TryGetValue(service, out var status);
            if (!status.HasValue)
            {
                return false;
            }

            // A service already in its stored state needs no start or stop.
            var result = IsServiceRunning(service) == status || ToggleService(service, status);
            if (result)
            {
                // The entry is removed only after a successful restore, so a failed one can be
                // retried.
                _serviceStatus.Remove(service);
            }

            return result;
        }

        /// <summary>
        /// Checks if a service is running
        /// </summary>
        /// <param name="service">Name of the service</param>
        /// <returns>True if the service is running</returns>
        public bool? IsServiceRunning(string service)
        {
            if (string.IsNullOrWhiteSpace(service))
            {
                return null;
            }

            try
            {
                var serviceController = new ServiceController(service);
                // Running means any state other than Stopped or StopPending, so paused and
                // start-pending count as running.
                return !serviceController.Status.Equals(ServiceControllerStatus.Stopped) &&
                       !serviceController.Status.Equals(ServiceControllerStatus.StopPending);
            }
            catch (System.ComponentModel.Win32Exception w32e)
            {
                _log?.Error("Error while checking service status for " + service + ".", w32e);
            }
            catch (Exception e)
            {
                _log?.Error("Error while checking service status for " + service + ".", e);
            }

            return null;
        }

        private void StoreServiceStatus(string service)
        {
            // Only the first recorded state is kept; repeated starts and stops do not overwrite
            // it.
            if (_serviceStatus.ContainsKey(service))
            {
                //Don't update the status if it already present
                return;
            }

            _serviceStatus.Add(service, IsServiceRunning(service));
        }

        /// <summary>
        /// Sets the service status to the requested status or,
        /// if none is given, to the inverse of the current status
        /// </summary>
        /// <param name="service">Name of the service</param>
        /// <param name="requestedStatus">Requested status</param>
        /// <returns>True on success</returns>
        private bool ToggleService(string service, bool? requestedStatus = null)
        {
            if (string.IsNullOrWhiteSpace(service))
            {
                return false;
            }

            try
            {
                var serviceController = new ServiceController(service);
                var oldServiceStatus = serviceController.Status;
                if (!requestedStatus.HasValue)
                {
                    if (serviceController.Status.Equals(ServiceControllerStatus.Stopped) ||
                        serviceController.Status.Equals(ServiceControllerStatus.StopPending))
                    {
                        serviceController.Start();
                    }
                    else
                    {
                        serviceController.Stop();
                    }
                }
                else if (requestedStatus.HasValue && requestedStatus.Value)
                {
                    serviceController.Start();
                }
                else
                {
                    serviceController.Stop();
                }

                // Refresh plus a half-second wait gives the service time to leave its old state
                // before comparing.
                serviceController.Refresh();
                Thread.Sleep(500);

                //If old and new status are different the execution was successful
                return !oldServiceStatus.Equals(serviceController.Status);
            }
            catch (System.ComponentModel.Win32Exception w32e)
            {
                _log?.Error("Error while changing service status for " + service + ".", w32e);
            }
            catch (Exception e)
            {
                _log?.Error("Error while changing service status for " + service + ".", e);
            }

            return false;
        }
    }
}
