/*
 * Moves sheet parts and order links from an input location, through an Actor, into an output
 * location. Produce either drains sheet parts already buffered at the input or first pulls
 * upstream via the input's own Produce, and Finish does the final flush. Each item goes to the
 * actor, which may return zero, one or several items, and every result is added to the output at
 * once. The actor is initialized once, on the first Produce, with that call's sheet settings.
 */
namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    using System.Linq;
    using IFaces;
    using Objects;

    /// <remarks>
    /// <para>Note the current implementation is not very modular; adding/removing Action
    /// classes does not solely/entirely involve this file.</para>
    /// </remarks>
    internal class Action : ISheetPartConsumer, ISheetPartProducer
    {
        #region static data/logging

        /// <summary>
        /// One logger instance shared by all Action objects.
        /// </summary>
        private static readonly ILogger _log = Logging.Logger.Instance;

        #endregion
        #region volatile data

        private readonly string _id;
        private IInputLocation _input;
        private IOutputLocation _output;
        private readonly Actor _actor;
        /// <summary>
        /// Becomes true on the first Produce so that _actor.Initialize runs exactly once. Finish
        /// does not check or set it.
        /// </summary>
        private bool _initialized;

        #endregion



        public Action(string id, Actor actor)
        {
            _id = id;
            _actor = actor;
            _log.Trace3(id);

            _initialized = false;
        }

        public void SetInputLocation(IInputLocation inputLocation)
        {
            _log.Trace3(_id);

            _input = inputLocation;
        }

        public void SetOutputLocation(IOutputLocation outputLocation)
        {
            _log.Trace3(_id);

            _output = outputLocation;
        }

        public IInputLocation GetInputLocation()
        {
            _log.Trace3(_id);

            return _input;
        }

        public IOutputLocation GetOutputLocation()
        {
            _log.Trace3(_id);

            return _output;
        }

        private void PropagateSheetParts()
        {
            var in_sheetParts = new System.Collections.Generic.List<SheetPart>();
            var out_sheetParts = new System.Collections.Generic.List<SheetPart>();

            // Each input part goes through the actor, and each result reaches the output straight
            // away, so the output order follows the input order.
            foreach (var sheetPart in _input.GetSheetParts())
            {
                in_sheetParts.Add(sheetPart);

                foreach (var actedSheetPart in _actor.ActSheetPart(sheetPart))
                {
                    out_sheetParts.Add(actedSheetPart);

                    _output.AddSheetPart(actedSheetPart);
                }
            }

            // The IN and OUT lists are joined as strings and logged only when they differ, so a
            // part passed through unchanged logs nothing.
            var inS = in_sheetParts.Aggregate<SheetPart, string>("", (s, i) => s + $"{i}, ");
            var outS = out_sheetParts.Aggregate<SheetPart, string>("", (s, i) => s + $"{i}, ");
            if (inS != outS)
            {
                _log.Trace3($"IN = {inS}", $"{_id}.PropagateSheetParts");
                _log.Trace3($"OUT = {outS}", $"{_id}.PropagateSheetParts");
            }

            // The input is cleared only after every part has been acted on. If the actor throws,
            // the parts stay buffered at the input.
            _input.RemoveAllSheetParts();
        }

        private void PropagateOrderLinks()
        {
            var in_orderlinks = new System.Collections.Generic.List<SheetPartOrderLink>();
            var out_orderlinks = new System.Collections.Generic.List<SheetPartOrderLink>();

            // Order links follow the same flow as sheet parts: each link may give zero, one or
            // several results, all forwarded in input order.
            foreach (var orderlink in _input.GetOrderLinks())
            {
                in_orderlinks.Add(orderlink);

                foreach (var actedOrderLink in _actor.ActOrderLink(orderlink))
                {
                    out_orderlinks.Add(actedOrderLink);

                    _output.AddOrderLink(actedOrderLink);
                }
            }

            var inS = in_orderlinks.Aggregate<SheetPartOrderLink, string>("", (s, i) => s + $"{i}, ");
            var outS = out_orderlinks.Aggregate<SheetPartOrderLink, string>("", (s, i) => s + $"{i}, ");
            if (inS != outS)
            {
                _log.Trace3($"IN = {inS}", $"{_id}.PropagateOrderLinks");
                _log.Trace3($"OUT = {outS}", $"{_id}.PropagateOrderLinks");
            }

            // Clearing happens after the loop, so every link read in this call is acted on before
            // the input forgets it.
            _input.RemoveAllOrderLinks();
        }

        public virtual Availability Produce(SheetSettings sheetSettings)
        {
            // Deferred initialization means the first Produce supplies the settings the actor is
            // set up with.
            if (!_initialized)
            {
                _actor.Initialize(sheetSettings);

                _initialized = true;
            }

            // Parts already buffered are drained first, without pulling upstream, and the call
            // reports Available whatever upstream would say.
            if (_input.GetSheetPartBufferSize() > 0)
            {
                _log.Trace3(_id + " non-empty");

                PropagateSheetParts();

                return (Availability.Available);
            }

            _log.Trace3(_id + " empty");
            // Pulling upstream may fill the input. Order links are then forwarded before sheet
            // parts, and upstream's availability is returned as is.
            var availability = _input.Produce(sheetSettings);

            PropagateOrderLinks();
            PropagateSheetParts();

            return (availability);
        }

        public virtual void Finish()
        {
            // The input finishes first so that anything it flushes is still forwarded below. Sheet
            // parts are forwarded only if some are buffered.
            _input.Finish();

            PropagateOrderLinks();

            if (_input.GetSheetPartBufferSize() > 0)
            {
                PropagateSheetParts();
            }
        }
    }
}
