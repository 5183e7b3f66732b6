/*
 * Progress notification that shows nothing: Run and RunAsync each return a new scope whose Dispose
 * does nothing. RunAsync wraps Run's result in an already completed task.
 */
using System;
using System.Threading.Tasks;
using NormeRex.Common.Desktop;

namespace App
{
   internal class NullProgressNotification : IProgressNotification
   {
      public IDisposable Run(bool immediately = false)
      {
         return new NullProgressScope();
      }

      public Task<IDisposable> RunAsync(bool immediately = false)
      {
         return Task.FromResult(Run(immediately));
      }

      private class NullProgressScope : IDisposable
      {
         public void Dispose()
         {
         }
      }
   }
}
