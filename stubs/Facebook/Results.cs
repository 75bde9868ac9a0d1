// Stand-in for the Facebook SDK for Unity: the result types handed to FacebookDelegate callbacks.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity {
  public interface IResult {
    string Error { get; }
    bool Cancelled { get; }
    IDictionary<string, object> ResultDictionary { get; }
    string RawResult { get; }
  }

  public interface ILoginResult : IResult {
    AccessToken AccessToken { get; }
  }

  public interface IGraphResult : IResult {
  }

  internal class FacebookResult : ILoginResult, IGraphResult {
    public string Error { get; set; }
    public bool Cancelled { get; set; }
    public IDictionary<string, object> ResultDictionary { get; private set; }
    public AccessToken AccessToken { get; set; }

    public string RawResult {
      // Serialized from ResultDictionary here; the SDK keeps the response text as it arrived.
      get { return ResultDictionary == null ? null : JsonConvert.SerializeObject(ResultDictionary); }
    }

    public FacebookResult(IDictionary<string, object> result) {
      ResultDictionary = result;
    }
  }
}
