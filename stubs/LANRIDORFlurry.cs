// Stand-in for the analytics service: each event is printed.
public class LANRIDORFlurry
{
    public static LANRIDORFlurry Instance { get; } = new LANRIDORFlurry();

    public void pSetEventStr(string name) { System.Console.WriteLine("event " + name); }

    public void pSetEventKeyVal(string key, string value) { System.Console.WriteLine("event " + key + value); }
}
