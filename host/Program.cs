using System;
using System.Globalization;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Boots scene 0 and runs the player loop for the seconds given (5 by default) or until Application.Quit.
        /// </summary>
        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 5f;
            // Unity seeds Random differently on each launch: from the clock.
            Scenes.Boot(Application.persistentDataPath, unchecked((int)DateTime.Now.Ticks));
            Engine.RunSeconds(seconds);
            return 0;
        }
    }
}
