/*
 * Loads BaseAddress from an embedded resource named after the assembly plus ".Config.json",
 * deserialized through ConfigJson. Instance lazily creates one shared object, but the public
 * constructor reloads the resource on every construction.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace ZalraLin.Settings
{
    public class AppConfig
    {
        private static AppConfig _instance;
        public static AppConfig Instance => _instance ?? (_instance = new AppConfig());

        public AppConfig()
        {
            LoadConfig();
        }

        public string BaseAddress { get; private set; }

        private void LoadConfig()
        {
            var resource = $"{typeof(ConfigJson).Assembly.GetName().Name}.Config.json";
            var stream = GetType().Assembly.GetManifestResourceStream(resource);
            // A missing resource gives a null stream, which fails construction.
            if (stream == null)
                throw new NullReferenceException();

            using (var reader = new StreamReader(stream))
            {
                var json = reader.ReadToEnd();
                var config = JsonConvert.DeserializeObject<ConfigJson>(json);
                SetConfig(config);
            }
        }

        private void SetConfig(ConfigJson config)
        {
            // Empty content or a literal JSON null deserializes to null and fails here.
            if (config == null)
                throw new ArgumentNullException(nameof(config));

            BaseAddress = config.BaseAddress;
        }
    }
}
