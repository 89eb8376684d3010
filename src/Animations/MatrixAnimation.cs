/*
 * Animates a Matrix by interpolating each of its six values between From and To. When either is
 * unset, it falls back to the animated property's base value or destination value. WPF calls
 * GetCurrentValueCore on each tick with the clock's progress, which EasingFunction may reshape,
 * and CreateInstanceCore lets the freezable system clone the animation.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace LannoDor.Animations;

/// <summary>
/// Animates a Matrix (WPF has no MatrixAnimation) by interpolating each of its values.
/// </summary>
public class MatrixAnimation : MatrixAnimationBase
{
    public static readonly DependencyProperty FromProperty =
        DependencyProperty.Register(nameof(From), typeof(Matrix?), typeof(MatrixAnimation), new PropertyMetadata(null));

    public static readonly DependencyProperty ToProperty =
        DependencyProperty.Register(nameof(To), typeof(Matrix?), typeof(MatrixAnimation), new PropertyMetadata(null));

    public static readonly DependencyProperty EasingFunctionProperty =
        DependencyProperty.Register(nameof(EasingFunction), typeof(IEasingFunction), typeof(MatrixAnimation), new PropertyMetadata(null));

    public MatrixAnimation()
    {
    }

    public MatrixAnimation(Matrix from, Matrix to, Duration duration)
    {
        From = from;
        To = to;
        Duration = duration;
        // HoldEnd keeps the final matrix applied after the animation finishes.
        FillBehavior = FillBehavior.HoldEnd;
    }

    public Matrix? From
    {
        get => (Matrix?)GetValue(FromProperty);
        set => SetValue(FromProperty, value);
    }

    public Matrix? To
    {
        get => (Matrix?)GetValue(ToProperty);
        set => SetValue(ToProperty, value);
    }

    public IEasingFunction EasingFunction
    {
        get => (IEasingFunction)GetValue(EasingFunctionProperty);
        set => SetValue(EasingFunctionProperty, value);
    }

    protected override Freezable CreateInstanceCore() => new MatrixAnimation();

    protected override Matrix GetCurrentValueCore(Matrix defaultOriginValue, Matrix defaultDestinationValue, AnimationClock animationClock)
    {
        var from = From ?? defaultOriginValue;
        var to = To ?? defaultDestinationValue;
        // A null progress, as when the clock is not active, is treated as the start.
        var progress = animationClock.CurrentProgress ?? 0;
        if (EasingFunction != null)
            progress = EasingFunction.Ease(progress);

        // Linear step: M11 going from 1 to 3 at progress 0.25 gives 1.5. An easing function that
        // returns values outside 0 to 1 makes the matrix overshoot in the same way.
        double Between(double a, double b) => a + (b - a) * progress;
        return new Matrix(Between(from.M11, to.M11), Between(from.M12, to.M12), Between(from.M21, to.M21), Between(from.M22, to.M22),
            Between(from.OffsetX, to.OffsetX), Between(from.OffsetY, to.OffsetY));
    }
}
