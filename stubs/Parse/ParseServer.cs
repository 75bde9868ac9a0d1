// Stand-in for the game's Parse server (parse-server with its Cloud Code): users, sessions and objects kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Parse {
  public sealed class ParseServer {
    const string FileName = "parse_server.json";
    const int RoomSize = 20;

    static ParseServer current;
    static readonly System.Random random = new System.Random();

    readonly string folder;
    JObject classes;
    JObject sessions;

    internal class QuerySpec {
      public string ClassName;
      public JObject Where;
      public List<JObject> Ors;
      public string OrderByDescending;
      public int Limit = 100;
    }

    ParseServer(string folder) {
      this.folder = folder;
    }

    internal static ParseServer Current {
      get {
        string folder = Application.persistentDataPath;
        if (current == null || current.folder != folder) {
          current = new ParseServer(folder);
        }
        return current;
      }
    }

    // Drops what is held in memory; the next call reads the server's file and the device's signed-in user again.
    public static void Reset() {
      current = null;
      ParseUser.Forget();
    }

    string FilePath {
      get { return Path.Combine(folder ?? "", FileName); }
    }

    void Load() {
      if (classes != null) {
        return;
      }
      JObject root = new JObject();
      if (File.Exists(FilePath)) {
        using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(FilePath))) { DateParseHandling = DateParseHandling.None }) {
          root = JObject.Load(reader);
        }
      }
      classes = root["classes"] as JObject ?? new JObject();
      sessions = root["sessions"] as JObject ?? new JObject();
    }

    void Save() {
      if (!string.IsNullOrEmpty(folder)) {
        Directory.CreateDirectory(folder);
      }
      File.WriteAllText(FilePath, new JObject { ["classes"] = classes, ["sessions"] = sessions }.ToString());
    }

    JObject Table(string className) {
      Load();
      var table = classes[className] as JObject;
      if (table == null) {
        table = new JObject();
        classes[className] = table;
      }
      return table;
    }

    static string NewId(int length) {
      const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
      var id = new char[length];
      for (int i = 0; i < id.Length; i++) {
        id[i] = chars[random.Next(chars.Length)];
      }
      return new string(id);
    }

    static string Now() {
      return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
    }

    static JObject Pointer(string className, string objectId) {
      return new JObject { ["__type"] = "Pointer", ["className"] = className, ["objectId"] = objectId };
    }

    // What a client gets to see of a row.
    static JObject ClientView(JObject row) {
      var view = (JObject)row.DeepClone();
      view.Remove("password");
      return view;
    }

    JObject Row(string className, string objectId) {
      var row = objectId == null ? null : Table(className)[objectId] as JObject;
      if (row == null) {
        throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
      }
      return row;
    }

    JObject Insert(string className, JObject fields) {
      var table = Table(className);
      string id = NewId(10);
      while (table[id] != null) {
        id = NewId(10);
      }
      var row = new JObject { ["objectId"] = id, ["createdAt"] = Now(), ["updatedAt"] = Now() };
      foreach (var prop in fields.Properties()) {
        row[prop.Name] = prop.Value.DeepClone();
      }
      table[id] = row;
      return row;
    }

    // ---- objects and queries

    internal JObject Get(string className, string objectId) {
      return ClientView(Row(className, objectId));
    }

    internal JObject Create(string className, JObject fields, string sessionToken) {
      if (className == ParseUser.UserClass) {
        throw new ParseException(ParseException.ErrorCode.SessionMissing, "Users sign up through the cloud functions.");
      }
      var row = Insert(className, fields);
      Save();
      return ClientView(row);
    }

    internal JObject Update(string className, string objectId, JObject fields, string sessionToken) {
      var row = Row(className, objectId);
      if (className == ParseUser.UserClass) {
        if (sessionToken == null || (string)sessions[sessionToken] != objectId) {
          throw new ParseException(ParseException.ErrorCode.SessionMissing, "Cannot modify user " + objectId + ".");
        }
        string username = (string)fields["username"];
        if (username != null && FindUser("username", username, objectId) != null) {
          throw new ParseException(ParseException.ErrorCode.UsernameTaken, "Account already exists for this username.");
        }
      }
      foreach (var prop in fields.Properties()) {
        row[prop.Name] = prop.Value.DeepClone();
      }
      row["updatedAt"] = Now();
      Save();
      return ClientView(row);
    }

    internal List<JObject> Find(QuerySpec spec) {
      IEnumerable<JObject> rows = Table(spec.ClassName).Properties().Select(p => (JObject)p.Value)
        .Where(row => Matches(row, spec.Where) && (spec.Ors == null || spec.Ors.Any(or => Matches(row, or))));
      if (spec.OrderByDescending != null) {
        rows = rows.OrderByDescending(row => row[spec.OrderByDescending], Comparer<JToken>.Create(CompareValues));
      }
      return rows.Take(spec.Limit).Select(ClientView).ToList();
    }

    static bool Matches(JObject row, JObject constraints) {
      foreach (var prop in constraints.Properties()) {
        JToken value = row[prop.Name];
        if (value == null) {
          if (prop.Value.Type != JTokenType.Null) {
            return false;
          }
        } else if (CompareValues(value, prop.Value) != 0 && !JToken.DeepEquals(value, prop.Value)) {
          return false;
        }
      }
      return true;
    }

    static int CompareValues(JToken a, JToken b) {
      if (a == null || b == null) {
        return a == null ? (b == null ? 0 : -1) : 1;
      }
      var va = a as JValue;
      var vb = b as JValue;
      if (va == null || vb == null) {
        return JToken.DeepEquals(a, b) ? 0 : string.CompareOrdinal(a.ToString(), b.ToString());
      }
      bool na = va.Type == JTokenType.Integer || va.Type == JTokenType.Float;
      bool nb = vb.Type == JTokenType.Integer || vb.Type == JTokenType.Float;
      if (na && nb) {
        return ((double)va).CompareTo((double)vb);
      }
      if (va.Type != vb.Type) {
        return va.Type.CompareTo(vb.Type);
      }
      return string.CompareOrdinal(va.ToString(CultureInfo.InvariantCulture), vb.ToString(CultureInfo.InvariantCulture));
    }

    // ---- users and sessions

    JObject FindUser(string key, string value, string exceptId = null) {
      return Table(ParseUser.UserClass).Properties().Select(p => (JObject)p.Value)
        .FirstOrDefault(row => (string)row[key] == value && (string)row["objectId"] != exceptId);
    }

    JObject NewUser(string username, JObject extra) {
      var fields = extra ?? new JObject();
      fields["username"] = username;
      fields["password"] = Guid.NewGuid().ToString("N");
      return Insert(ParseUser.UserClass, fields);
    }

    string NewSession(JObject user) {
      string token = "r:" + NewId(32);
      sessions[token] = (string)user["objectId"];
      return token;
    }

    JObject SessionUser(string sessionToken) {
      Load();
      string userId = sessionToken == null ? null : (string)sessions[sessionToken];
      var user = userId == null ? null : Table(ParseUser.UserClass)[userId] as JObject;
      if (user == null) {
        throw new ParseException(ParseException.ErrorCode.InvalidSessionToken, "Invalid session token.");
      }
      return user;
    }

    internal JObject LogIn(string username, string password, out string sessionToken) {
      var user = username == null ? null : FindUser("username", username);
      // A missing username or password gives ObjectNotFound here, whereas parse-server answers
      // those with UsernameMissing and PasswordMissing.
      if (user == null || password == null || (string)user["password"] != password) {
        throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Invalid username/password.");
      }
      sessionToken = NewSession(user);
      Save();
      return ClientView(user);
    }

    internal JObject UserForSession(string sessionToken) {
      return ClientView(SessionUser(sessionToken));
    }

    internal void LogOut(string sessionToken) {
      Load();
      if (sessionToken != null && sessions.Remove(sessionToken)) {
        Save();
      }
    }

    /// <summary>
    /// Only non-empty values and an unexpired date are checked here; parse-server confirms the
    /// token with Facebook before accepting it.
    /// </summary>
    static JObject FacebookAuth(string facebookId, string accessToken, DateTime expiration) {
      if (string.IsNullOrEmpty(facebookId) || string.IsNullOrEmpty(accessToken) || expiration.ToUniversalTime() < DateTime.UtcNow) {
        throw new ParseException(ParseException.ErrorCode.OtherCause, "Invalid Facebook session.");
      }
      return new JObject {
        ["id"] = facebookId,
        ["access_token"] = accessToken,
        ["expiration_date"] = expiration.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture)
      };
    }

    JObject FacebookUser(string facebookId) {
      return Table(ParseUser.UserClass).Properties().Select(p => (JObject)p.Value)
        .FirstOrDefault(row => (string)row.SelectToken("authData.facebook.id") == facebookId);
    }

    internal JObject LogInWithFacebook(string facebookId, string accessToken, DateTime expiration, out string sessionToken) {
      var auth = FacebookAuth(facebookId, accessToken, expiration);
      var user = FacebookUser(facebookId) ?? NewUser(NewId(25), new JObject { ["authData"] = new JObject() });
      user["authData"]["facebook"] = auth;
      sessionToken = NewSession(user);
      Save();
      return ClientView(user);
    }

    internal JObject LinkFacebook(string userId, string sessionToken, string facebookId, string accessToken, DateTime expiration) {
      var user = SessionUser(sessionToken);
      if ((string)user["objectId"] != userId) {
        throw new ParseException(ParseException.ErrorCode.SessionMissing, "Cannot modify user " + userId + ".");
      }
      var auth = FacebookAuth(facebookId, accessToken, expiration);
      var owner = FacebookUser(facebookId);
      if (owner != null && owner != user) {
        throw new ParseException(ParseException.ErrorCode.AccountAlreadyLinked, "this auth is already used");
      }
      if (!(user["authData"] is JObject)) {
        user["authData"] = new JObject();
      }
      user["authData"]["facebook"] = auth;
      user["updatedAt"] = Now();
      Save();
      return ClientView(user);
    }

    // ---- Cloud Code

    internal object CallFunction(string name, JObject args, string sessionToken) {
      switch (name) {
        case "registerAnonymousWithSession":
          return RegisterAnonymousWithSession((string)args["guid"]);
        case "loginGooglePlay":
          return LogInWithPlatformId("googlePlayId", (string)args["googlePlayId"]);
        case "loginGameCenter":
          return LogInWithPlatformId("gameCenterId", (string)args["gameCenterId"]);
        case "getServerUtcDateTime":
          return DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
        case "getTournamentTime":
          return (float)(TournamentStart(DateTime.UtcNow).AddDays(7) - DateTime.UtcNow).TotalSeconds;
        case "joinTournament":
          return JoinTournament(SessionUser(sessionToken), (int?)args["prestigeLevel"] ?? 0, (string)args["playerName"]);
        default:
          throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Invalid function: \"" + name + "\"");
      }
    }

    string RegisterAnonymousWithSession(string guid) {
      if (string.IsNullOrEmpty(guid)) {
        return new JObject { ["error"] = "guid is required" }.ToString(Formatting.None);
      }
      if (FindUser("username", guid) != null) {
        return new JObject { ["error"] = "Account already exists for this username." }.ToString(Formatting.None);
      }
      string token = NewSession(NewUser(guid, null));
      Save();
      return new JObject { ["sessionToken"] = token }.ToString(Formatting.None);
    }

    Dictionary<string, object> LogInWithPlatformId(string key, string id) {
      if (string.IsNullOrEmpty(id)) {
        throw new ParseException(ParseException.ErrorCode.ScriptFailed, key + " is required");
      }
      var user = FindUser(key, id);
      if (user == null) {
        user = NewUser(NewId(25), new JObject { [key] = id });
        Save();
      }
      return new Dictionary<string, object> { { "x", (string)user["username"] }, { "y", (string)user["password"] } };
    }

    // Tournaments run in weekly windows starting Monday 00:00 UTC.
    static DateTime TournamentStart(DateTime utcNow) {
      return utcNow.Date.AddDays(-(((int)utcNow.DayOfWeek + 6) % 7));
    }

    string JoinTournament(JObject user, int prestigeLevel, string playerName) {
      string week = TournamentStart(DateTime.UtcNow).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
      int bracket = Math.Max(0, prestigeLevel) / 5;
      var userPointer = Pointer(ParseUser.UserClass, (string)user["objectId"]);
      var rooms = Table("TournamentRooms").Properties().Select(p => (JObject)p.Value).Where(room => (string)room["week"] == week).ToList();
      var players = Table("TournamentRoomPlayers").Properties().Select(p => (JObject)p.Value).ToList();

      foreach (var row in players) {
        if (JToken.DeepEquals(row["user"], userPointer) && rooms.Any(room => (string)row.SelectToken("tournamentRoom.objectId") == (string)room["objectId"])) {
          row["playerName"] = playerName ?? (string)row["playerName"];
          Save();
          return (string)row.SelectToken("tournamentRoom.objectId");
        }
      }

      var joined = rooms.FirstOrDefault(room => (int)room["bracket"] == bracket && (int)room["playerCount"] < RoomSize);
      if (joined == null) {
        joined = Insert("TournamentRooms", new JObject { ["week"] = week, ["bracket"] = bracket, ["playerCount"] = 0 });
      }
      Insert("TournamentRoomPlayers", new JObject {
        ["tournamentRoom"] = Pointer("TournamentRooms", (string)joined["objectId"]),
        ["user"] = userPointer,
        ["isGhost"] = false,
        ["playerName"] = playerName ?? "",
        ["progress"] = 0
      });
      joined["playerCount"] = (int)joined["playerCount"] + 1;
      Save();
      return (string)joined["objectId"];
    }
  }
}
