// Stand-in for Java's root types (Mono.Android's Java.Lang): the Android stand-in's objects derive from it.
namespace Java.Lang
{
    public class Object
    {
    }
}
