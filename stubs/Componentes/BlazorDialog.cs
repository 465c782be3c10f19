// Stand-in for the BlazorDialog package, which no registry here serves: the types its
// components (Dialog*.razor beside this file) take.
namespace BlazorDialog
{
    public enum DialogSize
    {
        Medium,
        Large
    }

    public enum DialogAnimation
    {
        Scale,
        FadeInScale,
        FlipInX
    }

    public class DialogAfterHideEventArgs
    {
    }
}
