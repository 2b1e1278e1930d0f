// Where the engine stand-in finds the data assets that Resources.Load fills ScriptableObjects from.
using System;
using System.IO;

namespace StandIn
{
    public static class Assets
    {
        // Resources.Load<T>(name) of a ScriptableObject type reads <Root>/<name>.json.
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
    }
}
