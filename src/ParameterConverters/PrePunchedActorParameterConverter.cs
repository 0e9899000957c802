/*
 * Enables pre-punched handling for each sheet whose media reports a nonzero punch count, and
 * derives punching parameters for each sheet part from its sheet settings.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;
using Ixvera.Dorronex.Sheela.Lib.Values;
using System;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
    internal class PrePunchedActorParameterConverter
    {
        private readonly DeliversetSettings _deliversetSettings;
        private Punching sessionPunching;

        public PrePunchedActorParameterConverter(DeliversetSettings deliversetSettings)
        {
            _deliversetSettings = deliversetSettings;
        }

        public Func<SheetSettings, bool> Enabled()
        {
            return settings => { return settings.MediaDescription.PunchCount != 0; };
        }

        public PunchActorSheetPartParametersSupplier CreateSheetPartParameterConverter()
        {
            // The punching comes from the sheet settings' WithPunching result, called with a
            // parallel no-punch value. It is stored in sessionPunching, which each call
            // overwrites, so that field holds only the last part's punching.
            return new PunchActorSheetPartParametersSupplier(sheetPart =>
            {
                var enforcePunching = sheetPart.SheetSettings.WithPunching(new Punching(FinishingPosition.Parallel, PunchType.None));
                sessionPunching = enforcePunching.Punching;
                // The punch line is derived from that punching's position and the part's size.
                var punchingParLine = PunchingParLineConverter.GetPunchingParLine(sessionPunching.PunchPosition, sheetPart.Size);

                return new PunchActorSheetPartParameters(sessionPunching, punchingParLine, true);
            }
                );
        }
    }
}
