/*
 * Shows a tray icon for the application and passes pop-up notifications on to a notification
 * manager. The constructor does all setup in order: it subscribes to the manager's closed event,
 * builds the tray icon from an embedded icon and, unless disabled, shows a translated start
 * balloon on that icon. Closed notifications are re-raised through this class's own event.
 * Subclasses supply a context menu and a double-click action through two virtual hooks, and Close
 * removes the icon.
 */
using AbCommons.Commands;
using AbCommons.Models;
using AbLanguage;
using AbLog.Commons.Interfaces;
using AbNotification;
using AbNotification.Interface;
using AbNotification.Model;
using AbNotification.ViewModel.ViewModels;
using Hardcodet.Wpf.TaskbarNotification;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace WashAndGo.Commons.Services
{
  public class NotificationService
  {
    /// <summary>
    /// Default duration that both ShowNotification overloads hand to the manager when the caller
    /// omits it.
    /// </summary>
    private const int _defaultNotificationDuration = 5000;
    protected readonly IAbLog _log;
    protected readonly AppInformation _appInformation;
    protected readonly Language _language;
    protected readonly NotificationManager _notificationManager;
    protected readonly string _appName;
    /// <summary>
    /// Maps fixed lookup keys to language keys; only StartNotificationString is read here, and it
    /// must be present whenever the start notification is shown, or the lookup throws.
    /// </summary>
    protected readonly Dictionary<string, string> _translationKeys;

    protected readonly bool _showStartNotification;

    protected readonly int _notificationDuration;
    private TaskbarIcon _taskbarIcon;
    private Dictionary<string, Icon> _iconHandles;

    public event Action<NotificationClosedEventArgs> NotificationClosed;

    public NotificationService(IAbLog log, AppInformation appInformation, string appName, Language language, Dictionary<string, string> translationKeys, NotificationManager notifiactionManager, bool showStartNotification = true)
    {

      _log = log;
      _appInformation = appInformation;
      _language = language;
      _translationKeys = translationKeys;
      _showStartNotification = showStartNotification;
      _appName = appName;
      _notificationManager = notifiactionManager;
      _notificationManager.NotificationClosed += OnNotificationClosed;

      // The icon has to exist before ShowStartNotification, which shows its balloon on it.
      ShowNotificationIcon();

      if (_showStartNotification == true)
      {
        ShowStartNotification();
      }

    }

    public void ShowNotification(NotificationViewModel notificationViewModel, int? duration = _defaultNotificationDuration, int messageId = 0)
    {
      _notificationManager.AddNotification(notificationViewModel, duration, messageId);

    }

    public void ShowNotification(ICustomNotification customControl, int? duration = _defaultNotificationDuration, int messageId = 0)
    {
      _notificationManager.AddNotification(customControl, duration, messageId);
    }

    protected void OnNotificationClosed(object sender, NotificationClosedEventArgs e)
    {
      NotificationClosed?.Invoke(e);
    }

    public void ClearCurrentNotification()
    {
      _notificationManager.ClearCurrentNotification();
    }

    protected void ShowNotificationIcon()
    {
      InitIcons();

      _taskbarIcon = new TaskbarIcon();

      var contextMenu = CreateContextMenu();
      if (contextMenu != null)
      {
        _taskbarIcon.ContextMenu = contextMenu;
      }

      _taskbarIcon.ToolTipText = _appName;
      _taskbarIcon.DoubleClickCommand = new RelayCommand(DoubleClick);
      // If InitIcons added no QuickLaunch entry, this indexer throws.
      _taskbarIcon.Icon = _iconHandles["QuickLaunch"];
      _taskbarIcon.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Hook for subclasses; returning null leaves the tray icon without a context menu.
    /// </summary>
    protected virtual ContextMenu CreateContextMenu()
    {
      return null;
    }

    /// <summary>
    /// Bound to the tray icon's double-click command; does nothing unless overridden.
    /// </summary>
    protected virtual void DoubleClick(object obj)
    {

    }

    public virtual void Close()
    {
      CloseNotifyIcon();
    }

    /// <summary>
    /// Hides, disposes and forgets the icon, so a second call finds null and does nothing; disposal
    /// errors are logged, not rethrown.
    /// </summary>
    protected void CloseNotifyIcon()
    {
      try
      {
        if (_taskbarIcon != null)
        {
          _taskbarIcon.Visibility = Visibility.Collapsed;
          _taskbarIcon.Dispose();
          _taskbarIcon = null;
        }
      }
      catch (Exception ex)
      {
        _log?.Info("Error while disposing taskbar icon", ex);
      }
    }

    private void ShowStartNotification()
    {
      // The translation serves as a format string whose {0} receives the app name.
      var text = string.Format(_language.GetTranslation(_translationKeys["StartNotificationString"]), _appName);

      if(text != null)
      {
        _taskbarIcon.ShowBalloonTip(_appName, text, BalloonIcon.Info);     
      }
    }

    private void InitIcons()
    {
      _iconHandles = new Dictionary<string, Icon>();

      // Pack URI pointing into the WashAndGo assembly's resources.
      var quickLaunch = Application.GetResourceStream(new Uri("pack://application:,,,/WashAndGo;component/Resources/Images/icon.ico"));

      if (quickLaunch != null)
      {
        // The icon is loaded from the resource stream at the system's small-icon size.
        _iconHandles.Add("QuickLaunch", new Icon(quickLaunch.Stream, System.Windows.Forms.SystemInformation.SmallIconSize));
      }
    }

  }
}
