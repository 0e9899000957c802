/*
 * Holds the sheet parts and order links gathered at one point in the flow, serving as both an
 * input and an output location. Adding or removing a sheet part keeps its sheet's
 * NumberSheetPartsProcessing count in step. For that count to return to its starting value, a part
 * must leave through RemoveSheetPart or RemoveAllSheetParts. Finish and Produce are passed
 * straight to the producer given at construction.
 */
using System.Collections.Generic;

using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.IFaces;

namespace Ixvera.Dorronex.Sheela.Lib
{
    internal class Location : IInputLocation, IOutputLocation
    {
        private readonly ISheetPartProducer _sheetPartProducer;
        private readonly List<SheetPart> _sheetPartBuffer;
        private readonly List<SheetPartOrderLink> _orderLinkBuffer;

        public Location(ISheetPartProducer sheetPartProducer)
        {
            _sheetPartProducer = sheetPartProducer;
            _sheetPartBuffer = new List<SheetPart>();
            _orderLinkBuffer = new List<SheetPartOrderLink>();
        }

        #region ISheetPartBuffer Members

        public SheetPart GetSheetPart(SheetPartId id)
        {
            // Returns the first buffered part with a matching Id, or null when none matches.
            return _sheetPartBuffer.Find(sp => sp.Id == id);
        }


        public void AddSheetPart(SheetPart sheetPart)
        {
            sheetPart.Sheet.NumberSheetPartsProcessing++;
            _sheetPartBuffer.Add(sheetPart);
        }

        public bool RemoveSheetPart(SheetPart sheetPart)
        {
            // The count is lowered only when the part was actually in the buffer, so removing an
            // unknown part leaves the count unchanged.
            if (_sheetPartBuffer.Remove(sheetPart))
            {
                sheetPart.Sheet.NumberSheetPartsProcessing--;
                return true;
            }
            return false;
        }

        public void RemoveAllSheetParts()
        {
            // Each entry lowers the count once, so a part added twice lowers it twice.
            foreach (var sheetPart in _sheetPartBuffer)
            {
                sheetPart.Sheet.NumberSheetPartsProcessing--;
            }
            _sheetPartBuffer.Clear();
        }


        public void Finish()
        {
            _sheetPartProducer.Finish();
        }

        public Availability Produce(SheetSettings sheetSettings)
        {
            return _sheetPartProducer.Produce(sheetSettings);
        }

        #endregion

        #region IOrderLinkBuffer

        public void AddOrderLink(SheetPartOrderLink orderLink)
        {
            _orderLinkBuffer.Add(orderLink);
        }

        public void RemoveAllOrderLinks()
        {
            _orderLinkBuffer.Clear();
        }


        public int GetSheetPartBufferSize()
        {
            return _sheetPartBuffer.Count;
        }

        public IEnumerable<SheetPartOrderLink> GetOrderLinks()
        {
            // Iteration is deferred, so changing the list while a caller is still enumerating
            // makes the List enumerator throw InvalidOperationException.
            foreach (var i in _orderLinkBuffer)
            {
                yield return i;
            }
        }

        public IEnumerable<SheetPart> GetSheetParts()
        {
            foreach (var i in _sheetPartBuffer)
            {
                yield return i;
            }
        }
        #endregion
    }
}
