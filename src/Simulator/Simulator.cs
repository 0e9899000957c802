/*
 * Hands out complete sheets from a sheet enumerator and advances the input location by one
 * production step per request. A sheet taken from the enumerator is held until none of its parts
 * is still processing, and only then returned. The finished flag, set when the input location
 * reports Finished, decides whether an exhausted enumerator means no more sheets or that more
 * pages are needed.
 */
using System;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Logging;
using Ixvera.Dorronex.Sheela.Lib.Objects;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator
{
    internal class Simulator : ISheetProducer
    {
        private readonly IInputLocation _inputLocation;
        private readonly ISheetEnumerator _sheetEnumerator;
        /// <summary>
        /// Kept across calls while its parts are still processing, so the enumerator never moves
        /// past a sheet that is waiting.
        /// </summary>
        private Sheet _currentSheet;
        private bool _finished;
        private readonly ILogger log = Logger.Instance;

        public Simulator(IInputLocation inputLocation, ISheetEnumerator sheetEnumerator)
        {
            log.Trace2("");
            _inputLocation = inputLocation;
            _sheetEnumerator = sheetEnumerator;
            _currentSheet = null;
            _finished = false;
        }

        /// <summary>
        /// Returns a finished sheet if one is ready; otherwise drives the input location one step,
        /// then tries once more.
        /// </summary>
        public SheetResult GetNextSheet()
        {
            log.Trace2("");
            var sheetResult = ProduceNextSheetResult();
            if (sheetResult.SheetAvailability == SheetAvailability.SheetAvailable)
            {
                return sheetResult;
            }
        
            if (!_finished)
            {
                // One step per call: an open deliverset that can make no progress answers
                // NotYetAvailable, and the caller is told below that more pages are needed.
                var availability = _inputLocation.Produce(null);

                // Parts are cleared after every step, and again after Finish, so nothing is left
                // in the input location between calls.
                _inputLocation.RemoveAllSheetParts();
                if (availability == Availability.Finished)
                {
                    _inputLocation.Finish();
                    _inputLocation.RemoveAllSheetParts();
                    _finished = true;
                }
            }

            // The second attempt picks up a sheet that this step may have completed.
            return ProduceNextSheetResult();
        }


        private SheetResult ProduceNextSheetResult()
        {
            if (_currentSheet == null)
            {
                if (_sheetEnumerator.MoveNext())
                {
                    _currentSheet = _sheetEnumerator.Current;
                }
                else
                {
                    // An exhausted enumerator is final only after the input location has finished.
                    return _finished
                        ? new SheetResult(SheetAvailability.NoMoreSheetsAvailable, null)
                        : new SheetResult(SheetAvailability.MorePdlPagesNeeded, null);
                }
            }

            // A sheet with parts still processing stays held and the caller is asked for more
            // pages.
            if (_currentSheet.NumberSheetPartsProcessing == 0)
            {
                var result = new SheetResult(SheetAvailability.SheetAvailable, _currentSheet);
                _currentSheet = null;
                return result;
            }
        
            return new SheetResult(SheetAvailability.MorePdlPagesNeeded, null);
        }

        public SpreadResult GetNextSpread()
        {
            throw new NotImplementedException();
        }
    }
}
