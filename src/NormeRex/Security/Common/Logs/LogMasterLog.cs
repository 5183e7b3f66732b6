namespace NormeRex.Security.Common.Logs
{
}
