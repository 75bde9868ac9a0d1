// Stand-in for the Facebook SDK for Unity: answers the SDK's calls a frame later from a hidden object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity {
  internal class FacebookDispatcher : MonoBehaviour {
    static FacebookDispatcher instance;
    readonly List<Action> pending = new List<Action>();

    internal static void Later(Action action) {
      if (instance == null) {
        var go = new GameObject("[Facebook]");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<FacebookDispatcher>();
      }
      instance.pending.Add(action);
    }

    void Update() {
      var due = new List<Action>(pending);
      pending.Clear();
      foreach (var action in due) {
        action();
      }
    }
  }
}
