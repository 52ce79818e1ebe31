using LitJson;

namespace Plugin
{
    /// <summary>
    /// The JsonData members that the loader reads with (LitJson keeps them under other names), in
    /// namespace Plugin, which both LoadingAlertUI and GameLogic have in scope.
    /// </summary>
    public static class JsonDataExtensions
    {
        public static bool Contains(this JsonData data, string key)
        {
            return data.IsObject && data.ContainsKey(key);
        }

        public static int ToInt32(this JsonData data)
        {
            if (data.IsInt) return (int)data;
            if (data.IsLong) return (int)(long)data;
            return (int)(double)data;
        }

        public static float ToFloat(this JsonData data)
        {
            if (data.IsInt) return (int)data;
            if (data.IsLong) return (long)data;
            return (float)(double)data;
        }
    }
}
