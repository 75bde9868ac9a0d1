// Stand-in for the Parse SDK: ParseQuery<T>, answered by the stand-in server in ParseServer.cs.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse {
  public class ParseQuery<T> where T : ParseObject {
    internal readonly string className;
    readonly Dictionary<string, object> where = new Dictionary<string, object>();
    List<Dictionary<string, object>> ors;
    string orderByDescending;

    internal ParseQuery(string className) {
      this.className = className;
    }

    ParseQuery(ParseQuery<T> source) {
      className = source.className;
      where = new Dictionary<string, object>(source.where);
      ors = source.ors;
      orderByDescending = source.orderByDescending;
    }

    public ParseQuery<T> WhereEqualTo(string key, object value) {
      var query = new ParseQuery<T>(this);
      query.where[key] = value;
      return query;
    }

    public ParseQuery<T> OrderByDescending(string key) {
      return new ParseQuery<T>(this) { orderByDescending = key };
    }

    internal ParseQuery<T> Or(IEnumerable<ParseQuery<T>> others) {
      var query = new ParseQuery<T>(className);
      query.ors = new List<Dictionary<string, object>> { where };
      query.ors.AddRange(others.Select(other => other.where));
      return query;
    }

    public Task<IEnumerable<T>> FindAsync() {
      return Ask(spec => ParseServer.Current.Find(spec).Select(row => (T)ParseObject.FromServer(className, row)).ToList().AsEnumerable());
    }

    public Task<T> FirstOrDefaultAsync() {
      return Ask(spec => {
        spec.Limit = 1;
        JObject row = ParseServer.Current.Find(spec).FirstOrDefault();
        return row == null ? null : (T)ParseObject.FromServer(className, row);
      });
    }

    public Task<int> CountAsync() {
      return Ask(spec => ParseServer.Current.Find(spec).Count);
    }

    Task<R> Ask<R>(System.Func<ParseServer.QuerySpec, R> answer) {
      ParseServer.QuerySpec spec;
      try {
        spec = new ParseServer.QuerySpec {
          ClassName = className,
          Where = EncodeWhere(where),
          Ors = ors == null ? null : ors.Select(EncodeWhere).ToList(),
          OrderByDescending = orderByDescending
        };
      } catch (ParseException e) {
        return ParseDispatcher.Run<R>(() => { throw e; });
      }
      return ParseDispatcher.Run(() => answer(spec));
    }

    static JObject EncodeWhere(Dictionary<string, object> constraints) {
      var result = new JObject();
      foreach (var pair in constraints) {
        result[pair.Key] = ParseObject.Encode(pair.Value);
      }
      return result;
    }
  }
}
