// Stand-in for the Parse SDK: Cloud Code calls, answered by the stand-in server's functions in ParseServer.cs.
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse {
  public static class ParseCloud {
    public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters) {
      JObject args = parameters == null ? new JObject() : (JObject)ParseObject.Encode(parameters);
      ParseUser user = ParseUser.CurrentUser;
      string session = user != null ? user.SessionToken : null;
      return ParseDispatcher.Run(() => ParseObject.ConvertTo<T>(ParseServer.Current.CallFunction(name, args, session)));
    }
  }
}
