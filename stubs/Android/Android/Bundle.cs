// Stand-in for Mono.Android's Android.OS.Bundle: the saved state an activity is created with (the app only passes it on).
namespace Android.OS
{
    public sealed class Bundle
    {
    }
}
