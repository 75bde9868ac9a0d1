/// <summary>
/// Plain holder of a user's id and display name.
/// </summary>
public class FBUser {

  public string m_userId;
  public string m_name;

  public FBUser (string _userId, string _name) {
    m_userId = _userId;
    m_name = _name;
  }
}
