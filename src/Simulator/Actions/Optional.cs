/*
 * Wraps another Actor and lets it act only when an enabled predicate holds. Otherwise items pass
 * through unchanged. CreateOptionalActor fixes the predicate to a constant and gates sheet parts,
 * order links and initialization alike. CreateOptionalSheetPartActor checks the predicate against
 * each sheet part's settings and always passes order links through.
 */
namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
    using System;
    using System.Collections.Generic;
    using Objects;
    using IFaces;

    internal class Optional : Actor
    {
        #region volatile data

        private readonly Actor _actor;
        private readonly Func<SheetSettings, bool> _enabled;
        private readonly bool _isSheetPartActor;

        #endregion



        public static Optional CreateOptionalActor(Actor actor, bool enabled)
        {
            return new Optional(false, actor, (s) => enabled);
        }
        /// <summary>
        /// The predicate is checked against each sheet part's own settings, so enablement can vary
        /// from part to part.
        /// </summary>
        public static Optional CreateOptionalSheetPartActor(SheetPartActor actor, Func<SheetSettings, bool> enabled)
        {
            return new Optional(true, actor, enabled);
        }

        private Optional(bool isSheetPartActor, Actor actor, Func<SheetSettings, bool> enabled)
        {
            _isSheetPartActor = isSheetPartActor;
            _actor = actor;
            _enabled = enabled;
        }

        public override IEnumerable<SheetPart> ActSheetPart(SheetPart sheetPart)
        {
            if (_enabled(sheetPart.SheetSettings))
            {
                return _actor.ActSheetPart(sheetPart);
            }

            return ActorDefaults.PassSheetPart(sheetPart);
        }

        public override IEnumerable<SheetPartOrderLink> ActOrderLink(SheetPartOrderLink orderLink)
        {
            // The sheet-part flag is tested first, so _enabled(null) runs only for the constant
            // predicate, which ignores its argument.
            if (_isSheetPartActor || !_enabled(null))
            {
                return ActorDefaults.PassOrderLink(orderLink);
            }

            return _actor.ActOrderLink(orderLink);
        }

        public override void Initialize(SheetSettings settings)
        {
            // The wrapped actor is initialized only if the predicate holds for these settings.
            if (_enabled(settings))
            {
                _actor.Initialize(settings);
            }
        }
    }
}
