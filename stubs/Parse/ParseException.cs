// Stand-in for the Parse SDK: ParseException with the error codes the game and the server stand-in use.
using System;

namespace Parse {
  public class ParseException : Exception {
    public enum ErrorCode {
      OtherCause = -1,
      ConnectionFailed = 100,
      ObjectNotFound = 101,
      InvalidQuery = 102,
      MissingObjectId = 104,
      ScriptFailed = 141,
      UsernameTaken = 202,
      SessionMissing = 206,
      AccountAlreadyLinked = 208,
      InvalidSessionToken = 209
    }

    public ErrorCode Code { get; private set; }

    public ParseException(ErrorCode code, string message, Exception innerException = null)
      : base(message, innerException) {
      Code = code;
    }
  }
}
