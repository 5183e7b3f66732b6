/*
 * Carries one change to a transform's input or output matrix. TransformViewModel fills only one
 * side: for an input change it sets InputId and InputIndex, with a null name and OutputIndex -1;
 * for an output change it does the reverse.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels {
    internal class TransformMatrixViewModelChangedEventArgs : EventArgs {
        public TransformMatrixViewModelChangedEventArgs(string inputId, string outputName, int inputIndex, int outputIndex) {
            InputId = inputId;
            OutputName = outputName;
            InputIndex = inputIndex;
            OutputIndex = outputIndex;
        }
        public string InputId { get; }
        public string OutputName { get; }
        public int InputIndex { get; }
        public int OutputIndex { get; }
    }
}
