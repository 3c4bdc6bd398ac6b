/*
 * Pairs a jump value with its IndexJumpType; the constructor sets both, and both can still be set
 * afterward.
 */
using System;

namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    /// <summary>
    /// index jump task
    /// </summary>
    public class IndexJump
    {
        public IndexJump(string value, IndexJumpType type)
        {
            this.Value = value;

            this.Type = type;
        }

        public string Value { get; set; }

        public IndexJumpType Type { get; set; }
    }
}
