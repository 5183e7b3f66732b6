/*
 * Host state that always reports itself as open and holds no other state.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using System.Windows;

namespace App
{
   internal class AlwaysOpenHostState : IHostState
   {
      public bool IsOpen => true;

      public AlwaysOpenHostState()
      {
      }
   }
}
