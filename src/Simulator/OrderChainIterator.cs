/*
 * Rebuilds the delivery order of each stack from pairwise order links and releases sheet parts in
 * that order once they have arrived. Each link says First comes directly before Second in a stack.
 * Links are joined into chains, chains that meet are merged, and the Top sentinel marks the chain
 * whose head is next to deliver. Parts are parked in a Location by ProcessSheetPart, and
 * GetNextSheetParts releases one part per stack at a time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Utils;
using Ixvera.Dorronex.Sheela.Lib.IFaces;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator
{
    /**
     * This class helps parsing the in- or output location for sheet parts in order.
     * Remark not thread-safe !
     * 
     */
    internal class OrderChainIterator
    {
        /// <summary>
        /// A run of ids known to follow each other, with Top stripped on entry so a top chain's
        /// first node is the next part to deliver. LastDelivered keeps the last id taken from the
        /// head, so a chain emptied by delivery can still be extended by a later link starting at
        /// that id.
        /// </summary>
        private class OrderChain
        {
            public string StackId { get; }
            public LinkedList<SheetPartId> SheetParts { get; }
            public SheetPartId LastDelivered { get; set; }
            public OrderChain(string stackId)
            {
                SheetParts = new LinkedList<SheetPartId>();
                StackId = stackId;
                LastDelivered = SheetPartId.Top;
            }
        }

        private readonly List<OrderChain> _orderChains;
        /// <summary>
        /// For each stack, the chain that began with Top, or null while the stack is known only
        /// through chains not yet connected to Top.
        /// </summary>
        private readonly Dictionary<string, OrderChain> _topChainOfStack;
        private Location _inputLocation;
    
        public OrderChainIterator()
        {
            _orderChains = new List<OrderChain>();
            _topChainOfStack = new Dictionary<string, OrderChain>();
            _inputLocation = new Location(null);
        }

        public List<SheetPart> GetNextSheetParts()
        {
            // All or nothing: if any stack has no top chain, has nothing queued, or has reached
            // Bottom, nothing is delivered for any stack.
            if (_topChainOfStack.Values.Any(topChain => topChain == null || topChain.SheetParts.First == null || topChain.SheetParts.First.Value == SheetPartId.Bottom))
            {
                return new List<SheetPart>();
            }
        
            var sheetParts = _topChainOfStack.Values.Select(oc => _inputLocation.GetSheetPart(oc.SheetParts.First.Value)).ToList();
            // A null lookup means that part has not arrived; the chains stay unchanged, so the
            // same ids are tried again next call.
            if (sheetParts.Any(sheetPart => sheetPart == null))
            {
                return new List<SheetPart>();
            }

            foreach (var sheetPart in sheetParts)
            {
                _inputLocation.RemoveSheetPart(sheetPart);
            }

            foreach (var topChain in _topChainOfStack.Values)
            {
                topChain.LastDelivered = topChain.SheetParts.First.Value;
                topChain.SheetParts.RemoveFirst();
            }

            return sheetParts;
        }

        /// <summary>
        /// Counts the real ids, excluding Top and Bottom, only across chains of the stack that owns
        /// the first chain in the list. For example, chains [A, B, Bottom] and [C] of that stack
        /// give 3.
        /// </summary>
        public int NumSheetPartsToProcess()
        {
            if (_orderChains.Count == 0)
            {
                return 0;
            }
            var stack = _orderChains[0].StackId;
        
            return _orderChains.Where(orderChain => stack == orderChain.StackId).SelectMany(orderChain => orderChain.SheetParts).Where(sheetPartId => sheetPartId != SheetPartId.Bottom && sheetPartId != SheetPartId.Top).Count();
        }

        public void ProcessSheetPart(SheetPart inSheetPart)
        {
            _inputLocation.AddSheetPart(inSheetPart);
        }

        public void ProcessOrderLink(SheetPartOrderLink orderLink)
        {
            OrderChain emptiedChainOfFirst = null;
            OrderChain chainOfFirst = null;
            if (orderLink.First != SheetPartId.Top)
            {
                // A link can continue a chain that delivery has emptied; such a chain is found
                // through LastDelivered rather than its last node. Matching both kinds of chain
                // for the same id is rejected below.
                emptiedChainOfFirst = _orderChains.Find(oc => oc.SheetParts.Count == 0 && oc.LastDelivered == orderLink.First);
                chainOfFirst = _orderChains.Find(oc => oc.SheetParts.Count != 0 && oc.SheetParts.Last.Value == orderLink.First);
            
            }

            OrderChain chainOfSecond = null;
            if (orderLink.Second != SheetPartId.Bottom)
            {
                chainOfSecond = _orderChains.Find(oc => oc.SheetParts.Count != 0 && oc.SheetParts.First.Value == orderLink.Second);
            }

            if (chainOfFirst == null)
            {
                chainOfFirst = emptiedChainOfFirst;
            }
            else if (emptiedChainOfFirst != null)
            {
                throw new InvalidOperationException($"Found link {orderLink} in order chain using last delivered sheet part id and last sheet part id of chain");
            }
        
            if (chainOfFirst != null && chainOfFirst.StackId != orderLink.StackId)
            {
                throw new InvalidOperationException($"Order chain links two stacks: {chainOfFirst.StackId} and {orderLink.StackId}. First chain invalid");
            }

            if (chainOfSecond != null && chainOfSecond.StackId != orderLink.StackId)
            {
                throw new InvalidOperationException($"Order chain links two stacks: {chainOfSecond.StackId} and {orderLink.StackId}. Second chain invalid");
            }

            OrderChain newOrderChain;
            // Extends the chain ending in First, prepends to the chain starting with Second, joins
            // both chains into the first and drops the second, or starts a new two-id chain. For
            // example, [A, B] and [C, D] with the link (B, C) become [A, B, C, D].
            if (chainOfFirst != null && chainOfSecond == null)
            {
                chainOfFirst.SheetParts.AddLast(orderLink.Second);
                newOrderChain = chainOfFirst;
            }
            else if (chainOfFirst == null && chainOfSecond != null)
            {
                chainOfSecond.SheetParts.AddFirst(orderLink.First);
                newOrderChain = chainOfSecond;
            }
            else if (chainOfFirst != null)
            {
                foreach (var it in chainOfSecond.SheetParts)
                {
                    chainOfFirst.SheetParts.AddLast(it);
                }
                _orderChains.Remove(chainOfSecond);
                newOrderChain = chainOfFirst;
            }
            else
            {
                // Neither end matched, so a link already inside a chain would only create a
                // duplicate; that case throws.
                var chain = _orderChains.Find(oc =>
                {
                    var l = oc.SheetParts.Find(orderLink.First);
                    return l != null && l.Next != null && l.Next.Value == orderLink.Second;
                });
                if (chain != null)
                {
                    throw new InvalidOperationException("Trying to add existing order!");
                }

                OrderChain c = new OrderChain(orderLink.StackId);
                c.SheetParts.AddFirst(orderLink.First);
                c.SheetParts.AddLast(orderLink.Second);
                _orderChains.Add(c);
                newOrderChain = c;
            }
        

            // The first chain seen for a stack registers the stack, as null unless that chain
            // starts at Top; a later chain that starts at Top fills the null slot.
            if (!_topChainOfStack.ContainsKey(newOrderChain.StackId))
            {
                _topChainOfStack[newOrderChain.StackId] = newOrderChain.SheetParts.First.Value == SheetPartId.Top ? newOrderChain : null;
            }
            else if (newOrderChain.SheetParts.First.Value == SheetPartId.Top && _topChainOfStack[newOrderChain.StackId] == null)
            {
                _topChainOfStack[newOrderChain.StackId] = newOrderChain;
            }
        
            // Top is dropped once registered, so the head is a deliverable id; a chain still
            // holding Top cannot have delivered anything.
            if (newOrderChain.SheetParts.First.Value == SheetPartId.Top)
            {
                newOrderChain.SheetParts.RemoveFirst();
                if (newOrderChain.LastDelivered != SheetPartId.Top)
                {
                    throw new InvalidOperationException("LastDelivered must be Top when Top is still in list");
                }
            }
        }
    }
}
