// Stand-in for Mono.Android's Android.App.Result: the result code of a finished activity. The stand-in phone starts no
// activity for a result, so no code is ever delivered or named.
namespace Android.App
{
    public enum Result
    {
    }
}
