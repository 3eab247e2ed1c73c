using GameServices;

public static class Program
{
    public static void Main(string[] args)
    {
    }

    /// <summary>
    /// Starts the game services' stand-in and points the game at it.
    /// </summary>
    public static void StartServices()
    {
        string url = Services.Start();
        Constants.MATCHMAKER_URL = url + "matchmaker/";
        Constants.API_URL = url + "api/";
        Constants.VALIDATOR_URL = url + "validator/";
    }
}
