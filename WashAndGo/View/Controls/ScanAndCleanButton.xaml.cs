/*
 * A button whose template shows scan or clean progress through visual states in a single
 * ProgressStates group. Every public input property shares one change callback that recomputes the
 * read-only IsInProgress flag and then picks the state. Cancellation takes precedence over
 * indeterminate mode, and determinate is the fallback. Applying the template re-runs the selection
 * without transitions, so a new template matches the current values.
 */
using System.Windows;
using System.Windows.Controls;

namespace WashAndGo.View.Controls;

/// <summary>
/// Names the states that UpdateVisualStates switches between, for template authors and design
/// tools.
/// </summary>
[TemplateVisualState(GroupName = _groupProgress, Name = _stateIndeterminateIdle)]
[TemplateVisualState(GroupName = _groupProgress, Name = _stateIndeterminateActive)]
[TemplateVisualState(GroupName = _groupProgress, Name = _stateBlocked)]
[TemplateVisualState(GroupName = _groupProgress, Name = _stateDeterminate)]
[TemplateVisualState(GroupName = _groupProgress, Name = _stateCanceling)]
[TemplateVisualState(GroupName = _groupProgress, Name = _stateCanceled)]
public class ScanAndCleanButton : Button
{
    #region CONSTS

    private const string
        _groupProgress = "ProgressStates",
        _stateBlocked = "Blocked",
        _stateDeterminate = "Determinate",
        _stateIndeterminateIdle = "IndeterminateIdle",
        _stateIndeterminateActive = "IndeterminateActive",
        _stateCanceling = "Canceling",
        _stateCanceled = "Canceled";

    #endregion

    #region DEPENDENCY PROPERTIES

    /// <summary>
    /// ProgressPercent defaults to 100, so a new button starts with IsInProgress false.
    /// </summary>
    public static readonly DependencyProperty
        IsBlockedProperty = DependencyProperty.Register(nameof(IsBlocked), typeof(bool), typeof(ScanAndCleanButton), new PropertyMetadata(false, OnPropertyChanged)),
        IsCancelledProperty = DependencyProperty.Register(nameof(IsCancelled), typeof(bool), typeof(ScanAndCleanButton), new PropertyMetadata(false, OnPropertyChanged)),
        IsIndeterminateProperty = DependencyProperty.Register(nameof(IsIndeterminate), typeof(bool), typeof(ScanAndCleanButton), new PropertyMetadata(false, OnPropertyChanged)),
        ProgressPercentProperty = DependencyProperty.Register(nameof(ProgressPercent), typeof(double), typeof(ScanAndCleanButton), new PropertyMetadata(100d, OnPropertyChanged));

    public bool IsCancelled { get => (bool)GetValue(IsCancelledProperty); set => SetValue(IsCancelledProperty, value); }

    public bool IsBlocked { get => (bool)GetValue(IsBlockedProperty); set => SetValue(IsBlockedProperty, value); }

    public bool IsIndeterminate { get => (bool)GetValue(IsIndeterminateProperty); set => SetValue(IsIndeterminateProperty, value); }

    #endregion

    #region METHODS

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        UpdateVisualStates(false);
    }

    #endregion

    #region DEPENDENCY PROPERTIES

    public double ProgressPercent { get => (double)GetValue(ProgressPercentProperty); set => SetValue(ProgressPercentProperty, value); }

    /// <summary>
    /// Registered read-only with a private key, so only this class can set IsInProgress, from the
    /// shared callback.
    /// </summary>
    private static readonly DependencyPropertyKey IsInProgressPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsInProgress), typeof(bool), typeof(ScanAndCleanButton), new PropertyMetadata(false));
    public static readonly DependencyProperty IsInProgressProperty = IsInProgressPropertyKey.DependencyProperty;

    public bool IsInProgress { get => (bool)GetValue(IsInProgressProperty); private set => SetValue(IsInProgressPropertyKey, value); }

    #endregion

    #region DEPENDENCY PROPERTY CALLBACKS

    /// <summary>
    /// Shared by all four public properties, so a change to any of them refreshes both IsInProgress
    /// and the visual state.
    /// </summary>
    private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var button = (ScanAndCleanButton)d;

        // Both ends are exclusive: 0 and 100 count as not running, while 42 counts as running.
        button.IsInProgress = button.ProgressPercent > 0 && button.ProgressPercent < 100;

        button.UpdateVisualStates();
    }

    #endregion

    #region METHODS

    private void UpdateVisualStates(bool useTransitions = true)
    {
        // Cancellation wins, so 42 percent gives Canceling and 100 gives Canceled. Otherwise, in
        // indeterminate mode Blocked is shown only when idle, so IsBlocked at 50 percent still
        // gives IndeterminateActive. Without IsIndeterminate the state is always Determinate,
        // whatever the percentage.
        if (IsCancelled)
            VisualStateManager.GoToState(
                this,
                IsInProgress ? _stateCanceling : _stateCanceled,
                useTransitions);
        else if (IsIndeterminate)
            if (!IsInProgress && IsBlocked)
                VisualStateManager.GoToState(
                    this,
                    _stateBlocked,
                    useTransitions);

            else
                VisualStateManager.GoToState(
                    this,
                    IsInProgress ? _stateIndeterminateActive : _stateIndeterminateIdle,
                    useTransitions);
        else
            VisualStateManager.GoToState(
                this,
                _stateDeterminate,
                useTransitions);
    }

    #endregion
}
