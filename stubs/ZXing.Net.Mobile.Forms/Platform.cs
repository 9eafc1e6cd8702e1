// Stand-in for ZXing.Net.Mobile.Forms' Android Platform.Init: the real one registers the camera renderers; the scanner page here needs none.
namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}
