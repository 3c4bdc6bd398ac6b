/*
 * Receives JSON messages through a COM-visible object. Each message is deserialized into a JsData
 * with the fields type and value1 to value3, then passed to the callback given at construction.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices;

namespace ZalsaRen.Red.WPF.Module.Infrastructure.Helper
{
    [ComVisible(true)]
    public class JsObject
    {
        public JsObject(Action<JsData> callback)
        {
            CallBack = callback;
        }

        public Action<JsData> CallBack;

        public void Notify(string json)
        {
            JsData jsData = JsonConvert.DeserializeObject<JsData>(json);
            // With no callback set, the parsed message is dropped.
            if (CallBack != null)
                CallBack(jsData);
        }
    }

    public class JsData
    {
        public JsData()
        {
            Console.WriteLine(type);
        }

        public string type { get; set; }

        public string value1 { get; set; }

        public string value2 { get; set; }

        public string value3 { get; set; }
    }
}
