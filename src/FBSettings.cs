/*
 * Static access to plugin settings kept in a ScriptableObject asset. Every property goes through
 * the lazily loaded Instance, and each setter writes only when the new value differs and then
 * calls DirtyEditor. The stored settings are read and write permission lists, a pause time-scale
 * flag and the profile picture size.
 */
using UnityEngine;
using System.Collections.Generic;

public class FBSettings : ScriptableObject {

  private const string FBSettingsAssetName = "FBSettings";
  private const string FBSettingsPath = "EvmevanPlugin/Facebook/Resources";
  private const string FBSettingsAssetExtension = ".asset";

  private static FBSettings instance;
  
  [SerializeField]
  private List<string> appReadPermissions = new List<string>();
  
  [SerializeField]
  private List<string> appWritePermissions = new List<string>();
  
  [SerializeField]
  private bool setTimeScaleZeroWhenPause = true;
  
  [SerializeField]
  private Vector2 profilePicSize = new Vector2(80, 80);

  public static List<string> AppReadPermissions { 
    get { return FBSettings.Instance.appReadPermissions; }
    set {
      // != on a List compares references, so editing items inside the same list does not reach
      // DirtyEditor; SettingsChanged calls it directly.
      if (FBSettings.Instance.appReadPermissions != value) {
        FBSettings.Instance.appReadPermissions = value;
        DirtyEditor ();
      }
    }
  }
  
  public static List<string> AppWritePermissions {
    get { return FBSettings.Instance.appWritePermissions; }
    set {
      if (FBSettings.Instance.appWritePermissions != value) {
        FBSettings.Instance.appWritePermissions = value;
        DirtyEditor();
      }
    } 
  }
  
  public static bool SetTimeScalePauseZero {
    get { return FBSettings.Instance.setTimeScaleZeroWhenPause; }
    set {
      if (FBSettings.Instance.setTimeScaleZeroWhenPause != value) {
        FBSettings.Instance.setTimeScaleZeroWhenPause = value;
        DirtyEditor ();
      }
    }
  }

  public static Vector2 ProfilePicSize {
    get { return FBSettings.Instance.profilePicSize; }
    set {
      if (FBSettings.Instance.profilePicSize != value) {
        FBSettings.Instance.profilePicSize = value;
        DirtyEditor();
      }
    }
  }
  
  /// <summary>
  /// Width and height read the stored vector directly, so the default 80x80 gives 80 for each.
  /// </summary>
  public static float ProfilePicWidth {
    get { return FBSettings.Instance.profilePicSize.x; }
  }
  
  public static float ProfilePicHeight{
    get { return FBSettings.Instance.profilePicSize.y; }
  }

  private static FBSettings Instance {
    get {
      if (FBSettings.instance == null) {
        // Resources.Load looks the asset up by name in any Resources folder. When none is found, a
        // new in-memory instance with the field defaults is cached and used instead.
        FBSettings.instance = Resources.Load(FBSettingsAssetName) as FBSettings;
        
        if (FBSettings.instance == null) {
          FBSettings.instance = ScriptableObject.CreateInstance<FBSettings>();
        }
        
      }
      
      return FBSettings.instance;
    }
  }

  public static void SettingsChanged () {
    DirtyEditor();
  }

  private static void DirtyEditor() {
  }

}
