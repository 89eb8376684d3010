namespace LannoDor.MouseHelpers;

/// <summary>
/// Marks an input device that reports WPF touch input.
/// </summary>
public interface ITouchDevice
{
}
