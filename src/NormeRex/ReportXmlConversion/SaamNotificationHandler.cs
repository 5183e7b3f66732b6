namespace NormeRex.ReportXmlConversion
{
    /// <summary>
    /// A method reference for generating messages and links to terms in the console in situations where metadata may be missing.
    /// </summary>
    /// <param name="message">The notification of advice given to the user.</param>
    /// <param name="linkActions">The parameters multi-dimensional array containing a link and data type definition with the given link value.</param>
    public delegate void SaamNotificationHandler(string message, params LinkActionBase[] linkActions);
}
