// Stand-in for Firebase Analytics; nothing is sent, each call prints what it logs.
using System;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
            Console.WriteLine("[analytics] " + name);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Console.WriteLine("[analytics] " + name + " " + parameterName + "=" + parameterValue);
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Console.WriteLine("[analytics] screen " + screenName);
        }
    }
}
