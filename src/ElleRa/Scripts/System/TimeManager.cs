/*
 * Estimates server UTC time by fetching it from a Parse cloud function and adding the real time
 * elapsed since that fetch. A sync runs on Start, every 120 seconds while unsynced, after a pause
 * of more than 60 seconds, and on any read of ServerUtcTime while unsynced; the
 * isGettingServerTime flag lets only one fetch run at a time. Before the first success, the value
 * starts from device UtcNow or from saved data. OnServerTimeSynced fires after each success.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

public class TimeManager : MonoSingleton<TimeManager>, ISaveGameDataHandler {
	public event Action OnServerTimeSynced;
	public bool IsServerTimeSync { get; private set; }

	DateTime _serverUtcTime = DateTime.UtcNow;
	public DateTime ServerUtcTime {
		get {
			if(!IsServerTimeSync) {
				SyncServerTime();
			}
			// Example: synced to T when realtimeSinceStartup was 100, a read at 160 returns T plus
			// 60 seconds.
			return _serverUtcTime.AddSeconds(Time.realtimeSinceStartup - timeOffset);
		}
	}

	protected override void init () {
		base.init();

		SaveGameSystem.Instance.RegisterSaveGameData("Time", this);
	}
	
	void Start() {
		SyncServerTime();
		InvokeRepeating("CheckServerTimeSynced", 120, 120);
	}

	float timeOffset = 0;
	bool isGettingServerTime = false;
	public void SyncServerTime() {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}

		if(!isGettingServerTime) {
			// Stays false if the fetch fails, so the 120-second check tries again.
			IsServerTimeSync = false;
			StartCoroutine(GetServerUtcTimeCoroutine());
		}
	}

    IEnumerator GetServerUtcTimeCoroutine() {
		System.Threading.Tasks.Task<string> tsk = null;

		isGettingServerTime = true;

		try {
			tsk = Parse.ParseCloud.CallFunctionAsync<string>("getServerUtcDateTime", new Dictionary<string, object>());
		}
		catch(Exception ex) {
			Debug.LogWarning(ex.Message);
			isGettingServerTime = false;
			yield break;
		}

		// Stops waiting after 30 seconds; an unfinished task then falls into the fault branch and
		// the time is left unchanged.
		Timeout timeoutCheck = TimeoutHelper.CreateTimeout(30f);

		while(!tsk.IsCompleted && !timeoutCheck.HasReached) {
			yield return null;
		}

		if(tsk.IsCanceled) {
			Debug.LogWarning("getServerUtcDateTime is canceled!");
		}
		else if(tsk.IsFaulted || !tsk.IsCompleted) {
		}
		else {
			_serverUtcTime = DateTime.Parse(tsk.Result).ToUniversalTime();
			IsServerTimeSync = true;
			// Anchors the parsed time to the current realtime, so later reads add only the time
			// elapsed since now.
			timeOffset = Time.realtimeSinceStartup;

			if(OnServerTimeSynced != null) {
				OnServerTimeSynced();
			}
		}

		isGettingServerTime = false;
	}

	void CheckServerTimeSynced() {
		if(!IsServerTimeSync) {
			SyncServerTime();
		}
	}

	DateTime? applicationPauseTime = null;
	void OnApplicationPause(bool pause) {
		if(!pause) {
			if(applicationPauseTime != null) {
				// Only pauses longer than 60 seconds trigger a resync.
				if(DateTime.UtcNow.Subtract((DateTime)applicationPauseTime).TotalSeconds > 60) {
					SyncServerTime();
				}
			}
		}
		else {
			applicationPauseTime = DateTime.UtcNow;
		}
	}

	#region ISaveGameData methods
	public string GetSaveGameData() {
		return JsonConvert.SerializeObject(ServerUtcTime);	
	}

	public void LoadSaveGameData(int versionNumber, string dataString) {
		// Saved time serves only as a fallback before the first successful sync, and a sync is
		// requested either way.
		if(!IsServerTimeSync) {
			_serverUtcTime = JsonConvert.DeserializeObject<DateTime>(dataString);
			timeOffset = Time.realtimeSinceStartup;
		}

		SyncServerTime();
	}
	#endregion
}
