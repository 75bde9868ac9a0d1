// Stand-in for the Parse SDK: the extension methods the game calls (FetchAsync, Or).
using System.Threading.Tasks;

namespace Parse {
  public static class ParseExtensions {
    public static Task<T> FetchAsync<T>(this T obj) where T : ParseObject {
      string className = obj.ClassName;
      string objectId = obj.ObjectId;
      return ParseDispatcher.Run(() => {
        obj.Merge(ParseServer.Current.Get(className, objectId));
        return obj;
      });
    }

    public static ParseQuery<T> Or<T>(this ParseQuery<T> source, params ParseQuery<T>[] queries) where T : ParseObject {
      return source.Or(queries);
    }
  }
}
