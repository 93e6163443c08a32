// Stands in for LordeVan.Utilities.CloudUtils.AzureUtilities of the maker's utility library (not served by any registry).
// Reads the hosted instances' configuration file (JSON), e.g.
//   { "instanceInfo": { "GEN": { "dotNetDbConnectionString": "Data Source=..." } } }
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace LordeVan.Utilities.CloudUtils
{
    public class AzureUtilities
    {
        public AzureConfig config { get; private set; }

        /// <summary>Loads the configuration file; throws if it is missing or not valid JSON.</summary>
        public void LoadConfig(string path)
        {
            string json = File.ReadAllText(path);
            config = JsonConvert.DeserializeObject<AzureConfig>(json) ?? new AzureConfig();
        }
    }

    public class AzureConfig
    {
        public AzureInstanceInfoCollection instanceInfo { get; set; } = new AzureInstanceInfoCollection();
    }

    /// <summary>Instances by name (case-insensitive); an unknown name gives null.</summary>
    public class AzureInstanceInfoCollection : Dictionary<string, AzureInstanceInfo>
    {
        public AzureInstanceInfoCollection() : base(StringComparer.OrdinalIgnoreCase) { }

        public new AzureInstanceInfo this[string name]
        {
            get => name != null && TryGetValue(name, out var info) ? info : null;
            set => base[name] = value;
        }
    }

    public class AzureInstanceInfo
    {
        public string dotNetDbConnectionString { get; set; }
    }
}
