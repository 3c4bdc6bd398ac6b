/*
 * Holds a rolling direction with just two values, Up and Down.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    public enum RollingDirection
    {
        Up,
        Down
    }
}
