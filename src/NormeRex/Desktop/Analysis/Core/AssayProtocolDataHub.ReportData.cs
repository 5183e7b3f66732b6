/*
 * Carries the details of one flagged point: its container, matrix, position series name, point
 * index and new flag state, all set in the constructor and exposed to callers read-only.
 */
using System;

namespace NormeRex.Desktop.Analysis.Core
{
    public class PointFlaggedEventArgs : EventArgs
    {
        public PointFlaggedEventArgs(int container, int matrix, string positionSeriesName, int point, bool state)
        {
            Container = container;
            Matrix = matrix;
            PositionSeriesName = positionSeriesName;
            Point = point;
            NewState = state;
        }

        public int Container { get; private set; }
        public int Matrix { get; private set; }
        public string PositionSeriesName { get; private set; }
        public int Point { get; private set; }
        public Boolean NewState { get; private set; }
    }
}
