/*
 * Names the tag edit operation: creating, editing or deleting a tag.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    public enum TagEditEnum
    {
        New,
        Edit,
        Delete
    }
}
