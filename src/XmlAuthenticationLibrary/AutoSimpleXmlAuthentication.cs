/*
 * Lets the inherited log-in flow run without a prompt by supplying stored default credentials.
 * Initialise sets the user name and password, then the explicit AutoLogIn hands GetUserCredentials
 * to LogIn, which receives those stored values.
 */
using System;
using NormeRex.PlugIns.Interfaces.Security;
using NormeRex.Security.Common;

namespace XmlAuthenticationLibrary
{
  public class AutoSimpleXmlAuthentication : SimpleXmlAuthentication, IDefaultCredentialsContainer
  {
    private string _defaultUserName;
    private string _defaultPassword;

    // Required for childs.
    // ReSharper disable once UnusedMember.Global
    public string DefaultUserName
    {
      get { return _defaultUserName; }
      set { _defaultUserName = value; }
    }

    // Required for childs.
    // ReSharper disable once UnusedMember.Global
    public string DefaultPassword
    {
      get { return _defaultPassword; }
      set { _defaultPassword = value; }
    }

    public void Initialise(string userName, string password)
    {
      DefaultUserName = userName;
      DefaultPassword = password;
    }

    bool IDefaultCredentialsContainer.AutoLogIn()
    {
      string providedUserName;
      var result = LogIn(GetUserCredentials, null, out providedUserName);
      // A null or empty string from LogIn counts as success; any other text means the log-in
      // failed.
      return string.IsNullOrEmpty(result);
    }

    protected override UserCredentials? GetUserCredentials(object ownerWindowHandle)
    {
      // Ignores the window handle and returns whatever Initialise or the setters last stored,
      // possibly nulls.
      return new UserCredentials(DefaultUserName, DefaultPassword);
    }

    public override string AutoLogIn(string userName, string password)
    {
      throw new InvalidOperationException("The operation is not supported for non-UI authentication.");
    }
  }
}
