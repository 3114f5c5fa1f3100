// Stand-in for the Swrve remote-settings service: its resources by id with their attributes, read once from SwrveResources.json beside the program instead of downloaded.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class SwrveResources
{
    public const string FileName = "SwrveResources.json";

    static Dictionary<string, Dictionary<string, JToken>> resources;
    static bool loadTried;

    // True once the resources are in; without the file the service has none.
    public static bool IsLoaded
    {
        get
        {
            if (!loadTried)
            {
                loadTried = true;
                string file = Path.Combine(AppContext.BaseDirectory, FileName);
                if (File.Exists(file))
                    resources = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, JToken>>>(File.ReadAllText(file));
            }
            return resources != null;
        }
    }

    // The attribute of the resource as T; the default when the resource or the attribute is missing.
    public static T GetAttribute<T>(string resourceId, string attributeName, T defaultValue)
    {
        if (IsLoaded && resources.TryGetValue(resourceId, out var attributes) && attributes.TryGetValue(attributeName, out JToken value))
            return value.ToObject<T>();
        return defaultValue;
    }
}
