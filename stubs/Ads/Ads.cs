// Stand-in for the ad plugin's types that AdmobAd names: the services settings it keeps from the
// inspector, and the plugin's ads namespace. Nothing reads them; the ads themselves go through the
// native bridge.

namespace Bc.Services
{
    [System.Serializable]
    public class Settings
    {
    }
}

namespace Bc.Ads
{
    public static class Ads
    {
    }
}
