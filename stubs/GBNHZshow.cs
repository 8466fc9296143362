// Stand-in for the ad service: Show prints the placement, and as the ad closes, calls afterAds
// once.
public class GBNHZshow
{
    public static GBNHZshow Instance { get; } = new GBNHZshow();

    public System.Action afterAds;

    public void Show(string placement)
    {
        System.Console.WriteLine("ad " + placement);
        System.Action after = afterAds;
        afterAds = null;
        if (after != null) after();
    }
}
