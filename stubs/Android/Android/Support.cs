// Stand-in for the Xamarin.Android.Support packages: the AppCompat activity base and the design namespace MainActivity imports.
namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace Android.Support.Design.Widget
{
    public class TabLayout
    {
    }
}
