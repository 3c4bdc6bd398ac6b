/*
 * Plain holder for a single settable Preview string, with no behaviour.
 */
namespace ZalsaRen.Red.WPF.Module.Implementation
{
    public class VersionInfomation
    {
        public string Preview { get; set; }
    }
}
