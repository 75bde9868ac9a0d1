// Stand-in for the Parse SDK: ParseUser and the signed-in user kept on the device (a file under persistentDataPath).
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Parse {
  public class ParseUser : ParseObject {
    internal const string UserClass = "_User";
    const string DeviceFile = "parse_current_user.json";

    static ParseUser current;
    static string currentFolder;

    internal string SessionToken { get; set; }

    public ParseUser() : base(UserClass) {
    }

    public string Username {
      get {
        string name;
        return TryGetValue<string>("username", out name) ? name : null;
      }
    }

    public static ParseUser CurrentUser {
      get {
        string folder = Application.persistentDataPath;
        if (currentFolder != folder) {
          currentFolder = folder;
          current = Restore(folder);
        }
        return current;
      }
    }

    public static ParseQuery<ParseUser> Query {
      get { return new ParseQuery<ParseUser>(UserClass); }
    }

    public static Task<ParseUser> LogInAsync(string username, string password) {
      return ParseDispatcher.Run(() => {
        string token;
        JObject row = ParseServer.Current.LogIn(username, password, out token);
        return SignedIn(row, token);
      });
    }

    public static Task<ParseUser> BecomeAsync(string sessionToken) {
      return ParseDispatcher.Run(() => SignedIn(ParseServer.Current.UserForSession(sessionToken), sessionToken));
    }

    public static Task LogOutAsync() {
      ParseUser user = CurrentUser;
      SetCurrent(null);
      return ParseDispatcher.Run(() => {
        if (user != null) {
          ParseServer.Current.LogOut(user.SessionToken);
        }
      });
    }

    internal override string SessionForSave() {
      return SessionToken;
    }

    internal static ParseUser SignedIn(JObject row, string sessionToken) {
      var user = (ParseUser)FromServer(UserClass, row);
      user.SessionToken = sessionToken;
      SetCurrent(user);
      return user;
    }

    internal static void Forget() {
      currentFolder = null;
      current = null;
    }

    static void SetCurrent(ParseUser user) {
      currentFolder = Application.persistentDataPath;
      current = user;
      string path = Path.Combine(currentFolder, DeviceFile);
      if (user == null) {
        File.Delete(path);
      } else {
        Directory.CreateDirectory(currentFolder);
        File.WriteAllText(path, new JObject { ["sessionToken"] = user.SessionToken }.ToString());
      }
    }

    static ParseUser Restore(string folder) {
      string path = Path.Combine(folder, DeviceFile);
      if (!File.Exists(path)) {
        return null;
      }
      string token = (string)JObject.Parse(File.ReadAllText(path))["sessionToken"];
      try {
        // The first read of CurrentUser asks the server here, and a session it does not know gives
        // null; the Parse SDK restores the saved user from the device without a server call.
        var user = (ParseUser)FromServer(UserClass, ParseServer.Current.UserForSession(token));
        user.SessionToken = token;
        return user;
      } catch (ParseException) {
        return null;
      }
    }
  }
}
