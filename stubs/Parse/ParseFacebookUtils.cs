// Stand-in for the Parse SDK: ParseFacebookUtils, Facebook sign-in and linking kept as authData on the user.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse {
  public static class ParseFacebookUtils {
    public static bool IsLinked(ParseUser user) {
      Dictionary<string, object> authData;
      return user != null && user.TryGetValue("authData", out authData) && authData.ContainsKey("facebook");
    }

    public static Task<ParseUser> LogInAsync(string facebookId, string accessToken, DateTime expiration) {
      return ParseDispatcher.Run(() => {
        string token;
        var row = ParseServer.Current.LogInWithFacebook(facebookId, accessToken, expiration, out token);
        return ParseUser.SignedIn(row, token);
      });
    }

    public static Task LinkAsync(ParseUser user, string facebookId, string accessToken, DateTime expiration) {
      string session = user.SessionToken;
      string userId = user.ObjectId;
      return ParseDispatcher.Run(() => {
        user.Merge(ParseServer.Current.LinkFacebook(userId, session, facebookId, accessToken, expiration));
      });
    }
  }
}
