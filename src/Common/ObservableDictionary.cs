namespace PerfectTube.Common
{
    public class ObservableDictionary
    {
    }
}
