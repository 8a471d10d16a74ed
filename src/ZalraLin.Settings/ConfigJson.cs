/*
 * Shape of the embedded JSON that AppConfig deserializes and copies.
 */
namespace ZalraLin.Settings
{
    public class ConfigJson
    {
        public string BaseAddress { get; set; }
    }
}
