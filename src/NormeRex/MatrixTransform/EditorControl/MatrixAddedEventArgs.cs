/*
 * Event data for an added matrix with its id, name and z-index, stored as given with no null
 * checks, so Id or Name may be null.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl
{
   public class MatrixAddedEventArgs : EventArgs
   {
      public MatrixAddedEventArgs( string id, string name, int zIndex )
      {
         Id = id;
         Name = name;
         ZIndex = zIndex;
      }

      public string Id { get; }
      public string Name { get; }
      public int ZIndex { get; }
   }
}
