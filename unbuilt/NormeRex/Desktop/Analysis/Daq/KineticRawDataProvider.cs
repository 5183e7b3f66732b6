/*
 * Drives a kinetic reader obtained through AssayInitLogic and adds each reported value to the
 * per-container position lists kept by RawDataProviderBase. Start resets state, subscribes the
 * reader's three events, configures the reader and starts it. Stop halts the reader, removes the
 * subscriptions, closes the data device and resets. Values are stored by position only, so
 * repeated reads of one position build up in that position's list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Daq.RawDataReaders;

namespace NormeRex.Desktop.Analysis.Daq
{
    public sealed class KineticRawDataProvider : RawDataProviderBase
    {
        private IKineticRawDataReader _reader;

        public KineticRawDataProvider(AssayDaq daq, AssayProtocolDataHub dataHub) : base(daq, dataHub)
        {
        }

        private void OnPositionRead(IKineticRawDataReader sender, uint position, int readNumber, double nm)
        {
            CurrentPosition = position;

            var containerPositions = GetContainerPositions(CurrentContainer, CurrentMatrix);
            // Positions are 1-based: position 3 is stored at index 2.
            containerPositions[(int)position - 1].Add(new Point1D<double>(nm));

            RaisePositionRead();
        }

        public override void Start(AssayDaqConfiguration configuration, List<BitArray> layoutUsedPositions, bool testMode = false)
        {
            Reset();

            _reader = AssayInitLogic.GetDataReaderFromDAQ<IKineticRawDataReader>(_daq, _dataHub);

            _reader.PositionRead += OnPositionRead;

            _reader.ContainerCompleted += OnContainerCompleted;
            _reader.Completed += OnCompleted;


            _reader.ApplyConfiguration(configuration, layoutUsedPositions, testMode);
            // Multiple-container mode is on when the layout holds more than one used-position
            // array.
            IsInMultipleContainerMode = layoutUsedPositions.Count > 1;

            try
            {
                _reader.Start();
            }
            catch (Exception)
            {
                // On a failed start the reader is dropped and the device is closed before the
                // exception is rethrown.
                _reader = null;
                AssayInitLogic.CloseDataDevice();
                throw;
            }
        }

        public override void Stop()
        {
            if (_reader == null)
            {
                return;
            }

            // The reader is told to stop whether or not it has completed.
            _reader.Stop();

            _reader.PositionRead -= OnPositionRead;

            _reader.ContainerCompleted -= OnContainerCompleted;
            _reader.Completed -= OnCompleted;

            AssayInitLogic.CloseDataDevice();

            Reset();
        }

        private void Reset()
        {
            // Only the partial data and the position are cleared here.
            _completedPartialData.Clear();
            CurrentPosition = 0;
        }
    }
}
