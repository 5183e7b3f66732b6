/*
 * Reads security options and saves them with a password management flag.
 */
namespace NormeRex.PlugIns.Interfaces.Security
{
  public interface ISecurityOptionsManagement
  {
    ISecurityOptions GetOptions();
    void SaveOptions(ISecurityOptions securityOptions, bool passwordManagement);
  }
}
