/*
 * A Border that clips its single child to a rounded rectangle matching its own corner radius, and
 * in Circular mode forces that radius to half its smaller side. The clip is rebuilt on every
 * render, on Loaded and whenever Circular changes. CornerRadius edits made while Circular is on
 * are reverted but remembered, so switching Circular off restores the last requested radius.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WashAndGo.View.Controls;

public class ClippingBorder : Border
{
    public static readonly DependencyProperty CircularProperty
	= DependencyProperty.Register(
		nameof(Circular),
		typeof(bool),
		typeof(ClippingBorder),
		new(false));

    public bool Circular
    {
        get => (bool)GetValue(CircularProperty);
        set => SetValue(CircularProperty, value);
    }

    /// <summary>
    /// Local Clip value read from the current child when it was assigned, and written back to that
    /// child when it is replaced.
    /// </summary>
    private object? _oldClip;

    private CornerRadius? _oldCornerRadius;

    /// <summary>
    /// Set while this class changes CornerRadius itself, so OnPropertyChanged and UpdateCircular
    /// skip their own handling for that change.
    /// </summary>
    private bool _updatingCornerRadius;

    public override UIElement? Child
    {
        get => base.Child;
        set
        {
            if (Child == value) return;
            
            Child?.SetValue(ClipProperty, _oldClip);
            _oldClip = value?.ReadLocalValue(ClipProperty);

            base.Child = value;
        }
    }

    /// <summary>
    /// One geometry instance serves as the child's clip and is mutated in place on each update.
    /// </summary>
    private readonly RectangleGeometry _clipRect = new();

    public ClippingBorder() => Loaded += OnLoaded;

    private void OnLoaded(object sender, RoutedEventArgs e) => UpdateCircular();

    protected override void OnRender(DrawingContext dc)
    {
	ApplyChildClip();

	base.OnRender(dc);
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
	base.OnPropertyChanged(e);

	if (e.Property == CornerRadiusProperty)
	{
	    if (Circular && !_updatingCornerRadius)
	    {
		// Do not allow changing CornerRadius if Circular = true.
		_oldCornerRadius = (CornerRadius)e.NewValue;
		// The flag set by InternalSetCornerRadius keeps this revert from being reverted again when
		// it re-enters OnPropertyChanged.
		InternalSetCornerRadius((CornerRadius)e.OldValue);
	    }
	    else if (!AllEqual(
		CornerRadius.TopLeft,
		CornerRadius.TopRight,
		CornerRadius.BottomRight,
		CornerRadius.BottomLeft))
	    {
		throw new NotSupportedException("Non-uniform CornerRadius is not supported at the moment.");
	    }
	}
	else if (e.Property == CircularProperty)
	{
	    UpdateCircular();
	}
    }

    private void InternalSetCornerRadius(CornerRadius cornerRadius)
    {
	_updatingCornerRadius = true;
	CornerRadius = cornerRadius;
	_updatingCornerRadius = false;
    }

    private void UpdateCircular()
    {
	if (!_updatingCornerRadius)
	{
	    if (Circular)
	    {
		_oldCornerRadius = CornerRadius;
		// For a 100 by 60 control this gives a uniform radius of 30, using the size read at this
		// call only.
		InternalSetCornerRadius(new CornerRadius(Math.Min(ActualHeight, ActualWidth) / 2));
	    }
	    else if (_oldCornerRadius is CornerRadius cornerRadius)
	    {
		InternalSetCornerRadius(cornerRadius);
	    }
	}

	ApplyChildClip();
    }

    private void ApplyChildClip()
    {
	if (Child is not UIElement child) return;

	if (CornerRadius.TopLeft != 0 && Child is FrameworkElement frameworkElement)
	    if (!frameworkElement.Margin.Equals(new Thickness(0)))
		throw new NotSupportedException("Child of ClippingBorder must have a zero Margin.");

	// The radius is the corner radius minus half the left border thickness, floored at 0, so a
	// radius of 10 with a border of 4 gives 8.
	_clipRect.RadiusX =
	_clipRect.RadiusY = Math.Max(0, CornerRadius.TopLeft - (BorderThickness.Left / 2));

	_clipRect.Rect = new Rect(Child.RenderSize);

	child.Clip = _clipRect;
    }

    public bool AllEqual<T>(T subject, params T[] values)
        => values.Any() && Array.TrueForAll(values, value => subject.Equals(value));
}
