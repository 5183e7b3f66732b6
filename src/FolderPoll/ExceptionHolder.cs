namespace FolderPoll
{
   using System;

   /// <summary>
   /// Holder of the exception the launcher's debug and error logs carry; never assigned, so it
   /// stays null.
   /// </summary>
   internal sealed class ExceptionHolder
   {
      internal static Exception StoredException;
   }
}
