/*
 * Records a scroll state with two lower-case values, up and down.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    public enum ScrollStatue
    {
        up,
        down
    }
}
