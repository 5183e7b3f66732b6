/*
 * Runs a login and then a user management console through a MantaSecurityManager. A UserLoggedOut
 * handler stores the logout type in a static field, which Main reads after the console returns:
 * type 0 is reported as a time-out, and anything else ends with an explicit LogOut call.
 */
using System;
using MantaSecurity;

namespace SecurityManager
{
  class Program
  {
    /// <summary>
    /// Stays -1 unless the UserLoggedOut event fires, so an ordinary return from the console also
    /// takes the explicit LogOut path.
    /// </summary>
    static int logoutReason = -1;
    [STAThread()]
    static void Main()
    {
      try
      {
        //create MantaSecurityManager object
        MantaSecurityManager msm = new MantaSecurityManager();
        msm.UserLoggedOut += new UserLoggedOutDelegate(msm_UserLoggedOut);
        //start the login window
        if (msm.LogIn(null))
        {
          //start the management console
          msm.DisplayUserManagementConsole(null);
          if (logoutReason != 0)
          {
            // Unsubscribing first means a UserLoggedOut raised during LogOut, if any, no longer
            // reaches the handler.
            msm.UserLoggedOut -= new UserLoggedOutDelegate(msm_UserLoggedOut);
            //log out
            msm.LogOut();
          }
          else
          {
            System.Windows.Forms.MessageBox.Show("You have been logged out automatically because of a time-out.", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
          }
        }
        else
        {
          System.Windows.Forms.MessageBox.Show("Log in was not successful.", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
        }
      }
      catch (Exception e)
      {
        // Only this exact message is swallowed silently; any other exception is shown with its
        // type name.
        if (e.Message != "You must start the editing session to perform this operation")
        {
          System.Windows.Forms.MessageBox.Show(e.Message, e.GetType().ToString() + " Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
      }
    }

    /// <summary>
    /// Keeps only logoutType; username is not used.
    /// </summary>
    static void msm_UserLoggedOut(string username, int logoutType)
    {
      logoutReason = logoutType;
    }
  }
}
