// Stand-in for Android.OS (Mono.Android): the saved-state bundle, with nothing in it.
namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}
