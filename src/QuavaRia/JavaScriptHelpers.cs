using System;
using System.Web;
using System.Web.Caching;
using DLogs;
using System.Diagnostics;

    public static class JavaScriptHelpers
    {
        public static string CreateTempDisable(string clientId, int timeOutMs, out string functionName)
        {
            Debug.Assert(!String.IsNullOrEmpty(clientId));
            Debug.Assert(timeOutMs > 0);

            // All of the threads are clashing with each other at the time of the update, so a temp disble is added to remove the write thread clash.
            // Is used as a clean up method, see the Javascript for the files being loaded, this removes it later.
            functionName = "fncDisableWrites" + clientId;

            // Braces are doubled for String.Format. clientId appears in a function name and as a
            // bare global reference to the element, so it must be a valid script identifier. A
            // timeOutMs of 2000 re-enables the control after two seconds.
            string strTempDisable = String.Format(
@"							           
function {2}()            
{{            
    //control disable
{0}.disabled = true;
window.setTimeout(
 function() {{ {0}.disabled = false; }}
              ,{1}
                 );
}}",
      clientId, timeOutMs.ToString(), functionName);

            return strTempDisable;
        }

        /// <summary>
        /// Are useful for disabling submits buttons after clicking to protect from double submissions.
        /// </summary>
        public static string DisableElement(string clientId, bool disableState)
        {
            string strDisableFunction = String.Format(
@"        
function disableElement{0}()
{{
  document.getElementById('{0}').disabled = {1}; 
}}"
             , clientId, disableState.ToString().ToLower());

            return strDisableFunction;
        }
   
}
