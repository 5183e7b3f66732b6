/*
 * Drives an endpoint reader obtained through AssayInitLogic and stores each value it reports in
 * the per-container position lists kept by RawDataProviderBase. Start resets state, subscribes the
 * reader's three events, configures the reader and starts it. Stop removes those subscriptions and
 * closes the data device. Container and run completion are handled by the inherited handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Daq.RawDataReaders;

namespace NormeRex.Desktop.Analysis.Daq
{
    public sealed class EndpointRawDataProvider : RawDataProviderBase
    {
        private IEndpointRawDataReader _reader;

        public EndpointRawDataProvider(AssayDaq daq, AssayProtocolDataHub dataHub) : base(daq, dataHub)
        {
        }

        private void OnPositionRead(IEndpointRawDataReader sender, uint position, double nm)
        {
            var containerPositions = GetContainerPositions(CurrentContainer, CurrentMatrix);
            // The reader's positions are 1-based, so position 1 is stored at index 0 of the list
            // for the current container and matrix.
            containerPositions[(int)position - 1].Add(new Point1D<double>(nm));

            // The position is updated before the event is raised, so listeners see the value just
            // stored.
            CurrentPosition = position;
            RaisePositionRead();
        }

        public override void Start(AssayDaqConfiguration configuration, List<BitArray> layoutUsedPositions, bool testMode = false)
        {
            Reset();

            _reader = AssayInitLogic.GetDataReaderFromDAQ<IEndpointRawDataReader>(_daq, _dataHub);
            _reader.PositionRead += OnPositionRead;

            _reader.ContainerCompleted += OnContainerCompleted;
            _reader.Completed += OnCompleted;


            _reader.ApplyConfiguration(configuration, layoutUsedPositions, testMode);
            // More than one used-position array in the layout means more than one container; for
            // example, 2 entries sets this to true.
            IsInMultipleContainerMode = layoutUsedPositions.Count > 1;

            try
            {
                _reader.Start();
            }
            catch (Exception)
            {
                // When Start fails, clearing the reader makes a later Stop return early; the
                // device is still closed before the exception is rethrown.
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

            // A reader that has already reported completion is not told to stop again.
            if (!_isCompleted)
            {
                _reader.Stop();
            }

            _reader.PositionRead -= OnPositionRead;

            _reader.ContainerCompleted -= OnContainerCompleted;
            _reader.Completed -= OnCompleted;

            AssayInitLogic.CloseDataDevice();

            _reader = null;
        }

        /// <summary>
        /// Clears the partial data, the position, the completion flag and the container index, so a
        /// new run starts at container 0.
        /// </summary>
        private void Reset()
        {
            _completedPartialData.Clear();
            CurrentPosition = 0;
            _isCompleted = false;
            CurrentContainer = 0;
        }
    }
}
