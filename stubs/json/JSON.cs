// Stand-in for the small outside JSON helper the program names as json.JSON; it hands the work
// on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace json
{
    public static class JSON
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
