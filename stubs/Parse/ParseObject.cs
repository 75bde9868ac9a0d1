// Stand-in for the Parse SDK: ParseObject, a row of a class on the Parse server (stand-in server in ParseServer.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse {
  public class ParseObject {
    internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();
    internal readonly HashSet<string> dirty = new HashSet<string>();

    public string ClassName { get; private set; }
    public string ObjectId { get; internal set; }

    public ParseObject(string className) {
      ClassName = className;
    }

    public object this[string key] {
      get { return Get<object>(key); }
      set {
        fields[key] = value;
        dirty.Add(key);
      }
    }

    public T Get<T>(string key) {
      object value;
      if (!fields.TryGetValue(key, out value)) {
        throw new KeyNotFoundException("Key " + key + " not found on " + ClassName);
      }
      return ConvertTo<T>(value);
    }

    public bool TryGetValue<T>(string key, out T result) {
      object value;
      if (fields.TryGetValue(key, out value)) {
        try {
          result = ConvertTo<T>(value);
          return true;
        } catch (InvalidCastException) {
        } catch (FormatException) {
        } catch (OverflowException) {
        }
      }
      result = default(T);
      return false;
    }

    public bool HasSameId(ParseObject other) {
      return other != null && ObjectId != null && ClassName == other.ClassName && ObjectId == other.ObjectId;
    }

    public Task SaveAsync() {
      var sent = new List<string>(dirty);
      JObject changes;
      try {
        changes = new JObject();
        foreach (string key in sent) {
          changes[key] = Encode(fields[key]);
        }
      } catch (ParseException e) {
        return ParseDispatcher.Run(() => { throw e; });
      }
      string session = SessionForSave();
      return ParseDispatcher.Run(() => {
        JObject row = ObjectId == null
          ? ParseServer.Current.Create(ClassName, changes, session)
          : ParseServer.Current.Update(ClassName, ObjectId, changes, session);
        foreach (string key in sent) {
          dirty.Remove(key);
        }
        Merge(row);
      });
    }

    internal virtual string SessionForSave() {
      ParseUser user = ParseUser.CurrentUser;
      return user != null ? user.SessionToken : null;
    }

    public static ParseObject CreateWithoutData(string className, string objectId) {
      ParseObject obj = className == ParseUser.UserClass ? new ParseUser() : new ParseObject(className);
      obj.ObjectId = objectId;
      return obj;
    }

    public static ParseQuery<ParseObject> GetQuery(string className) {
      return new ParseQuery<ParseObject>(className);
    }

    internal static ParseObject FromServer(string className, JObject row) {
      ParseObject obj = CreateWithoutData(className, (string)row["objectId"]);
      obj.Merge(row);
      return obj;
    }

    internal void Merge(JObject row) {
      ObjectId = (string)row["objectId"];
      foreach (var prop in row.Properties()) {
        if (prop.Name == "objectId" || prop.Name == "createdAt" || prop.Name == "updatedAt" || dirty.Contains(prop.Name)) {
          continue;
        }
        fields[prop.Name] = Decode(prop.Value);
      }
    }

    internal static T ConvertTo<T>(object value) {
      if (value == null) {
        if (default(T) == null) {
          return default(T);
        }
        throw new InvalidCastException("null is not a " + typeof(T).Name);
      }
      if (value is T) {
        return (T)value;
      }
      Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
      if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target)) {
        return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
      }
      throw new InvalidCastException(value.GetType().Name + " is not a " + typeof(T).Name);
    }

    internal static JToken Encode(object value) {
      if (value == null) {
        return JValue.CreateNull();
      }
      var obj = value as ParseObject;
      if (obj != null) {
        if (obj.ObjectId == null) {
          // Saving a pointer to an unsaved object fails here, whereas the Parse SDK saves such
          // unsaved objects first.
          throw new ParseException(ParseException.ErrorCode.MissingObjectId, "A pointer to an unsaved " + obj.ClassName + " cannot be saved.");
        }
        return new JObject { ["__type"] = "Pointer", ["className"] = obj.ClassName, ["objectId"] = obj.ObjectId };
      }
      if (value is DateTime) {
        return new JObject { ["__type"] = "Date", ["iso"] = ((DateTime)value).ToUniversalTime().ToString("o", CultureInfo.InvariantCulture) };
      }
      var dict = value as IDictionary<string, object>;
      if (dict != null) {
        var result = new JObject();
        foreach (var pair in dict) {
          result[pair.Key] = Encode(pair.Value);
        }
        return result;
      }
      if (!(value is string) && value is IEnumerable) {
        var array = new JArray();
        foreach (object item in (IEnumerable)value) {
          array.Add(Encode(item));
        }
        return array;
      }
      return JToken.FromObject(value);
    }

    internal static object Decode(JToken token) {
      var obj = token as JObject;
      if (obj != null) {
        string type = (string)obj["__type"];
        if (type == "Pointer") {
          return CreateWithoutData((string)obj["className"], (string)obj["objectId"]);
        }
        if (type == "Date") {
          return DateTime.Parse((string)obj["iso"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
        var dict = new Dictionary<string, object>();
        foreach (var prop in obj.Properties()) {
          dict[prop.Name] = Decode(prop.Value);
        }
        return dict;
      }
      var array = token as JArray;
      if (array != null) {
        var list = new List<object>();
        foreach (JToken item in array) {
          list.Add(Decode(item));
        }
        return list;
      }
      return ((JValue)token).Value;
    }
  }
}
