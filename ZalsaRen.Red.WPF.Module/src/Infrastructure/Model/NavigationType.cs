/*
 * Names each navigation kind, such as history, search, annotations, tags, notes and three link
 * kinds.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    public enum NavigationType
    {
        TOCDocument,
        History,
        Search,
        Annotation,
        AddTag,
        AddNote,
        AnnotationOrganiser,
        PBO,
        IntraLink,
        InternalLink,
        ExterLink
    }


}
