// Stand-in for the Parse SDK's task plumbing: finishes Parse tasks on a later frame, on the game's thread.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse {
  internal class ParseDispatcher : MonoBehaviour {
    const int FramesToAnswer = 2;

    static ParseDispatcher instance;

    class Pending {
      public int Frames;
      public Action Finish;
    }

    readonly List<Pending> pending = new List<Pending>();

    internal static Task<T> Run<T>(Func<T> work) {
      var tcs = new TaskCompletionSource<T>();
      Enqueue(() => {
        T result;
        try {
          result = work();
        } catch (ParseException e) {
          tcs.SetException(e);
          return;
        } catch (Exception e) {
          tcs.SetException(new ParseException(ParseException.ErrorCode.OtherCause, e.Message, e));
          return;
        }
        tcs.SetResult(result);
      });
      return tcs.Task;
    }

    internal static Task Run(Action work) {
      return Run<object>(() => { work(); return null; });
    }

    static void Enqueue(Action finish) {
      if (instance == null) {
        var go = new GameObject("[Parse]");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<ParseDispatcher>();
      }
      instance.pending.Add(new Pending { Frames = FramesToAnswer, Finish = finish });
    }

    void Update() {
      var due = new List<Pending>();
      foreach (var p in pending) {
        if (--p.Frames <= 0) {
          due.Add(p);
        }
      }
      foreach (var p in due) {
        pending.Remove(p);
        p.Finish();
      }
    }
  }
}
