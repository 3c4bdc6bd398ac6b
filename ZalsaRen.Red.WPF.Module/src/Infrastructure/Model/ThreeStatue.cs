/*
 * A three-way state whose values are All, None and NotSure.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    public enum ThreeStatue
    {
        All,
        None,
        NotSure
    }
}
