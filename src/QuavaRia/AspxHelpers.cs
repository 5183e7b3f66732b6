/*
 * Static helpers for ASP.NET Web Forms pages: they find controls in the control tree, read the
 * signed-in user's membership key, redirect by authentication state, register client script, save
 * and restore hot spot collections as XML, apply an IE6 PNG style workaround and stream files to
 * the client. Most of them work on the request through HttpContext.Current or an HttpResponse, so
 * they are only meaningful while a request is running. SerializeHotspots and DeserializeHotspots
 * are a pair: the first writes each hot spot's type name and its saved view state as Base64 text,
 * and the second rebuilds each object from that type name and loads the state back. The redirect
 * helpers end the response, so page code after them does not run.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Web.Security;
using System.Text;
using System.Reflection;
using System.Web.Compilation;

using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;

/// <summary>
/// This class is a set of helper methods which are used to make ASPX.NET development easier.
/// </summary>
public static class AspxHelpers
{
    /// <summary>
    /// Depth-first, pre-order search that tests Root itself before its children, so a matching Root
    /// is returned at once and the first match in tree order wins. Unlike Control.FindControl it
    /// walks into every child, across naming containers. It returns null when nothing in the
    /// subtree has that ID.
    /// </summary>
    public static Control FindControlRecursive(Control Root, string Id)
    {
        Debug.Assert(Root != null);
        Debug.Assert(!string.IsNullOrEmpty(Id));

        if (Root.ID == Id)
        {
            return Root;
        }

        // Each child is searched completely before the next one, so the recursion goes as deep as
        // the control tree is nested.
        foreach (Control Ctl in Root.Controls)
        {
            Control FoundCtl = FindControlRecursive(Ctl, Id);
            if (FoundCtl != null)
            {
                return FoundCtl;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds a control inside a content place holder of a master page
    /// </summary>
    public static Control FindControlInContentPlaceHolder(MasterPage master, string contentPlaceHolderID, string controlID)
    {
        // The direct cast throws InvalidCastException if the control found under that ID is not a
        // ContentPlaceHolder; only a missing control reaches the null check below.
        ContentPlaceHolder ph = (ContentPlaceHolder)master.FindControl(contentPlaceHolderID);
        if (ph == null)
        {
            throw new Exception("No content place holder with ID = " + contentPlaceHolderID);
        }

        // The lookup is done from the placeholder, so the ID is resolved within the placeholder's
        // naming scope rather than the master page's.
        Control ctrl = ph.FindControl(controlID);
        if (ctrl == null)
        {
            throw new Exception(controlID + " in content place holder " + ph);
        }

        return ctrl;
    }

    /// <summary>
    /// Gives an empty string when nobody is signed in, the provider key string on success, or an
    /// HTML-formatted message when an AccessViolationException is raised. Callers therefore cannot
    /// tell a key from a message by type alone. Other exceptions, such as the FileNotFoundException
    /// below, still propagate.
    /// </summary>
    public static string GetAuthenticatedUsersStrGuidOrNot()
    {
        // do the below.. but wrapped with a safety net
        if (IsUserAuthenticated())
        {
            try
            {
                return GetAuthenticatedUsersStrGuid();
            }
            catch (AccessViolationException e)
            {
                return String.Format("AspxHelpers.cs: guid not found:<br/>{0}<br/><br/>", e.Message);
            }
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Works out what the current logged-in user is logged in as
    /// </summary>
    public static string GetAuthenticatedUsersStrGuid()
    {
        // check authenticated
        if (IsUserAuthenticated() == false)
        {
            throw new AccessViolationException("User is not authenticated.");
        }

        // check profile
        if (HttpContext.Current.Profile == null)
        {
            // When no profile is available, a request whose physical file does not exist is
            // reported as FileNotFoundException in preference to the timeout message.
            if (File.Exists(HttpContext.Current.Request.PhysicalPath) == false)
            {
                throw new FileNotFoundException(HttpContext.Current.Request.PhysicalPath);
            }

            throw new AccessViolationException("HttpContext.Current.Profile is null. If you see this it's likely to be a timeout issue.  Have you fiddled with timeout settings in Web.config?");
        }

        // check username
        string UserName = HttpContext.Current.Profile.UserName;
        if (UserName == null)
        {
            throw new AccessViolationException("User is not authenticated.");
        }

        // get guid
        MembershipUser curUser = Membership.GetUser(UserName);
        // ProviderUserKey is whatever object the configured membership provider uses as the user
        // key; its ToString form is returned.
        return curUser.ProviderUserKey.ToString();
    }

    /// <summary>
    /// Is a user authenticated by the application or not
    /// </summary>
    public static bool IsUserAuthenticated()
    {
        // Reads HttpContext.Current, so it must be called on a request thread.
        return HttpContext.Current.User.Identity.IsAuthenticated;
    }

    /// <summary>
    /// Sends the client to the home page only when the request is anonymous; signed-in users fall
    /// through with no effect.
    /// </summary>
    public static void RedirectUnauthenticatedHome(this HttpResponse response)
    {
        if (IsUserAuthenticated() == false)
        {
            RedirectHome(response);
        }
    }

    public static void RedirectUnauthenticatedLogin(this HttpResponse response, Page page)
    {
        if (IsUserAuthenticated() == false)
        {
            RedirectLogin(response, page);
        }
    }

    public static void RedirectHome(this HttpResponse response)
    {
        // Passing true ends the response after the redirect header is set, so the rest of the page
        // lifecycle is skipped.
        response.Redirect("~/main.aspx", true);
    }

    public static void RedirectLogin(this HttpResponse response, Page page)
    {
        // The current raw URL is URL-encoded into one query parameter so the login page can send
        // the user back, e.g. /a.aspx?x=1 becomes %2fa.aspx%3fx%3d1.
        string strUrl = String.Format("~/Login.aspx?OrigionalPage={0}", HttpUtility.UrlEncode(page.Request.RawUrl.ToString()));
        response.Redirect(strUrl, true);
    }

    public static void RedirectToErrorMsg(this HttpResponse response, string strMessage)
    {
        // The message reaches the general error page in its Message query parameter.
        response.Redirect("~/MainGeneralError.aspx?Message=" + HttpUtility.HtmlEncode(strMessage), true);
    }

    public static void RedirectUnauthenticatedWithWarning(this HttpResponse response)
    {
        if (IsUserAuthenticated() == false)
        {
            // The one-argument Redirect also ends the response, but unlike RedirectLogin no return
            // address is passed to the login page.
            response.Redirect("~/Login.aspx");
        }
    }

    /// <summary>
    /// Converts an Abs filename e.g. 'c:\xyz\123.jpg' to e.g. '/123.jpg'
    /// </summary>
    public static string ConvertAbsoluteFilenameToRelative(string strAbsFilename, string strRelFolder)
    {
        // Only the file name part of the absolute path is kept. For example, "c:\xyz\123.jpg" with
        // folder "~/img" gives "~/img/123.jpg".
        return strRelFolder + @"/" + Path.GetFileName(strAbsFilename);
    }

    /// <summary>
    /// Produces the control's markup as a string. HtmlTextWriter writes through the StringWriter
    /// into sb, so the builder's text is the rendered output.
    /// </summary>
    public static string RenderControl(this Control ctrl)
    {
        StringBuilder sb = new StringBuilder();

        // the code below is annoying because we need to plumb it
        // together around an object hierarchy which doesn't make
        // much architectural sense.  Where are these classes
        // used for after?
        StringWriter sw = new StringWriter(sb);
        HtmlTextWriter hw = new HtmlTextWriter(sw);

        ctrl.RenderControl(hw);

        return sb.ToString();
    }

    /// <summary>
    /// This is used to automatically gets params from the querystring and if they can't be found it dumps out an error msg.
    /// </summary>
    /// <param name="strParamName"></param>
    public static long GetQueryStringLong(HttpRequest request, HttpResponse response, string strParamName)
    {
        Debug.Assert(!string.IsNullOrEmpty(strParamName));

        // QueryString returns null when the parameter is absent. A parameter that is present but
        // empty comes back as an empty string and reaches long.Parse.
        string strValue = request.QueryString[strParamName];
        if (strValue == null)
        {
            // A missing parameter sends the client to the general error page, with the parameter
            // name in the message text.
            RedirectToErrorMsg(response, "An error occured, please ask the system administrator to check: GetQueryStringLong('" + strParamName + "')");
        }

        // For example, "42" gives 42. Non-numeric text throws FormatException, and values outside
        // the long range throw OverflowException.
        return long.Parse(strValue); // may raise Format Exception
    }

    public static void TraceViewStateSize(HttpContext httpContext)
    {
        // Request's default indexer searches the query string, form, cookies and server variables.
        // The hidden __VIEWSTATE field is normally posted only on postbacks.
        string vs = httpContext.Request["__VIEWSTATE"];

        string strText;
        if (string.IsNullOrEmpty(vs))
        {
            strText = "No viewstate found";
        }
        else
        {
            // The length counted is the number of Base64 characters as posted, not the size of the
            // decoded state.
            strText = "VIEWSTATE (raw message length) : " + vs.Length.ToString();
        }

        // The text goes to the page trace as a warning; Debug.WriteLine adds it to debug output
        // only in builds with DEBUG defined.
        httpContext.Trace.Warn(strText);
        Debug.WriteLine(Environment.NewLine + strText);
    }

    /// <summary>
    /// The caller supplies a whole JavaScript function, and the asserts check this only in debug
    /// builds. The function name is also the registration key under typeof(Page). Passing true
    /// below makes ASP.NET add the script tags itself, so the implementation must not contain them.
    /// </summary>
    public static void RegisterClientScriptFunction(this Page page, string functionImplementation, string functionName)
    {
        Debug.Assert(!string.IsNullOrEmpty(functionImplementation));
        Debug.Assert(!string.IsNullOrEmpty(functionName));
        Debug.Assert(functionImplementation.Contains("function "), "Make sure that the function keyword is included.");
        Debug.Assert(functionImplementation.Contains(functionName), "The function implementation doesn't seem to match the function name.");
        Debug.Assert(functionImplementation.Contains("{"), "Make sure that you supply the opening { for the function.");

        StringBuilder strScript = new StringBuilder("");
        strScript.Append(functionImplementation);
        strScript.Append("\n");

        // RegisterClientScriptBlock doesn't allow for anything to exist outside of <script></script>

        Debug.Assert(!page.ClientScript.IsClientScriptBlockRegistered(typeof(Page), functionName), "Looks like this function '" + functionName + "' is already registered and wired into the page using RegisterClientScriptBlock. Aborting attempt to re-register.");
        // ClientScriptManager ignores a second registration with the same type and key, so a
        // duplicate call would leave the first script in place.
        page.ClientScript.RegisterClientScriptBlock(typeof(Page), functionName, strScript.ToString(), true);
    }

    /// <summary>
    /// Builds "function name()\n{\nbody\n}\n" and registers it under the function name. For
    /// example, name "init" with body "x=1;" gives a parameterless init function. An empty body is
    /// accepted; only null is asserted against.
    /// </summary>
    public static void RegisterClientScriptNoParamFunction(this Page page, string functionBody, string functionName)
    {
        Debug.Assert(functionBody != null);
        Debug.Assert(!string.IsNullOrEmpty(functionName));

        page.RegisterClientScriptFunction(@"function " + functionName + @"()
{
" + functionBody + @"
}
", functionName);
    }

    /// <summary>
    /// Registers arbitrary script text as a script block under the given key. The true argument has
    /// ASP.NET wrap the text in script tags.
    /// </summary>
    public static void RegisterClientScript(this Page page, string implementation, string key)
    {
        Debug.Assert(!string.IsNullOrEmpty(implementation));
        Debug.Assert(!string.IsNullOrEmpty(key));
        StringBuilder strScript = WrapIntoJavascript(implementation);

        Debug.Assert(!page.ClientScript.IsClientScriptBlockRegistered(typeof(Page), key), "Looks like this script '" + key + "' is already registered and wired into the page using RegisterClientScriptBlock. Aborting attempt to re-register.");
        page.ClientScript.RegisterClientScriptBlock(typeof(Page), key, strScript.ToString(), true);
    }

    public static void RegisterStartupScript(Page page, string implementation, string key)
    {
        Debug.Assert(!string.IsNullOrEmpty(implementation));
        Debug.Assert(!string.IsNullOrEmpty(key));
        StringBuilder strScript = WrapIntoJavascript(implementation);

        Debug.Assert(!page.ClientScript.IsClientScriptBlockRegistered(typeof(Page), key), "Looks like this script '" + key + "' is already registered and wired into the page using RegisterClientScriptBlock. Aborting attempt to re-register.");
        // Startup scripts are emitted at the end of the form, so they run after the page's
        // elements exist. Client script blocks are emitted near the start of the form instead.
        page.ClientScript.RegisterStartupScript(typeof(Page), key, strScript.ToString(), true);
    }

    /// <summary>
    /// Only a trailing newline is added; the script tags come from the addScriptTags argument at
    /// the call sites.
    /// </summary>
    private static StringBuilder WrapIntoJavascript(string implementation)
    {
        StringBuilder strScript = new StringBuilder("");
        strScript.Append(implementation);
        strScript.Append("\n");
        return strScript;
    }

    /// <summary>
    /// hotSpotCollection serves as the output and must arrive empty. The file must have the layout
    /// SerializeHotspots writes: a HotSpotCollection root holding one element per hot spot, each
    /// with a type attribute and Base64 state as its text.
    /// </summary>
    public static void DeserializeHotspots(string filename, HotSpotCollection hotSpotCollection)
    {
        Debug.Assert(!string.IsNullOrEmpty(filename));
        Debug.Assert(File.Exists(filename));
        Debug.Assert(hotSpotCollection.Count == 0, "the 'hotSpotCollection' parameter is being used as a 'return' value, simply send an new instance with no items loaded.");

        XmlDocument doc = new XmlDocument();
        doc.Load(filename);
        XmlNode node = doc.SelectSingleNode("HotSpotCollection");

        int size = int.Parse(node.Attributes.GetNamedItem("size").Value.ToString());

        string strAssemblyString = "System.Web, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
        // Type names are resolved only in this assembly, so every type attribute must name a class
        // defined in System.Web, such as its built-in hot spot classes.
        Assembly assembly = Assembly.Load(strAssemblyString);

        foreach (XmlNode n in node.ChildNodes)
        {
            // The value is the namespace-qualified name that SerializeHotspots wrote with
            // GetType().ToString().
            string strAssemblyFullyQuailfiedTypeName = n.Attributes.GetNamedItem("type").Value.ToString();

            // Use the Assembly reference (created above)
            // to create the object, identified by the 
            // namespace-qualified type name.
            // obj1 is the same as HotSpot h1 = new HotSpot();
            object obj1 = assembly.CreateInstance(strAssemblyFullyQuailfiedTypeName);
            Debug.Assert(obj1 is HotSpot);

            HotSpot hotSpot = obj1 as HotSpot;

            // Load the state from the XMl node into the hotspot object.
            string strStateString = n.InnerXml;
            // Base64 text contains no XML markup characters, so InnerXml is exactly the string
            // that was written. HotSpot implements IStateManager, which lets its saved state be
            // loaded through LoadViewState.
            AspxHelpers.LoadControlStateFromViewStateString(hotSpot, strStateString);

            // Add it to the list
            hotSpotCollection.Add(hotSpot);
        }
    }

    /// <summary>
    /// Elements are written in collection order, and DeserializeHotspots adds them back in that
    /// same order.
    /// </summary>
    public static void SerializeHotspots(HotSpotCollection hotSpotCollection, string filename)
    {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        settings.NewLineOnAttributes = true;

        // XmlWriter.Create replaces any existing file. Disposing the writer at the end of the
        // using block flushes and closes it.
        using (XmlWriter writer = XmlWriter.Create(filename, settings))
        {
            writer.WriteStartElement("HotSpotCollection");
            writer.WriteAttributeString("size", hotSpotCollection.Count.ToString());

            foreach (HotSpot hotspot in hotSpotCollection)
            {
                writer.WriteStartElement("HotSpot");
                writer.WriteAttributeString("type", hotspot.GetType().ToString());

                string strViewState = AspxHelpers.GetControlStateStringFromViewState(hotspot);
                writer.WriteValue(strViewState);

                writer.WriteEndElement();    // "HotSpot"
            }

            writer.WriteEndElement(); // "HotSpotCollection"
            // Completes the document after the root element has been closed explicitly above.
            writer.WriteEndDocument();
        }
    }

    /// <summary>
    /// Reverses GetControlStateStringFromViewState: decodes Base64, binary-deserializes, then hands
    /// the result to LoadViewState. If the graph is not an ArrayList, the as cast passes null
    /// instead.
    /// </summary>
    public static void LoadControlStateFromViewStateString(IStateManager stateManager, string str)
    {
        byte[] bytes = System.Convert.FromBase64String(str);

        BinaryFormatter formatter = new BinaryFormatter();
        MemoryStream ms = new MemoryStream(bytes);
        ArrayList objStates = formatter.Deserialize(ms) as ArrayList;
        stateManager.LoadViewState(objStates);
    }

    /// <summary>
    /// Turns the object's view state into text that can be stored as an XML value: SaveViewState,
    /// then binary serialization, then Base64.
    /// </summary>
    public static string GetControlStateStringFromViewState(IStateManager stateManager)
    {
        Debug.Assert(stateManager != null);

        // This doesn't seem to be making a copy of the object. 
        // I double checked the GC hash code and it doesn't copy it.
        object oState = stateManager.SaveViewState();
        // The ArrayList check runs only in debug builds; the object that gets serialized is oState
        // itself.
        Debug.Assert(oState.GetType() == new ArrayList().GetType());
        ArrayList objState = oState as ArrayList;

        MemoryStream ms = new MemoryStream();
        BinaryFormatter formatter = new BinaryFormatter();

        // Write the ArrayList that contains the object state 
        // to the stream. 
        formatter.Serialize(ms, oState);

        // Put the bytes into an array. 
        byte[] bytes = ms.ToArray();

        // Convert the byte array to Base64 string. 
        return System.Convert.ToBase64String(bytes);
    }

    /// <summary>
    /// Works out whether the current request was from IE6 browser
    /// </summary>
    public static bool IsIE6(this HttpRequest request)
    {
        return IsIE(request, 6);
    }

    /// <summary>
    /// Works out whether the current request was from IE7 browser
    /// </summary>
    public static bool IsIE7(this HttpRequest request)
    {
        return IsIE(request, 7);
    }

    public static bool IsIE(this HttpRequest request, int majorVersion)
    {
        // The browser name must match IE and the major version must be exactly equal, so
        // IsIE(request, 6) is false for IE 7.
        return ((request.Browser.IsBrowser("IE") && (request.Browser.MajorVersion == majorVersion)));
    }

    // the below are used to try and get transparency in a PNG template working in IE6.
    // when called only the majority of these functions are applied _only if_ the request is from a browser
    // which is IE6.  All other browsers ignore it.

    public static bool ApplyTransparencyFix(this HttpRequest request, Image image, string padding)
    {
        // The assert fires only in debug builds; the check below raises ArgumentException in every
        // build.
        Debug.Assert(!string.IsNullOrEmpty(image.ImageUrl));

        if (string.IsNullOrEmpty(image.ImageUrl))
        {
            throw new ArgumentException("Image control must have a url assigned.");
        }

        // Styles are changed only for IE6. The return value tells the caller whether they were
        // applied.
        if (request.IsIE6())
        {
            AspxHelpers.ApplyTransparencyFixStyles(image.Style, image.ImageUrl, padding);
            return true;  // flag it's done to support the fact that you can't carry out this computation before setting ImageUrl - at which point roundtripping loses it
        }

        return false;
    }

    /// <summary>
    /// Applies the styles only for IE6, and unlike the Image overload it does not check ImageUrl
    /// first.
    /// </summary>
    public static bool ApplyTransparencyFix(this HttpRequest request, ImageMap imageMap, string padding)
    {
        if (request.IsIE6())
        {
            AspxHelpers.ApplyTransparencyFixStyles(imageMap.Style, imageMap.ImageUrl, padding);
            return true;  // flag it's done to support the fact that you can't carry out this computation before setting ImageUrl - at which point roundtripping loses it
        }

        return false;
    }

    /// <summary>
    /// Not an extension and not browser-dependent: the styles are added for every request once
    /// ImageUrl is known to be set.
    /// </summary>
    public static void ApplyTransparencyFix(ImageMap imageMap, string padding)
    {
        Debug.Assert(!string.IsNullOrEmpty(imageMap.ImageUrl));

        if (string.IsNullOrEmpty(imageMap.ImageUrl))
        {
            throw new ArgumentException("ImageMap control must have a url assigned.");
        }

        AspxHelpers.ApplyTransparencyFixStyles(imageMap.Style, imageMap.ImageUrl, padding);
    }

    public static void ApplyTransparencyFixStyles(CssStyleCollection cssStyleCollection, string imageUrl, string padding)
    {
        // For example, imageUrl "t.png" and padding "0 5px" give the inline style
        // background-image:url('t.png');padding:0 5px.
        cssStyleCollection.Add("background-image", "url('" + imageUrl + "')");
        cssStyleCollection.Add("padding", padding);
    }

    public static string GetHttpRefererAddress()
    {
        string _refURL = HttpContext.Current.Request.ServerVariables["HTTP_REFERER"];

        string _RefererURL;
        // The HTTPS server variable reads "on" or "off"; any non-empty value other than "off"
        // chooses https.
        if (HttpContext.Current.Request.ServerVariables["HTTPS"].Length > 0 && HttpContext.Current.Request.ServerVariables["HTTPS"].ToLower() != "off")
        {
            _RefererURL = "https://";
        }
        else
        {
            _RefererURL = "http://";
        }

        // get base URL of this site
        if (HttpContext.Current.Request.ApplicationPath == "/")
        {
            // At the site root the application path is "/", which is left off so the result has no
            // trailing slash.
            return _RefererURL + HttpContext.Current.Request.Url.Authority;
        }
        else
        {
            return _RefererURL + HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath;
        }
    }

    /// <summary>
    /// Sends a file back from a Page_Load event handler.
    /// </summary>
    /// <param name="strServerSideFilename">file to send to the client</param>
    /// <param name="strClientSideFilename">filename seen on the client</param>
    public static void SendFileAsResponse(this HttpResponse response, string strClientSideFilename, string strServerSideFilename)
    {
        // The file is checked before any headers are added, so a missing file raises
        // FileNotFoundException with the response untouched.
        Debug.Assert(File.Exists(strServerSideFilename));
        if (File.Exists(strServerSideFilename) == false)
        {
            throw new FileNotFoundException("Error: server side filename not found to write out.", strServerSideFilename);
        }

        // fix the filename so that it _can_ be converted to Unicode
        strClientSideFilename = strClientSideFilename.Replace(",", "{comma}");

        // tell the response the file it's going to dump out to the client
        response.AppendHeader("content-disposition", "attachment; filename=" + strClientSideFilename);
        // Together with the attachment disposition above, this makes browsers download the file
        // rather than display it. A client name such as "a,b.txt" is sent as "a{comma}b.txt".
        response.ContentType = "application/octetstream";

        // write to out network
        response.WriteFile(strServerSideFilename);

        // end the request process so that the stub is cleaned up correctly.
        response.End();
    }

    public static string FixRelativePathSlashes(string path)
    {
        Debug.Assert(!string.IsNullOrEmpty(path));

        // Only backslashes change; for example "img\a.png" becomes "img/a.png".
        return path.Replace('\\', '/');
    }

    public static string Combine(string path1, string path2)
    {
        Debug.Assert(!string.IsNullOrEmpty(path1));
        Debug.Assert(!string.IsNullOrEmpty(path2));
        // Path.Combine inserts the platform separator, which is then turned into a forward slash.
        // For example, "~/img" and "a.png" give "~/img/a.png". A rooted path2 replaces path1
        // entirely.
        return FixRelativePathSlashes(Path.Combine(path1, path2));
    }

    public static string GenerateRegisterServerTag(string control, string tagPrefix)
    {
        // For example, ("Header", "uc") gives <%@ Register TagPrefix='uc' TagName='Header'
        // Src='~/Header.ascx' %>, which assumes the user control sits in the application root.
        return string.Format("<%@ Register TagPrefix='{1}' TagName='{0}' Src='~/{0}.ascx' %>", control, tagPrefix);
    }

    public static void ExpireCookie(this HttpCookie cookie)
    {
        // A past expiry date makes the browser drop the cookie, but only once this cookie is sent
        // back in a response.
        cookie.Expires = DateTime.Now.AddDays( -1d );
    }

}
